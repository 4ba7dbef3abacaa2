/*
 * Turns one hand's controller input into turning, teleporting, radial-menu control, trigger
 * selection, menu opening and push-to-talk. Handlers receive input from the static
 * RENDABEXControllerEvent events and drop any event whose hand differs from the sibling
 * RENDABEXControllerManager's deviceType. The primary axis aims a teleport arc when pushed forward
 * and jumps when the stick returns to centre. The secondary axis aims from touch and jumps on its
 * click. Both paths share isTeleporting, lastLineType and the marker, and Update keeps the marker
 * on the end of the curve. The static CSGVRInteraction_RadialMenu.leftRight flag records which
 * hand opened the radial menu with its grip, and that hand's stick then feeds the menu instead of
 * teleporting.
 */
using System.Collections;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.VR.Base;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.VR.Interaction;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;


namespace RENDABEX.i4MEETING.VR.Base
{
    /// <summary>
    /// Binds controller input events to teleporting, snap turning, menus, push-to-talk and ray
    /// selection. Every handler first drops events whose XRNode differs from the sibling
    /// RENDABEXControllerManager's deviceType, so one instance sits on each hand.
    /// </summary>
    [RequireComponent(typeof(RENDABEXControllerManager))]
    public class RENDABEXControllerActions : MonoBehaviour
    {
        /// <summary>
        /// Ray interactor whose lineType is switched to ProjectileCurve while a teleport is aimed
        /// and restored from lastLineType afterwards; several handlers read its lineType to tell
        /// whether an aim is under way.
        /// </summary>
        [SerializeField] private XRRayInteractor interactor;

        /// <summary>
        /// The last point of this line is taken as the teleport target, and its
        /// RENDABEXLineRendererCurves component shows or clears the teleport gradient.
        /// </summary>
        [SerializeField] private LineRenderer lineRenderer;
        /// <summary>
        /// Moved to the hit point on a teleport, while snap turns rotate CSGXROrigin.instance
        /// instead.
        /// </summary>
        [SerializeField] private Transform xrOrigin;
        /// <summary>
        /// Layers that count as ground: a target is valid only if a 0.5-unit downward ray starting
        /// 0.1 above the curve end hits one of them.
        /// </summary>
        [SerializeField] private LayerMask teleportLayerMask;
        /// <summary>
        /// Prefab instantiated under the CSGXROrigin instance as the marker for the aimed spot.
        /// </summary>
        [SerializeField] private GameObject TeleportSpot;
        /// <summary>
        /// Live marker instance, null when no aim is shown; it is removed with DestroyImmediate, so
        /// Unity's null comparison sees it gone at once.
        /// </summary>
        private Transform teleportSpot;
        /// <summary>
        /// Last non-zero secondary-axis value; ClickTeleport reads it to decide a snap turn, and it
        /// is reset to zero after a cancelled aim or a click teleport.
        /// </summary>
        private Vector2 AxisValue2D = Vector2.zero;
        /// <summary>
        /// When true a snap turn happens as soon as the stick passes 0.8 sideways; when false the
        /// turn is applied once the stick returns to centre.
        /// </summary>
        [SerializeField] private bool snapRotationOnPress;

        /// <summary>
        /// Parent of the radial menu object, looked up on the first full grip and then reused; the
        /// solver and offsets are set on this parent.
        /// </summary>
        private GameObject radmenue;
        /// <summary>
        /// Interactor line type saved just before switching to ProjectileCurve, put back when the
        /// aim ends.
        /// </summary>
        private XRRayInteractor.LineType lastLineType;
        private bool isTeleporting;
        /// <summary>
        /// Latch for SnapRotation: set when a turn is taken or queued, cleared when the stick
        /// returns to centre, so one push gives one 30 degree turn.
        /// </summary>
        private bool isRotating;
        /// <summary>
        /// Set when a grip opened the radial menu and cleared on grip release or by
        /// CloseRadialMenueForGood; it keeps the menu from being opened again on every event while
        /// the grip stays at 0.95 or more.
        /// </summary>
        private bool radialtriggered;
        /// <summary>
        /// Degrees of the pending or last snap turn: 30, -30 or 0.
        /// </summary>
        private float rotationValue;
        /// <summary>
        /// True while the trigger is held past 0.9; both the select branch in Update and the
        /// vrCheckForObject_Update coroutine run while it is set.
        /// </summary>
        private bool raiseSelect;
        /// <summary>
        /// Hand used by the select check in Update and for filtering layout events. It starts at
        /// XRNode's zero value, LeftEye, which ControllerLayoutChanged treats as not yet resolved;
        /// TriggerSelectValue also writes it. Most handlers take a parameter of the same name that
        /// hides this field.
        /// </summary>
        private XRNode deviceType;
        /// <summary>
        /// Per-hand layouts recorded by ControllerLayoutChanged; GripValue reads their radial menu
        /// offsets.
        /// </summary>
        private RENDABEXControllerLayout leftLayout;
        private RENDABEXControllerLayout rightLayout;
        /// <summary>
        /// Set for one frame plus 0.25 s after a ClickTeleport jump, during which TeleportOnTouch
        /// does not start a new aim.
        /// </summary>
        private bool isCancelingTeleport;
        private bool menuPressed;
        private bool voicePressed;

        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so layout changes are still recorded
            // while the component is disabled.
            RENDABEXControllerEvent.OnControllerLayoutChanged += ControllerLayoutChanged;
        }

        void Start()
        {
            // Removing a delegate that is not subscribed has no effect in C#, so this does nothing
            // on the first call and keeps later calls from adding a second copy of each handler.
            OnDisable();
            // The primary axis aims on push and teleports on return to centre; the secondary axis
            // aims from touch and teleports on its click.
            RENDABEXControllerEvent.OnPrimaryAxisValue += Teleport;
            RENDABEXControllerEvent.OnSecondaryAxisValue += TeleportOnTouch;
            RENDABEXControllerEvent.OnSecondaryAxisClick += ClickTeleport;
            // A and X both open the menu and Y and B both push to talk, each bound through its
            // click and its value event.
            RENDABEXControllerEvent.OnAButtonClick += OpenMenue;
            RENDABEXControllerEvent.OnAButtonValue += OpenMenue;
            RENDABEXControllerEvent.OnXButtonClick += OpenMenue;
            RENDABEXControllerEvent.OnXButtonValue += OpenMenue;
            RENDABEXControllerEvent.OnYButtonClick += Voice;
            RENDABEXControllerEvent.OnYButtonValue += Voice;
            RENDABEXControllerEvent.OnBButtonClick += Voice;
            RENDABEXControllerEvent.OnBButtonValue += Voice;
            // Trigger click confirms a radial menu choice; trigger value drives the held select
            // check.
            RENDABEXControllerEvent.OnTriggerClick += TriggerSelect;
            RENDABEXControllerEvent.OnTriggerValue += TriggerSelectValue;
            // Grip value opens and closes the radial menu; GripClick has an empty body.
            RENDABEXControllerEvent.OnGripValue += GripValue;
            RENDABEXControllerEvent.OnGripClick += GripClick;

        }

        private void OnEnable()
        {
            // Calls Start to subscribe again after a disable. Unity also calls Start after the
            // first OnEnable; Start removes the handlers first, so each is subscribed once.
            Start();
        }

        private void OnDisable()
        {
            RENDABEXControllerEvent.OnPrimaryAxisValue -= Teleport;
            RENDABEXControllerEvent.OnSecondaryAxisValue -= TeleportOnTouch;
            RENDABEXControllerEvent.OnSecondaryAxisClick -= ClickTeleport;
            RENDABEXControllerEvent.OnAButtonClick -= OpenMenue;
            RENDABEXControllerEvent.OnAButtonValue -= OpenMenue;
            RENDABEXControllerEvent.OnXButtonClick -= OpenMenue;
            RENDABEXControllerEvent.OnXButtonValue -= OpenMenue;
            RENDABEXControllerEvent.OnYButtonClick -= Voice;
            RENDABEXControllerEvent.OnYButtonValue -= Voice;
            RENDABEXControllerEvent.OnBButtonClick -= Voice;
            RENDABEXControllerEvent.OnBButtonValue -= Voice;
            RENDABEXControllerEvent.OnTriggerClick -= TriggerSelect;
            RENDABEXControllerEvent.OnTriggerValue -= TriggerSelectValue;
            RENDABEXControllerEvent.OnGripValue -= GripValue;
            RENDABEXControllerEvent.OnGripClick -= GripClick;
        }

        void OnDestroy()
        {
            RENDABEXControllerEvent.OnPrimaryAxisValue -= Teleport;
            RENDABEXControllerEvent.OnSecondaryAxisValue -= TeleportOnTouch;
            RENDABEXControllerEvent.OnSecondaryAxisClick -= ClickTeleport;
            RENDABEXControllerEvent.OnAButtonClick -= OpenMenue;
            RENDABEXControllerEvent.OnAButtonValue -= OpenMenue;
            RENDABEXControllerEvent.OnXButtonClick -= OpenMenue;
            RENDABEXControllerEvent.OnXButtonValue -= OpenMenue;
            RENDABEXControllerEvent.OnYButtonClick -= Voice;
            RENDABEXControllerEvent.OnYButtonValue -= Voice;
            RENDABEXControllerEvent.OnBButtonClick -= Voice;
            RENDABEXControllerEvent.OnBButtonValue -= Voice;
            RENDABEXControllerEvent.OnTriggerClick -= TriggerSelect;
            RENDABEXControllerEvent.OnTriggerValue -= TriggerSelectValue;
            RENDABEXControllerEvent.OnGripValue -= GripValue;
            RENDABEXControllerEvent.OnGripClick -= GripClick;
            // The layout handler, unlike the others, stays subscribed through OnDisable and is
            // only removed here.
            RENDABEXControllerEvent.OnControllerLayoutChanged -= ControllerLayoutChanged;
        }

        /// <summary>
        /// Two per-frame jobs: while an aim is active it keeps the marker on the end of the curve
        /// and tints the line by whether ground lies below it, and while raiseSelect is set it
        /// repeats the object check along the hand's parabolic line.
        /// </summary>
        private void Update()
        {
            if (isTeleporting && teleportSpot != null)
            {
                // At least two points are needed before the last one is read as the curve end.
                if (lineRenderer.positionCount > 1)
                {
                    teleportSpot.position = lineRenderer.GetPosition(lineRenderer.positionCount - 1);
                    // Example: with the curve end at height 1.0 the ray spans 1.1 down to 0.6, so
                    // ground from 0.1 above to 0.4 below the end counts as a valid target.
                    var ray = Physics.Raycast(teleportSpot.position + Vector3.up * 0.1f, Vector3.down, out var hit,
                        0.5f,
                        teleportLayerMask);
                    if (ray)
                    {
                        lineRenderer.GetComponent<RENDABEXLineRendererCurves>().SetGradientToTeleport();
                    }
                    else
                    {
                        lineRenderer.GetComponent<RENDABEXLineRendererCurves>().DisableTeleportGradient();
                    }
                }
            }

            // vrCheckForObject_Update, started by TriggerSelectValue under the same flag, also
            // calls VRCheckForObject with true each frame.
            if (raiseSelect)
            {
                // Uses the field written by TriggerSelectValue, not a parameter, to pick which
                // controller's line to sample.
                if (deviceType == XRNode.LeftHand)
                {
                    LineRenderer lineRend = CSGXROrigin.instance.LeftController
                        .GetComponent<RENDABEXControllerManager>().parabolicLineRenderer;
                    if (lineRend != null)
                    {
                        Transform _tran = lineRend.transform;

                        RENDABEXCharacterEvents.VRCheckForObject(_tran.position, _tran.forward, true);
                    }
                    else
                    {
                        // When that controller's manager has no parabolic line, the controller
                        // object is destroyed and UpdateControllerModels is called for the same
                        // hand.
                        Destroy(CSGXROrigin.instance.LeftController.gameObject);
                        CSGXROrigin.instance.UpdateControllerModels(XRNode.LeftHand);
                    }
                }

                if (deviceType == XRNode.RightHand)
                {
                    LineRenderer lineRend = CSGXROrigin.instance.RightController
                        .GetComponent<RENDABEXControllerManager>().parabolicLineRenderer;
                    if (lineRend != null)
                    {
                        Transform _tran = lineRend.transform;

                        RENDABEXCharacterEvents.VRCheckForObject(_tran.position, _tran.forward, true);
                    }
                    else
                    {
                        Destroy(CSGXROrigin.instance.RightController.gameObject);
                        CSGXROrigin.instance.UpdateControllerModels(XRNode.RightHand);
                    }
                }
            }
        }


        /// <summary>
        /// Keeps only layouts for this component's hand and stores them for GripValue. While the
        /// field still holds LeftEye, it is first filled in from the sibling manager.
        /// </summary>
        public void ControllerLayoutChanged(XRNode devicetype, RENDABEXControllerLayout layout)
        {
            if (deviceType == XRNode.LeftEye)
            {
                deviceType = GetComponent<RENDABEXControllerManager>().deviceType;
            }

            if (deviceType != devicetype)
            {
                return;
            }

            if (devicetype == XRNode.LeftHand)
            {
                leftLayout = layout;
            }

            if (devicetype == XRNode.RightHand)
            {
                rightLayout = layout;
            }
        }

        private void GripClick(XRNode deviceType, float value)
        {
        }

        /// <summary>
        /// Opens the radial menu on this hand at a grip of 0.95 or more and closes it at 0.2 or
        /// less; values in between change nothing, so the state only changes at the thresholds.
        /// </summary>
        private void GripValue(XRNode deviceType, float value)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            if (value >= 0.95f && !radialtriggered)
            {
                if (radmenue == null)
                {
                    radmenue = RENDABEXRadialMenuManager.Instance.RadialMenu.gameObject;
                    radmenue = radmenue.transform.parent.gameObject;
                }



                // The menu follows this hand's controller with that hand's layout offsets; a Head
                // device makes it follow the head without touching the offsets.
                switch (deviceType)
                {
                    case XRNode.Head:
                        radmenue.GetComponent<RENDABEXChangeToMRTKCanvas>().SetSolverType(SolverType.Head);
                        break;
                    case XRNode.LeftHand:
                        radmenue.GetComponent<RENDABEXChangeToMRTKCanvas>().SetSolverType(SolverType.LeftController);
                        radmenue.GetComponent<RENDABEXChangeToMRTKCanvas>().SetOffsetPosition(leftLayout
                            .RadialMenuPositionOffset);
                        radmenue.GetComponent<RENDABEXChangeToMRTKCanvas>().SetOffsetRotation(leftLayout
                            .RadialMenuRotationOffset);
                        break;
                    case XRNode.RightHand:
                        radmenue.GetComponent<RENDABEXChangeToMRTKCanvas>().SetSolverType(SolverType.RightController);
                        radmenue.GetComponent<RENDABEXChangeToMRTKCanvas>().SetOffsetPosition(rightLayout
                            .RadialMenuPositionOffset);
                        radmenue.GetComponent<RENDABEXChangeToMRTKCanvas>().SetOffsetRotation(rightLayout
                            .RadialMenuRotationOffset);
                        break;
                }

                // The static leftRight flag records which hand owns the open menu (true left,
                // false right, null any other device); Teleport, TeleportOnTouch and
                // HandleRadialMenu compare against it.
                switch (deviceType)
                {
                    case XRNode.RightHand:
                        CSGVRInteraction_RadialMenu.leftRight = false;
                        break;
                    case XRNode.LeftHand:
                        CSGVRInteraction_RadialMenu.leftRight = true;
                        break;
                    default:
                        CSGVRInteraction_RadialMenu.leftRight = null;
                        break;
                }


                RENDABEXRadialMenuManager.Instance.EnableMenu();
                // The menu's input vector starts at zero rather than whatever it last held.
                CSGVRInteraction_RadialMenu.setInputVector(Vector2.zero);

                radialtriggered = true;
            }
            else if (radialtriggered && value <= 0.2f)
            {
                // The right side maps this hand to the same true/false/null code. Example: a left
                // grip released while the right hand owns the menu compares true with false, so
                // the menu stays open and only this hand's flag is cleared.
                if (CSGVRInteraction_RadialMenu.leftRight ==
                    (deviceType == XRNode.LeftHand ? true : deviceType == XRNode.RightHand ? false : (bool?)null))
                {
                    RENDABEXRadialMenuManager.Instance.DisableMenu();
                    CSGVRInteraction_RadialMenu.leftRight = null;

                    radialtriggered = false;
                }
                else
                {
                    radialtriggered = false;
                }
            }
        }

        /// <summary>
        /// Confirms the current radial choice if the menu is open, then schedules a close 0.5 s
        /// later whether or not the menu was open.
        /// </summary>
        private void TriggerSelect(XRNode deviceType, float value)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            if (RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
            {
                CSGVRInteraction_RadialMenu.setSelectionPressed();
            }

            StartCoroutine(CloseRadialMenueForGood());
        }

        /// <summary>
        /// After 0.5 s the menu is disabled if still active, and radialtriggered is cleared so the
        /// next full grip can open it again.
        /// </summary>
        private IEnumerator CloseRadialMenueForGood()
        {
            yield return new WaitForSeconds(0.5f);
            if (RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
            {
                RENDABEXRadialMenuManager.Instance.DisableMenu();
            }

            radialtriggered = false;
        }

        /// <summary>
        /// While the trigger is held past 0.9, runs the object check each frame from the hand's
        /// parabolic line; when it drops below 0.3 the check ends with one call passing false.
        /// Nothing happens while the radial menu is open or in VOICE mode, and values from 0.3 to
        /// 0.9 leave the state as it is.
        /// </summary>
        private void TriggerSelectValue(XRNode deviceType, float value)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            if (RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
            {
                return;
            }

            //With VOICE the voice Channel is selected
            if (RENDABEXRadialMenuManager.Instance.currentMode !=
                RadialMenu.RENDABEXRadialElementFunktion.VOICE)
            {
                if (value > 0.9f && !raiseSelect)
                {
                    // Stored in the field so Update samples the same controller.
                    this.deviceType = deviceType;
                    Transform _tran;
                    // Any device other than LeftHand uses the right controller.
                    if (deviceType == XRNode.LeftHand)
                    {
                        _tran =
                            CSGXROrigin.instance.LeftController.GetComponent<RENDABEXControllerManager>()
                                .parabolicLineRenderer.transform;
                    }
                    else
                    {
                        _tran =
                            CSGXROrigin.instance.RightController.GetComponent<RENDABEXControllerManager>()
                                .parabolicLineRenderer.transform;
                    }

                    StartCoroutine(vrCheckForObject_Update(_tran));
                    raiseSelect = true;
                }

                // Cannot fire in the same call as the press branch, since a value above 0.9 is
                // never below 0.3.
                if (raiseSelect && value < 0.3f)
                {
                    // With the flag cleared, the Update branch stops and vrCheckForObject_Update
                    // leaves its loop at its next resume.
                    raiseSelect = false;
                    Transform _tran;
                    if (deviceType == XRNode.LeftHand)
                    {
                        _tran =
                            CSGXROrigin.instance.LeftController.GetComponent<RENDABEXControllerManager>()
                                .parabolicLineRenderer.transform;
                    }
                    else
                    {
                        _tran =
                            CSGXROrigin.instance.RightController.GetComponent<RENDABEXControllerManager>()
                                .parabolicLineRenderer.transform;
                    }

                    StartCoroutine(vrCheckForObject_Ending(_tran));
                }
            }
        }

        /// <summary>
        /// Holds the transform fetched at press time and calls with true once per frame until
        /// raiseSelect goes false.
        /// </summary>
        private IEnumerator vrCheckForObject_Update(Transform tran)
        {
            while (raiseSelect)
            {
                RENDABEXCharacterEvents.VRCheckForObject(tran.position, tran.forward, true);
                yield return null;
            }
        }

        /// <summary>
        /// Waits one frame, then makes the closing call with false unless the mode is NONE.
        /// </summary>
        private IEnumerator vrCheckForObject_Ending(Transform tran)
        {
            yield return null;

            if (RENDABEXRadialMenuManager.Instance.currentMode !=
                RadialMenu.RENDABEXRadialElementFunktion.NONE)
            {
                RENDABEXCharacterEvents.VRCheckForObject(tran.position, tran.forward, false);
            }
        }

        /// <summary>
        /// Handles a full click of the secondary axis: a click held sideways snaps the rig 30
        /// degrees, and a click while an arc is aimed teleports to its end. Example: AxisValue2D
        /// (0.8, 0.1) passes x &gt; 0.6 with |y| &lt; 0.35 and turns +30; (0.8, 0.5) does not turn.
        /// </summary>
        public void ClickTeleport(XRNode deviceType, float value)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            // Only a value of exactly 1 turns, and the position comes from the last touch stored
            // in AxisValue2D, not from this event.
            if (value == 1)
            {
                if (AxisValue2D.x > 0.6f && AxisValue2D.y > -0.35f && AxisValue2D.y < 0.35f)
                {
                    rotationValue = 30;
                    CSGXROrigin.instance.transform.Rotate(CSGXROrigin.instance.transform.up, rotationValue);
                }

                if (AxisValue2D.x < -0.6f && AxisValue2D.y > -0.35f && AxisValue2D.y < 0.35f)
                {
                    rotationValue = -30;
                    CSGXROrigin.instance.transform.Rotate(CSGXROrigin.instance.transform.up, rotationValue);
                }
            }

            if (isTeleporting && interactor.lineType == XRRayInteractor.LineType.ProjectileCurve)
            {
                interactor.lineType = lastLineType;
                // The target needs more than two points; with fewer, only the line type is
                // restored, and isTeleporting and the marker stay as they are.
                if (lineRenderer.positionCount > 2)
                {
                    Vector3 origine = lineRenderer.GetPosition(lineRenderer.positionCount - 2);
                    Vector3 distance = lineRenderer.GetPosition(lineRenderer.positionCount - 1);
                    lineRenderer.GetComponent<RENDABEXLineRendererCurves>().DisableTeleportGradient();

                    isTeleporting = false;
                    // Same ground test as Update: 0.5 units down from 0.1 above the curve end.
                    var ray = Physics.Raycast(distance + Vector3.up * 0.1f, Vector3.down, out var hit, 0.5f,
                        teleportLayerMask);
                    if (ray)
                    {
                        // The origin is placed on the hit point itself, so the rig stands on the
                        // ground surface.
                        xrOrigin.transform.position = hit.point;
                        // The screen dips to black while the rig jumps (RENDABEXCameraFader).
                        RENDABEXCharacterEvents.FadeOutCamera(0.5f);
                        // Blocks TeleportOnTouch from starting a new aim for one frame plus 0.25
                        // s.
                        isCancelingTeleport = true;
                        StartCoroutine(CancelingTeleport());
                        // Cleared so a following click does not snap-turn on the touch position
                        // from before the jump.
                        AxisValue2D = Vector2.zero;

                        if (teleportSpot != null)
                        {
                            DestroyImmediate(teleportSpot.gameObject);
                        }
                    } // Ray
                    else
                    {
                        if (teleportSpot != null)
                        {
                            DestroyImmediate(teleportSpot.gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits one frame and then 0.25 s before allowing aims again.
        /// </summary>
        private IEnumerator CancelingTeleport()
        {
            yield return null;
            yield return new WaitForSeconds(0.25f);
            isCancelingTeleport = false;
        }

        /// <summary>
        /// Aims a teleport from the secondary axis: y at 0.7 or more shows the arc and marker, and
        /// y below 0.3 cancels it without moving; the jump itself only happens in ClickTeleport.
        /// Aiming is skipped while this hand owns the open radial menu.
        /// </summary>
        public void TeleportOnTouch(XRNode deviceType, Vector2 value, float deathZ)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            // Zero readings are not stored, so AxisValue2D keeps the last touched position for
            // ClickTeleport.
            if (value != Vector2.zero)
            {
                AxisValue2D = value;
            }

            // The value goes to the radial menu first; the check below then stops aiming when this
            // hand owns the open menu.
            HandleRadialMenu(deviceType, value, deathZ);

            if (RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
            {
                if ((deviceType == XRNode.LeftHand && CSGVRInteraction_RadialMenu.leftRight == true) ||
                    (deviceType == XRNode.RightHand && CSGVRInteraction_RadialMenu.leftRight == false))
                {
                    return;
                }
            }

            if (!isCancelingTeleport &&  value.y >= 0.7f &&
                interactor.lineType != XRRayInteractor.LineType.ProjectileCurve)
            {
                isTeleporting = true;
                lastLineType = interactor.lineType;
                interactor.lineType = XRRayInteractor.LineType.ProjectileCurve;
                if (teleportSpot == null)
                {
                    // The gradient is set only when a new marker is spawned; an existing marker is
                    // reused as is.
                    teleportSpot = Instantiate(TeleportSpot, CSGXROrigin.instance.transform).transform;
                    lineRenderer.GetComponent<RENDABEXLineRendererCurves>().SetGradientToTeleport();
                }
            }

            // Example: y 0.8 starts the aim, y 0.5 keeps it, y 0.2 cancels it.
            if (isTeleporting && value.y < 0.3f)
            {
                interactor.lineType = lastLineType;
                AxisValue2D = Vector2.zero;

                if (teleportSpot != null)
                {
                    DestroyImmediate(teleportSpot.gameObject);
                }

                lineRenderer.GetComponent<RENDABEXLineRendererCurves>().DisableTeleportGradient();
                isTeleporting = false;
            }
        }

        /// <summary>
        /// Aims a teleport from the primary axis and jumps when the stick returns to centre, then
        /// passes the value to SnapRotation. Centre means the mean of |x| and |y| is 0.1 or less:
        /// (0.1, 0.05) gives 0.075 and jumps, (0.3, 0) gives 0.15 and does not. Unlike
        /// TeleportOnTouch it does not check isCancelingTeleport.
        /// </summary>
        public void Teleport(XRNode deviceType, Vector2 value, float deathZ)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            HandleRadialMenu(deviceType, value, deathZ);

            if (RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
            {
                if ((deviceType == XRNode.LeftHand && CSGVRInteraction_RadialMenu.leftRight == true) ||
                    (deviceType == XRNode.RightHand && CSGVRInteraction_RadialMenu.leftRight == false))
                {
                    return;
                }
            }

            if (value.y >= 0.7f && interactor.lineType != XRRayInteractor.LineType.ProjectileCurve)
            {
                isTeleporting = true;
                lastLineType = interactor.lineType;
                // The interactor is enabled before its line type changes; nothing in this class
                // disables it again.
                interactor.enabled = true;
                lineRenderer.GetComponent<RENDABEXLineRendererCurves>().SetGradientToTeleport();

                interactor.lineType = XRRayInteractor.LineType.ProjectileCurve;
                if (teleportSpot == null)
                {
                    teleportSpot = Instantiate(TeleportSpot, CSGXROrigin.instance.transform).transform;
                }
            }


            if ((Mathf.Abs(value.x) + Mathf.Abs(value.y)) / 2 <= 0.1f &&
                interactor.lineType == XRRayInteractor.LineType.ProjectileCurve)
            {
                interactor.lineType = lastLineType;
                // As in ClickTeleport, more than two points are needed; otherwise only the line
                // type is restored.
                if (lineRenderer.positionCount > 2)
                {
                    Vector3 lastPostion = lineRenderer.GetPosition(lineRenderer.positionCount - 1);

                    isTeleporting = false;
                    lineRenderer.GetComponent<RENDABEXLineRendererCurves>().DisableTeleportGradient();

                    var ray = Physics.Raycast(lastPostion + Vector3.up * 0.1f, Vector3.down, out var hit, 0.5f,
                        teleportLayerMask);
                    if (ray)
                    {
                        xrOrigin.transform.position = hit.point;
                        // The screen dips to black while the rig jumps (RENDABEXCameraFader).
                        RENDABEXCharacterEvents.FadeOutCamera(0.5f);
                        if (teleportSpot != null)
                        {
                            DestroyImmediate(teleportSpot.gameObject);
                        }
                    } // Ray
                    else
                    {
                        if (teleportSpot != null)
                        {
                            DestroyImmediate(teleportSpot.gameObject);
                        }
                    }
                }
            }

            // Called on every primary-axis event, but SnapRotation only turns while the line is
            // not a projectile curve, so no turn happens during an aim.
            SnapRotation(value);
        }

        public void Voice(XRNode deviceType, float value)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            // Only a full press (value exactly 1) triggers push-to-talk; partial button values are
            // ignored. A press arrives through both the button's click and its value action, so it
            // is raised once until the button is back at rest.
            if (value == 1 && !voicePressed)
            {
                voicePressed = true;
                RENDABEXVoiceEvents.PlayerPushToTalkInVR();
            }
            else if (value == 0)
            {
                voicePressed = false;
            }
        }

        /// <summary>
        /// Turns the XR origin 30 degrees for x &gt; 0.8 or -30 for x &lt; -0.8, once per push.
        /// With snapRotationOnPress the turn is applied at the push; otherwise the direction is
        /// stored in rotationValue and applied when the stick returns to centre (mean of |x| and
        /// |y| at most 0.1). Example with it off: x -0.9 stores -30, and a later (0.05, 0.05) turns
        /// the rig -30 degrees.
        /// </summary>
        void SnapRotation(Vector2 value)
        {
            if (snapRotationOnPress)
            {
                if (value.x > 0.8f &&
                    interactor.lineType != XRRayInteractor.LineType.ProjectileCurve && !isRotating)
                {
                    rotationValue = 30;
                    isRotating = true;
                    CSGXROrigin.instance.transform.Rotate(CSGXROrigin.instance.transform.up, rotationValue);
                }

                if (value.x < -0.8f &&
                    interactor.lineType != XRRayInteractor.LineType.ProjectileCurve && !isRotating)
                {
                    rotationValue = -30;
                    isRotating = true;
                    CSGXROrigin.instance.transform.Rotate(CSGXROrigin.instance.transform.up, rotationValue);
                }

                // Clears the latch at centre so the next push can turn again.
                if ((Mathf.Abs(value.x) + Mathf.Abs(value.y)) / 2 <= 0.1f &&
                    interactor.lineType != XRRayInteractor.LineType.ProjectileCurve && isRotating)
                {
                    rotationValue = 0;
                    isRotating = false;
                }
            }
            else
            {
                if (value.x > 0.8f &&
                    interactor.lineType != XRRayInteractor.LineType.ProjectileCurve && !isRotating)
                {
                    rotationValue = 30;
                    isRotating = true;
                }

                if (value.x < -0.8f &&
                    interactor.lineType != XRRayInteractor.LineType.ProjectileCurve && !isRotating)
                {
                    rotationValue = -30;
                    isRotating = true;
                }

                if ((Mathf.Abs(value.x) + Mathf.Abs(value.y)) / 2 <= 0.1f &&
                    interactor.lineType != XRRayInteractor.LineType.ProjectileCurve && isRotating)
                {
                    // The stored direction is applied here, on the return to centre, then cleared.
                    CSGXROrigin.instance.transform.Rotate(CSGXROrigin.instance.transform.up, rotationValue);
                    rotationValue = 0;
                    isRotating = false;
                }
            }
        }

        public void OpenMenue(XRNode deviceType, float value)
        {
            if (deviceType != GetComponent<RENDABEXControllerManager>().deviceType)
            {
                return;
            }

            // A press arrives through both the button's click and its value action, and the menu
            // toggles on each call, so it is opened once until the button is back at rest.
            if (value == 1 && !menuPressed)
            {
                menuPressed = true;
                RENDABEXUiEvents.OpenMenu();
            }
            else if (value == 0)
            {
                menuPressed = false;
            }
        }

        /// <summary>
        /// Sends the stick value to the radial menu only when the menu is open and owned by this
        /// hand, zeroing it when the mean of |x| and |y| is under deathZ. Example: deathZ 0.2 and
        /// (0.1, 0.2) give 0.15, so the menu gets (0, 0). Vector2 is a struct, so the zeroing
        /// changes only this local copy, and callers repeat the ownership check to return early.
        /// </summary>
        public void HandleRadialMenu(XRNode deviceType, Vector2 value, float deathZ)
        {
            if (RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
            {
                if ((deviceType == XRNode.LeftHand && CSGVRInteraction_RadialMenu.leftRight == true) ||
                    (deviceType == XRNode.RightHand && CSGVRInteraction_RadialMenu.leftRight == false))
                {
                    if ((Mathf.Abs(value.x) + Mathf.Abs(value.y)) / 2 < deathZ)
                    {
                        value.x = 0;
                        value.y = 0;
                    }

                    CSGVRInteraction_RadialMenu.setInputVector(value);
                    return;
                }
            }
        }
    }
}
