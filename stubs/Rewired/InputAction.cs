// Stand-in for Rewired's actions (InputAction) and input behaviors (InputBehavior): plain
// descriptions, filled in by the InputManager's UserData as the editor's data would be.
namespace Rewired
{
    public enum InputActionType
    {
        Axis = 0,
        Button = 1
    }

    public class InputAction
    {
        public int id { get; set; }
        public string name { get; set; }
        public InputActionType type { get; set; } = InputActionType.Button;
        public string descriptiveName { get; set; }
        public string positiveDescriptiveName { get; set; }
        public string negativeDescriptiveName { get; set; }
        public bool userAssignable { get; set; } = true;

        /// <summary>Stand-in: the name of the action's category (the library keeps its id).</summary>
        public string categoryName { get; set; } = "Default";
    }

    public class InputBehavior
    {
        public float mouseXYAxisSensitivity { get; set; } = 1f;
    }
}
