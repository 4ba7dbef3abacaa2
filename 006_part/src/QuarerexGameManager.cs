using System.Collections;
using System.Collections.Generic;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using UnityEngine;
using Rewired;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.RadialMenu;

/// <summary>
/// Quarerex scene setup: spawns prefabs, hides the floor after a delay, resets falling players and
/// shows the focus panel.
/// </summary>
public class QuarerexGameManager : RENDABEXSingleton<QuarerexGameManager>
{
    // Floor to hide after x secondes
    [SerializeField]
    private float FloorHideTimer = 35;

    private static GameObject Floor;

    // GameObject prefab for focus lost panel
    [SerializeField]
    private GameObject FocusLostPrefab;
    private GameObject FocusLostPanel;


    // Add Prefabs from Editor, will load them on startup
    [SerializeField]
    private GameObject QuarerexCanvasPrefab;

    [SerializeField]
    private GameObject QuarerexPrefab;


    [SerializeField]
    private GameObject StandardLight;

    private bool isHealthWarningVisible;
    /// <summary>
    /// The rotation a reset returns to: none (the identity rotation).
    /// </summary>
    Quaternion ZeroZeroZero = Quaternion.identity;
    Player player;
    bool isLoaded;


    // Save Game Variable for later use
    [HideInInspector]
    public GameObject LocalPlayer;
    [HideInInspector]
    public GameObject MainCamera;
    [HideInInspector]
    public CharacterController characterController;


    #region Events stuff


    void OnEnable()
    {
        RENDABEXCharacterEvents.OnFallingInfinite += CharEvents_onFallingInfinite;
    }

    void OnDisable()
    {
        RENDABEXCharacterEvents.OnFallingInfinite -= CharEvents_onFallingInfinite;
    }

    private void CharEvents_onFallingInfinite()
    {
        // Reset Player Position
        ResetPlayerPose();
    }
    #endregion

    private void Start()
    {
        if (RENDABEXPlatformHelper.IsQuarerex)
        {
            // Setup waits for character models, since it needs the local player and its
            // controller.
            RENDABEXCharacterEvents.OnLoadModelsDone += InitQuarerex3D;

            // Change settings for 3D World
            Camera.main.farClipPlane = 3000;

            if (!RENDABEXPlatformHelper.IsVR)
            {
                player = ReInput.players.GetPlayer(0);
            }

            // Force lowest quality settings
            PlayerPrefs.SetInt("Quality", 0);
            PlayerPrefs.Save();
            QualitySettings.SetQualityLevel(0);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Init and wait till all charakters are loaded
    /// </summary>
    private void InitQuarerex3D()
    {
        // Prevent near view clipping
        Camera.main.nearClipPlane = 0.1f;

        // Instance only needed prefabs
        if (QuarerexPrefab)
        {
            Instantiate(QuarerexPrefab);
        }

        if (StandardLight)
        {
            StandardLight.SetActive(false);
        }

        StartCoroutine(DeactivateFloor());
        StartCoroutine(ShowFocuslost());


        // Removing listener and change to update function
        RENDABEXCharacterEvents.OnLoadModelsDone -= InitQuarerex3D;

        // Save Game Variable for later use
        LocalPlayer = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer;
        MainCamera = Camera.main.gameObject;
        characterController = LocalPlayer.GetComponent<CharacterController>();

        // Change radial menu to 3rd person mode
        RENDABEXRadialMenuManager.Instance.currentMode = RENDABEXRadialElementFunktion.CAMERA_3RD_PERSON_VIEW;
    }

    private void Update()
    {
        // Watching for empty focus lost window
        if (!FocusLostPanel)
            return;

        // While the panel exists, the cursor is forced free every frame so input code cannot lock
        // it.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Destroy panel while the application has no focus
        if (!Application.isFocused)
        {
            // Losing focus or a left click closes the panel.
            Destroy(FocusLostPanel);
        }

        // Destroy Panel and enable input on mouse click
        if (Input.GetMouseButtonDown(0))
        {
            Destroy(FocusLostPanel);
        }
    }

    public IEnumerator DeactivateFloor()
    {
        yield return new WaitForSecondsRealtime(FloorHideTimer);
        // Only the first object tagged Floor is found and hidden, and only once.
        Floor = GameObject.FindGameObjectWithTag("Floor");
        if (Floor)
        {
            Floor.SetActive(false);
        }
    }

    /// <summary>
    /// Reset Character to original position
    /// </summary>
    public void ResetPlayerPose()
    {
        // Not to 0 because of fall throu.
        if (LocalPlayer)
        {
            // Placed at a height of 1 instead of 0 so the player does not sink through the ground.
            LocalPlayer.transform.position = new Vector3(0, 1, 0);
            LocalPlayer.transform.localRotation = ZeroZeroZero;
        }

        if (MainCamera)
        {
            MainCamera.transform.localRotation = ZeroZeroZero;
        }

        if (characterController)
        {
            // Turning the controller back on ends fly mode after a reset.
            characterController.enabled = true;
        }
    }

    // Show Focus Lost before first focus lost
    public IEnumerator ShowFocuslost()
    {

        // Three frame ends pass before the panel appears, so setup done in the same frames does
        // not override the cursor state.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        FocusLostPanel = Instantiate(FocusLostPrefab);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
