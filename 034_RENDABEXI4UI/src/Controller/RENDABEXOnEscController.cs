namespace RENDABEX.I4.UI.Controller {
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    /// <summary>
    /// Calls the pre-arranged function when the ESC key is pressed. The function ccan either be closing a dialog or some other functionality. Multiple targets are available.
    /// </summary>
    public class RENDABEXOnEscController : MonoBehaviour {

        public enum ObjectType {
            None,
            /// <summary>
            /// The button that must be pressed when ESC is pressed.
            /// </summary>
            Button,
            /// <summary>
            /// The Toggle that must be pressed when ESC is pressed.
            /// </summary>
            Toggle
        }

        [System.Serializable]
        public struct EscBundle {
            /// <summary>
            /// Type of object to be assigned for ESC
            /// </summary>
            [Header("Type of Unity Component")]
            public ObjectType targetObjectType;

            /// <summary>
            /// Single Button ot Toggle to be pressed when ESC is pressed
            /// </summary>
            [Header("Button or Toggle to invoke")]
            public GameObject targetGameObject;

            /// <summary>
            /// GameObject which must be hiden when the ESC is pressed first time. When not set, the code passes on to the following function.
            /// </summary>
            [Header("GameObject to hide when ESC is pressed")]
            public GameObject objectToHide;

            /// <summary>
            /// OnClick function argument in the GameObject sotres this function. This is the button or toggle to be pressed when ESC is pressed. Can be more than 1 functions.
            /// </summary>
            [Header("GameObject which is to be pressed to acitvate")]
            public Button buttonToPress;
        }

        /// <summary>
        /// Stores the object details that must be associated with the ESC key. This can only store and work with one object at a time.
        /// </summary>
        public EscBundle esc;

        /// <summary>
        /// Runs every frame but acts only on the frame Escape goes down, so one press triggers at
        /// most one action below.
        /// </summary>
        void Update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                switch (esc.targetObjectType) {
                    case ObjectType.Button:
                    // A visible panel takes priority: the target's Button is clicked instead of
                    // buttonToPress or quitting, so that button is expected to hide the panel.
                    if (esc.objectToHide != null && esc.objectToHide.activeSelf) {  // hide active objects on escape press
                        // targetGameObject must be set when objectToHide is active, or
                        // GetComponent throws here.
                        var button = esc.targetGameObject.GetComponent<Button>();
                        // Without a Button on the target, the press is ignored even though the
                        // panel is visible; it does not fall through to buttonToPress or quit.
                        if (button == null) break;
                        button.onClick.Invoke();
                        return;
                    }

                    // With nothing to hide, buttonToPress is clicked if assigned; otherwise the
                    // application quits.
                    if (esc.buttonToPress != null) {
                        esc.buttonToPress.onClick.Invoke();
                        return;
                    }
                    Application.Quit();
                    break;

                    case ObjectType.Toggle:
                    // Looked up before the panel check, so targetGameObject must be assigned for
                    // every Toggle-type press.
                    var toggle = esc.targetGameObject.GetComponent<Toggle>();
                    if (esc.objectToHide != null && esc.objectToHide.activeSelf) {  // hide active objects on escape press

                        // if esc button and toggle both are defined
                        if (esc.buttonToPress != null && toggle != null) {
                            // A toggle that is on is switched off first; buttonToPress only fires
                            // on a later press once the toggle is already off.
                            if (toggle.isOn) {
                                // The listeners receive the new value before isOn changes, so they
                                // see false while isOn still reads true.
                                toggle.onValueChanged.Invoke(!toggle.isOn);
                                toggle.isOn = !toggle.isOn;
                                return;
                            }
                            esc.buttonToPress.onClick.Invoke();
                            return;
                        }

                        else {  // if only toggle is defined, or only esc button is defined, close the app
                            // Reached when buttonToPress or the Toggle is missing; if the Toggle
                            // is missing, toggle.isOn throws here.
                            if (toggle.isOn) {
                                toggle.onValueChanged.Invoke(!toggle.isOn);
                                toggle.isOn = !toggle.isOn;
                                return;
                            }
                            // An off toggle with a visible panel quits rather than clicking
                            // buttonToPress.
                            Application.Quit();
                            return;
                        }
                    }

                    // Same fallback as the Button case when the panel is hidden or unassigned.
                    if (esc.buttonToPress != null) {
                        esc.buttonToPress.onClick.Invoke();
                        return;
                    }
                    Application.Quit();
                    break;

                    // Logs on every Escape press and does nothing else.
                    case ObjectType.None:
                    default:
                    Debug.Log("No Action is made when pressing ESC");
                    break;
                }
            }
        }
    }

}
