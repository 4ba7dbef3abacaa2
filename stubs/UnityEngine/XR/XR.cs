// Stand-in for the engine's XR module (UnityEngine.XR): whether XR is on, the tracked devices at
// each node and their feature values. No headset or controller exists: a test connects devices
// with InputDevices.Connect (raising deviceConnected), sets their feature values with
// InputDevice.SetFeatureValue, and switches XR with XRSettings.LoadDeviceByName / enabled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.XR
{
    public enum XRNode
    {
        LeftEye = 0,
        RightEye = 1,
        CenterEye = 2,
        Head = 3,
        LeftHand = 4,
        RightHand = 5,
        GameController = 6,
        TrackingReference = 7,
        HardwareTracker = 8
    }

    /// <summary>Names one value a device reports (a button, trigger, stick, pose...).</summary>
    public struct InputFeatureUsage<T>
    {
        public InputFeatureUsage(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class CommonUsages
    {
        public static InputFeatureUsage<float> trigger = new InputFeatureUsage<float>("Trigger");
        public static InputFeatureUsage<float> grip = new InputFeatureUsage<float>("Grip");
        public static InputFeatureUsage<bool> triggerButton = new InputFeatureUsage<bool>("TriggerButton");
        public static InputFeatureUsage<bool> gripButton = new InputFeatureUsage<bool>("GripButton");
        public static InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static InputFeatureUsage<bool> secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
        public static InputFeatureUsage<bool> menuButton = new InputFeatureUsage<bool>("MenuButton");
        public static InputFeatureUsage<bool> primary2DAxisTouch = new InputFeatureUsage<bool>("Primary2DAxisTouch");
        public static InputFeatureUsage<bool> primary2DAxisClick = new InputFeatureUsage<bool>("Primary2DAxisClick");
        public static InputFeatureUsage<Vector2> primary2DAxis = new InputFeatureUsage<Vector2>("Primary2DAxis");
    }

    /// <summary>A tracked device; the default value is no device (not valid, no manufacturer).</summary>
    public struct InputDevice
    {
        internal sealed class Record
        {
            public string manufacturer;
            public XRNode node;
            public bool connected = true;
            public readonly Dictionary<string, object> features = new Dictionary<string, object>();
        }

        internal readonly Record record;

        internal InputDevice(Record record)
        {
            this.record = record;
        }

        public bool isValid => record != null && record.connected;
        public string manufacturer => record?.manufacturer;

        /// <summary>Stand-in: the device now reports this value for the usage.</summary>
        public void SetFeatureValue<T>(InputFeatureUsage<T> usage, T value)
        {
            if (record == null)
                throw new InvalidOperationException("No device");
            record.features[usage.name] = value;
        }

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<float> usage, out float value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<Vector2> usage, out Vector2 value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<Vector3> usage, out Vector3 value) => TryGet(usage.name, out value);
        public bool TryGetFeatureValue(InputFeatureUsage<Quaternion> usage, out Quaternion value) => TryGet(usage.name, out value);

        private bool TryGet<T>(string usage, out T value)
        {
            if (isValid && record.features.TryGetValue(usage, out object v) && v is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }
    }

    public static class InputDevices
    {
        private static readonly List<InputDevice.Record> devices = new List<InputDevice.Record>();

        public static event Action<InputDevice> deviceConnected;
        public static event Action<InputDevice> deviceDisconnected;

        /// <summary>The first connected device at the node, or no device.</summary>
        public static InputDevice GetDeviceAtXRNode(XRNode node)
            => new InputDevice(devices.FirstOrDefault(d => d.node == node));

        /// <summary>Stand-in: connects a device at the node and raises deviceConnected.</summary>
        public static InputDevice Connect(XRNode node, string manufacturer)
        {
            var record = new InputDevice.Record { node = node, manufacturer = manufacturer };
            devices.Add(record);
            var device = new InputDevice(record);
            deviceConnected?.Invoke(device);
            return device;
        }

        /// <summary>Stand-in: removes the device and raises deviceDisconnected.</summary>
        public static void Disconnect(InputDevice device)
        {
            if (device.record == null || !devices.Remove(device.record))
                return;
            device.record.connected = false;
            deviceDisconnected?.Invoke(device);
        }

        /// <summary>Stand-in: removes every device and handler (between test runs).</summary>
        public static void Reset()
        {
            devices.Clear();
            deviceConnected = null;
            deviceDisconnected = null;
        }
    }

    public static class XRSettings
    {
        /// <summary>Whether XR rendering is on.</summary>
        public static bool enabled { get; set; }

        /// <summary>The loaded XR device's name; "" when none is loaded.</summary>
        public static string loadedDeviceName { get; private set; } = "";

        /// <summary>True while XR is on and a device is loaded.</summary>
        public static bool isDeviceActive => enabled && loadedDeviceName.Length > 0;

        /// <summary>Loads the named XR device ("None" or "" unloads it) and turns XR on or off with it.</summary>
        public static void LoadDeviceByName(string deviceName)
        {
            loadedDeviceName = string.IsNullOrEmpty(deviceName) || deviceName == "None" ? "" : deviceName;
            enabled = loadedDeviceName.Length > 0;
        }
    }
}
