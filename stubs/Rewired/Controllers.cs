// Stand-in for Rewired's controllers (keyboard, mouse, joysticks) and their axis calibration.
// Nothing reads a real device: a test presses an element (a key, a mouse button, a stick) with
// the stand-in SetButtonElement/SetAxisElement methods, which the InputMapper listens to.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1
    }

    /// <summary>One element (key, button or axis) of a controller with its display names.</summary>
    public class ControllerElementIdentifier
    {
        public int id { get; set; }
        public string name { get; set; }
        public string positiveName { get; set; }
        public string negativeName { get; set; }
        public ControllerElementType elementType { get; set; }
    }

    public class Controller
    {
        private readonly Dictionary<int, ControllerElementIdentifier> elements = new Dictionary<int, ControllerElementIdentifier>();
        private readonly Dictionary<int, float> values = new Dictionary<int, float>();

        protected Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
        }

        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }

        /// <summary>Stand-in: presses or releases a button or key of this controller.</summary>
        public void SetButtonElement(int elementIdentifierId, string elementName, bool pressed)
        {
            Element(elementIdentifierId, elementName, ControllerElementType.Button, null, null);
            values[elementIdentifierId] = pressed ? 1f : 0f;
        }

        /// <summary>Stand-in: moves an axis of this controller (-1..1).</summary>
        public void SetAxisElement(int elementIdentifierId, string elementName, float value, string positiveName = null, string negativeName = null)
        {
            Element(elementIdentifierId, elementName, ControllerElementType.Axis, positiveName, negativeName);
            values[elementIdentifierId] = value;
        }

        /// <summary>The elements that are pressed or moved now, with their values.</summary>
        internal IEnumerable<(ControllerElementIdentifier element, float value)> ActiveElements()
            => values.Where(v => v.Value != 0f).Select(v => (elements[v.Key], v.Value)).ToList();

        private void Element(int id, string elementName, ControllerElementType elementType, string positiveName, string negativeName)
        {
            if (!elements.TryGetValue(id, out ControllerElementIdentifier e))
                elements[id] = e = new ControllerElementIdentifier { id = id };
            e.name = elementName ?? e.name;
            e.elementType = elementType;
            e.positiveName = positiveName ?? e.positiveName;
            e.negativeName = negativeName ?? e.negativeName;
        }
    }

    public class ControllerWithAxes : Controller
    {
        protected ControllerWithAxes(int id, string name, ControllerType type) : base(id, name, type)
        {
        }

        public CalibrationMap calibrationMap { get; } = new CalibrationMap();
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard)
        {
        }
    }

    /// <summary>The mouse; its elements 0 and 1 are the X and Y axes.</summary>
    public sealed class Mouse : ControllerWithAxes
    {
        internal Mouse() : base(0, "Mouse", ControllerType.Mouse)
        {
        }
    }

    public sealed class Joystick : ControllerWithAxes
    {
        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick)
        {
        }
    }

    public class CalibrationMap
    {
        private readonly Dictionary<int, AxisCalibration> axes = new Dictionary<int, AxisCalibration>();

        /// <summary>The calibration of one axis (made with sensitivity 1 on first use).</summary>
        public AxisCalibration GetAxis(int index)
        {
            if (!axes.TryGetValue(index, out AxisCalibration a))
                axes[index] = a = new AxisCalibration();
            return a;
        }

        internal IEnumerable<KeyValuePair<int, AxisCalibration>> All => axes;
    }

    public class AxisCalibration
    {
        public float sensitivity { get; set; } = 1f;
    }
}
