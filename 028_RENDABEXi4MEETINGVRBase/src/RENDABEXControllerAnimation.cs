/*
 * Moves and rotates the parts of a controller model so they follow input reported through the
 * static RENDABEXControllerEvent events. Start subscribes a handler only for parts assigned in the
 * inspector, and OnDestroy removes all of them. Each handler first compares the event's XRNode
 * with ControllerType and drops events from the other hand, so a left and a right instance can
 * listen to the same shared events. Buttons slide by an offset scaled by the reported value,
 * trigger and grip blend between two Euler rotations, and the stick tilts by its two axes.
 */
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.InputSystem;


namespace RENDABEX.i4MEETING.VR.Base
{
    public class RENDABEXControllerAnimation : MonoBehaviour
    {
        /// <summary>
        /// The hand this model belongs to; every handler ignores events whose XRNode differs from
        /// it.
        /// </summary>
        [SerializeField] XRNode ControllerType;
        [SerializeField] Transform YButton;
        [SerializeField] Transform XButton;
        [SerializeField] Transform BButton;
        [SerializeField] Transform AButton;
        [SerializeField] Transform Trigger;
        [SerializeField] Transform Grip;
        [SerializeField] Transform Touchpad;
        [SerializeField] Transform AnalogStick;

        [Header("Settings")]
        [SerializeField] bool InvertThumbstickY = false;

        /// <summary>
        /// Base Euler rotation of the stick at rest; the tilt and thumbstickmovementOffset are
        /// added to it before it becomes a quaternion.
        /// </summary>
        [SerializeField] Vector3 StartUpLocalRotationAnalogStick;
        [SerializeField] Vector3 thumbstickmovementOffset;



        [Header("Animation")]
        public Vector3 gripAnimationStartRotation;
        public Vector3 gripAnimationEndRotation;

        public Vector3 selectAnimationStartRotation;
        public Vector3 selectAnimationEndRotation;

        public Vector3 AbuttonStartPosition;
        public Vector3 BbuttonStartPosition;
        /// <summary>
        /// Full-press offset shared by all four buttons; the reported value scales it from zero up
        /// to this vector.
        /// </summary>
        public Vector3 buttonEndPosition;




        /// <summary>
        /// Parts left unassigned get no handler, so their events never reach this component.
        /// </summary>
        private void Start()
        {
            if (YButton != null) RENDABEXControllerEvent.OnYButtonClick += YButtonAnimation;
            if (XButton != null) RENDABEXControllerEvent.OnXButtonClick += XButtonAnimation;

            if (BButton != null) RENDABEXControllerEvent.OnBButtonValue += BButtonAnimation;
            if (AButton != null) RENDABEXControllerEvent.OnAButtonValue += AButtonAnimation;

            if (Trigger != null) RENDABEXControllerEvent.OnTriggerValue += TriggerAnimation;
            if (Grip != null) RENDABEXControllerEvent.OnGripValue += GripAnimation;

            if (Touchpad != null) RENDABEXControllerEvent.OnSecondaryAxisValue += TouchpadAnimation;

            if (AnalogStick != null) RENDABEXControllerEvent.OnPrimaryAxisValue += AnalogStickAnimation;



        }

        /// <summary>
        /// Removing a handler that was never added does nothing for C# events, so every handler is
        /// removed without checks. Without this, the static events would keep calling into the
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            RENDABEXControllerEvent.OnYButtonClick -= YButtonAnimation;
            RENDABEXControllerEvent.OnXButtonClick -= XButtonAnimation;

            RENDABEXControllerEvent.OnBButtonValue -= BButtonAnimation;
            RENDABEXControllerEvent.OnAButtonValue -= AButtonAnimation;

            RENDABEXControllerEvent.OnTriggerValue -= TriggerAnimation;
            RENDABEXControllerEvent.OnGripValue -= GripAnimation;

            RENDABEXControllerEvent.OnSecondaryAxisValue -= TouchpadAnimation;

            RENDABEXControllerEvent.OnPrimaryAxisValue -= AnalogStickAnimation;
        }

        private void YButtonAnimation(XRNode arg1, float value)
        {
            if (arg1 != ControllerType) return;
            if (YButton == null) return;

            // Vector3.Lerp clamps value to 0..1, so the offset never goes past buttonEndPosition;
            // value 0.5 with buttonEndPosition (0, -0.004, 0) moves the button 0.002 down from its
            // start.
            YButton.localPosition = BbuttonStartPosition + Vector3.Lerp(Vector3.zero, buttonEndPosition, value);

        }
        private void XButtonAnimation(XRNode arg1, float value)
        {
            if (arg1 != ControllerType) return;
            if (XButton == null) return;

            XButton.localPosition = AbuttonStartPosition + Vector3.Lerp(Vector3.zero, buttonEndPosition, value);

        }
        private void BButtonAnimation(XRNode arg1, float value)
        {
            if (arg1 != ControllerType) return;
            if (BButton == null) return;

            BButton.localPosition = BbuttonStartPosition + Vector3.Lerp(Vector3.zero, buttonEndPosition, value);

        }
        private void AButtonAnimation(XRNode arg1, float value)
        {
            if (arg1 != ControllerType) return;
            if (AButton == null) return;

            AButton.localPosition = AbuttonStartPosition + Vector3.Lerp(Vector3.zero, buttonEndPosition, value);

        }

        private void TriggerAnimation(XRNode arg1, float value)
        {
            if (arg1 != ControllerType) return;
            if (Trigger == null) return;

            // Angles are blended per component, so a start of 350 and an end of 10 on one axis
            // sweeps back through 180 rather than crossing 0.
            Trigger.localEulerAngles = Vector3.Lerp(selectAnimationStartRotation, selectAnimationEndRotation, value);
        }

        private void GripAnimation(XRNode arg1, float value)
        {
            if (arg1 != ControllerType) return;
            if (Grip == null) return;

            Grip.localEulerAngles = Vector3.Lerp(gripAnimationStartRotation, gripAnimationEndRotation, value);

        }

        private void TouchpadAnimation(XRNode arg1, Vector2 value, float deathZ)
        {
            if (arg1 != ControllerType) return;
            if (Touchpad == null) return;

        }

        private void AnalogStickAnimation(XRNode arg1, Vector2 value, float deathZ)
        {
            if (arg1 != ControllerType) return;
            if (AnalogStick == null) return;

            Vector2 valueSettings = value;

            // Flipping the sign of y mirrors the forward and back tilt and leaves the left and
            // right tilt unchanged.
            valueSettings.y *= (InvertThumbstickY == true) ? -1 : 1;

            // For inputs in -1..1, each axis maps to at most 20 degrees: x tilts around local X
            // and y around local Z, so (0.5, -1) gives (10, 0, -20).
            Vector3 eulerrotation = new Vector3((valueSettings.x) * 20, 0, (valueSettings.y) * 20);

            // Start rotation, tilt and offset are summed as Euler angles before one conversion, so
            // the offset shifts the tilt instead of being applied as a second rotation afterwards.
            AnalogStick.localRotation = UnityEngine.Quaternion.Euler(StartUpLocalRotationAnalogStick + eulerrotation + thumbstickmovementOffset);

        }

    }
}
