// Stand-in for the engine's Input System package: actions and references to them. Nothing reads a
// real device: a test drives an action with the stand-in SetValue, which raises started and
// performed when the control is actuated (a non-zero value) and canceled when it returns to rest,
// while the action is enabled, as a bound control would.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>The control (button, trigger, stick) that drove an action.</summary>
    public class InputControl
    {
    }

    public class InputAction
    {
        private object value;
        private InputControl activeControl;

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() => enabled = true;

        public void Disable()
        {
            if (enabled && value != null && !IsRest(value))
                canceled?.Invoke(new CallbackContext(this, activeControl));
            enabled = false;
        }

        /// <summary>The action's current value (default when it has none or is at rest).</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (value == null)
                return default;
            if (value is TValue v)
                return v;
            throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from action '" + name + "' holding a '" + value.GetType().Name + "'");
        }

        /// <summary>
        /// Stand-in: the bound control moves to this value (a button 1 or 0, a trigger 0..1, a stick
        /// Vector2). While enabled: leaving rest raises started then performed, a change while
        /// actuated raises performed, returning to rest raises canceled.
        /// </summary>
        public void SetValue<TValue>(TValue newValue) where TValue : struct
        {
            bool wasActuated = value != null && !IsRest(value);
            value = newValue;
            activeControl = new InputControl();
            if (!enabled)
                return;
            if (IsRest(newValue))
            {
                if (wasActuated)
                    canceled?.Invoke(new CallbackContext(this, activeControl));
                return;
            }
            if (!wasActuated)
                started?.Invoke(new CallbackContext(this, activeControl));
            performed?.Invoke(new CallbackContext(this, activeControl));
        }

        private static bool IsRest(object v) => v switch
        {
            float f => f == 0f,
            bool b => !b,
            int i => i == 0,
            Vector2 v2 => v2 == Vector2.zero,
            Vector3 v3 => v3 == Vector3.zero,
            _ => false
        };

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action, InputControl control)
            {
                this.action = action;
                this.control = control;
            }

            public InputAction action { get; }
            public InputControl control { get; }
        }
    }

    /// <summary>An asset that points at one action.</summary>
    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action?.name;
            return reference;
        }
    }

    /// <summary>An action given either directly or through a reference.</summary>
    public struct InputActionProperty
    {
        private readonly InputAction directAction;

        public InputActionProperty(InputAction action)
        {
            directAction = action;
            reference = null;
        }

        public InputActionProperty(InputActionReference reference)
        {
            directAction = null;
            this.reference = reference;
        }

        public InputActionReference reference { get; }
        public InputAction action => reference != null ? reference.action : directAction;
    }

    /// <summary>A set of actions kept as an asset (a plain holder here).</summary>
    public class InputActionAsset : ScriptableObject
    {
    }

    public static class InputActionRebindingExtensions
    {
        /// <summary>An interactive rebinding of an action; nothing listens here.</summary>
        public sealed class RebindingOperation : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>The UI input module fed by the Input System (a plain component here).</summary>
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}

namespace UnityEngine.InputSystem.XR
{
    /// <summary>Drives its transform from a tracked device's pose; no device moves it here.</summary>
    public class TrackedPoseDriver : MonoBehaviour
    {
    }
}
