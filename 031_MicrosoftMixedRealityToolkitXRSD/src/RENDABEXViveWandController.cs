/*
 * Feeds a left- or right-hand Vive wand's Unity XR device features into MRTK interaction mappings
 * by overriding the generic XR SDK controller's per-mapping pose, button and two-axis updates.
 * Each override reads one feature from the InputDevice and writes it into the mapping. It then
 * raises an input-system event only when the mapping reports a change. Pointer pose state lives in
 * instance fields across calls, so a failed read keeps the last good value. Input types an
 * override doesn't handle go to the base class (pose) or are skipped (buttons, axes).
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;
using UnityEngine;
using UnityEngine.XR;
using Unity.Profiling;
using Microsoft.MixedReality.Toolkit;

namespace Microsoft.MixedReality.Toolkit.XRSDK.OpenXR
{
    /// <summary>
    /// Represents an Vive wand controller
    /// </summary>
    [MixedRealityController(SupportedControllerType.ViveWand, new[] { Handedness.Left, Handedness.Right })]
    public class RENDABEXViveWandController : GenericXRSDKController
    {
        // Each marker wraps the whole body of one override so its time shows up as a separate
        // sample in the Unity profiler.
        private static readonly Unity.Profiling.ProfilerMarker UpdatePoseDataPerfMarker = new Unity.Profiling.ProfilerMarker("[MRTK] RENDABEXVivieWandController.UpdatePoseData");
        private static readonly Unity.Profiling.ProfilerMarker UpdateButtonDataPerfMarker = new Unity.Profiling.ProfilerMarker("[MRTK] RENDABEXVivieWandController.UpdateButtonData");
        private static readonly Unity.Profiling.ProfilerMarker UpdateDualAxisDataPerfMarker = new Unity.Profiling.ProfilerMarker("[MRTK] RENDABEXVivieWandController.UpdateDualAxisData");

        // These serve as out targets for TryGetFeatureValue; only currentPointerPose keeps values
        // from successful reads.
        private Vector3 currentPointerPosition = Vector3.zero;
        private Quaternion currentPointerRotation = Quaternion.identity;
        // Until the first successful read, the reported pointer pose is the origin with identity
        // rotation.
        private MixedRealityPose currentPointerPose = MixedRealityPose.ZeroIdentity;

        /// <inheritdoc />
        public RENDABEXViveWandController(TrackingState trackingState, Handedness controllerHandedness, IMixedRealityInputSource inputSource = null, MixedRealityInteractionMapping[] interactions = null)
            : base(trackingState, controllerHandedness, inputSource, interactions, new RENDABEXViveWandControllerDefinition(controllerHandedness)) { }

        /// <summary>
        /// Update the position data for the controller's Pose input.
        /// </summary>
        /// <remarks>
        /// Update the source data from the provided platform SDK
        /// Set the interaction mapping's PoseData from the updated source data
        /// If changed, raise the appropriate MixedRealityInputAction.
        /// </remarks>
        /// <param name="interactionMapping"></param>
        /// <param name="inputDevice"></param>
        protected override void UpdatePoseData(MixedRealityInteractionMapping interactionMapping, InputDevice inputDevice)
        {
            // The using scope ends the profiler sample on every exit path, including the
            // base-class call.
            using (UpdatePoseDataPerfMarker.Auto())
            {
                // Only the spatial pointer is read from the pointer usages here; any other pose
                // mapping is left to the generic controller.
                if (interactionMapping.InputType == DeviceInputType.SpatialPointer)
                {
                    // Position and rotation are read and applied independently, so one can update
                    // while the other keeps its previous value.
                    if (inputDevice.TryGetFeatureValue(CustomUsages.PointerPosition, out currentPointerPosition))
                    {
                        // Turns the device-space point into world space through the playspace
                        // transform.
                        currentPointerPose.Position = MixedRealityPlayspace.TransformPoint(currentPointerPosition);
                    }

                    if (inputDevice.TryGetFeatureValue(CustomUsages.PointerRotation, out currentPointerRotation))
                    {
                        // The playspace rotation is applied after the device rotation, so with a
                        // playspace yawed 90° about Y, a device pointing along +Z ends up pointing
                        // along world +X.
                        currentPointerPose.Rotation = MixedRealityPlayspace.Rotation * currentPointerRotation;
                    }

                    // Changed is read right after this assignment, so the event below reflects
                    // this update.
                    interactionMapping.PoseData = currentPointerPose;

                    // Raise input system events if it is enabled.
                    if (interactionMapping.Changed)
                    {
                        // With no input system service registered, the null-conditional call
                        // raises nothing.
                        CoreServices.InputSystem?.RaisePoseInputChanged(InputSource, ControllerHandedness, interactionMapping.MixedRealityInputAction, interactionMapping.PoseData);
                    }
                }
                else
                {
                    base.UpdatePoseData(interactionMapping, inputDevice);
                }
            }
        }

        /// <summary>
        /// Update the buttun data for the controller's button input:
        /// Set rteh interaction mapping's BoolData from the updated source data
        /// If changed, raise the appropriate MixedRealityInputActino.
        /// </summary>
        protected override void UpdateButtonData(MixedRealityInteractionMapping interactionMapping, InputDevice inputDevice)
        {
            // Every return inside this block, including the switch default, still closes the
            // profiler sample.
            using (UpdateButtonDataPerfMarker.Auto())
            {
                // Touch is taken from the analog value rather than a bool usage: 0.02 gives true
                // and 0.0 gives false. If the read fails, TriggerTouch falls to the switch below,
                // hits default and returns without raising an event.
                if (interactionMapping.InputType == DeviceInputType.TriggerTouch
                    && inputDevice.TryGetFeatureValue(CommonUsages.trigger, out float singleAxisValue))
                {
                    interactionMapping.BoolData = !Mathf.Approximately(singleAxisValue, 0.0f);
                }
                else if (interactionMapping.InputType == DeviceInputType.GripTouch
                    && inputDevice.TryGetFeatureValue(CommonUsages.grip, out  singleAxisValue))
                {
                    interactionMapping.BoolData = !Mathf.Approximately(singleAxisValue, 0.0f);
                }
                else
                {
                    // Every case assigns this before the break, and the default returns, so it is
                    // always set when the read below runs.
                    InputFeatureUsage<bool> boolInputAction;
                    // For most buttons, use the mapping that's provided in CommonUsages
                    switch (interactionMapping.InputType)
                    {
                        // Near-touch, press and select all read the same trigger button, so they
                        // report identical values.
                        case DeviceInputType.TriggerNearTouch:
                        case DeviceInputType.TriggerPress:
                        case DeviceInputType.Select:
                            boolInputAction = CommonUsages.triggerButton;
                            break;
                        // Grip near-touch and press share the grip button the same way.
                        case DeviceInputType.GripNearTouch:
                        case DeviceInputType.GripPress:
                            boolInputAction = CommonUsages.gripButton;
                            break;
                        // A generic button press is treated as the primary button.
                        case DeviceInputType.ButtonPress:
                        case DeviceInputType.PrimaryButtonPress:
                            boolInputAction = CommonUsages.primaryButton;
                            break;
                        case DeviceInputType.SecondaryButtonPress:
                            boolInputAction = CommonUsages.secondaryButton;
                            break;
                        case DeviceInputType.TouchpadTouch:
                            boolInputAction = CommonUsages.primary2DAxisTouch;
                            break;
                        case DeviceInputType.TouchpadPress:
                            boolInputAction = CommonUsages.primary2DAxisClick;
                            break;
                        case DeviceInputType.Menu:
                            boolInputAction = CommonUsages.menuButton;
                            break;
                        // The touchpad is only available on certain Windows Mixed Reality, but it can be used as a stand-in for a thumbstick on
                        // other controllers provided that the consumer driving the input works with that assumption
                        case DeviceInputType.ThumbStickTouch:
                            boolInputAction = CommonUsages.primary2DAxisTouch;
                            break;
                        case DeviceInputType.ThumbStickPress:
                            boolInputAction = CommonUsages.primary2DAxisClick;
                            break;
                        // Unmapped input types return here, so BoolData is untouched and no down
                        // or up event is raised.
                        default:
                            return;
                    }

                    // On a failed read, BoolData keeps its previous value.
                    if (inputDevice.TryGetFeatureValue(boolInputAction, out var value))
                    {
                        interactionMapping.BoolData = value;
                    }
                }

                // Raise input system events if it is enabled.
                if (interactionMapping.Changed)
                {
                    // The new value picks the event: a change to true raises down and a change to
                    // false raises up.
                    if (interactionMapping.BoolData)
                    {
                        CoreServices.InputSystem?.RaiseOnInputDown(InputSource, ControllerHandedness, interactionMapping.MixedRealityInputAction);
                    }
                    else
                    {
                        CoreServices.InputSystem?.RaiseOnInputUp(InputSource, ControllerHandedness, interactionMapping.MixedRealityInputAction);
                    }
                }
            }
        }
        /// <summary>
        /// Update the "Touchpad" Vector2 input from the device.
        /// </summary>
        protected override void UpdateDualAxisData(MixedRealityInteractionMapping interactionMapping, InputDevice inputDevice)
        {
            using (UpdateDualAxisDataPerfMarker.Auto())
            {
                InputFeatureUsage<Vector2> dualAxisAction;

                // Thumbstick and touchpad mappings read the same primary 2D axis, so both receive
                // identical vectors.
                switch (interactionMapping.InputType)
                {
                    case DeviceInputType.ThumbStick:
                    case DeviceInputType.Touchpad:
                        dualAxisAction = CommonUsages.primary2DAxis;
                        break;
                    default:
                        // Other input types return without reading the device or raising an event.
                        return;
                }

                // If the axis can't be read, Vector2Data keeps its previous value.
                if (inputDevice.TryGetFeatureValue(dualAxisAction, out Vector2 inputData))
                {
                    interactionMapping.Vector2Data = inputData;
                }

                // Raise input system events if it is enabled.
                if (interactionMapping.Changed)
                {
                    // Sends the full Vector2, for example (0.5, -1) for a touch at the right of
                    // centre on the bottom edge.
                    CoreServices.InputSystem?.RaisePositionInputChanged(InputSource, ControllerHandedness, interactionMapping.MixedRealityInputAction, interactionMapping.Vector2Data);
                }
            }
        }
    }
}
