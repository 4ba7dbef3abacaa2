/*
 * Stores one controller's setup as a ScriptableObject asset made from the RENDABEX/VR menu: model
 * prefab, hand, input action references per control, placement offsets, stick dead-zone sizes and
 * animation poses. It holds data only and has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.InputSystem;

namespace RENDABEX.i4MEETING.VR.Base
{
    /// <summary>
    /// Holds the data for one controller as an asset. Many fields mirror the settings on
    /// RENDABEXControllerAnimation. Each control has a press action and a separate value action.
    /// </summary>
    [CreateAssetMenu(fileName = "VR-Controller Layout", menuName = "RENDABEX/VR/VR Controller Layout")]
    public class RENDABEXControllerLayout : ScriptableObject
    {
        [Header("Base")]
        public string Name;
        public GameObject ControlerModel;
        /// <summary>
        /// The same XRNode type the controller events carry to identify a hand.
        /// </summary>
        public XRNode deviceType;


        [Header("InputActions")]
        public InputActionReference Trigger;
        public InputActionReference TriggerValue;

        public InputActionReference Grip;
        public InputActionReference GripValue;

        public InputActionReference PrimaryAxis;
        public InputActionReference PrimaryAxisValue;
        public InputActionReference SecondaryAxis;
        public InputActionReference SecondaryAxisValue;

        public InputActionReference XButton;
        public InputActionReference XButtonValue;
        public InputActionReference YButton;
        public InputActionReference YButtonValue;

        public InputActionReference AButton;
        public InputActionReference AButtonValue;
        public InputActionReference BButton;
        public InputActionReference BButtonValue;

        /// <summary>
        /// Placement offsets for the controller model and, below, for the radial menu.
        /// </summary>
        public Vector3 ControllerPositionOffset;
        public Vector3 ControllerRotationOffset;

        public Vector3 RadialMenuPositionOffset;
        public Vector3 RadialMenuRotationOffset;

        /// <summary>
        /// Together with ThumbstickmovementOffset these match the two Euler terms the animation
        /// component adds around the stick tilt.
        /// </summary>
        public Vector3 StartUpLocalTotationAnalogStick;
        public Vector3 ThumbstickmovementOffset;


        /// <summary>
        /// Range only limits inspector editing to 0..1; values assigned from code are not clamped.
        /// </summary>
        [Range(0, 1)] public  float PrimarydeathZone_Size;
        [Range(0, 1)] public float SecondarydeathZone_Size;

        [Header("Animation")]
        public Vector3 GripAnimationStartRotation;
        public Vector3 GripAnimationEndRotation;

        public Vector3 SelectAnimationStartRotation;
        public Vector3 SelectAnimationEndRotation;

        public Vector3 AbuttonStartPosition;
        public Vector3 BbuttonStartPosition;
        public Vector3 ButtonEndPosition;
    }

}
