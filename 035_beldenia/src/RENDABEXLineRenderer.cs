/*
 * Draws a laser line from a player's head, or from a synced origin and direction, and for the
 * local desktop player turns a ray through the screen centre into hover, click and drag events on
 * world-space UI. It also marks model parts. CheckForObject raycasts into the scene and, depending
 * on the radial menu's current mode, previews highlights, places an information canvas, or asks
 * the server through Cmd_UpdateList to change the shared marked list. The highlight manager's
 * events call back into the UpdateMarker overloads and GetMarkedList, which set or reset states on
 * the RENDABEXSpawnedObjectStates found on each object's root. The fields game,
 * lastLocalHighlight, lastPreviewedHighlight and lastInformationCanvas carry state between these
 * calls. Start and OnStartClient subscribe handlers that OnDestroy removes again.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Mirror;
using TriLib;
using System.Linq;
using System;

public class RENDABEXLineRenderer : NetworkBehaviour
{
    /// <summary>
    /// Holds the two endpoints of the visible laser; every use checks it for null first.
    /// </summary>
    [SerializeField]
    private LineRenderer tubeRenderer;

    public LineRenderer TubeRenderer
    {
        get { return tubeRenderer; }
    }

    [SerializeField]
    private Color hightlightFarbe;

    /// <summary>
    /// Prefab that is instantiated as a world-space information canvas, parented to the marked
    /// object.
    /// </summary>
    [SerializeField]
    private GameObject informationTable;

    [SerializeField]
    private LayerMask MarkObejectsLayer;
    /// <summary>
    /// While true, Update enables the line and repositions it every frame; while false, Update
    /// hides it. The customPosition hook clears it when custom positioning turns off.
    /// </summary>
    public bool rendererBool { get; set; }
    private Vector3 scrollbarPosition, camPosition;
    /// <summary>
    /// Three-point buffer for SetLineRenPosition; only the local player allocates it, in Start.
    /// </summary>
    private Vector3[] positions;
    /// <summary>
    /// game is the last object hit by CheckForObject or passed to SetGameTag. When UpdateMarker is
    /// called with a null object, it decides whether only that object's root is reset or every
    /// listed name.
    /// </summary>
    private GameObject game, lastInformationCanvas, lastLocalHighlight, lastPreviewedHighlight, mouseOverMe, UI_Ele;
    private Transform cameraTransform;
    /// <summary>
    /// Calls GetComponent on every access, so a RENDABEXPlayerController must sit on the same
    /// object.
    /// </summary>
    private Transform headTransform { get { return GetComponent<RENDABEXPlayerController>().GetHeadTransform(); } }
    /// <summary>
    /// Scroll handles and RENDABEX buttons under the centre ray. Update drops entries the current
    /// raycast no longer reports and clears mouseHoversUI once the list is empty.
    /// </summary>
    private List<GameObject> FokusedUIElements = new List<GameObject>();
    private List<RaycastResult> RayResults = new List<RaycastResult>();
    private GameObject rootGame;
    /// <summary>
    /// Only SetLineRenPosition uses this move field; Update declares its own local move.
    /// </summary>
    private Vector3 LaserEnd, move = new Vector3(0.0f, 0.0f, 0.0f);
    public bool pfeilPositionieren;

    /// <summary>
    /// Found by name in Awake. OnStartClient subscribes to its events, and Cmd_UpdateList replaces
    /// it with RENDABEXHighligthStructs.instance on the server.
    /// </summary>
    private RENDABEXHighligthStructs highligthManager;
    /// <summary>
    /// Set whenever the centre ray hits UI. CheckForObject returns at once while it is true, so
    /// clicks on UI never mark models.
    /// </summary>
    public bool mouseHoversUI;
    /// <summary>
    /// Networked origin (posi) and direction (ori) of the laser, used by Update only while
    /// customPosition is true.
    /// </summary>
    [SyncVar(hook ="updateOri")] public Vector3 ori;
    [SyncVar(hook ="updatePosi")] public Vector3 posi;
    [SyncVar(hook ="updateCustomPosi")] public bool customPosition;
    void updateOri(Vector3 oldV, Vector3 newV)
    {
        Networkori = newV;
    }
    void updatePosi(Vector3 oldV, Vector3 newV)
    {
        Networkposi = newV;
    }
    /// <summary>
    /// Turning custom positioning off also stops drawing the line on every client that receives the
    /// change.
    /// </summary>
    void updateCustomPosi(bool oldV, bool newV)
    {
        NetworkcustomPosition = newV;
        if (!newV)
        {
            rendererBool = false;
        }
    }
    /// <summary>
    /// If no object named HighlighterManager exists, the error is only logged and highligthManager
    /// stays null. The subscriptions in OnStartClient then throw, and that exception is caught and
    /// logged there.
    /// </summary>
    private void Awake()
    {
        try
        {   
            highligthManager = GameObject.Find("HighlighterManager").GetComponent<RENDABEXHighligthStructs>();
        }
        catch (Exception e)
        {
           UnityEngine.Debug.Log("Can not find HighlighterManager : " + e.Message);
        }
    }
    private Stack<GameObject> highlighthistory = new Stack<GameObject>();
    /// <summary>
    /// The local player starts with the line hidden, caches the main camera and subscribes to mode,
    /// colour and menu-close events. Remote copies instead get a line eight times wider with equal
    /// start and end width. Both create the PointerEventData that Update reuses.
    /// </summary>
    private void Start()
    {
        
        if (isLocalPlayer)
        {
            camPosition = new Vector3();
            positions = new Vector3[3];

            SetRenderer(false);

            cameraTransform = Camera.main.transform;

            RENDABEXTriggerRadial.Instance.OnCurrentModeChanged += onModeChanged;
            RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onChangeCharColor += ChangeLaserColor;
            RENDABEXSingleton<RENDABEX_RadialEvents>.Instance.onRadialManueClose += RadialMenueCloses;
        }
        else
        {
            tubeRenderer.startWidth *= 8;
            tubeRenderer.endWidth = tubeRenderer.startWidth;
        }
        pointerData = new PointerEventData(EventSystem.current);
    }
    /// <summary>
    /// While true, CheckForObject records the hit object and then returns without acting on the
    /// mode; the radial-menu close event resets it.
    /// </summary>
    public bool radialMenueEnabled;
    void RadialMenueCloses()
    {
        radialMenueEnabled = false;
    }
    /// <summary>
    /// Switching the radial mode to empty removes any information canvas and locally unmarks the
    /// last local highlight. Both happen only when a canvas exists.
    /// </summary>
    void onModeChanged()
    {
        if (RENDABEXTriggerRadial.Instance.currentMode == RENDABEXRadialElementFunktion.empty)
        {
            if (lastInformationCanvas != null)
            {
                Destroy(lastInformationCanvas);
                if (lastLocalHighlight != null)
                {
                    UpdateMarker(lastLocalHighlight, false, true);
                }
                lastInformationCanvas = null;

            }
        }
    }

    /// <summary>
    /// Layer mask for the laser and marking raycasts; TogglePfeil raycasts without it.
    /// </summary>
    [SerializeField]
    private LayerMask hitLayers;
    private RENDABEXButton rendabexButton;
    private Color lineColor;

    /// <summary>
    /// The local player's gradient stays in the chosen colour up to 90% of the length, then turns
    /// white, and its alpha drops from 0.9 to 0.2 at the tip. Remote players' lines are solid
    /// colour at 0.9 alpha along the whole length.
    /// </summary>
    public void ChangeLaserColor(float r, float g, float b)
    {
        lineColor = new Color(r, g, b, 1);
        var Gradient = new Gradient();
        if (isLocalPlayer)
            Gradient.SetKeys(
                new GradientColorKey[]
                {
                    new GradientColorKey(lineColor, 0.0f),
                    new GradientColorKey(lineColor,0.9f),
                    new GradientColorKey(Color.white,1.0f)
                },
                new GradientAlphaKey[]
                {
                    new GradientAlphaKey(.9f, 0f),
                    new GradientAlphaKey(.9f, 0.1f),
                    new GradientAlphaKey(.9f, 0.95f),
                    new GradientAlphaKey(.2f, 1f)
                }
            );
        else
            Gradient.SetKeys(
                new GradientColorKey[]
                {
                    new GradientColorKey(lineColor, 0.0f),
                    new GradientColorKey(lineColor, 1.0f),
                },
                new GradientAlphaKey[]
                {
                    new GradientAlphaKey(.9f, 0f),
                    new GradientAlphaKey(.9f, 0.1f),
                    new GradientAlphaKey(.9f, 0.95f),
                    new GradientAlphaKey(.9f, 1f)
                }
            );


        tubeRenderer.colorGradient = Gradient;
    }

    /// <summary>
    /// Only the local player subscribes. The two Mark events bind to different UpdateMarker
    /// overloads (three and four parameters), chosen by each event's delegate signature.
    /// </summary>
    public override void OnStartClient()
    {
        base.OnStartClient();
        try
        {
            if (isLocalPlayer)
            {
                highligthManager.OnHighligthManager_Mark += UpdateMarker;
                highligthManager.OnHighligthInfoManager_Mark += UpdateMarker;
                highligthManager.OnGetMarketList += GetMarkedList;
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log("Error at LineRenderer : " + e.Message);
        }
    }

    /// <summary>
    /// An empty local list means nothing is marked, so every object tagged RENDABEXModel is reset.
    /// Otherwise a coroutine per listed name applies the mark.
    /// </summary>
    void GetMarkedList()
    {
        var liste = RENDABEXHighligthStructs.instance.localListe;
        if(liste.Count == 0)
        {
            try
            {
                foreach (GameObject key in GameObject.FindGameObjectsWithTag("RENDABEXModel"))
                {
                    key?.GetComponent<RENDABEXSpawnedObjectStates>()?.ResetAll();
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Could not reset all stuff : " + e.Message);
            }
            
            return;
        }
        foreach(string key in liste)
        {
            StartCoroutine(MarkerUpdate(key));
        }
    }

    /// <summary>
    /// Looks the name up by GameObject.Find and, while no such object exists, waits two seconds and
    /// starts itself again, with no limit on retries. A found object whose root lacks
    /// RENDABEXSpawnedObjectStates is left unchanged.
    /// </summary>
    IEnumerator MarkerUpdate(string game)
    {
        var go = GameObject.Find(game);
        
        if(go == null)
        {
            yield return new WaitForSeconds(2.0f);
            StartCoroutine(MarkerUpdate(game));
        }
        else
        {
            RENDABEXSpawnedObjectStates states;
            if(go.transform.root.GetComponent<RENDABEXSpawnedObjectStates>())
            {
                states = go.transform.root.GetComponent<RENDABEXSpawnedObjectStates>();
                states.SetState(true, go);
            }
        }
    }

    /// <summary>
    /// Local calls untag the object and remember it as lastLocalHighlight. A null object resets the
    /// root of game, or, if game is null too, the root of every name in the local list. Any unmark
    /// also destroys the information canvas.
    /// </summary>
    void UpdateMarker(GameObject gameObj, bool markOrNot, bool local)
    {
        if (local) //check if Local Player else mark Marking remotly
        {
            if (gameObj != null)
            {
                gameObj.tag = "Untagged";
            }
            lastLocalHighlight = gameObj;
        }
        if (gameObj == null  )
        {
            if(game != null)                                                       //check if clicked value is on the same object as before
            {
                game.transform.root?.GetComponent<RENDABEXSpawnedObjectStates>().ResetAll();
            }
            else                                                                        //Clear whole marked list before game
            {
                foreach (var key in highligthManager.localListe)
                {
                    GameObject.Find(key)?.transform.root?.GetComponent<RENDABEXSpawnedObjectStates>().ResetAll();
                }
            }
        }
        else
        {
            gameObj.transform.root.GetComponent<RENDABEXSpawnedObjectStates>().SetState(markOrNot, gameObj);
        }
        if(markOrNot == false)
        {
            if(lastInformationCanvas != null)
            {
                Destroy(lastInformationCanvas);
                lastInformationCanvas = null;
            }
        }
    }



    /// <summary>
    /// Same marking logic as the three-parameter overload, but a mark creates the information
    /// canvas if needed and moves it to hitPosi. Unmarking leaves the canvas in place here.
    /// </summary>
    void UpdateMarker(GameObject gameObj, Vector3 hitPosi, bool markOrNot, bool local)
    {
        if (local) //check if Local Player else mark Marking remotly
        {
            if (gameObj != null)
            {
                gameObj.tag = "Untagged";
            }
            lastLocalHighlight = gameObj;
        }
        if (gameObj == null)
        {
            if (game != null)
            {
                game.transform.root?.GetComponent<RENDABEXSpawnedObjectStates>().ResetAll();
            }
            else                                                                        //Clear whole marked list before game
            {
                foreach (var key in highligthManager.localListe)
                {
                    GameObject.Find(key)?.transform.root?.GetComponent<RENDABEXSpawnedObjectStates>().ResetAll();
                }
            }
        }
        else
        {
            gameObj.transform.root.GetComponent<RENDABEXSpawnedObjectStates>().SetState(markOrNot, gameObj);
        }
        if(markOrNot == true)
        {
            if(lastInformationCanvas == null)
            {
                lastInformationCanvas = Instantiate(informationTable, gameObj.transform);
                lastInformationCanvas.layer = LayerMask.NameToLayer("UI");
                var can = lastInformationCanvas.GetComponent<Canvas>();
                can.renderMode = RenderMode.WorldSpace;
                can.sortingLayerID = 1;
                can.sortingOrder = 1;
                if (!UnityEngine.XR.XRSettings.enabled)
                {
                    can.worldCamera = Camera.main;
                }
            }
            // Copying this player's rotation makes the canvas face the same way as the player.
            lastInformationCanvas.transform.rotation = this.gameObject.transform.rotation;
            // Lifts the canvas along its own up axis by 0.3 times its world y scale on all three
            // axes; for example, a lossyScale.y of 0.01 lifts it 0.003 units above the hit point.
            lastInformationCanvas.transform.position = hitPosi + new Vector3(lastInformationCanvas.transform.up.x * lastInformationCanvas.transform.lossyScale.y * 0.3f, lastInformationCanvas.transform.up.y * lastInformationCanvas.transform.lossyScale.y * 0.3f, lastInformationCanvas.transform.up.z * lastInformationCanvas.transform.lossyScale.y * 0.3f);
        }
    }

    private void Update()
    {
        // In XR the method returns here, so both the UI ray handling and the laser drawing below
        // run only without XR.
        if (UnityEngine.XR.XRSettings.enabled) return;

        if (isLocalPlayer)
        {

            // Integer halves of the screen size, e.g. 1920x1080 gives (960, 540), so the pointer
            // always sits at the crosshair.
            screenCenter.x = Screen.width / 2;
            screenCenter.y = Screen.height / 2;
            pointerData.position = screenCenter;

            // Refills RayResults with every UI element under the screen centre for this frame.
            EventSystem.current.RaycastAll(pointerData, RayResults);

            for (int i = 0; i < FokusedUIElements.Count; i++)
            {
                UI_Ele = FokusedUIElements[i];
                if (!RayResults.Any(j => j.module.gameObject == UI_Ele))
                    FokusedUIElements.Remove(UI_Ele);
            }

            if (FokusedUIElements.Count == 0)
                mouseHoversUI = false;
            //Unlink last
            if (mouseOverMe != null && !RayResults.Any(gob => gob.gameObject == mouseOverMe))
            {
                mouseOverMe.GetComponent<Selectable>().OnPointerExit(pointerData);
                mouseOverMe = null;
            }
            //Link new

            if (RayResults.Count > 0)
            {
                mouseHoversUI = true;
                for (int i = 0; i < RayResults.Count; i++)
                {
                    current_res = RayResults[i];
                    // Results on a root with an InteractionCanvas are skipped. A root canvas that
                    // is not world-space ends the whole Update for this frame, including the laser
                    // drawing below.
                    if (current_res.gameObject.transform.root.GetComponent<InteractionCanvas>())
                        continue;
                    if (current_res.gameObject.transform.root.GetComponentInChildren<Canvas>())
                    {
                        Canvas canvas = current_res.gameObject.transform.root.GetComponentInChildren<Canvas>();
                        if (canvas.renderMode != RenderMode.WorldSpace)
                            return;
                    }

                    // Buttons are registered for their delete handler, hovered, and clicked on
                    // mouse-up.
                    if (current_res.gameObject.GetComponent<Button>())
                    {
                        SetUpRENDABEXButton(current_res.gameObject);
                        this.button = current_res.gameObject.GetComponent<Button>();
                        this.button.OnPointerEnter(pointerData);
                        mouseOverMe = this.button.gameObject;
                        if (Input.GetMouseButtonUp(0))
                        {
                            this.button.onClick.Invoke();
                        }
                    }
                    else if (current_res.gameObject.GetComponent<RENDABEXScrollHandle>())
                    {
                        // A scroll handle press stores the hit's screen position and distance and
                        // the matching world point. It also sets the drag scaling to 2.
                        scrollbar = current_res.gameObject.GetComponent<RENDABEXScrollHandle>().scrollBar;
                        scrollbar.OnPointerEnter(pointerData);
                        mouseOverMe = current_res.gameObject;

                        if (!FokusedUIElements.Any(item => item.gameObject == current_res.gameObject))
                            FokusedUIElements.Add(current_res.gameObject);

                        if (Input.GetMouseButtonDown(0))
                        {
                            interactedWithUI = true;
                            screenPositionDistance.x = current_res.screenPosition.x;
                            screenPositionDistance.y = current_res.screenPosition.y;
                            screenPositionDistance.z = current_res.distance;
                            this.scrollbarPosition = Camera.main.ScreenToWorldPoint(screenPositionDistance);
                            this.scrollbarScaling = 2;
                        }
                    }
                    else if (current_res.gameObject.GetComponent<Selectable>())
                    {
                        mouseHoversUI = true;
                    }
                }
            }
            // The screen position stays at the centre during a drag, so the world point beneath it
            // moves only as the camera moves. Looking up or down therefore scrolls; e.g., a point
            // rising 0.1 units adds 0.2 to the scrollbar value.
            if (scrollbar != null && interactedWithUI)
            {
                if (Input.GetMouseButton(0))
                {
                    scrollbar.value += (Camera.main.ScreenToWorldPoint(screenPositionDistance).y - scrollbarPosition.y) * scrollbarScaling;
                    scrollbarPosition = Camera.main.ScreenToWorldPoint(screenPositionDistance);
                }
                // Releasing the button ends the drag and forgets the scrollbar.
                if (Input.GetMouseButtonUp(0))
                {
                    interactedWithUI = false;
                    scrollbarPosition = Vector3.zero;
                    scrollbar = null;
                }
            }
        }

        if (rendererBool)
        {
            if (tubeRenderer != null)
            {
                tubeRenderer.enabled = true;
            }

            Vector3 move = Vector3.zero;
            // Without a custom position, the beam starts beside the head. It starts 0.2 forward
            // and 0.1 up for remote copies, and 0.1 right and 0.1 down for the local player, so it
            // does not cover the view centre.
            if (!customPosition)
            {
                if (!isLocalPlayer)
                {
                    move = (headTransform.forward * 0.2f) + (headTransform.up * 0.1f);
                }
                else
                {
                    move = headTransform.right * 0.1f - headTransform.up * 0.1f;
                }

                // The default end is 20 units ahead; a hit within that range replaces it. The end
                // is then pulled back 0.02 units so it sits just in front of the surface.
                LaserEnd = (headTransform.position + headTransform.forward * 20.0f);
                if (Physics.Raycast(headTransform.position, headTransform.forward, out RaycastHit hit, 20.0f, hitLayers))
                {
                    LaserEnd = hit.point;
                }
                if (tubeRenderer != null)
                {
                    tubeRenderer.SetPosition(0, headTransform.position + move);
                    tubeRenderer.SetPosition(1, LaserEnd - (headTransform.forward * 0.02f));
                }
            }
            else
            {
                // ori is used both for the default end and as the ray direction, so only a
                // unit-length ori makes both reach 20 units.
                LaserEnd = ori * 20.0f + posi;
                if (Physics.Raycast(posi, ori, out RaycastHit hit, 20.0f, hitLayers))
                {
                    LaserEnd = hit.point;
                }
                if (tubeRenderer != null)
                {
                    tubeRenderer.SetPosition(0, posi);
                    tubeRenderer.SetPosition(1, LaserEnd);
                }
            }
        }
        else
        {
            if (tubeRenderer != null)
            {
                tubeRenderer.enabled = false;
            }
        }
    }
    private Vector3 screenPositionDistance;
    PointerEventData pointerData;
    Vector2 screenCenter;
    private Scrollbar scrollbar;
    /// <summary>
    /// Public, but each scroll handle press resets it to 2.
    /// </summary>
    public float scrollbarScaling;
    RaycastResult current_res;

    Button button;

    /// <summary>
    /// Registers the button as focused and wires its click handler only once, guarded by the
    /// button's init flag. The handler reads this.game when clicked, not when wired. A
    /// non-presenter clicking on their own local highlight that is absent from the shared list
    /// reverts its colour. A presenter clicking on a listed object toggles it off through the
    /// server. The button is then deleted.
    /// </summary>
    public void SetUpRENDABEXButton(GameObject game)
    {
        if (game.GetComponent<RENDABEXButton>())
        {
            this.rendabexButton = game.GetComponent<RENDABEXButton>();
            
            if (!FokusedUIElements.Any(item => item.gameObject == game))
                FokusedUIElements.Add(game);
            if (!this.rendabexButton.init)
            {
                // The button's grandparent is what DeleteMe removes.
                this.rendabexButton.deleteMe = game.transform.parent.parent.gameObject;
                this.rendabexButton.onClick.AddListener(
                    () =>
                    {
                        if (!RENDABEXUserRightsManager.Instance.Presenter)
                        {
                            if (lastLocalHighlight == this.game) //check "self Highlight"
                            {
                                if (!highligthManager.localListe.Contains(lastLocalHighlight.name))
                                {
                                    this.game.transform.root.GetComponent<RENDABEXSpawnedObjectStates>().SetColorToOriginRecursive(lastLocalHighlight);
                                    lastLocalHighlight = null;
                                }
                            }
                        }
                        else
                        {
                            //presenter
                            if (highligthManager.localListe.Contains(this.game.name))            //check if already highlighted and De-Highlight witout UpdateFunction CallBack
                            {
                                SetGameTag(this.game);
                            }

                        }
                        this.rendabexButton.DeleteMe();
                    }
                );
                this.rendabexButton.init = true;
            }
        }
    }

    /// <summary>
    /// The start is lowered by 0.2 on y, e.g. (1, 2, 3) becomes (1, 1.8, 3). The third point is
    /// move itself, (0, 0.2, 0) in the line's coordinates, because only move.y is ever set.
    /// </summary>
    private void SetLineRenPosition(Vector3 posiFrom, Vector3 posiTo)
    {
        move.y = 0.2f;
        positions[0] = (posiFrom - move);
        positions[1] = posiTo;
        positions[2] = move;
        tubeRenderer.SetPositions(positions);
    }

    /// <summary>
    /// Only stores the flag; Update shows or hides the line on its next run.
    /// </summary>
    public void SetRenderer(bool rendererBool)
    {
        this.rendererBool = rendererBool;
    }
    
    public bool dontRenderLine;
    public Coroutine VRCheckingForObject;

    public void CheckForObject(Vector3 posi, Vector3 richtung, MarkingMode mode)
    {
        if (mouseHoversUI)
            return;
        // Any exception in this block is discarded, so a missing component ends the call without a
        // message.
        try
        {
            RaycastHit hit;

            if (Physics.Raycast(posi, richtung, out hit, 20f, hitLayers))
            {
                // game is updated on every hit before any mode check, even when the radial menu
                // makes the method return.
                game = hit.transform.gameObject;
                if (radialMenueEnabled) //leave without updating laserpointer
                {
                    return;
                }
                switch (RENDABEXTriggerRadial.Instance.currentMode)
                {
                    case RENDABEXRadialElementFunktion.highlight:
                        break;

                    // In laser-pointer mode the line runs from the given origin to the hit point
                    // while the radial menu's startStop flag is set, and is hidden otherwise.
                    case RENDABEXRadialElementFunktion.laserPointer:
                        if (CSGVRInteraction_RadialMenu.instance.startStop)
                        {
                            if (tubeRenderer != null)
                            {
                                if (tubeRenderer.enabled == false)
                                    tubeRenderer.enabled = true;
                            }
                            LaserEnd = (headTransform.position + headTransform.forward * 20.0f);
                            LaserEnd = hit.point;
                            if (tubeRenderer != null)
                            {
                                tubeRenderer.SetPosition(0, posi);
                                tubeRenderer.SetPosition(1, LaserEnd);
                            }
                        }
                        else
                        {
                            if (tubeRenderer != null)
                            {
                                tubeRenderer.enabled = false;
                            }
                        }
                        break;

                    // Information mode acts only on objects carrying AssimpMetadataCollection, and
                    // not while a scrollbar drag is active.
                    case RENDABEXRadialElementFunktion.information:
                        //check if hitted object is a model
                        if (!game.GetComponent<AssimpMetadataCollection>())
                        {
                            return;
                        }

                        if (interactedWithUI)
                        {
                            return;
                        }

                        // The previous preview reverts to its original colour unless it is the
                        // same object or carries the hightlighted tag. The new object is
                        // highlighted and the canvas moves to the hit point.
                        if (mode == MarkingMode.Preview)
                        {
                            //CHECK if Preview or fix Highlight and reset Highlights
                            if (lastPreviewedHighlight != null && (lastPreviewedHighlight != game) && lastPreviewedHighlight.tag != "hightlighted")  //check if Markingmode = Preview Object
                            {
                                //Update last known to reset Collor/HighlightsState
                                lastPreviewedHighlight.transform.root.GetComponent<RENDABEXSpawnedObjectStates>().SetColorToOriginRecursive(lastPreviewedHighlight);
                            }
                            //Set Highlight on new GameObj
                            game.transform.root.GetComponent<RENDABEXSpawnedObjectStates>().SetColorToHighlight(game);
                            lastPreviewedHighlight = game;

                            UpdateInformationCanvas(hit);
                        }
                        else if (mode == MarkingMode.Set)
                        {
                            if (lastPreviewedHighlight != null && !RENDABEXHighligthStructs.instance.localListe.Contains(game.name))
                            {
                                //Update last known to reset Collor/HighlightsState
                                lastPreviewedHighlight.transform.root.GetComponent<RENDABEXSpawnedObjectStates>().SetColorToOriginRecursive(lastPreviewedHighlight);
                            }

                            if (RENDABEXUserRightsManager.Instance.Presenter)
                            {
                                SetGameTag(hit.transform.gameObject, hit.point);           //Presenter only can mark the Object by Server/Network else mark Object locally
                            }
                            else if (!RENDABEXHighligthStructs.instance.localListe.Contains(game.name))
                            {
                                //Reset Highlight to Color before Set Mark
                                if (lastLocalHighlight != null)
                                {
                                    lastLocalHighlight.transform.root.GetComponent<RENDABEXSpawnedObjectStates>().SetColorToOriginRecursive(lastLocalHighlight);
                                    if (game != lastLocalHighlight)
                                    {
                                        UpdateMarker(game, true, true);
                                        UpdateInformationCanvas(hit);
                                    }
                                    else
                                    {
                                        if (lastInformationCanvas)
                                            Destroy(lastInformationCanvas);
                                        lastLocalHighlight = null;
                                    }
                                }
                                else
                                {
                                    UpdateMarker(game, true, true);
                                    UpdateInformationCanvas(hit);
                                }

                            }
                        }
                        break;

                    default:
                        break;
                }

            }
        }
        catch
        {

        }
    }
    /// <summary>
    /// An existing canvas is kept only if it is already parented to the hit object; otherwise it is
    /// destroyed and a new one is instantiated under that object. The upward offset uses the
    /// matching axis of the canvas's world scale for each component.
    /// </summary>
    public void UpdateInformationCanvas(RaycastHit hit)
    {
        if(lastInformationCanvas != null)
        {
            if(lastInformationCanvas.transform.parent != hit.transform)
            {
                lastInformationCanvas.transform.SetParent(hit.transform);
                Destroy(lastInformationCanvas);
                lastInformationCanvas = null;
            }
        }
        if (lastInformationCanvas == null)
        {
            lastInformationCanvas = Instantiate(informationTable, hit.transform);
            lastInformationCanvas.layer = LayerMask.NameToLayer("UI");
            var can = lastInformationCanvas.GetComponent<Canvas>();
            can.renderMode = RenderMode.WorldSpace;
            can.sortingLayerID = 1;
            can.sortingOrder = 1;
            if (!UnityEngine.XR.XRSettings.enabled)
            {
                can.worldCamera = Camera.main;
            }
        }
        lastInformationCanvas.transform.rotation = this.gameObject.transform.rotation;
        Vector3 v;
        v = hit.point + new Vector3(lastInformationCanvas.transform.up.x * lastInformationCanvas.transform.lossyScale.x * 0.3f, lastInformationCanvas.transform.up.y * lastInformationCanvas.transform.lossyScale.y * 0.3f, lastInformationCanvas.transform.up.z * lastInformationCanvas.transform.lossyScale.z * 0.3f);
        lastInformationCanvas.transform.position = v;
    }
    /// <summary>
    /// Positions the three-point line toward any hit, without a layer mask. The line is shown only
    /// while game carries the hightlighted tag. A null game or unallocated buffer ends the call
    /// through the empty catch.
    /// </summary>
    public void TogglePfeil(Vector3 posi, Vector3 richtung)
    {
        try
        {
            if (Physics.Raycast(posi, richtung, out RaycastHit hit, 20.0f))
            {
                SetLineRenPosition(posi, hit.point);
            }

            //IF TAG is marked, 
            if (game.tag == "hightlighted")
            {
                SetRenderer(true);
            }
            else
            {
                SetRenderer(false);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Runs on the server. An entry with a null Name is replaced by one carrying only the given
    /// name.
    /// </summary>
    [Command]
    private void Cmd_UpdateList(string game, bool hightlightState, hightlightedObj hightlightedObj)
    {
        highligthManager = RENDABEXHighligthStructs.instance;
        
        hightlightedObj hightlightedObj2;
        if (hightlightedObj.Name != null)
        {
            hightlightedObj2 = hightlightedObj;
        }
        else
        {
            hightlightedObj2 = new hightlightedObj { Name = game };
        }



        try
        {
            // Marking first clears the list, so afterwards the shared list holds exactly this one
            // entry.
            if (hightlightState == true)
            {
                if (highligthManager.markedObjects.Count > 0)
                {
                    highligthManager.markedObjects.Clear();
                }
                if (!highligthManager.markedObjects.Any(n => n.Name == game))
                {
                    highligthManager.markedObjects.Add(hightlightedObj2);
                }
            }
            else
            {
                // Unmarking removes the first entry with this name. If none exists, FindIndex
                // returns -1, RemoveAt throws, and the error is only logged.
                int index = highligthManager.markedObjects.FindIndex(n => n.Name == game);
                highligthManager.markedObjects.RemoveAt(index);

            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log("Error at LineRenderer Update List: " + e.Message);
        }
    }


    /// <summary>
    /// Toggles the object's mark. If Contains finds checkInList in the shared marked list, the
    /// object is untagged and an unmark is sent; otherwise it is tagged hightlighted and a mark is
    /// sent.
    /// </summary>
    public void SetGameTag(GameObject game)
    {
        if (game == null) return;

        this.game = game;
        bool markingMode = true;

        checkInList.Name = this.game.name;

        bool isMarked = RENDABEXHighligthStructs.instance.markedObjects.Contains(checkInList);
        if (!isMarked)
        {
            this.game.tag = "hightlighted";

        }
        else
        {
            this.game.tag = "Untagged";
            markingMode = false;
        }
        SetGameObjectState(this.game, markingMode, checkInList);
    }
    /// <summary>
    /// One value reused by both SetGameTag overloads; Name is overwritten on every call.
    /// </summary>
    hightlightedObj checkInList;

    /// <summary>
    /// Same toggle as the other overload, but it stores the hit point and showInfo in the entry and
    /// checks membership by name only.
    /// </summary>
    public void SetGameTag(GameObject game, Vector3 posi)
    {
        if (game == null) return;

        this.game = game;
        bool markingMode = true;
        checkInList.Name = this.game.name;
        checkInList.showInfo = true;
        checkInList.hitX = posi.x;
        checkInList.hitY = posi.y;
        checkInList.hitZ = posi.z;

        bool isMarked = RENDABEXHighligthStructs.instance.markedObjects.Any(n => n.Name == checkInList.Name);
        if (!isMarked)
        {
            this.game.tag = "hightlighted";

        }
        else
        {
            this.game.tag = "Untagged";
            markingMode = false;
        }
        SetGameObjectState(this.game, markingMode, checkInList);
    }
    public bool interactedWithUI;

    /// <summary>
    /// Records the object and its root, then sends the new state and entry to the server.
    /// </summary>
    private void SetGameObjectState(GameObject gameObj, bool highlightState, hightlightedObj hightlightedObj)
    {
        this.game = gameObj;

        this.rootGame = this.game.transform.root.gameObject;

        if (highlightState == true)
        {
            Cmd_UpdateList(gameObj.name, true, hightlightedObj);
        }
        else
        {
            Cmd_UpdateList(gameObj.name, false, hightlightedObj);
        }
    }

    /// <summary>
    /// Every unsubscribe is guarded because the singletons or the manager may already be gone when
    /// this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (RENDABEXTriggerRadial.Instance != null)
        {
            RENDABEXTriggerRadial.Instance.OnCurrentModeChanged -= onModeChanged;
        }
        if (RENDABEXSingleton<RENDABEXCharacterEvents>.Instance != null)
        {
            RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onChangeCharColor -= ChangeLaserColor;
        }
        if (RENDABEXSingleton<RENDABEX_RadialEvents>.Instance != null)
        {
            RENDABEXSingleton<RENDABEX_RadialEvents>.Instance.onRadialManueClose -= RadialMenueCloses;
        }
        if (highligthManager != null)
        {
            highligthManager.OnHighligthManager_Mark -= UpdateMarker;
            highligthManager.OnHighligthInfoManager_Mark -= UpdateMarker;

        }
        if (highligthManager != null)
        {
            highligthManager.OnGetMarketList -= GetMarkedList;
        }
    }


}
