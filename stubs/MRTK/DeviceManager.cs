// Stand-in for the Mixed Reality Toolkit's controller registration, its scene object and its XR
// SDK device manager. A controller class names the controller type and the hands it serves with
// [MixedRealityController]. The scene's MixedRealityToolkit object runs the device manager while
// it is enabled: for each controller that connects at a hand (UnityEngine.XR InputDevices), the
// manager creates the class registered for the device's type, gives it the input actions of the
// matching controller mapping (the toolkit's profile), updates it from the device every frame and
// drops it when the device disconnects. The toolkit reads a device's type from its name; the
// stand-in's devices carry only a manufacturer, so "HTC" is taken for a Vive wand, "Oculus" for an
// Oculus Touch controller and anything else for a generic controller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;
using UnityEngine;
using UnityEngine.XR;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public enum SupportedControllerType
    {
        GenericUnity,
        ViveWand,
        OculusTouch
    }

    /// <summary>Registers a controller class for a controller type and the hands it serves.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MixedRealityControllerAttribute : Attribute
    {
        public MixedRealityControllerAttribute(SupportedControllerType supportedControllerType, Handedness[] supportedHandedness = null)
        {
            SupportedControllerType = supportedControllerType;
            SupportedHandedness = supportedHandedness ?? new[] { Handedness.None };
        }

        public SupportedControllerType SupportedControllerType { get; }
        public Handedness[] SupportedHandedness { get; }
    }

    /// <summary>One entry of the profile: the input actions a controller class gets for one hand.</summary>
    public class MixedRealityControllerMapping
    {
        public MixedRealityControllerMapping(Type controllerType, Handedness handedness, MixedRealityInteractionMapping[] interactions)
        {
            ControllerType = controllerType;
            Handedness = handedness;
            Interactions = interactions;
        }

        public Type ControllerType { get; }
        public Handedness Handedness { get; }
        public MixedRealityInteractionMapping[] Interactions { get; }
    }
}

namespace Microsoft.MixedReality.Toolkit.XRSDK.Input
{
    /// <summary>Creates, updates and drops the controllers of the XR devices at the hands.</summary>
    public class XRSDKDeviceManager : IMixedRealityService
    {
        private readonly IList<MixedRealityControllerMapping> controllerMappings;
        private readonly Dictionary<InputDevice, GenericXRSDKController> controllers = new Dictionary<InputDevice, GenericXRSDKController>();

        public XRSDKDeviceManager(IList<MixedRealityControllerMapping> controllerMappings = null)
        {
            this.controllerMappings = controllerMappings ?? new List<MixedRealityControllerMapping>();
        }

        public IReadOnlyList<GenericXRSDKController> ActiveControllers => controllers.Values.ToList();

        /// <summary>Takes the devices already at the hands and listens for the others.</summary>
        public void Enable()
        {
            InputDevices.deviceConnected += GetOrAddController;
            InputDevices.deviceDisconnected += RemoveController;
            GetOrAddController(InputDevices.GetDeviceAtXRNode(XRNode.LeftHand));
            GetOrAddController(InputDevices.GetDeviceAtXRNode(XRNode.RightHand));
        }

        public void Disable()
        {
            InputDevices.deviceConnected -= GetOrAddController;
            InputDevices.deviceDisconnected -= RemoveController;
            controllers.Clear();
        }

        /// <summary>Once a frame: each controller reads its device.</summary>
        public void Update()
        {
            foreach (KeyValuePair<InputDevice, GenericXRSDKController> entry in controllers.ToList())
                entry.Value.UpdateController(entry.Key);
        }

        private void GetOrAddController(InputDevice device)
        {
            if (!device.isValid || controllers.ContainsKey(device))
                return;
            Handedness hand = device.record.node == XRNode.LeftHand ? Handedness.Left
                : device.record.node == XRNode.RightHand ? Handedness.Right : Handedness.None;
            if (hand == Handedness.None)
                return;

            SupportedControllerType type = ControllerTypeOf(device);
            Type controllerType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(LoadableTypes)
                .FirstOrDefault(t => !t.IsAbstract && typeof(GenericXRSDKController).IsAssignableFrom(t)
                    && t.GetCustomAttribute<MixedRealityControllerAttribute>() is MixedRealityControllerAttribute a
                    && a.SupportedControllerType == type && a.SupportedHandedness.Contains(hand))
                ?? typeof(GenericXRSDKController);

            MixedRealityInteractionMapping[] interactions = controllerMappings
                .FirstOrDefault(m => m.ControllerType == controllerType && m.Handedness == hand)?.Interactions?
                .Select(i => new MixedRealityInteractionMapping(i.Id, i.Description, i.AxisType, i.InputType, i.MixedRealityInputAction))
                .ToArray();

            ConstructorInfo constructor = controllerType.GetConstructors().First(c => c.GetParameters().Length >= 4);
            object[] arguments = constructor.GetParameters()
                .Select((p, i) => i == 0 ? TrackingState.Tracked : i == 1 ? hand : i == 3 ? interactions : p.HasDefaultValue ? p.DefaultValue : null)
                .ToArray();
            controllers[device] = (GenericXRSDKController)constructor.Invoke(arguments);
        }

        private void RemoveController(InputDevice device) => controllers.Remove(device);

        private static SupportedControllerType ControllerTypeOf(InputDevice device)
        {
            string manufacturer = device.manufacturer ?? "";
            if (manufacturer.Contains("HTC"))
                return SupportedControllerType.ViveWand;
            if (manufacturer.Contains("Oculus"))
                return SupportedControllerType.OculusTouch;
            return SupportedControllerType.GenericUnity;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace Microsoft.MixedReality.Toolkit
{
    /// <summary>
    /// The scene's toolkit object: while enabled it registers and runs the XR SDK device manager
    /// with the controller mappings of its profile (set them before a controller connects).
    /// </summary>
    public class MixedRealityToolkit : MonoBehaviour
    {
        public List<MixedRealityControllerMapping> ControllerMappings = new List<MixedRealityControllerMapping>();

        private XRSDKDeviceManager deviceManager;

        private void OnEnable()
        {
            deviceManager = new XRSDKDeviceManager(ControllerMappings);
            MixedRealityServiceRegistry.AddService(deviceManager);
            deviceManager.Enable();
        }

        private void Update() => deviceManager?.Update();

        private void OnDisable()
        {
            deviceManager.Disable();
            MixedRealityServiceRegistry.RemoveService(deviceManager);
            deviceManager = null;
        }
    }
}
