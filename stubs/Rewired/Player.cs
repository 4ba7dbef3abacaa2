// Stand-in for a Rewired Player: the state of its actions (buttons and axes), its controllers and
// its controller maps. A test sets an action's state with the stand-in SetButton/SetAxis; the
// project reads it with GetButton/GetButtonDown/GetButtonUp/GetAxis. An action gives nothing while
// all the maps that bind it are disabled (rule sets "GAME"/"UI" switch maps by category).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private const float DoublePressSpeed = 0.3f;

        /// <summary>
        /// One action's state. Its value is taken once per frame, when the action is first read in
        /// that frame; down and up compare it with the value taken before.
        /// </summary>
        private class ActionState
        {
            public float value;
            public float current;
            public float previous;
            public int frame = -1;
            public float downTime = -100f;
            public bool doublePress;
        }

        private readonly Dictionary<string, ActionState> states = new Dictionary<string, ActionState>();

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public ControllerHelper controllers { get; }

        /// <summary>Stand-in: presses or releases the action's button (as a bound key would).</summary>
        public void SetButton(string actionName, bool pressed) => State(actionName).value = pressed ? 1f : 0f;

        /// <summary>Stand-in: sets the action's axis value (-1..1).</summary>
        public void SetAxis(string actionName, float value) => State(actionName).value = value;

        public bool GetButton(string actionName) => Read(actionName).current != 0f;

        public bool GetButtonDown(string actionName)
        {
            ActionState s = Read(actionName);
            return s.current != 0f && s.previous == 0f;
        }

        public bool GetButtonUp(string actionName)
        {
            ActionState s = Read(actionName);
            return s.current == 0f && s.previous != 0f;
        }

        /// <summary>True in the frame a button is released after its second press within 0.3 s.</summary>
        public bool GetButtonDoublePressUp(string actionName) => GetButtonUp(actionName) && Read(actionName).doublePress;

        public float GetAxis(string actionName) => Read(actionName).current;

        internal void ResetFromUserData()
        {
            states.Clear();
            controllers.maps.Reset();
        }

        private ActionState State(string actionName)
        {
            if (!states.TryGetValue(actionName, out ActionState s))
                states[actionName] = s = new ActionState();
            return s;
        }

        private ActionState Read(string actionName)
        {
            ActionState s = State(actionName);
            if (s.frame != Time.frameCount)
            {
                s.frame = Time.frameCount;
                s.previous = s.current;
                s.current = IsActive(actionName) ? s.value : 0f;
                if (s.current != 0f && s.previous == 0f)
                {
                    s.doublePress = Time.unscaledTime - s.downTime <= DoublePressSpeed;
                    s.downTime = Time.unscaledTime;
                }
            }
            return s;
        }

        /// <summary>An action is live unless every map that binds it is disabled.</summary>
        private bool IsActive(string actionName)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            if (action == null)
                return true;
            List<ControllerMap> binding = controllers.maps.AllMaps.Where(m => m.ElementMapsWithAction(action.id).Any()).ToList();
            return binding.Count == 0 || binding.Any(m => m.enabled);
        }

        public class ControllerHelper
        {
            private readonly Player player;

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper(player);
            }

            public MapHelper maps { get; }

            /// <summary>Player 0 has the keyboard, the mouse and every joystick.</summary>
            public IEnumerable<Controller> Controllers => player.id == 0 ? ReInput.controllers.Controllers : Enumerable.Empty<Controller>();

            public IList<Joystick> Joysticks => Controllers.OfType<Joystick>().ToList();

            public int joystickCount => Joysticks.Count;

            public Controller GetController(ControllerType controllerType, int controllerId)
                => Controllers.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
        }

        public class MapHelper
        {
            private readonly Player player;
            private readonly Dictionary<(ControllerType, int), List<ControllerMap>> maps = new Dictionary<(ControllerType, int), List<ControllerMap>>();

            internal MapHelper(Player player)
            {
                this.player = player;
                mapEnabler = new ControllerMapEnabler(player);
            }

            public ControllerMapEnabler mapEnabler { get; }

            /// <summary>The maps of all the player's controllers.</summary>
            internal IEnumerable<ControllerMap> AllMaps => player.controllers.Controllers.SelectMany(c => MapsOf(c.type, c.id)).ToList();

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                => MapsOf(controllerType, controllerId).FirstOrDefault(m => m.categoryName == categoryName && m.layoutName == layoutName);

            public ActionElementMap GetFirstButtonMapWithAction(string actionName, bool skipDisabledMaps = false)
            {
                InputAction action = ReInput.mapping.GetAction(actionName);
                if (action == null)
                    return null;
                return AllMaps.Where(m => !skipDisabledMaps || m.enabled)
                    .SelectMany(m => m.ElementMapsWithAction(action.id))
                    .FirstOrDefault(e => e.elementType == ControllerElementType.Button);
            }

            public ActionElementMap GetFirstAxisMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
            {
                if (controller == null)
                    return null;
                return MapsOf(controller.type, controller.id).Where(m => !skipDisabledMaps || m.enabled)
                    .SelectMany(m => m.ElementMapsWithAction(actionId))
                    .FirstOrDefault(e => e.elementType == ControllerElementType.Axis);
            }

            public void SetMapsEnabled(bool state, string categoryName)
            {
                foreach (ControllerMap m in AllMaps.Where(m => m.categoryName == categoryName))
                    m.enabled = state;
            }

            /// <summary>Puts back the default maps of every controller of that type.</summary>
            public void LoadDefaultMaps(ControllerType controllerType)
            {
                foreach (var key in maps.Keys.Where(k => k.Item1 == controllerType).ToList())
                    maps.Remove(key);
            }

            internal void Reset()
            {
                maps.Clear();
                mapEnabler.ruleSets.Clear();
                mapEnabler.ruleSets.AddRange(ReInput.UserData.ruleSets.Select(r => r.Copy()));
                mapEnabler.Apply();
            }

            /// <summary>A controller's maps; copies of the defaults for its type on first use.</summary>
            internal List<ControllerMap> MapsOf(ControllerType type, int controllerId)
            {
                if (!maps.TryGetValue((type, controllerId), out List<ControllerMap> list))
                {
                    maps[(type, controllerId)] = list = ReInput.UserData.defaultMaps
                        .Where(m => m.controllerType == type).Select(m => m.Copy(controllerId)).ToList();
                    foreach (ControllerMapEnabler.RuleSet set in mapEnabler.ruleSets.Where(r => r.enabled))
                        foreach (ControllerMapEnabler.Rule rule in set.rules)
                            foreach (ControllerMap m in list.Where(m => m.categoryName == rule.categoryName))
                                m.enabled = rule.enable;
                }
                return list;
            }
        }
    }
}
