/*
 * Prepares the 3D scene once character models report loaded. Start subscribes InitQuarerex3D to
 * the load-done event; that handler spawns the scene and canvas prefabs, removes the standard
 * light and starts two coroutines: one hides the tagged floor after a delay, the other opens a
 * focus-lost panel a few frames later. While that panel exists, Update keeps the cursor free and
 * removes the panel on the first click or when the application loses focus. ResetPlayerPose puts
 * the local player and camera back at a fixed pose.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.XR;

public class QuarerexGameManager : RENDABEXSingleton<QuarerexGameManager>
{
    static GameObject Floor;
    [HideInInspector]
    public GameObject LocalPlayer;
    [HideInInspector]
    public GameObject MainCamera;

    [SerializeField]
    private float FloorHideTimer = 35;

    [SerializeField]
    private GameObject FocusLostPrefab = null;

    [SerializeField]
    private GameObject QuarerexCanvasPrefab = null;

    [SerializeField]
    private GameObject QuarerexPrefab = null;

    [SerializeField]
    private GameObject StandardLight = null;

    [SerializeField]
    private GameObject PostProcessingCamera = null;

    [SerializeField]
    private GameObject ChatInputPrefab = null;

    private GameObject FocusLostPanel = null;

    private bool isHealthWarningVisible = false;

    /// <summary>
    /// The rotation a reset returns to: none (the identity rotation).
    /// </summary>
    private Quaternion ZeroZeroZero = Quaternion.identity;

    private Rewired.Player player;

    private bool isLoaded = false;

    private void Awake()
    {
        Destroy(PostProcessingCamera);
        Destroy(this.gameObject);
    }

    void Start()
    {
        RENDABEXCharacterEvents.Instance.onLoadModelsDone += InitQuarerex3D;
        Camera.main.farClipPlane = 3000;

        if (!XRSettings.enabled)
            player = Rewired.ReInput.players.GetPlayer(0);

        // Forces quality level 0 and writes it to PlayerPrefs, so the saved preference matches the
        // level applied here.
        PlayerPrefs.SetInt("Quality", 0);
        PlayerPrefs.Save();
        QualitySettings.SetQualityLevel(0);
    }

    private void InitQuarerex3D()
    {
        Camera.main.nearClipPlane = 0.1f;
        if (QuarerexPrefab)
            Instantiate(QuarerexPrefab);

        if (QuarerexCanvasPrefab)
            Instantiate(QuarerexCanvasPrefab);

        if (StandardLight)
            Destroy(StandardLight);

        StartCoroutine(DeactivateFloor());
        StartCoroutine(ShowFocuslost());

        // Unsubscribing here makes the setup one-shot; a later load-done event would otherwise
        // spawn the prefabs again.
        RENDABEXCharacterEvents.Instance.onLoadModelsDone -= InitQuarerex3D;
    }

    private void Update()
    {
        if (!FocusLostPanel)
            return;

        // Reapplied every frame while the panel exists, so any other code that locks or hides the
        // cursor is overridden until the panel is gone.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (!Application.isFocused)
        {
            Destroy(FocusLostPanel);
        }

        if (Input.GetMouseButtonDown(0))
        {
            Destroy(FocusLostPanel);
        }
    }

    public IEnumerator DeactivateFloor()
    {
        // Real-time wait, so it is unaffected by Time.timeScale; with the default of 35 the floor
        // hides 35 seconds after setup, looked up by tag at that moment.
        yield return new WaitForSecondsRealtime(FloorHideTimer);

        Floor = GameObject.FindGameObjectWithTag("Floor");
        if (Floor)
            Floor.SetActive(false);
    }

    public void ResetPlayerPose()
    {
        if (LocalPlayer)
        {
            // Reset pose: one unit above the origin, with the player's and camera's local
            // rotations cleared.
            LocalPlayer.transform.position = new Vector3(0, 1, 0);
            LocalPlayer.transform.localRotation = ZeroZeroZero;
        }

        if (MainCamera)
            MainCamera.transform.localRotation = ZeroZeroZero;
    }

    public IEnumerator ShowFocuslost()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        FocusLostPanel = Instantiate(FocusLostPrefab);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
