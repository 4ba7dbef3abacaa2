// Stand-in for the game engine's UI input modules and BaseInput, the module's view of the input
// devices. No device is read here: the base input reports no pointer and no buttons, and a
// subclass set as the module's inputOverride gives the values. The module turns no input into
// events here.
namespace UnityEngine.EventSystems
{
    public class BaseInput : UIBehaviour
    {
        public virtual bool mousePresent => false;
        public virtual Vector2 mousePosition => Vector2.zero;
        public virtual Vector2 mouseScrollDelta => Vector2.zero;

        public virtual bool GetMouseButtonDown(int button) => false;
        public virtual bool GetMouseButtonUp(int button) => false;
        public virtual bool GetMouseButton(int button) => false;
        public virtual float GetAxisRaw(string axisName) => 0f;
        public virtual bool GetButtonDown(string buttonName) => false;
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        /// <summary>Where the module reads its input from instead of the devices, while set.</summary>
        public BaseInput inputOverride { get; set; }
    }

    public class StandaloneInputModule : BaseInputModule { }
}
