// Stand-in for the Mixed Reality Toolkit's input system: input actions, input events and the
// handlers that listen to them globally, pointers, cursors and controller mappings. The input
// system really delivers what is raised on it (RaiseOnInputDown/Up, RaisePositionInputChanged,
// RaisePoseInputChanged) to the handlers registered for that kind of event. Pointers, cursors and
// lines are plain holders (nothing is cast or drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public struct MixedRealityInputAction
    {
        public MixedRealityInputAction(uint id, string description, AxisType axisConstraint = AxisType.None)
        {
            Id = id;
            Description = description;
            AxisConstraint = axisConstraint;
        }

        public static MixedRealityInputAction None { get; } = new MixedRealityInputAction(0, "None");

        public uint Id { get; }
        public string Description { get; }
        public AxisType AxisConstraint { get; }

        public static bool operator ==(MixedRealityInputAction a, MixedRealityInputAction b) => a.Id == b.Id && a.AxisConstraint == b.AxisConstraint;
        public static bool operator !=(MixedRealityInputAction a, MixedRealityInputAction b) => !(a == b);
        public override bool Equals(object obj) => obj is MixedRealityInputAction a && this == a;
        public override int GetHashCode() => (int)Id ^ ((int)AxisConstraint << 24);
    }

    public enum TrackingState
    {
        NotApplicable = 0,
        NotTracked,
        Tracked
    }

    public enum DeviceInputType
    {
        None = 0,
        SpatialPointer,
        Select,
        Menu,
        TriggerTouch,
        TriggerNearTouch,
        TriggerPress,
        GripTouch,
        GripNearTouch,
        GripPress,
        ButtonPress,
        PrimaryButtonPress,
        SecondaryButtonPress,
        ThumbStick,
        ThumbStickTouch,
        ThumbStickPress,
        Touchpad,
        TouchpadTouch,
        TouchpadPress
    }

    public interface IMixedRealityInputSource
    {
    }

    public class InputEventData
    {
        public InputEventData(IMixedRealityInputSource inputSource, Handedness handedness, MixedRealityInputAction inputAction)
        {
            InputSource = inputSource;
            Handedness = handedness;
            MixedRealityInputAction = inputAction;
        }

        public IMixedRealityInputSource InputSource { get; }
        public Handedness Handedness { get; }
        public MixedRealityInputAction MixedRealityInputAction { get; }
    }

    public class InputEventData<T> : InputEventData
    {
        public InputEventData(IMixedRealityInputSource inputSource, Handedness handedness, MixedRealityInputAction inputAction, T inputData)
            : base(inputSource, handedness, inputAction)
        {
            InputData = inputData;
        }

        public T InputData { get; }
    }

    public interface IMixedRealityInputHandler
    {
        void OnInputUp(InputEventData eventData);
        void OnInputDown(InputEventData eventData);
    }

    public interface IMixedRealityInputHandler<T>
    {
        void OnInputChanged(InputEventData<T> eventData);
    }

    public interface IMixedRealityInputSystem : IMixedRealityService
    {
        /// <summary>Registers a handler for every event of the kind T, wherever the focus is.</summary>
        void RegisterHandler<T>(T handler) where T : class;
        void UnregisterHandler<T>(T handler) where T : class;
        void RaiseOnInputDown(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction);
        void RaiseOnInputUp(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction);
        void RaisePositionInputChanged(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, Vector2 position);
        void RaisePoseInputChanged(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, MixedRealityPose inputData);
    }

    /// <summary>Delivers raised input events to the handlers registered for their kind.</summary>
    public class MixedRealityInputSystem : IMixedRealityInputSystem
    {
        /// <summary>
        /// In this stub a raised event goes only to handlers registered here under the interface
        /// type they were registered as. The toolkit's input system also sends each input event to
        /// the object that a pointer focuses.
        /// </summary>
        private readonly List<(Type kind, object handler)> handlers = new List<(Type, object)>();

        public void RegisterHandler<T>(T handler) where T : class
        {
            if (handler != null && !handlers.Contains((typeof(T), handler)))
                handlers.Add((typeof(T), handler));
        }

        public void UnregisterHandler<T>(T handler) where T : class => handlers.Remove((typeof(T), handler));

        public void RaiseOnInputDown(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction)
        {
            var data = new InputEventData(source, handedness, inputAction);
            foreach (IMixedRealityInputHandler h in HandlersOf<IMixedRealityInputHandler>())
                h.OnInputDown(data);
        }

        public void RaiseOnInputUp(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction)
        {
            var data = new InputEventData(source, handedness, inputAction);
            foreach (IMixedRealityInputHandler h in HandlersOf<IMixedRealityInputHandler>())
                h.OnInputUp(data);
        }

        public void RaisePositionInputChanged(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, Vector2 position)
            => RaiseChanged(source, handedness, inputAction, position);

        public void RaisePoseInputChanged(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, MixedRealityPose inputData)
            => RaiseChanged(source, handedness, inputAction, inputData);

        private void RaiseChanged<T>(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, T value)
        {
            var data = new InputEventData<T>(source, handedness, inputAction, value);
            foreach (IMixedRealityInputHandler<T> h in HandlersOf<IMixedRealityInputHandler<T>>())
                h.OnInputChanged(data);
        }

        /// <summary>The live handlers registered for the kind (a destroyed component gets nothing).</summary>
        private List<T> HandlersOf<T>() => handlers
            .Where(h => h.kind == typeof(T) && !(h.handler is UnityEngine.Object o && o == null))
            .Select(h => (T)h.handler).ToList();
    }

    /// <summary>A component that listens to the input system globally while it is enabled (after Start).</summary>
    public abstract class InputSystemGlobalHandlerListener : MonoBehaviour
    {
        private bool started;

        protected virtual void OnEnable()
        {
            if (started)
                RegisterHandlers();
        }

        protected virtual void Start()
        {
            started = true;
            RegisterHandlers();
        }

        protected virtual void OnDisable()
        {
            if (started)
                UnregisterHandlers();
        }

        protected abstract void RegisterHandlers();
        protected abstract void UnregisterHandlers();
    }

    public interface IMixedRealityPointer
    {
        bool IsInteractionEnabled { get; }
    }

    public interface IMixedRealityCursor
    {
        void SetVisibility(bool visible);
    }

    /// <summary>A pointer's cursor; holds whether it is shown.</summary>
    public class BaseCursor : MonoBehaviour, IMixedRealityCursor
    {
        public bool IsVisible { get; private set; } = true;

        /// <summary>
        /// Only stores the flag in this stub. The toolkit's cursor also shows or hides its
        /// renderers.
        /// </summary>
        public void SetVisibility(bool visible) => IsVisible = visible;
    }

    /// <summary>The hand ray pointer: holds its hand, its cursor and whether it interacts.</summary>
    public class ShellHandRayPointer : MonoBehaviour, IMixedRealityPointer
    {
        public Handedness Handedness { get; set; }
        public IMixedRealityCursor BaseCursor { get; set; }
        public bool IsInteractionEnabled { get; set; } = true;
    }

    /// <summary>Draws a pointer's line (nothing is drawn); holds its width multiplier.</summary>
    public class MixedRealityLineRenderer : MonoBehaviour
    {
        public float WidthMultiplier { get; set; } = 1f;
    }

    public class GazeProvider : MonoBehaviour
    {
    }

    public class MixedRealityInputModule : MonoBehaviour
    {
    }

    public class FocusEventData
    {
        public FocusEventData(IMixedRealityPointer pointer, GameObject oldFocusedObject, GameObject newFocusedObject)
        {
            Pointer = pointer;
            OldFocusedObject = oldFocusedObject;
            NewFocusedObject = newFocusedObject;
        }

        public IMixedRealityPointer Pointer { get; }
        public GameObject OldFocusedObject { get; }
        public GameObject NewFocusedObject { get; }
    }

    /// <summary>Base of a component told when a pointer's focus moves (no focus provider runs here).</summary>
    public abstract class BaseFocusHandler : MonoBehaviour
    {
        /// <summary>
        /// Empty in this stub. The toolkit's version keeps a list of the pointers focusing this
        /// object, adding the event's pointer when this object is the new focused object and
        /// removing it when this object is the old one.
        /// </summary>
        public virtual void OnBeforeFocusChange(FocusEventData eventData)
        {
        }
    }

    /// <summary>One input of a controller: its kind, the action it raises and its last data.</summary>
    public class MixedRealityInteractionMapping
    {
        private bool changed;
        private bool boolData;
        private Vector2 vector2Data;
        private MixedRealityPose poseData;

        public MixedRealityInteractionMapping(uint id, string description, AxisType axisType, DeviceInputType inputType, MixedRealityInputAction inputAction)
        {
            Id = id;
            Description = description;
            AxisType = axisType;
            InputType = inputType;
            MixedRealityInputAction = inputAction;
        }

        public uint Id { get; }
        public string Description { get; }
        public AxisType AxisType { get; }
        public DeviceInputType InputType { get; }
        public MixedRealityInputAction MixedRealityInputAction { get; set; }

        /// <summary>Whether the data changed since Changed was last read (reading clears it).</summary>
        public bool Changed
        {
            get
            {
                bool was = changed;
                changed = false;
                return was;
            }
        }

        public bool BoolData
        {
            get => boolData;
            set { changed |= boolData != value; boolData = value; }
        }

        public Vector2 Vector2Data
        {
            get => vector2Data;
            set { changed |= vector2Data != value; vector2Data = value; }
        }

        public MixedRealityPose PoseData
        {
            get => poseData;
            set { changed |= poseData != value; poseData = value; }
        }
    }

    /// <summary>One default input of a controller type, before an action is assigned.</summary>
    public class MixedRealityInputActionMapping
    {
        public MixedRealityInputActionMapping(string description, AxisType axisType, DeviceInputType inputType)
        {
            Description = description;
            AxisType = axisType;
            InputType = inputType;
        }

        public string Description { get; }
        public AxisType AxisType { get; }
        public DeviceInputType InputType { get; }
    }

    public interface IMixedRealityInputSourceDefinition
    {
        IReadOnlyList<MixedRealityInputActionMapping> GetDefaultMappings(Handedness handedness);
    }

    /// <summary>Describes a controller type's inputs for one hand.</summary>
    public abstract class BaseInputSourceDefinition : IMixedRealityInputSourceDefinition
    {
        protected BaseInputSourceDefinition(Handedness handedness)
        {
            Handedness = handedness;
        }

        public Handedness Handedness { get; }

        protected virtual MixedRealityInputActionMapping[] DefaultMappings => Array.Empty<MixedRealityInputActionMapping>();

        /// <summary>
        /// In this stub the handedness argument is ignored and DefaultMappings is always returned.
        /// The toolkit's definition can give separate mappings for the left and right hand.
        /// </summary>
        public IReadOnlyList<MixedRealityInputActionMapping> GetDefaultMappings(Handedness handedness) => DefaultMappings;
    }

    /// <summary>A controller: its hand, its source and its input mappings.</summary>
    public abstract class BaseController
    {
        protected BaseController(TrackingState trackingState, Handedness controllerHandedness, IMixedRealityInputSource inputSource,
            MixedRealityInteractionMapping[] interactions, IMixedRealityInputSourceDefinition definition)
        {
            TrackingState = trackingState;
            ControllerHandedness = controllerHandedness;
            InputSource = inputSource;
            Definition = definition;
            // When no interactions are passed, one mapping is built per default mapping, with ids
            // counted from 0 and no action: two defaults give ids 0 and 1, both with
            // MixedRealityInputAction.None. The toolkit instead assigns actions from its
            // controller mapping profile.
            Interactions = interactions ?? (definition?.GetDefaultMappings(controllerHandedness) ?? Array.Empty<MixedRealityInputActionMapping>())
                .Select((m, i) => new MixedRealityInteractionMapping((uint)i, m.Description, m.AxisType, m.InputType, MixedRealityInputAction.None))
                .ToArray();
        }

        public TrackingState TrackingState { get; protected set; }
        public Handedness ControllerHandedness { get; }
        public IMixedRealityInputSource InputSource { get; }
        public IMixedRealityInputSourceDefinition Definition { get; }
        public MixedRealityInteractionMapping[] Interactions { get; }
    }
}
