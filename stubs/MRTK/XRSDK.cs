// Stand-in for the Mixed Reality Toolkit's XR SDK controllers: a controller fed from a
// UnityEngine.XR InputDevice. UpdateController (called once a frame by the toolkit's device
// manager, or by a test) hands each of its mappings to the update method for its kind; a subclass
// reads the device there and raises input events.
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.XR;

namespace Microsoft.MixedReality.Toolkit.XRSDK.Input
{
    public class GenericXRSDKController : BaseController
    {
        public GenericXRSDKController(TrackingState trackingState, Handedness controllerHandedness, IMixedRealityInputSource inputSource = null,
            MixedRealityInteractionMapping[] interactions = null, IMixedRealityInputSourceDefinition definition = null)
            : base(trackingState, controllerHandedness, inputSource, interactions, definition)
        {
        }

        public virtual void UpdateController(InputDevice inputDevice)
        {
            foreach (MixedRealityInteractionMapping mapping in Interactions)
            {
                switch (mapping.AxisType)
                {
                    case AxisType.Digital:
                        UpdateButtonData(mapping, inputDevice);
                        break;
                    case AxisType.DualAxis:
                        UpdateDualAxisData(mapping, inputDevice);
                        break;
                    case AxisType.SixDof:
                        UpdatePoseData(mapping, inputDevice);
                        break;
                }
            }
        }

        /// <summary>The device's own pose is not tracked here.</summary>
        protected virtual void UpdatePoseData(MixedRealityInteractionMapping interactionMapping, InputDevice inputDevice)
        {
        }

        protected virtual void UpdateButtonData(MixedRealityInteractionMapping interactionMapping, InputDevice inputDevice)
        {
        }

        protected virtual void UpdateDualAxisData(MixedRealityInteractionMapping interactionMapping, InputDevice inputDevice)
        {
        }
    }
}

namespace Microsoft.MixedReality.Toolkit.XRSDK.OpenXR
{
    /// <summary>Feature usages that OpenXR controllers report beside the common ones.</summary>
    public static class CustomUsages
    {
        public static readonly InputFeatureUsage<Vector3> PointerPosition = new InputFeatureUsage<Vector3>("PointerPosition");
        public static readonly InputFeatureUsage<Quaternion> PointerRotation = new InputFeatureUsage<Quaternion>("PointerRotation");
    }
}
