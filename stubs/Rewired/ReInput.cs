// Stand-in for the Rewired input library's entry point (ReInput): the players, the connected
// controllers, the action list and the user data store. Nothing reads real devices; a test sets
// the players' button and axis states, and connects or removes joysticks, with stand-in methods.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.Data;

namespace Rewired
{
    public static class ReInput
    {
        private static InputManager manager;
        private static UserData userData = new UserData();

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();

        /// <summary>True while an InputManager has started the library and still exists.</summary>
        public static bool isReady => manager != null;

        /// <summary>The UserDataStore component beside the InputManager, or null.</summary>
        public static UserDataStore userDataStore => manager != null ? manager.GetComponent<UserDataStore>() : null;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        internal static UserData UserData => userData;

        /// <summary>Called by InputManager.Awake: takes its actions, rule sets and default maps.</summary>
        internal static void Initialize(InputManager inputManager)
        {
            manager = inputManager;
            userData = inputManager.userData ?? new UserData();
            mapping.behaviors.Clear();
            foreach (Player p in players.all)
                p.ResetFromUserData();
            inputManager.GetComponent<UserDataStore>()?.Load();
        }

        internal static void Shutdown(InputManager inputManager)
        {
            if (manager == inputManager)
                manager = null;
        }

        /// <summary>Stand-in: forgets the manager, the players' state, the joysticks and the event handlers.</summary>
        public static void Reset()
        {
            manager = null;
            userData = new UserData();
            mapping.behaviors.Clear();
            controllers.Reset();
            foreach (Player p in players.all)
                p.ResetFromUserData();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        internal static void RaiseConnected(Controller c, bool connected)
        {
            var args = new ControllerStatusChangedEventArgs(c);
            if (connected)
                ControllerConnectedEvent?.Invoke(args);
            else
                ControllerDisconnectedEvent?.Invoke(args);
        }

        public class PlayerHelper
        {
            internal readonly List<Player> all = new List<Player> { new Player(0) };

            public Player GetPlayer(int playerId) => all.FirstOrDefault(p => p.id == playerId);
        }

        public class ControllerHelper
        {
            private readonly List<Joystick> joysticks = new List<Joystick>();

            public Keyboard Keyboard { get; private set; } = new Keyboard();
            public Mouse Mouse { get; private set; } = new Mouse();

            /// <summary>The keyboard, the mouse and the connected joysticks.</summary>
            public IEnumerable<Controller> Controllers
            {
                get
                {
                    yield return Keyboard;
                    yield return Mouse;
                    foreach (Joystick j in joysticks.ToArray())
                        yield return j;
                }
            }

            public Controller GetController(ControllerType type, int id)
                => Controllers.FirstOrDefault(c => c.type == type && c.id == id);

            /// <summary>Stand-in: connects a joystick (it goes to player 0) and raises ControllerConnectedEvent.</summary>
            public Joystick AddJoystick(string name)
            {
                int id = 0;
                while (joysticks.Any(j => j.id == id))
                    id++;
                var joystick = new Joystick(id, name);
                joysticks.Add(joystick);
                RaiseConnected(joystick, true);
                return joystick;
            }

            /// <summary>Stand-in: removes a joystick and raises ControllerDisconnectedEvent.</summary>
            public void RemoveJoystick(Joystick joystick)
            {
                if (joysticks.Remove(joystick))
                    RaiseConnected(joystick, false);
            }

            internal void Reset()
            {
                joysticks.Clear();
                Keyboard = new Keyboard();
                Mouse = new Mouse();
            }
        }

        public class MappingHelper
        {
            internal readonly Dictionary<(int, int), InputBehavior> behaviors = new Dictionary<(int, int), InputBehavior>();

            public InputAction GetAction(string actionName) => userData.actions.FirstOrDefault(a => a.name == actionName);

            public IEnumerable<InputAction> ActionsInCategory(string categoryName)
                => userData.actions.Where(a => a.categoryName == categoryName).ToList();

            /// <summary>The player's input behavior with that id (made with default values on first use).</summary>
            public InputBehavior GetInputBehavior(int playerId, int behaviorId)
            {
                if (!behaviors.TryGetValue((playerId, behaviorId), out InputBehavior b))
                    behaviors[(playerId, behaviorId)] = b = new InputBehavior();
                return b;
            }
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(Controller controller)
        {
            this.controller = controller;
        }

        public Controller controller { get; }
    }
}
