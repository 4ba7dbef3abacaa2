/*
 * Switches an annotation canvas between a placed world-space panel and a full-screen overlay.
 * Start finds the canvas and records its world pose and size. CanvasSpace, reached from INTERACT,
 * Escape or a button, then flips between ToScreenSpace and ToWorldSpace. Each switch swaps the
 * Rewired GAME and UI rule sets, the cursor lock, the layer and the visibilityList states. Image
 * and video roots also get their size or audio range adjusted for the new mode.
 */
using LeanLocalizationTMPExtensions;
using beldenia.XR_MediaAnnotations.UI;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;


/**
 * Mit RENDABEXWorldToScreenCanvas wird entschieden ob das  Canvas im World Space/ Screen Space Camera/ Screen Space Overlay angezeigt werden soll.
 */
public class RENDABEXWorldToScreenCanvas : MonoBehaviour
{

    /// <summary>
    /// Checked for RENDABEX_Image or RENDABEX_Video components; Start sets it to the parent when it
    /// is left empty.
    /// </summary>
    public GameObject root;

    #region Standard Props
    /// <summary>
    /// bool für die Betrachtungs/sichtbarkeits Umschaltung des Canvas.
    /// </summary>
    private bool enableCollider = true;

    private Canvas mainCanvas;
    private CanvasScaler mainCanvasScaler;
    /// <summary>
    /// World pose and size taken by UpdateTransform and put back by ToWorldSpace.
    /// </summary>
    private Vector3 masterPosition;
    private Quaternion masterRotation;
    private Vector3 masterScale;
    /// <summary>
    /// World-space scale saved by ToScreenSpace and reapplied by ToWorldSpace, because the overlay
    /// runs at scale 1.
    /// </summary>
    public Vector3 canvasScale;
    private Vector3 rootScale;
    /// <summary>
    /// Stays null when XR is enabled, which turns off the input handling in Update and the rule-set
    /// switching.
    /// </summary>
    private Player player;
    #endregion

    #region Props
    /// <summary>
    /// Event der alle NDT_Annotations triggert.
    /// </summary>
    public System.Action<System.Action> onCanvasUpdate;
    /// <summary>
    /// Ob mehr als eine Kategorie auf einem Modell annotiert ist
    /// </summary>
    public bool multiKategorie = false;
    /// <summary>
    /// rectangle (width,height) des Canvas
    /// </summary>
    private Vector2 masterRectTran;
    /// <summary>
    /// Starts as the parent and is then replaced by the Canvas object itself.
    /// </summary>
    private GameObject Mainbody;
    /// <summary>
    /// Parent of the canvas; ToWorldSpace attaches the canvas back to it.
    /// </summary>
    private Transform AnnotObject;
    #endregion
    /// <summary>
    /// Set only by trigger events from the local player's controller.
    /// </summary>
    private bool insideCollider;


    /// <summary>
    /// Struct für verschiednde Visibiliotaet einstellungen der UI-Bendienung im World Space.
    /// </summary>
    [System.Serializable]
    struct ObjectVisibility
    {
        public GameObject gameObject;
        public RenderMode renderMode;
        public bool visible;
    }
    /// <summary>
    /// visible applies while the canvas is in the entry's renderMode, and the opposite state
    /// applies otherwise. For example, an entry set to WorldSpace and visible is shown in world
    /// space and hidden on screen.
    /// </summary>
    [SerializeField] private ObjectVisibility[] visibilityList;

    public void CanvasUpdate(System.Action action) {
        // Passes the action to the onCanvasUpdate subscribers instead of running it here.
        onCanvasUpdate(action);
    }

    public void SetEnableCollider(bool enable) {
        // While this is false, Update ignores INTERACT and Escape.
        enableCollider = enable;
    }
    
    void Start()
    {
        Mainbody = transform.parent.gameObject;

        if (root == null)
            root = Mainbody;

        // Uses the parent when it has a Canvas, otherwise the first Canvas found beneath it.
        Mainbody = Mainbody.GetComponent<Canvas>() ? Mainbody.GetComponent<Canvas>().gameObject : Mainbody.GetComponentInChildren<Canvas>().gameObject;
        AnnotObject = Mainbody.transform.parent;
        mainCanvas = Mainbody.GetComponent<Canvas>();
        mainCanvasScaler = Mainbody.GetComponent<CanvasScaler>();
        // Has to come after the Canvas lookup, since it reads Mainbody's pose and RectTransform
        // size.
        UpdateTransform();

        if (!UnityEngine.XR.XRSettings.enabled)
            player = ReInput.players.GetPlayer(0);

        // Starts on layer 1 with sorting order 100. ToWorldSpace later uses layer 0, and
        // ToScreenSpace uses Unity's UI layer 5 with order 120.
        mainCanvas.gameObject.layer = 1;

        mainCanvas.sortingOrder = 100;

        // Applies the world-space visibility states whatever the canvas's current render mode is.
        for (int i = 0; i < visibilityList.Length; i++)
        {
            if (visibilityList[i].renderMode == RenderMode.WorldSpace)
            {
                visibilityList[i].gameObject.SetActive(visibilityList[i].visible);
            }
            else
            {
                visibilityList[i].gameObject.SetActive(!visibilityList[i].visible);
            }
        }
    }

    public void UpdateTransform()
    {
        masterPosition = Mainbody.transform.position;
        masterRotation = Mainbody.transform.rotation;
        masterScale = Mainbody.transform.localScale;

        masterRectTran = Mainbody.GetComponent<RectTransform>().sizeDelta;
    }

    void Update()
    {
        if (player == null || !enableCollider)
            return;
            
        // In world space, INTERACT opens the screen view only while the local player is inside the
        // trigger. From screen space it switches back without that check.
        if (player.GetButtonDown("INTERACT"))
        {
            if (insideCollider)
            {
                CanvasSpace();
            }
            else if (mainCanvas.renderMode != RenderMode.WorldSpace)
            {
                CanvasSpace();
            }
        }

        // Escape returns to world space from either screen mode.
        if (Input.GetKeyDown(KeyCode.Escape) && mainCanvas.renderMode != RenderMode.WorldSpace)
        {
            ToWorldSpace();
        }
    }

   

    void OnTriggerEnter(Collider other)
    {
        //prüfen ob Player den Collider berührt
        if (other.transform.root.GetComponentInChildren<RENDABEXPlayerController>())
        {
            // Only the local player counts, so other players entering the trigger do not enable
            // INTERACT.
            if (other.transform.root.GetComponentInChildren<RENDABEXPlayerController>().CheckIsLocalPlayer())
            {
                insideCollider = true;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.transform.root.GetComponentInChildren<RENDABEXPlayerController>())
        {
            if (other.transform.root.GetComponentInChildren<RENDABEXPlayerController>().CheckIsLocalPlayer())
            {
                insideCollider = false;
            }
        }
    }

    /// <summary>
    /// Wechslt ins Modell(Worldspace) oder in den Screenspace /aufrufbar vor Button.OnClick()
    /// </summary>
    public void CanvasSpace()
    {
        if (mainCanvas.renderMode == RenderMode.WorldSpace)
        {
            if (multiKategorie == false)
            {
                ToScreenSpace();
            }
            else
            {
                // With several categories, the switch goes through the onCanvasUpdate subscribers.
                CanvasUpdate(ToScreenSpace);
            }
        }
        else
        {
            ToWorldSpace();
        }
    }

    /// <summary>
    /// Undoes ToScreenSpace: it reattaches the canvas to AnnotObject and restores the recorded
    /// pose, size and scale. It then hands input back to the GAME rules and locks and hides the
    /// cursor.
    /// </summary>
    private void ToWorldSpace()
    {
        mainCanvas.transform.SetParent(AnnotObject);
        mainCanvas.renderMode = RenderMode.WorldSpace;
        mainCanvas.transform.position = masterPosition;
        mainCanvas.transform.rotation = masterRotation;
        mainCanvas.transform.GetComponent<RectTransform>().sizeDelta = masterRectTran;
        mainCanvas.transform.localScale = canvasScale;


        if (player != null)
        {
            // Rewired rule sets are looked up by tag, and Apply puts the enabled/disabled states
            // into effect.
            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = true;
            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = false;
            player.controllers.maps.mapEnabler.Apply();
        }

        mainCanvas.gameObject.layer = 0;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (mainCanvas.transform.parent.GetComponent<TableBehaviour>())
            mainCanvas.transform.parent.GetComponent<TableBehaviour>().UpdateCanvas(mainCanvas.renderMode);

        if(root.GetComponent<RENDABEX_Image>())
            root.GetComponent<RENDABEX_Image>().NormalizeSize();

        

        // Restores the audio range that ToScreenSpace saved into the video's maxDistance.
        if (root.GetComponent<RENDABEX_Video>())
            root.GetComponent<RENDABEX_Video>().audioSource.maxDistance = root.GetComponent<RENDABEX_Video>().maxDistance;

        for (int i = 0; i < visibilityList.Length; i++)
        {
            if (visibilityList[i].renderMode == RenderMode.WorldSpace)
            {
                visibilityList[i].gameObject.SetActive(visibilityList[i].visible);
            }
            else
            {
                visibilityList[i].gameObject.SetActive(!visibilityList[i].visible);
            }
        }
    }

    private void ToScreenSpace()
    {
        masterScale = mainCanvas.transform.localScale;
        canvasScale = mainCanvas.transform.localScale;
        mainCanvas.transform.SetParent(Mainbody.transform.root);
        // Runs after the reparenting, which keeps the world pose, and before the scale and mode
        // change, so the recorded pose is the world pose that ToWorldSpace restores.
        UpdateTransform();
        mainCanvas.transform.localScale = Vector3.one;
        mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        mainCanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

        if (player != null)
        {
            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = false;
            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = true;
            player.controllers.maps.mapEnabler.Apply();
        }

        mainCanvas.gameObject.layer = 5;
        mainCanvas.sortingOrder = 120;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;        

        if (root.GetComponent<RENDABEX_Image>() != null || root.GetComponent<RENDABEX_Video>() != null)
        {
            // A media canvas uses the current screen size as its reference, which gives a scale
            // factor of 1. Other canvases use a fixed 360x600 reference.
            mainCanvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);

            if (root.GetComponent<RENDABEX_Image>())
            {
                root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Image>().NormalizeSize();
            }
            else
            {
                // Saves the normal range in maxDistance and then multiplies the audio range by
                // 100000 while on screen, so 10 becomes 1,000,000 and the listener stays within
                // range.
                root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>().maxDistance = root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>().audioSource.maxDistance;
                root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>().audioSource.maxDistance = root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>().audioSource.maxDistance * 100000;
            }
        }
        else
        {
            mainCanvasScaler.referenceResolution = new Vector2(360, 600);
        }

        if (AnnotObject.GetComponent<TableBehaviour>())
            AnnotObject.GetComponent<TableBehaviour>().UpdateCanvas(mainCanvas.renderMode);

        // Same visibility pass as in ToWorldSpace, but keyed to ScreenSpaceOverlay.
        for (int i = 0; i < visibilityList.Length; i++)
        {
            if (visibilityList[i].renderMode == RenderMode.ScreenSpaceOverlay)
            {
                visibilityList[i].gameObject.SetActive(visibilityList[i].visible);
            }
            else
            {
                visibilityList[i].gameObject.SetActive(!visibilityList[i].visible);
            }
        }
    }
}
