// Stand-in for Rewired's ready-made UI parts: the Control Mapper screen (open/closed state) and
// the UI input module that takes its input from Rewired (a holder of its InputManager).
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public InputManager rewiredInputManager { get; set; }

        public bool isOpen { get; private set; }

        public void Open() => isOpen = true;

        /// <summary>Closes the screen; with save, the user data store keeps the bindings.</summary>
        public void Close(bool save)
        {
            if (save)
                ReInput.userDataStore?.Save();
            isOpen = false;
        }
    }
}

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public InputManager RewiredInputManager { get; set; }
    }
}
