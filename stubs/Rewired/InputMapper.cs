// Stand-in for Rewired's InputMapper: after Start it listens, once a frame, to the controller of
// the given map; the first key, button or axis pressed there (see Controller.SetButtonElement /
// SetAxisElement) is bound to the action (replacing the given binding, and any other binding of
// that element in the map), InputMappedEvent is raised and the mapper stops. It also stops after
// options.timeout seconds without input. An element already held when listening starts is only
// taken once it has been released.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class InputMapper
    {
        private Context context;
        private float startTime;
        private int generation;
        private readonly HashSet<int> heldAtStart = new HashSet<int>();

        public Options options { get; } = new Options();

        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;

        public bool Start(Context mappingContext)
        {
            if (mappingContext?.controllerMap == null)
                return false;
            Stop();
            context = mappingContext;
            startTime = Time.unscaledTime;
            heldAtStart.Clear();
            foreach (var active in ListenedController()?.ActiveElements() ?? Enumerable.Empty<(ControllerElementIdentifier, float)>())
                heldAtStart.Add(active.Item1.id);
            int listening = ++generation;
            EngineLoop.Post(() => Poll(listening));
            return true;
        }

        public void Stop()
        {
            if (context == null)
                return;
            context = null;
            generation++;
            StoppedEvent?.Invoke(new StoppedEventData(this));
        }

        public void RemoveAllEventListeners()
        {
            InputMappedEvent = null;
            StoppedEvent = null;
        }

        private Controller ListenedController()
            => ReInput.controllers.GetController(context.controllerMap.controllerType, context.controllerMap.controllerId);

        private void Poll(int listening)
        {
            if (listening != generation || context == null)
                return;
            if (options.timeout > 0f && Time.unscaledTime - startTime >= options.timeout)
            {
                Stop();
                return;
            }
            Controller controller = ListenedController();
            var active = controller?.ActiveElements().ToList() ?? new List<(ControllerElementIdentifier, float)>();
            heldAtStart.RemoveWhere(id => !active.Any(a => a.Item1.id == id));
            foreach (var (element, value) in active)
            {
                if (heldAtStart.Contains(element.id) || Ignored(controller, element))
                    continue;
                if (element.elementType == ControllerElementType.Button && context.actionRange == AxisRange.Full)
                    continue;
                Map(element, value);
                return;
            }
            EngineLoop.Post(() => Poll(listening));
        }

        private bool Ignored(Controller controller, ControllerElementIdentifier element)
            => controller.type == ControllerType.Mouse
               && ((element.id == 0 && options.ignoreMouseXAxis) || (element.id == 1 && options.ignoreMouseYAxis));

        private void Map(ControllerElementIdentifier element, float value)
        {
            ControllerMap map = context.controllerMap;
            ActionElementMap target = context.actionElementMapToReplace;
            if (target == null || map.GetElementMap(target.id) == null)
                target = map.CreateElementMap(context.actionId, Pole.Positive, element.id, element.name, element.elementType);
            target.actionId = context.actionId;
            target.elementIdentifierId = element.id;
            target.elementType = element.elementType;
            target.elementName = element.name;
            target.elementPositiveName = element.positiveName;
            target.elementNegativeName = element.negativeName;
            if (element.elementType == ControllerElementType.Button)
            {
                target.axisRange = AxisRange.Full;
                target.axisContribution = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            }
            else
            {
                target.axisRange = context.actionRange == AxisRange.Full ? AxisRange.Full : value > 0f ? AxisRange.Positive : AxisRange.Negative;
                target.axisContribution = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            }
            // This stub deletes every clashing binding in this map without asking. Rewired's own
            // InputMapper, with conflict checking on, raises ConflictFoundEvent and waits for a
            // response before it replaces anything.
            foreach (ActionElementMap other in map.AllMaps.Where(m => m != target && Overlaps(m, target)).ToList())
                map.DeleteElementMap(other.id);

            InputMappedEvent?.Invoke(new InputMappedEventData(this, target));
            Stop();
        }

        /// <summary>Two bindings clash when they use the same key or button, or the same part of an axis.</summary>
        private static bool Overlaps(ActionElementMap a, ActionElementMap b)
            => a.elementIdentifierId == b.elementIdentifierId
               && (a.elementType == ControllerElementType.Button || a.axisRange == AxisRange.Full
                   || b.axisRange == AxisRange.Full || a.axisRange == b.axisRange);

        public class Options
        {
            public float timeout { get; set; } = 5f;
            public bool ignoreMouseXAxis { get; set; }
            public bool ignoreMouseYAxis { get; set; }
        }

        public class Context
        {
            public int actionId { get; set; }
            public ControllerMap controllerMap { get; set; }
            public AxisRange actionRange { get; set; }
            public ActionElementMap actionElementMapToReplace { get; set; }
        }

        public class InputMappedEventData
        {
            public InputMappedEventData(InputMapper inputMapper, ActionElementMap actionElementMap)
            {
                this.inputMapper = inputMapper;
                this.actionElementMap = actionElementMap;
            }

            public InputMapper inputMapper { get; }
            public ActionElementMap actionElementMap { get; }
        }

        public class StoppedEventData
        {
            public StoppedEventData(InputMapper inputMapper)
            {
                this.inputMapper = inputMapper;
            }

            public InputMapper inputMapper { get; }
        }
    }
}
