/*
 * Draws a player's laser line with a Unity LineRenderer and, for the local player, turns the
 * screen centre into a pointer for world-space UI and for marking model parts. Each frame Update
 * raycasts the EventSystem from the screen centre to hover, click and drag buttons and scrollbars,
 * then places the line from the head or from the synced posi and ori. CheckForObject, reached
 * directly or through the VR event, uses the radial menu mode to decide whether to aim the line or
 * to preview, mark and unmark objects. Presenters toggle the server-side mark through
 * Cmd_UpdateList, while other users keep a local highlight in lastLocalHighlight. Subscriptions
 * made in Start and OnStartClient for the local player are removed in OnDestroy. The fields game,
 * lastLocalHighlight and lastPreviewedHighlight carry the selection between these calls.
 */
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.UI.Common;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.Trilib.Helper;
using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Network.Player
{
    /// <summary>
    /// One copy runs per player on every client; isLocalPlayer splits the owner's input and marking
    /// work from remote copies, which mostly draw the line.
    /// </summary>
    public class RENDABEXLineRenderer : NetworkBehaviour
    {
        [SerializeField] private LineRenderer tubeRenderer;

        public LineRenderer TubeRenderer
        {
            get => tubeRenderer;
        }

        /// <summary>
        /// Offset used by SetLineRenPosition; only its y is ever written, so it stays (0, 0.2, 0).
        /// </summary>
        private Vector3 move = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// Looked up through GetComponent on every read, so a RENDABEXPlayerController must sit on
        /// the same object whenever the line is placed from the head.
        /// </summary>
        private Transform headTransform
        {
            get => GetComponent<RENDABEXPlayerController>().GetHeadTransform();
        }

        [SerializeField]
        private Color hightlightFarbe;

        [SerializeField]
        private GameObject informationTable;

        [SerializeField] 
        private LayerMask MarkObejectsLayer;

        /// <summary>
        /// World point under the screen centre at the drag's start distance, kept from the previous
        /// drag frame; the change in its y drives the scrollbar value.
        /// </summary>
        private Vector3 scrollbarPosition;
        private Vector3 camPosition;

        /// <summary>
        /// Hovered buttons and scroll handles tracked by Update; while it holds entries,
        /// mouseHoversUI is not cleared and CheckForObject ignores clicks.
        /// </summary>
        private List<GameObject> FokusedUIElements = new List<GameObject>();
        /// <summary>
        /// Refilled every frame by EventSystem.RaycastAll from the screen centre and read by all
        /// the UI checks that follow.
        /// </summary>
        private List<RaycastResult> RayResults = new List<RaycastResult>();

        /// <summary>
        /// Three-point buffer for SetLineRenPosition, allocated only in Start and only for the
        /// local player.
        /// </summary>
        private Vector3[] positions;

        /// <summary>
        /// Last object hit by CheckForObject or passed to SetGameTag; onModeChanged, UpdateMarker,
        /// TogglePfeil and the button click listener act on whatever it holds when they run.
        /// </summary>
        private GameObject game;

        private GameObject lastInformationCanvas;

        /// <summary>
        /// The object a non-presenter has selected in Info mode; UpdateMarker untags it, and a
        /// second Final click on the same object unselects it.
        /// </summary>
        private GameObject lastLocalHighlight;
        /// <summary>
        /// Object last coloured by a Preview pass, kept so the next preview or the Final click can
        /// restore its colours.
        /// </summary>
        private GameObject lastPreviewedHighlight;

        private Transform cameraTransform;

        private GameObject rootGame;

        private Stack<GameObject> highlighthistory = new Stack<GameObject>();

        /// <summary>
        /// Far end of the line, rewritten each time the line is placed: the hit point, or 20 units
        /// along the aim when nothing is hit.
        /// </summary>
        private Vector3 LaserEnd;

        /// <summary>
        /// Read by Update to show or hide the line; set through SetRenderer and cleared by
        /// updateCustomPosi when the synced customPosition turns false.
        /// </summary>
        public bool rendererBool
        {
            get;
            set;
        }

        public bool pfeilPositionieren;

        /// <summary>
        /// Mirror SyncVar hooks copy the incoming value into the field; Update reads posi and ori
        /// in its customPosition branch.
        /// </summary>
        private void updateOri(Vector3 oldV, Vector3 newV)
        {
            ori = newV;
        }

        private void updatePosi(Vector3 oldV, Vector3 newV)
        {
            posi = newV;
        }

        /// <summary>
        /// When customPosition changes to false, the line is also hidden on this client until
        /// SetRenderer(true) is called again; a change to true leaves rendererBool as it is.
        /// </summary>
        private void updateCustomPosi(bool oldV, bool newV)
        {
            customPosition = newV;
            if (!newV)
            {
                rendererBool = false;
            }
        }

        /// <summary>
        /// The local player allocates positions, caches the main camera and subscribes to tool and
        /// character events. Remote copies instead widen their line eightfold with an equal end
        /// width, so a start width of 0.01 becomes 0.08 at both ends. pointerData is built for
        /// every copy.
        /// </summary>
        private void Start()
        {
            if (isLocalPlayer)
            {
                camPosition = new Vector3();
                positions = new Vector3[3];
                // The line starts hidden until SetRenderer(true) is called.
                SetRenderer(false);
                cameraTransform = UnityEngine.Camera.main.transform;

                // Turning either tool on or off runs the same handler, which acts only when the
                // radial menu is outside Info mode.
                RENDABEXToolEvents.OnActivLaserpointer += onModeChanged;
                RENDABEXToolEvents.OnActivSelectTool += onModeChanged;

                RENDABEXToolEvents.OnInactivLaserpointer += onModeChanged;
                RENDABEXToolEvents.OnInactivSelectTool += onModeChanged;

                RENDABEXCharacterEvents.OnChangeCharColor += ChangeLaserColor;
                RENDABEXCharacterEvents.onVRCheckForObject += VRCheckForObject;
            }
            else
            {
                tubeRenderer.startWidth *= 8;
                tubeRenderer.endWidth = tubeRenderer.startWidth;
            }

            // Pointer data for the EventSystem raycasts in Update; its position is moved to the
            // screen centre every frame.
            pointerData = new PointerEventData(EventSystem.current);
        }

        /// <summary>
        /// Leaving Info mode clears Info state in this order: destroy the info canvas, then unmark
        /// the local highlight through UpdateMarker, which also clears the info target. For a
        /// presenter it then sends an unmark for game, so the server list drops that name.
        /// </summary>
        private void onModeChanged()
        {
            if (RENDABEXRadialMenuManager.Instance.currentMode != RENDABEXRadialElementFunktion.Info)
            {
                if (lastInformationCanvas != null)
                {
                    Destroy(lastInformationCanvas);
                }

                if (lastLocalHighlight != null)
                {
                    UpdateMarker(lastLocalHighlight, false, true);
                }

                lastInformationCanvas = null;

                // Instance is checked for null, so this path is skipped while no rights manager
                // exists.
                if (RENDABEXUserRightsManager.Instance != null && RENDABEXUserRightsManager.Instance.Presenter)
                {
                    if (game != null)
                    {
                        // checkInList is shared state and only Name is set here, so fields left by
                        // an earlier two-argument SetGameTag travel with this command.
                        checkInList.Name = game.name;
                        SetGameObjectState(game, false, checkInList);
                    }
                }
            }
        }

        private Color lineColor;

        /// <summary>
        /// Channels are used as given, with full alpha. The local line keeps the player colour for
        /// 90% of its length, blends to white over the last 10%, and fades from 0.9 alpha to 0.2
        /// over the last 5%. Remote lines keep one colour and 0.9 alpha from end to end.
        /// </summary>
        public void ChangeLaserColor(float r, float g, float b)
        {
            lineColor = new Color(r, g, b, 1f);

            Gradient gradient = new Gradient();
            if (isLocalPlayer)
            {
                gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(lineColor, 0f), new GradientColorKey(lineColor, 0.9f), new GradientColorKey(Color.white, 1f) },
                new GradientAlphaKey[] { new GradientAlphaKey(0.9f, 0f), new GradientAlphaKey(0.9f, 0.1f), new GradientAlphaKey(0.9f, 0.95f), new GradientAlphaKey(0.2f, 1f) }
                );
            }
            else
            {
                gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(lineColor, 0f), new GradientColorKey(lineColor, 1f) },
                new GradientAlphaKey[] { new GradientAlphaKey(0.9f, 0f), new GradientAlphaKey(0.9f, 0.1f), new GradientAlphaKey(0.9f, 0.95f), new GradientAlphaKey(0.9f, 1f) }
                );
            }

            tubeRenderer.colorGradient = gradient;
        }

        /// <summary>
        /// Highlight events are hooked only for the local player. Each of the two mark events gets
        /// the UpdateMarker overload whose parameters match its delegate type. An exception during
        /// subscription is logged and not rethrown.
        /// </summary>
        public override void OnStartClient()
        {
            base.OnStartClient();
            try
            {
                if (isLocalPlayer)
                {
                    RENDABEXHighligthStructsEvents.OnHighligthManager_Mark += UpdateMarker;
                    RENDABEXHighligthStructsEvents.OnHighligthInfoManager_Mark += UpdateMarker;
                    RENDABEXHighligthStructsEvents.OnGetMarkedList += GetMarkedList;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at LineRenderer : " + e.Message);
            }
        }

        // get all markedobjects form RENDABEXHighlighthStructsManager
        private void GetMarkedList()
        {
            // Uses the meeting ID from the network manager singleton on this client; if no manager
            // is found, nothing happens.
            if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager))
            {
                var list = manager.localListe;
                // An empty local list means nothing is marked, so every object tagged
                // RENDABEXModel resets its states. Any exception from that sweep is logged, and
                // the method returns either way.
                if (list.Count == 0)
                {
                    try
                    {
                        var models = GameObject.FindGameObjectsWithTag("RENDABEXModel");
                        foreach (var model in models)
                        {
                            model?.GetComponent<ISpawnedObjectStates>()?.ResetAll();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Could not reset all stuff : {e.Message}");
                    }

                    return;
                }

                // Each name gets its own coroutine, because the named object may not be in the
                // scene yet.
                foreach (string item in list)
                {
                    StartCoroutine(MarkerUpdate(item));
                }
            }
        }

        // reload game to get Highlight (wait for 2 sek and check again)
        private IEnumerator MarkerUpdate(string game)
        {
            // GameObject.Find matches by name among active objects only. While the object is
            // missing, the coroutine waits 2 seconds and starts a fresh copy of itself, so it
            // keeps retrying without limit until the object appears or this component is
            // destroyed.
            GameObject obj = GameObject.Find(game);
            if (obj == null)
            {
                yield return new WaitForSeconds(2);
                StartCoroutine(MarkerUpdate(game));
            }
            else
            {
                // Marking state lives on the root's ISpawnedObjectStates, which is given the named
                // child; roots without that component are skipped.
                if (obj.transform.root.GetComponent<ISpawnedObjectStates>() != null)
                {
                    obj.transform.root.GetComponent<ISpawnedObjectStates>().SetState(true, obj);
                }
            }
        }

        /// <summary>
        /// With local set, the object loses its tag, which keeps TogglePfeil from showing the line
        /// for it, and becomes lastLocalHighlight, even when null. A null object clears everything:
        /// either the root of game resets all states, or, when game is null, each root behind a
        /// name in the manager's local list resets. A non-null object gets its state set to
        /// markOrNot on its root.
        /// </summary>
        private void UpdateMarker(GameObject gameObj, bool markOrNot, bool local)
        {
            if (local)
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
                    game.transform.root?.GetComponent<ISpawnedObjectStates>().ResetAll();
                }
                else
                {
                    if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID,
                        out var manager))
                    {
                        foreach (string local_game in manager.localListe)
                        {
                            GameObject.Find(local_game)?.transform.root?.GetComponent<ISpawnedObjectStates>().ResetAll();
                        }
                    }
                }
            }
            else
            {
                gameObj.transform.root.GetComponent<ISpawnedObjectStates>().SetState(markOrNot, gameObj);
            }

            // An unmark also clears the info target and destroys any info canvas.
            if (!markOrNot)
            {
                RENDABEXCharacterEvents.InfoToolHitGameObject(null);
                if (lastInformationCanvas != null)
                {
                    Destroy(lastInformationCanvas);
                    lastInformationCanvas = null;
                }
            }
        }

        /// <summary>
        /// State handling matches the three-argument overload. Here the info target follows
        /// markOrNot: the marked object on mark, null on unmark. Handler exceptions are logged
        /// rather than passed on, and the info canvas is left in place.
        /// </summary>
        private void UpdateMarker(GameObject gameObj, Vector3 hitPosi, bool markOrNot, bool local)
        {
            if (local)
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
                    game.transform.root?.GetComponent<ISpawnedObjectStates>().ResetAll();
                }
                else
                {
                    if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID,
                            out var manager))
                    {
                        foreach (string local_game in manager.localListe)
                        {
                            GameObject.Find(local_game)?.transform.root?.GetComponent<ISpawnedObjectStates>().ResetAll();
                        }
                    }
                }
            }
            else
            {
                gameObj.transform.root.GetComponent<ISpawnedObjectStates>().SetState(markOrNot, gameObj);
            }

            if (markOrNot)
            {
                try
                {
                    RENDABEXCharacterEvents.InfoToolHitGameObject(gameObj);
                }
                catch (Exception e)
                {
                    Debug.LogError("error at run Info Dialog: " + e.Message);
                }
            }
            else
            {
                try
                {
                    RENDABEXCharacterEvents.InfoToolHitGameObject(null);
                }
                catch (Exception e)
                {
                    Debug.LogError("error at run Info Dialog: " + e.Message);
                }
            }
        }

        /// <summary>
        /// On VR this returns at once, so neither the screen-centre UI pointer nor the line
        /// placement below runs there. On desktop, the local player handles UI under the screen
        /// centre first, then every copy shows, places or hides the line according to rendererBool.
        /// </summary>
        private void Update()
        {
            if (RENDABEXPlatformHelper.IsVR)
            {
                return;
            }

            if (isLocalPlayer)
            {
                // Integer division: a 1920×1080 screen gives (960, 540), and an odd width of 1921
                // still gives 960.
                screenCenter.x = UnityEngine.Screen.width / 2;
                screenCenter.y = UnityEngine.Screen.height / 2;

                pointerData.position = screenCenter;
                // RaycastAll clears RayResults before adding hits and sorts them, so the list
                // holds only this frame's results.
                EventSystem.current.RaycastAll(pointerData, RayResults);

                //Get only UI Elements which hoover pointer
                for (int i = 0; i < FokusedUIElements.Count; i++)
                {
                    UI_Ele = FokusedUIElements[i];
                    if (!RayResults.Any(j => j.module.gameObject == UI_Ele))
                    {
                        FokusedUIElements.Remove(UI_Ele);
                    }
                }

                // Once no tracked element remains, CheckForObject may act again; the block below
                // sets the flag back to true whenever anything is hit.
                if (FokusedUIElements.Count == 0)
                {
                    mouseHoversUI = false;
                }

                // An element entered earlier that is no longer under the centre gets OnPointerExit
                // and is forgotten; this step needs a Selectable component on it.
                if (mouseOverMe != null && !RayResults.Any(gob => gob.gameObject == mouseOverMe))
                {
                    mouseOverMe.GetComponent<Selectable>().OnPointerExit(pointerData);
                    mouseOverMe = null;
                }

                //check if raycast hits UI elements: 
                if (RayResults.Count > 0)
                {
                    // Any UI hit counts as hovering, even one the loop then skips.
                    mouseHoversUI = true;
                    for (int i = 0; i < RayResults.Count; i++)
                    {
                        current_res = RayResults[i];

                        //Check for Interactionpanel which is set in front of user
                        if(current_res.gameObject.transform.root.GetComponent<i4MEETING.Player.Common.InteractionCanvas>())
                        {
                            continue;
                        }
                        else
                        {
                            // A hit under a root whose Canvas is not in world space ends Update
                            // for this frame, so no later hover, click or line placement runs.
                            if (current_res.gameObject.transform.root.GetComponentInChildren<Canvas>() && current_res.gameObject.transform.root.GetComponentInChildren<Canvas>().renderMode != RenderMode.WorldSpace)
                            {
                                return;
                            }
                        }
                        
                        //Button
                        if (current_res.gameObject.GetComponent<Button>())
                        {
                            // OnPointerEnter is sent every frame while the button is under the
                            // centre, and onClick fires on left mouse release, so a click
                            // completes on release rather than on press.
                            SetUpRENDABEXButton(current_res.gameObject);
                            button = current_res.gameObject.GetComponent<Button>();
                            button.OnPointerEnter(pointerData);

                            mouseOverMe = button.gameObject;

                            if (Input.GetMouseButtonUp(0))
                            {
                                button.onClick.Invoke();
                            }
                        }

                        //Scrollbars
                        else if (current_res.gameObject.GetComponent<RENDABEXScrollHandle>())
                        {
                            scrollbar = current_res.gameObject.GetComponent<RENDABEXScrollHandle>().scrollBar;

                            scrollbar.OnPointerEnter(pointerData);
                            mouseOverMe = current_res.gameObject;

                            if (!FokusedUIElements.Any(item => item.gameObject == current_res.gameObject))
                            {
                                FokusedUIElements.Add(current_res.gameObject);
                            }

                            // Pressing on a handle starts a drag. The hit's screen point, with the
                            // hit distance as z, is stored, its world point becomes the drag
                            // reference, and the gain is set to 2.
                            if (Input.GetMouseButtonDown(0))
                            {
                                interactedWithUI = true;
                                screenPositionDistance.x = current_res.screenPosition.x;
                                screenPositionDistance.y = current_res.screenPosition.y;
                                screenPositionDistance.z = current_res.distance;
                                scrollbarPosition = UnityEngine.Camera.main.ScreenToWorldPoint(screenPositionDistance);
                                scrollbarScaling = 2.0f;
                            }
                        }

                        //Other UI Elements
                        else if (current_res.gameObject.GetComponent<Selectable>())
                        {
                            mouseHoversUI = true;
                        }
                    }
                }
                

                //Scrollbar Interaction
                if (scrollbar != null && interactedWithUI)
                {
                    // While the button is held, the value moves by the change in world y of the
                    // stored screen point at the fixed drag distance, times scrollbarScaling. The
                    // screen point stays fixed, so only camera movement changes it: if turning the
                    // camera raises that point by 0.05, the value grows by 0.1.
                    if (Input.GetMouseButton(0))
                    {
                        scrollbar.value +=
                                (
                                    UnityEngine.Camera.main.ScreenToWorldPoint(screenPositionDistance).y -
                                    scrollbarPosition.y
                                ) * scrollbarScaling;

                        scrollbarPosition =
                            UnityEngine.Camera.main.ScreenToWorldPoint(screenPositionDistance);
                    }

                    // Release ends the drag and forgets the scrollbar; interactedWithUI goes
                    // false, so Info marking can run again.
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

                // Without customPosition the line follows this player's head. Its start is offset
                // 0.1 right and 0.1 down for the local player, and 0.2 forward and 0.1 up for
                // remote copies.
                Vector3 moveDown = Vector3.zero;
                if (!customPosition)
                {
                    if(isLocalPlayer)
                    {
                        moveDown = (headTransform.right * 0.1f) - (headTransform.up * 0.1f);
                    }
                    else
                    {
                        moveDown = (headTransform.forward * 0.2f) + (headTransform.up * 0.1f);
                    }

                    // The end defaults to 20 units ahead, matching the ray length, and moves in to
                    // the hit point when something on hitLayers is closer.
                    LaserEnd = headTransform.position + headTransform.forward * 20;
                    if (UnityEngine.Physics.Raycast(headTransform.position, headTransform.forward, out var hit, 20f, hitLayers))
                    {
                        Vector3 hitposi = hit.point;
                        LaserEnd = hit.point;
                    }

                    if (tubeRenderer != null)
                    {
                        tubeRenderer.SetPosition(0, headTransform.position + moveDown);
                        // The end is pulled 0.02 back toward the head, so a hit 5 units ahead ends
                        // the line at 4.98.
                        tubeRenderer.SetPosition(1, LaserEnd - (headTransform.forward * 0.02f));
                    }
                }
                else
                {
                    // With customPosition the line uses the synced posi and ori. The fallback end
                    // is posi plus ori times 20, which matches the 20-unit ray only when ori has
                    // length 1; this end is not pulled back.
                    LaserEnd = (ori * 20) + posi;
                    if (UnityEngine.Physics.Raycast(posi, ori, out var hit, 20f, hitLayers))
                    {
                        Vector3 hitposi = hit.point;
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

        /// <summary>
        /// Screen x and y of the scroll handle hit plus its distance as z, the form
        /// ScreenToWorldPoint expects.
        /// </summary>
        private Vector3 screenPositionDistance;
        private PointerEventData pointerData;
        private Vector2 screenCenter;

        /// <summary>
        /// Layers for the laser and marking raycasts; TogglePfeil casts without this mask.
        /// </summary>
        [SerializeField]
        private LayerMask hitLayers;
        private RENDABEXButton rendabexButton;
        private Button button;

        #region CanvasInteract

        //SetUp Buttons:
        public void SetUpRENDABEXButton(GameObject game)
        {
            // Plain Buttons without RENDABEXButton are left alone. A RENDABEXButton is tracked as
            // hovered, and on its first setup only it gets its delete target, the button's
            // grandparent, and one click listener; init stops later frames from adding the
            // listener again.
            if (game.GetComponent<RENDABEXButton>())
            {
                rendabexButton = game.GetComponent<RENDABEXButton>();

                if (!FokusedUIElements.Any(item => item.gameObject == game))
                {
                    FokusedUIElements.Add(game);
                }

                if (!rendabexButton.init)
                {
                    rendabexButton.deleteMe = game.transform.parent.parent.gameObject;

                    // The listener reads this.game at click time, so it acts on the object last
                    // hit then. For a non-presenter whose own highlight is that object, and which
                    // the manager does not list, colours are restored and the selection is
                    // cleared. For a presenter, a listed object has its mark toggled through
                    // SetGameTag. DeleteMe runs whether or not the manager is found.
                    rendabexButton.onClick.AddListener(() =>
                    {
                        if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager))
                        {
                            if (!RENDABEXUserRightsManager.Instance.Presenter)
                            {
                                if (lastLocalHighlight == this.game && !manager.localListe.Contains(lastLocalHighlight.name))
                                {
                                    this.game.transform.root.GetComponent<ISpawnedObjectStates>().SetColorToOriginRecursive(this.game);
                                    lastLocalHighlight = null;
                                }
                            }
                            else
                            {
                                if (manager.localListe.Contains(this.game.name))
                                {
                                    SetGameTag(this.game);
                                }
                            }
                        }

                        rendabexButton.DeleteMe();
                    });
                    rendabexButton.init = true;
                }
            }
        }
        #endregion CanvasInteract

        /// <summary>
        /// Fills the first slot with the start lowered by 0.2 and the second with the target, and
        /// the third takes move as it is. positions must exist already, and Start creates it only
        /// for the local player.
        /// </summary>
        private void SetLineRenPosition(Vector3 posiFrom, Vector3 posiTo)
        {
            move.y = 0.2f;

            positions[0] = posiFrom - move;
            positions[1] = posiTo;
            positions[2] = move;

            tubeRenderer.SetPositions(positions);
        }

        /// <summary>
        /// The visible line changes only when the next Update reads this flag.
        /// </summary>
        public void SetRenderer(bool rendererBool)
        {
            this.rendererBool = rendererBool;
        }

        /// <summary>
        /// Does nothing while the pointer is over tracked UI; otherwise it casts up to 20 units on
        /// hitLayers. A hit is stored in game before the radial menu check, so game changes even
        /// while the menu is open. Exceptions anywhere inside are logged, not thrown.
        /// </summary>
        public void CheckForObject(Vector3 posi, Vector3 richtung, MarkingMode mode)
        {
            if (mouseHoversUI)
            {
                return;
            }
            try
            {
                if (UnityEngine.Physics.Raycast(posi, richtung, out var hit, 20f, hitLayers))
                {
                    game = hit.transform.gameObject;

                    if (radialMenueEnabled)
                    {
                        return;
                    }
                    
                    // Only these two modes act; in any other mode a hit just updates game.
                    switch (RENDABEXRadialMenuManager.Instance.currentMode)
                    {
                        case RENDABEXRadialElementFunktion.WeaponRaySelectPointer:
                            // Pointer mode draws the line itself from posi to the hit point, apart
                            // from Update's placement.
                            if (tubeRenderer != null && (tubeRenderer.enabled == false))
                            {
                                tubeRenderer.enabled = true;
                            }

                            LaserEnd = (headTransform.position + headTransform.forward * 20);
                            Vector3 hitposi = hit.point;
                            LaserEnd = hit.point;

                            if (tubeRenderer != null)
                            {
                                tubeRenderer.SetPosition(0, posi);
                                tubeRenderer.SetPosition(1, LaserEnd);
                            }
                            break;
                        case RENDABEXRadialElementFunktion.Info:
                            //check if object has Triangle data
                            if (RENDABEXTriLibHelper.MetaDataAsDictionaryFromGameObject(game).Count == 0)
                            {
                                return;
                            }
                            //if user interacted with element, break and not update maker/init informationCanvas
                            if (interactedWithUI)
                            {
                                return;
                            }
                            //Preview Marking Mode
                            if (mode == MarkingMode.Preview)
                            {
                                // Preview restores the previous preview's colours unless it is the
                                // same object or carries the highlighted tag, then colours the new
                                // object and sends it to the info handler. Nothing is sent to the
                                // server.
                                if (lastPreviewedHighlight != null && lastPreviewedHighlight != game && lastPreviewedHighlight.tag != ("hightlighted"))
                                {
                                    lastPreviewedHighlight.transform.root.GetComponent<ISpawnedObjectStates>().SetColorToOriginRecursive(lastPreviewedHighlight);
                                }

                                game.transform.root.GetComponent<ISpawnedObjectStates>().SetColorToHighlight(game);
                                lastPreviewedHighlight = game;
                                UpdateInformationCanvas(hit);
                            }
                            //Final Marking Mode                            
                            else if (mode == MarkingMode.Final)
                            {
                                Debug.Log("MarkingMode Final");
                                // Final first restores the last preview's colours, unless the
                                // clicked object is already in the manager's local list;
                                // lastPreviewedHighlight itself keeps its value.
                                if (lastPreviewedHighlight != null)
                                {
                                    Debug.Log("Reset Last preview Highlight!");
                                    if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager))
                                    {
                                        Debug.Log("found HighlightManager and check if it is not in list");
                                        if (!manager.localListe.Contains(game.name))
                                        {
                                            Debug.Log("SetColorToOriginRecursive : " + lastPreviewedHighlight.name);
                                            lastPreviewedHighlight.transform.root.GetComponent<ISpawnedObjectStates>().SetColorToOriginRecursive(lastPreviewedHighlight);
                                        }
                                    }
                                }

                                //Presenter Path
                                if (RENDABEXUserRightsManager.Instance.Presenter)
                                {
                                    Debug.Log("Presenter! - set Gametag");
                                    // SetGameTag chooses mark or unmark from whether the name is
                                    // already in markedObjects, and records the hit point.
                                    SetGameTag(hit.transform.gameObject, hit.point);
                                }

                                //Normaler User Path
                                else
                                {
                                    Debug.Log("Not Presenter!");

                                    Debug.Log("Try to find highlight manager for meetingID : " + RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
                                    if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager))
                                    {
                                        Debug.Log("Get HighlightManager");
                                        // A non-presenter leaves listed objects alone. For others,
                                        // clicking the current selection again unselects it, and
                                        // clicking a different object restores the old one's
                                        // colours and selects the new one.
                                        if (manager.localListe.Contains(game.name))
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            Debug.Log("Is not in localList");
                                            //Update Last Local Highlight
                                            if (lastLocalHighlight != null)
                                            {
                                                Debug.Log("Last Local Highlight is not null");
                                                // Colours are restored before either branch, so the
                                                // unselect path has no colour work left.
                                                lastLocalHighlight.transform.root.GetComponent<ISpawnedObjectStates>().SetColorToOriginRecursive(lastLocalHighlight);

                                                if (game != lastLocalHighlight)
                                                {
                                                    Debug.Log("Update Maker");
                                                    UpdateMarker(game, true, true);
                                                    UpdateInformationCanvas(hit);
                                                }
                                                else
                                                {
                                                    Debug.Log("Unselect!");
                                                    UnselectObject();
                                                }                                                
                                            }                                            
                                            //Update New Local Highlight
                                            else
                                            {
                                                Debug.Log("Last local highlight is in list! update maker!");
                                                UpdateMarker(game, true, true);
                                                UpdateInformationCanvas(hit);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("Can not find HighlightManager :-(");
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // A miss in pointer mode draws the full 20-unit line along richtung; in Info
                    // mode a miss changes nothing.
                    if (RENDABEXRadialMenuManager.Instance.currentMode == RENDABEXRadialElementFunktion.WeaponRaySelectPointer)
                    {
                        if (tubeRenderer != null && (tubeRenderer.enabled == false))
                        {
                            tubeRenderer.enabled = true;
                        }

                        LaserEnd = (posi + richtung * 20);

                        if (tubeRenderer != null)
                        {
                            tubeRenderer.SetPosition(0, posi);
                            tubeRenderer.SetPosition(1, LaserEnd);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error found in RENDABEXLineRenderer CheckForObject: " + e.Message);
            }
        }

        // The VR controllers ask while the button is held (preview) and once on release (final).
        private void VRCheckForObject(Vector3 origin, Vector3 direction, bool held)
        {
            CheckForObject(origin, direction, held ? MarkingMode.Preview : MarkingMode.Final);
        }

        //reset game and info Canvas, because user selected object again
        private void UnselectObject()
        {
            // Colours have been restored by the caller. This only clears the canvas, the selection
            // and the info target, and logs any exception from the info handlers.
            if (lastInformationCanvas)
            {
                Destroy(lastInformationCanvas);
            }

            lastLocalHighlight = null;

            try
            {
                RENDABEXCharacterEvents.InfoToolHitGameObject(null);
            }
            catch (Exception e)
            {
                Debug.LogError("error at run Info Dialog: " + e.Message);
            }
        }

        //Update Informationcanvas 
        public void UpdateInformationCanvas(RaycastHit hit)
        {
            try
            {
                // Only raises the info event with the hit object; exceptions thrown by its
                // handlers are logged here instead of reaching the caller.
                RENDABEXCharacterEvents.InfoToolHitGameObject(hit.transform.gameObject);
            }
            catch (Exception e)
            {
                Debug.LogError("error at run Info Dialog: " + e.Message);
            }
        }

        /// <summary>
        /// Casts 20 units against all layers, not hitLayers. On a hit it writes the three-point
        /// layout, and the line shows only while game carries the highlighted tag. Any exception,
        /// including one from a null game, is swallowed and leaves rendererBool as it was.
        /// </summary>
        public void TogglePfeil(Vector3 posi, Vector3 richtung)
        {
            try
            {
                if (UnityEngine.Physics.Raycast(posi, richtung, out var hit, 20f))
                {
                    SetLineRenPosition(posi, hit.point);
                }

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
                //ignore
            }
        }
        /// <summary>
        /// Reused across calls: SetGameTag(GameObject) and onModeChanged rewrite only Name, so
        /// showInfo and hit coordinates from an earlier two-argument call stay in it.
        /// </summary>
        hightlightedObj checkInList;

        /// <summary>
        /// True from a scrollbar press until the mouse is released; while set, Info marking in
        /// CheckForObject returns early.
        /// </summary>
        public bool interactedWithUI;
        /// <summary>
        /// Set from outside this class; while true, CheckForObject records game but does nothing
        /// else.
        /// </summary>
        public bool radialMenueEnabled;

        /// <summary>
        /// Set by Update when the screen centre is over UI; while true, CheckForObject returns at
        /// once.
        /// </summary>
        public bool mouseHoversUI;
        public bool dontRenderLine;

        /// <summary>
        /// Last element given OnPointerEnter, kept so Update can send OnPointerExit once it leaves
        /// the centre.
        /// </summary>
        GameObject mouseOverMe;
        Scrollbar scrollbar;

        /// <summary>
        /// Gain on the drag delta; Update sets it back to 2 at every scrollbar press.
        /// </summary>
        public float scrollbarScaling;

        public Coroutine VRCheckingForObject;

        RaycastResult current_res;
        GameObject UI_Ele;

        /// <summary>
        /// Toggles the server mark for an object. If markedObjects does not contain checkInList by
        /// equality, the object is tagged highlighted and a mark is sent; otherwise it is untagged
        /// and an unmark is sent. Fields left in checkInList from earlier calls take part in both
        /// the comparison and the command. Without a manager nothing is sent, though game is still
        /// replaced.
        /// </summary>
        public void SetGameTag(GameObject game)
        {
            if (game == null)
                return;
            this.game = game;
            bool state = true;
            checkInList.Name = this.game.name;
            if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager))
            {
                if (!manager.markedObjects.Contains(checkInList))
                {
                    this.game.tag = ("hightlighted");
                }
                else
                {
                    this.game.tag = ("Untagged");
                    state = false;
                }                
                SetGameObjectState(this.game, state, checkInList);
            }            
        }

        /// <summary>
        /// Same toggle, but it also records showInfo and the hit point, and tests by Name alone, so
        /// an entry stored with other hit coordinates still counts as marked and leads to an
        /// unmark.
        /// </summary>
        public void SetGameTag(GameObject game, Vector3 posi)
        {
            if (game == null)
                return;
            this.game = game;
            bool state = true;
            checkInList.Name = this.game.name;
            checkInList.showInfo = true;
            checkInList.hitX = posi.x;
            checkInList.hitY = posi.y;
            checkInList.hitZ = posi.z;
            if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager))
            {
                if (!manager.markedObjects.Any(n => n.Name == checkInList.Name))
                {
                    this.game.tag = ("hightlighted");
                }
                else
                {
                    this.game.tag = ("Untagged");
                    state = false;
                }
                SetGameObjectState(this.game, state, checkInList);
            }            
        }

        /// <summary>
        /// Remembers the object and its root, then sends the state as a Mirror command, which the
        /// owning client calls and the server runs.
        /// </summary>
        private void SetGameObjectState(GameObject gameObj, bool highlightState, hightlightedObj hightlightedObj)
        {
            game = gameObj;
            rootGame = game.transform.root.gameObject;

            if (highlightState)
            {
                Cmd_UpdateList(gameObj.name, true, hightlightedObj);
            }
            else
            {
                Cmd_UpdateList(gameObj.name, false, hightlightedObj);
            }
        }

        /// <summary>
        /// Runs on the server. An entry without a Name is replaced by a fresh one carrying only the
        /// name. A mark empties markedObjects first, so afterwards the list holds only this entry.
        /// An unmark removes the first entry with that name; if there is none, FindIndex returns
        /// -1, RemoveAt throws, and the catch logs it. Without a manager for the player's meeting,
        /// nothing changes.
        /// </summary>
        [Command]
        private void Cmd_UpdateList(string game, bool hightlightState, hightlightedObj hightlightedObj)
        {
            try
            {
                // On the server the meeting is the player's, not the network manager's.
                if (ManagerService<RENDABEXHighligthStructsManager>.TryGetManager(GetComponent<RENDABEXPlayerController>().PlayerMeetingID, out var manager))
                {
                    hightlightedObj theHightObj;
                    if (hightlightedObj.Name == null)
                    {
                        theHightObj = new hightlightedObj { Name = game };
                    }
                    else
                    {
                        theHightObj = hightlightedObj;
                    }
                    if (hightlightState)
                    {
                        if (manager.markedObjects.Count > 0)
                        {
                            manager.markedObjects.Clear();
                        }
                        if (!manager.markedObjects.Any(n => n.Name == game))
                        {
                            manager.markedObjects.Add(theHightObj);
                        }
                    }
                    else
                    {
                        var idx = manager.markedObjects.FindIndex(n => n.Name == game);
                        manager.markedObjects.RemoveAt(idx);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at LineRenderer Update List: " + e.Message);
            }
        }

        private void OnDestroy()
        {
            // Not only while isLocalPlayer: after a logout the client has let go of its player
            // before the player is destroyed, and its handlers must go all the same.
            {
                // For field-like C# events, removing a handler that was never added does nothing,
                // so remote copies can run the same lines.
                RENDABEXToolEvents.OnActivLaserpointer -= onModeChanged;
                RENDABEXToolEvents.OnActivSelectTool -= onModeChanged;
                RENDABEXToolEvents.OnInactivLaserpointer -= onModeChanged;
                RENDABEXToolEvents.OnInactivSelectTool -= onModeChanged;
                RENDABEXCharacterEvents.OnChangeCharColor -= ChangeLaserColor;
                RENDABEXCharacterEvents.onVRCheckForObject -= VRCheckForObject;

                RENDABEXHighligthStructsEvents.OnHighligthManager_Mark -= UpdateMarker;
                RENDABEXHighligthStructsEvents.OnHighligthInfoManager_Mark -= UpdateMarker;
                RENDABEXHighligthStructsEvents.OnGetMarkedList -= GetMarkedList;
            }
        }

        //Mirror generated hook to update synvars
        [SyncVar(hook = nameof(updateOri))]
        public Vector3 ori;
        /// <summary>
        /// Start point of the line when customPosition is set; ori is the direction for both the
        /// ray and the fallback end.
        /// </summary>
        [SyncVar(hook = nameof(updatePosi))]
        public Vector3 posi;
        /// <summary>
        /// Chooses in Update between head-based placement and placement from posi and ori.
        /// </summary>
        [SyncVar(hook = nameof(updateCustomPosi))]
        public bool customPosition;
    }
}
