/*
 * Switches an annotation canvas between floating in the world and filling the screen. Start finds
 * the canvas, records its world pose and sets up input. On desktop, INTERACT inside the trigger
 * toggles the mode, and INTERACT or Escape returns a full-screen canvas to the world.
 * ToScreenSpace saves the scale and sorting order that ToWorldSpace later restores. Both methods
 * switch Rewired input maps, cursor state, media-specific sizing and the visibility list.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXWorldToScreenCanvas : MonoBehaviour
{
    [SerializeField] private ObjectVisibility[] visibilityList;
    /// <summary>
    /// When multiKategorie is set, CanvasSpace passes ToScreenSpace to this action instead of
    /// calling it, so the subscriber decides when the switch runs.
    /// </summary>
    public System.Action<System.Action> onCanvasUpdate;

    public bool multiKategorie=false;

    public void CanvasUpdate(System.Action action)
    {
        onCanvasUpdate.Invoke(action);
    }

    private Canvas mainCanvas;
    private CanvasScaler mainCanvasScaler;

    public GameObject root;

    Vector3 masterPosition;
    Quaternion masterRotation;
    Vector3 masterScale;
    /// <summary>
    /// Written by ToScreenSpace and applied by ToWorldSpace, so a canvas returns to the world at
    /// the scale it had when it left.
    /// </summary>
    public Vector3 canvasScale;
    Vector3 rootScale;
    bool insideCollider = false;
    Vector2 masterRectTran = Vector2.zero;

    Rewired.Player player;
    GameObject Mainbody;
    Transform AnnotObject;

    /// <summary>
    /// Stays null until the first switch to screen space; ToWorldSpace restores the order only when
    /// one was saved.
    /// </summary>
    int? sortingOrderBeforeScreen = null;

    bool enableCollider = true;

    public void SetEnableCollider(bool enable)
    {
        enableCollider = enable;
    }

    private void Start()
    {
        Mainbody = transform.parent.gameObject;
        if (root == null)
            root = Mainbody;

        // The parent is used if it has a Canvas, otherwise the first Canvas found below it.
        // AnnotObject then becomes that canvas's parent, the holder it goes back to in world
        // space.
        Mainbody = Mainbody.GetComponent<Canvas>() ? Mainbody.GetComponent<Canvas>().gameObject : Mainbody.GetComponentInChildren<Canvas>().gameObject;
        AnnotObject = Mainbody.transform.parent;

        mainCanvas = Mainbody.GetComponent<Canvas>();
        mainCanvasScaler = Mainbody.GetComponent<CanvasScaler>();

        UpdateTransform();

        // In VR no Rewired player is fetched, so Update returns at once and only outside calls to
        // CanvasSpace switch modes.
        if (!RENDABEX.i4MEETING.PlatformHelper.RENDABEXPlatformHelper.IsVR)
        {
            player = Rewired.ReInput.players.GetPlayer(0);
        }

        mainCanvas.gameObject.layer = 1;
        mainCanvas.sortingOrder = 100;

        foreach (ObjectVisibility item in visibilityList)
        {
            if (item.renderMode == RenderMode.WorldSpace)
                item.gameObject.SetActive(item.visible);
            else
                item.gameObject.SetActive(!item.visible);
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

        if (player.GetButtonDown("INTERACT"))
        {
            // Inside the trigger, INTERACT toggles either way; outside it, INTERACT can only bring
            // a full-screen canvas back to the world.
            if (insideCollider)
                CanvasSpace();
            else if (mainCanvas.renderMode != RenderMode.WorldSpace)
                CanvasSpace();
        }

        if (Input.GetKeyDown(KeyCode.Escape) && mainCanvas.renderMode != RenderMode.WorldSpace)
        {
            ToWorldSpace();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the local player's body counts, found by searching from the root of whatever
        // entered; other players' avatars leave insideCollider unchanged.
        if (other.transform.root.GetComponentInChildren<RENDABEX.i4MEETING.Interface.IPlayer>() != null && other.transform.root.GetComponentInChildren<RENDABEX.i4MEETING.Interface.IPlayer>().PlayerIsLocalPlayer)
        {
            insideCollider = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.root.GetComponentInChildren<RENDABEX.i4MEETING.Interface.IPlayer>() != null && other.transform.root.GetComponentInChildren<RENDABEX.i4MEETING.Interface.IPlayer>().PlayerIsLocalPlayer)
        {
            insideCollider = false;
        }
    }

    public void CanvasSpace()
    {
        if (mainCanvas.renderMode == RenderMode.WorldSpace)
        {
            if (!multiKategorie)
                ToScreenSpace();
            else
                CanvasUpdate(ToScreenSpace);
        }
        else
        {
            ToWorldSpace();
        }
    }

    void ToWorldSpace()
    {
        mainCanvas.transform.SetParent(AnnotObject);
        mainCanvas.renderMode = RenderMode.WorldSpace;

        mainCanvas.transform.position = masterPosition;
        mainCanvas.transform.rotation = masterRotation;
        mainCanvas.transform.GetComponent<RectTransform>().sizeDelta = masterRectTran;
        // canvasScale is a local scale taken under AnnotObject, so it is applied only after the
        // canvas has been reparented there.
        mainCanvas.transform.localScale = canvasScale;

        if (player != null)
        {
            // Turns the GAME input rules on and the UI rules off, the reverse of ToScreenSpace.
            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = true;
            player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = false;
            player.controllers.maps.mapEnabler.Apply();
        }

        mainCanvas.gameObject.layer = 0;
        if (sortingOrderBeforeScreen != null)
            mainCanvas.sortingOrder = (int)sortingOrderBeforeScreen;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (mainCanvas.transform.parent.GetComponent<TableBehaviour>())
        {
            mainCanvas.transform.parent.GetComponent<TableBehaviour>().UpdateCanvas(mainCanvas.renderMode);
        }
        if (root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Image>())
        {
            beldenia.XR_MediaAnnotations.UI.RENDABEX_Image script = root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Image>();
            script.NormalizeSize();
        }

        if (root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>())
        {
            beldenia.XR_MediaAnnotations.UI.RENDABEX_Video script = root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>();
            // Restores the audio range that ToScreenSpace saved before enlarging it.
            script.audioSource.maxDistance = script.maxDistance;
        }

        if (root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Header_Audio>())
            mainCanvas.transform.GetChild(0).GetComponent<Image>().enabled = true;

        // An entry whose renderMode is WorldSpace gets its visible value; entries for any other
        // mode get the opposite.
        foreach (ObjectVisibility item in visibilityList)
        {
            if (item.renderMode == RenderMode.WorldSpace)
                item.gameObject.SetActive(item.visible);
            else
                item.gameObject.SetActive(!item.visible);
        }
    }

    void ToScreenSpace()
    {
        // The local scale is read before reparenting, because SetParent keeps the world pose and
        // so changes the local scale under the new parent.
        masterScale = mainCanvas.transform.localScale;
        canvasScale = mainCanvas.transform.localScale;
        mainCanvas.transform.SetParent(Mainbody.transform.root);

        // Records the pose after reparenting but before the render mode changes, so ToWorldSpace
        // gets back the world position and rotation the canvas had.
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

        // Layer 5 is Unity's built-in UI layer; sorting order 200 draws this canvas above those
        // left at 100 by Start.
        mainCanvas.gameObject.layer = 5;  
        sortingOrderBeforeScreen = mainCanvas.sortingOrder;
        mainCanvas.sortingOrder = 200;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Image>() || root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>())
        {
            // Image and video canvases scale against the current screen size, while other content
            // uses a fixed 360 by 600 reference.
            mainCanvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);

            if (root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Image>())
            {
                beldenia.XR_MediaAnnotations.UI.RENDABEX_Image script = root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Image>();
                script.NormalizeSize();
            }
            else
            {
                beldenia.XR_MediaAnnotations.UI.RENDABEX_Video script = root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Video>();
                script.maxDistance = script.audioSource.maxDistance;
                // Saves the range and then multiplies it, so 10 becomes 1,000,000 and the video's
                // sound stays audible wherever the listener is while it fills the screen.
                script.audioSource.maxDistance *= 100000;
            }
        }
        else
            mainCanvasScaler.referenceResolution = new Vector2(360, 600);
 
        if (root.GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Header_Audio>())
        {
            mainCanvas.transform.GetChild(0).GetComponent<Image>().enabled = false;
            mainCanvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
        }

        // Checked on AnnotObject because the canvas has just left it; ToWorldSpace checks the
        // canvas's parent after moving it back.
        if (AnnotObject.GetComponent<TableBehaviour>())
        {
            AnnotObject.GetComponent<TableBehaviour>().UpdateCanvas(mainCanvas.renderMode);
        }

        foreach (ObjectVisibility item in visibilityList)
        {
            if (item.renderMode == RenderMode.ScreenSpaceOverlay)
                item.gameObject.SetActive(item.visible);
            else
                item.gameObject.SetActive(!item.visible);
        }
    }

    [System.Serializable]
    struct ObjectVisibility
    {
        public GameObject gameObject;
        public RenderMode renderMode;
        public bool visible;
    }
}
