/*
 * Drives a controller model from input-system events and turns raw controller values into actions
 * for the radial menu and teleport. The float handler follows trigger travel on the trigger mesh.
 * It also converts analog grip and trigger values into down/up events with hysteresis. Those
 * raised events come back through OnInputDown and OnInputUp, which open or close the radial menu
 * on grip, start or stop per-frame ray checks on select, and press face buttons in and out. The
 * thumbstick handler tilts the stick mesh and sends its vector to teleport, or to the radial menu
 * while grip is held. Awake must pick a transform set and cache its rest poses before input
 * arrives, and each input callback drops events from the other hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Animations;
using TMPro;

public class RENDABEXControllerManager : InputSystemGlobalHandlerListener, IMixedRealityInputHandler<Vector2>, IMixedRealityInputHandler, IMixedRealityInputHandler<float>
{

    [Header("Button Transform")]
    [SerializeField]
    private ButtonTransforms[] ButtonTransforms = new ButtonTransforms[1];


    [SerializeField]
    [Header("Action")]
    private MixedRealityInputAction triggerAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction SelectcAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction touchPadAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction touchPadTouchedAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction thumbstickAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction thumbstickMovementAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction TeleportAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction gripAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction MenuAction = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction OculusA = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction OculusB = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction OculusX = MixedRealityInputAction.None;
    [SerializeField]
    private MixedRealityInputAction OculusY = MixedRealityInputAction.None;

    [SerializeField]
    private GameObject ringElement;

    [SerializeField]
    [Header("Anim/Offset")]
    private Vector3 triggerPressedPosition = new Vector3(-20, 0, 0);

    [SerializeField]
    private Vector3 gripPressedPosition = new Vector3(0, 0, 10);

    [SerializeField]
    private Vector3 thumbstickMovementOffset = new Vector3(0, 0, 0);
    /// <summary>
    /// Local position shift added to a face button on down and subtracted on up.
    /// </summary>
    [SerializeField]
    private Vector3 ButtonOffset = new Vector3(0, 0, 0);

    [SerializeField]
    private bool AnimationInvert;

    [SerializeField]
    private bool InvertThumbstickY;

    /// <summary>
    /// Rest poses captured by setStartUpTransforms. Trigger, thumbstick and grip poses are rebuilt
    /// from these rather than from the current pose, so repeated events do not add up.
    /// </summary>
    private Vector3 StartUpLocalRotationTrigger = Vector3.zero;
    private Vector3 StartUpLocalRotationThumbstick = Vector3.zero;
    private Vector3 StartUpLocalRotationGrip = Vector3.zero;
    private Vector3 StartUpLocalPositionOculusButtonA = Vector3.zero;
    private Vector3 StartUpLocalPositionOculusButtonB = Vector3.zero;
    private Vector3 StartUpLocalPositionOculusButtonX = Vector3.zero;
    private Vector3 StartUpLocalPositionOculusButtonY = Vector3.zero;

    [SerializeField]
    [Header("etc")]
    private bool anyToolEnabled;

    [SerializeField]
    private bool touchpadPressAsSelectOnRadialMenu;

    private ButtonTransforms currentButtonTransforms;

    /// <summary>
    /// Thumbstick tilt in degrees, rebuilt from the stick value on every stick event.
    /// </summary>
    private Vector3 currentThumbStickRotation;

    /// <summary>
    /// Set on grip down and cleared on grip up. It decides whether the thumbstick drives teleport
    /// or the radial menu.
    /// </summary>
    private bool GripIsPressed;

    /// <summary>
    /// Latches for the analog-to-digital conversion, so a down is raised once per press and an up
    /// only after a down.
    /// </summary>
    private bool raiseGrip;
    /// <summary>
    /// Also set and cleared by the digital select handlers. LoopSelectAction keeps ray-checking for
    /// as long as this is true.
    /// </summary>
    private bool raiseSelect;

    [SerializeField]
    private bool DebugLogs;

    /// <summary>
    /// Counts accepted select downs not yet matched by an up. The guards in OnInputDown and
    /// OnInputUp keep it at 0 or 1.
    /// </summary>
    private int downUpZaehler;

    /// <summary>
    /// This controller's hand, read in Start. Events whose handedness differs are dropped.
    /// </summary>
    private Handedness handedness;


    private void Awake()
    {
        if (DebugLogs)
        {
            Debug.Log("RENDABEX Controller Manager awake");
        }
        // Done in Awake, which runs before Start, so rest poses exist before the first input event
        // reaches a handler.
        currentButtonTransforms = ButtonTransforms[0];
        setStartUpTransforms();

    }



    protected override void Start()
    {
        if (DebugLogs)
        {
            Debug.Log("RENDABEX Controller Manager Start");

        }
        base.Start();
        // Needs a controller visualizer on the same object. Its controller's handedness becomes
        // the filter for all events.
        handedness = GetComponent<IMixedRealityControllerVisualizer>().Controller.ControllerHandedness;

        // Overrides the serialized value, so the ring toggle starts from the off state.
        anyToolEnabled = false;

        // The radial menu gets this object as the controller for its hand. A hand that is neither
        // left nor right is not handed over.
        if (CSGVRInteraction_RadialMenu.instance != null)
        {
            if (handedness.IsLeft())
            {
                CSGVRInteraction_RadialMenu.instance.leftController = gameObject;
            }
            else if (handedness.IsRight())
            {
                CSGVRInteraction_RadialMenu.instance.rightController = gameObject;
            }
        }

        // Registered after handedness is read, so the first events are compared against the real
        // hand rather than the enum default.
        RegisterHandlers(); // register late

    }

    #region Check Controller Prefab

    /// <summary>
    /// Only indices from 1 to Length-1 switch sets; 0, negatives and larger values leave the
    /// current set. Rest poses are captured again, so animations start from the new model's pose.
    /// </summary>
    public void ChangeControllerTransforms(int number)
    {
        if (number < ButtonTransforms.Length
            && number > 0)
        {
            currentButtonTransforms = ButtonTransforms[number];

            setStartUpTransforms();
        }
    }

    /// <summary>
    /// A missing transform keeps whatever rest pose was captured before. Rotations are stored as
    /// Euler angles so that offsets can be added per axis.
    /// </summary>
    private void setStartUpTransforms()
    {
        if (currentButtonTransforms.TriggerTransform != null)
            StartUpLocalRotationTrigger = currentButtonTransforms.TriggerTransform.localRotation.eulerAngles;
        if (currentButtonTransforms.ThumbstickTransfrom != null)
            StartUpLocalRotationThumbstick = currentButtonTransforms.ThumbstickTransfrom.localRotation.eulerAngles;
        if (currentButtonTransforms.GripTransform != null)
            StartUpLocalRotationGrip = currentButtonTransforms.GripTransform.localRotation.eulerAngles;

        if (currentButtonTransforms.OculusA != null)
            StartUpLocalPositionOculusButtonA = currentButtonTransforms.OculusA.localPosition;
        if (currentButtonTransforms.OculusB != null)
            StartUpLocalPositionOculusButtonB = currentButtonTransforms.OculusB.localPosition;
        if (currentButtonTransforms.OculusX != null)
            StartUpLocalPositionOculusButtonX = currentButtonTransforms.OculusX.localPosition;
        if (currentButtonTransforms.OculusY != null)
            StartUpLocalPositionOculusButtonY = currentButtonTransforms.OculusY.localPosition;
    }

    #endregion

    /// <summary>
    /// Flips anyToolEnabled on each call. A call that turns it on hides the ring; a call that turns
    /// it off leaves the ring as it is.
    /// </summary>
    public void disableRingRenderer()
    {
        anyToolEnabled = !anyToolEnabled;
        if (anyToolEnabled)
        {
            ringElement.SetActive(!anyToolEnabled);
        }
    }


    public void OnInputChanged(InputEventData<float> eventData)
    {
        if (eventData.Handedness != handedness)
        {
            return;
        }

        if (DebugLogs)
        {
            Debug.Log(eventData.Handedness.ToString() + " InputEventData float Actionname : " + eventData.MixedRealityInputAction.Description + " Value : " + eventData.InputData.ToString());
        }

        if (eventData.MixedRealityInputAction.Id == MixedRealityInputAction.None.Id)
        {
            return;
        }

        // Grip
        if (eventData.MixedRealityInputAction.Id == gripAction.Id)
        {
            // Hysteresis means a down is raised above 0.9 and an up below 0.1, while values in
            // between keep the current state. For example, 0.95 raises down, 0.5 does nothing and
            // 0.05 raises up.
            if (eventData.InputData > 0.9f && !raiseGrip)
            {
                raiseGrip = true;

                // The raised event comes back through OnInputDown, where grip sets GripIsPressed
                // and opens the radial menu.
                CoreServices.InputSystem.RaiseOnInputDown(eventData.InputSource, handedness, gripAction);

            }
            if (eventData.InputData < 0.1f && raiseGrip)
            {
                raiseGrip = false;
                CoreServices.InputSystem.RaiseOnInputUp(eventData.InputSource, handedness, gripAction);

            }
        }

        // Trigger
        if (eventData.MixedRealityInputAction.Id == triggerAction.Id || eventData.MixedRealityInputAction.Id == SelectcAction.Id)
        {
            // Rotation is set absolutely from the rest pose each time. With the default offset of
            // -20 on x, a value of 0.5 gives the rest x angle minus 10 degrees.
            var NewRotation = eventData.InputData;
            if (currentButtonTransforms.TriggerTransform != null)
                currentButtonTransforms.TriggerTransform.localRotation = Quaternion.Euler(StartUpLocalRotationTrigger + NewRotation * triggerPressedPosition);

            // Same 0.9/0.1 hysteresis as grip, but it raises select down and up for this hand.
            if (eventData.InputData > 0.9f && !raiseSelect)
            {
                raiseSelect = true;
                CoreServices.InputSystem.RaiseOnInputDown(eventData.InputSource, handedness, SelectcAction);
            }

            // While select is latched, every trigger change also ray-checks along the first ray of
            // the source's first pointer. That pointer and ray must exist.
            if (raiseSelect)
            {
                CSGVRInteraction_RadialMenu.instance.VRCheckForObject(eventData.InputSource.Pointers[0].Rays[0].Origin, eventData.InputSource.Pointers[0].Rays[0].Direction, true);
            }

            if (eventData.InputData < 0.1f && raiseSelect)
            {
                raiseSelect = false;
                CoreServices.InputSystem.RaiseOnInputUp(eventData.InputSource, handedness, SelectcAction);
            }
        }

    }


    public void OnInputChanged(InputEventData<Vector2> eventData)
    {
        if (eventData.Handedness != handedness)
        {
            return;
        }

        if (DebugLogs)
        {
            Debug.Log(eventData.Handedness.ToString() + " InputEventData Vector2 Actionname : " + eventData.MixedRealityInputAction.Description + " ACTIONID: " + eventData.MixedRealityInputAction.Id.ToString() + " Value : " + eventData.InputData.ToString());
        }

        if (eventData.MixedRealityInputAction.Id == MixedRealityInputAction.None.Id)
        {
            return;
        }

        // Thumbstick
        if (eventData.MixedRealityInputAction.Id == thumbstickMovementAction.Id)
        {

            // The stick maps to 20 degrees per unit: x tilts around the x axis and y around z. For
            // example, (0.5, -1) with InvertThumbstickY gives (10, 0, 20).
            var Newrotation = eventData.InputData;

            Newrotation.y = InvertThumbstickY ? Newrotation.y * -1 : Newrotation.y * 1;


            currentThumbStickRotation.Set(Newrotation.x * 20, 0, Newrotation.y * 20);

            // Without grip the vector is raised as position input on the teleport action. With
            // grip held it steers the radial menu instead.
            if (GripIsPressed == false)
            {

                CoreServices.InputSystem.RaisePositionInputChanged(eventData.InputSource, handedness, TeleportAction, Newrotation);

            }

            else
            {
                CSGVRInteraction_RadialMenu.instance.setInputVector(Newrotation, handedness);
            }





            // Rest pose plus tilt plus the fixed offset, so the mesh returns to rest plus offset
            // when the stick centers.
            if (currentButtonTransforms.ThumbstickTransfrom != null)
                currentButtonTransforms.ThumbstickTransfrom.localRotation = Quaternion.Euler(StartUpLocalRotationThumbstick + currentThumbStickRotation + thumbstickMovementOffset);

        }

    }



    public void OnInputDown(InputEventData eventData)
    {
        // Sign applied to the grip rotation; -1 reverses the animation direction.
        var invert = AnimationInvert ? -1 : 1;


        if (eventData.Handedness != handedness)
        {
            return;
        }

        if (DebugLogs)
        {
            Debug.Log(eventData.Handedness.ToString() + " InputEventData input DOWN Actionname : " + eventData.MixedRealityInputAction.Description);
        }

        if (eventData.MixedRealityInputAction.Id == MixedRealityInputAction.None.Id)
        {
            return;
        }


        if (eventData.MixedRealityInputAction.Id == SelectcAction.Id)
        {
            // A second down before the matching up is ignored, so only one loop and one selection
            // run per press.
            if (downUpZaehler >= 1)
            {
                return;
            }
            downUpZaehler++;
            raiseSelect = true;


            // With the radial menu open, the press selects its item. Otherwise the source is
            // stored for the coroutine, any earlier loop is stopped so only one runs, and an
            // immediate ray check covers this frame.
            if (RENDABEXRadialMenuManager.Instance.RadialMenu.RadialMenuActive)
            {
                CSGVRInteraction_RadialMenu.instance.setSelectionPressed(handedness);
            }
            else
            {
                if (source != eventData.InputSource)
                    source = eventData.InputSource;


                StopAllCoroutines();
                StartCoroutine(LoopSelectAction());
                CSGVRInteraction_RadialMenu.instance.VRCheckForObject(eventData.InputSource.Pointers[0].Rays[0].Origin,
                eventData.InputSource.Pointers[0].Rays[0].Direction, true);
            }

        }

        if (eventData.MixedRealityInputAction.Id == MenuAction.Id)
        {
            // The menu action opens the character menu regardless of select or grip state.
            RENDABEXCharacterEvents.Instance.OpenMenu();
        }


        if (eventData.MixedRealityInputAction.Id == gripAction.Id)
        {
            if (DebugLogs)
            {
                Debug.Log("EventData ID: " + eventData.MixedRealityInputAction.Id.ToString() + " GripActionID : " + gripAction.Id.ToString());
            }

            GripIsPressed = true;

            // Grip rotates relative to the current pose, and the left hand mirrors all three axes.
            // Release restores the absolute rest rotation, so the relative turn does not build up
            // across presses.
            if (handedness == Handedness.Left && currentButtonTransforms.GripTransform != null)
            {
                currentButtonTransforms.GripTransform.Rotate(
                              gripPressedPosition.x * -1 * invert,
                              gripPressedPosition.y * -1 * invert,
                              -1 * gripPressedPosition.z * invert);
            }


            if (handedness == Handedness.Right && currentButtonTransforms.GripTransform != null)
            {
                currentButtonTransforms.GripTransform.Rotate(
                    gripPressedPosition.x * invert,
                    gripPressedPosition.y * invert,
                    gripPressedPosition.z * invert);
            }


            OnGripPressed();
        }


        if (eventData.MixedRealityInputAction.Id == OculusA.Id)
        {
            // Face buttons stay shifted while held. OnInputUp subtracts the same offset, so each
            // down needs its matching up to come back to rest.
            if (currentButtonTransforms.OculusA != null)

                currentButtonTransforms.OculusA.localPosition += ButtonOffset;
        }

        if (eventData.MixedRealityInputAction.Id == OculusB.Id)
        {
            if (currentButtonTransforms.OculusB != null)
                currentButtonTransforms.OculusB.localPosition += ButtonOffset;
        }

        if (eventData.MixedRealityInputAction.Id == OculusX.Id)
        {
            if (currentButtonTransforms.OculusX != null)
                currentButtonTransforms.OculusX.localPosition += ButtonOffset;
        }

        if (eventData.MixedRealityInputAction.Id == OculusY.Id)
        {
            if (currentButtonTransforms.OculusY != null)
                currentButtonTransforms.OculusY.localPosition += ButtonOffset;
        }
    }


    /// <summary>
    /// Input source whose pointer ray LoopSelectAction follows. It is replaced on a select down
    /// only when the radial menu is closed.
    /// </summary>
    private IMixedRealityInputSource source;

    /// <summary>
    /// Ray-checks once per frame while raiseSelect is true. Clearing the flag in OnInputUp ends the
    /// loop on its next frame.
    /// </summary>
    private IEnumerator LoopSelectAction()
    {
        while (raiseSelect)
        {
            CSGVRInteraction_RadialMenu.instance.VRCheckForObject(source.Pointers[0].Rays[0].Origin, source.Pointers[0].Rays[0].Direction, true);
            yield return null;
        }

    }

    public void OnInputUp(InputEventData eventData)
    {

        if (eventData.Handedness != handedness)
        {
            return;
        }

        if (DebugLogs)
        {
            Debug.Log(eventData.Handedness.ToString() + " InputEventData input UP Actionname : " + eventData.MixedRealityInputAction.Description);
        }

        if (eventData.MixedRealityInputAction.Id == MixedRealityInputAction.None.Id)
        {
            return;
        }

        // Touchpad press selects on the open radial menu
        if (eventData.MixedRealityInputAction.Id == touchPadAction.Id)
        {
            // When the flag is set, releasing the touchpad confirms the selection on an open
            // radial menu.
            if (touchpadPressAsSelectOnRadialMenu)
                if (RENDABEXRadialMenuManager.Instance.RadialMenu.RadialMenuActive)
                {
                    CSGVRInteraction_RadialMenu.instance.setSelectionPressed(handedness);
                }
        }


        if (eventData.MixedRealityInputAction.Id == SelectcAction.Id)
        {
            // An up without a recorded down is ignored, which keeps the counter from going
            // negative.
            if (downUpZaehler <= 0)
            {
                return;
            }
            downUpZaehler--;
            // Clearing the flag stops both LoopSelectAction and the float handler's per-change
            // checks. The last check passes false, where the press paths pass true.
            raiseSelect = false;
            CSGVRInteraction_RadialMenu.instance.VRCheckForObject(eventData.InputSource.Pointers[0].Rays[0].Origin,
            eventData.InputSource.Pointers[0].Rays[0].Direction, false);
        }

        if (eventData.MixedRealityInputAction.Id == gripAction.Id)
        {
            if (DebugLogs)
            {
                Debug.Log("EventData ID: " + eventData.MixedRealityInputAction.Id.ToString() + " GripActionID : " + gripAction.Id.ToString());
            }

            GripIsPressed = false;



            if (handedness == Handedness.Left && currentButtonTransforms.GripTransform != null)
            {
                // Restores the rest rotation captured from the current set, undoing the relative
                // turn from OnInputDown.
                currentButtonTransforms.GripTransform.localRotation = Quaternion.Euler(StartUpLocalRotationGrip + Vector3.zero);

            }


            if (handedness == Handedness.Right && currentButtonTransforms.GripTransform != null)
            {
                currentButtonTransforms.GripTransform.localRotation = Quaternion.Euler(StartUpLocalRotationGrip + Vector3.zero);
            }


            OnGripReleased();
        }


        if (eventData.MixedRealityInputAction.Id == OculusA.Id)
        {
            if (currentButtonTransforms.OculusA != null)
                currentButtonTransforms.OculusA.localPosition -= ButtonOffset;
        }

        if (eventData.MixedRealityInputAction.Id == OculusB.Id)
        {
            if (currentButtonTransforms.OculusB != null)
                currentButtonTransforms.OculusB.localPosition -= ButtonOffset;
        }

        if (eventData.MixedRealityInputAction.Id == OculusX.Id)
        {
            if (currentButtonTransforms.OculusX != null)
                currentButtonTransforms.OculusX.localPosition -= ButtonOffset;
        }

        if (eventData.MixedRealityInputAction.Id == OculusY.Id)
        {
            if (currentButtonTransforms.OculusY != null)
                currentButtonTransforms.OculusY.localPosition -= ButtonOffset;
        }

    }

    /// <summary>
    /// Subscribes to vector, float and digital input events. The null-conditional makes this a
    /// no-op when no input system exists.
    /// </summary>
    protected override void RegisterHandlers()
    {
        if (DebugLogs)
        {
            Debug.Log("RENDABEX Controller Manager RegisterHandlers");
        }

        CoreServices.InputSystem?.RegisterHandler<IMixedRealityInputHandler<Vector2>>(this);
        CoreServices.InputSystem?.RegisterHandler<IMixedRealityInputHandler<float>>(this);
        CoreServices.InputSystem?.RegisterHandler<IMixedRealityInputHandler>(this);

    }

    /// <summary>
    /// Removes the same three subscriptions that RegisterHandlers adds.
    /// </summary>
    protected override void UnregisterHandlers()
    {
        if (DebugLogs)
        {
            Debug.Log("RENDABEX Controller Manager UnregisterHandlers");
        }


        CoreServices.InputSystem?.UnregisterHandler<IMixedRealityInputHandler<Vector2>>(this);
        CoreServices.InputSystem?.UnregisterHandler<IMixedRealityInputHandler<float>>(this);
        CoreServices.InputSystem?.UnregisterHandler<IMixedRealityInputHandler>(this);

    }


    #region Handle Accions

    /// <summary>
    /// Grip down opens the radial menu for this hand and grip up closes it. Both calls need the
    /// radial menu instance to exist.
    /// </summary>
    private void OnGripPressed()
    {
        CSGVRInteraction_RadialMenu.instance.openRadialMenuVR(handedness);
    }

    private void OnGripReleased()
    {
        CSGVRInteraction_RadialMenu.instance.closeRadialMenuVR(handedness);
    }

    #endregion
}
