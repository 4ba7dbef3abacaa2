/*
 * Holds process-wide static events for controller input, each paired with a static method that
 * raises it. Input code calls a raising method with the hand's XRNode and the value, and every
 * subscriber gets the call whichever hand it handles, so listeners have to filter by XRNode
 * themselves. Handlers run synchronously on the caller's thread, in the order they were added.
 * Because the events are static they outlive scene loads and keep their subscribers referenced
 * until those unsubscribe.
 */
using System;
using UnityEngine.XR;
using UnityEngine;


namespace RENDABEX.i4MEETING.VR.Base
{
    #region Controller Events
    /// <summary>
    /// Action Events for controller events. Trigger and Grip Button are Pulse Up Pulse Down.value is 1 for pulled or disabled and 0 for default.
    /// For thumbstick & touchpad, x and y values from -1 to 1, direction from center to edge.
    /// </summary>
    public static class RENDABEXControllerEvent
    {
        /// <summary>
        /// Lets listeners react when a hand switches to another layout asset.
        /// </summary>
        public static event System.Action<XRNode, RENDABEXControllerLayout> OnControllerLayoutChanged;
        /// <summary>
        /// The null-conditional invoke reads the delegate once, so raising with no subscribers does
        /// nothing; an exception thrown by one handler stops the handlers added after it.
        /// </summary>
        public static void ControlerLayoutChange(XRNode deviceType, RENDABEXControllerLayout layout) { OnControllerLayoutChanged?.Invoke(deviceType, layout); }

        //Trigger
        public static event Action<XRNode, float> OnTriggerClick;
        public static void TriggerClick(XRNode deviceType, float value) { OnTriggerClick?.Invoke(deviceType, value); }

        /// <summary>
        /// The value event carries the analog amount, separate from the click event for the press;
        /// RENDABEXControllerAnimation listens to the value events for trigger and grip.
        /// </summary>
        public static event Action<XRNode, float> OnTriggerValue;
        public static void TriggerValue(XRNode deviceType, float value) { OnTriggerValue?.Invoke(deviceType, value); }

        //Grip
        public static event Action<XRNode, float> OnGripClick;
        public static void GripClick(XRNode deviceType, float value) { OnGripClick?.Invoke(deviceType, value); }

        public static event Action<XRNode, float> OnGripValue;
        public static void GripValue(XRNode deviceType, float value) { OnGripValue?.Invoke(deviceType, value); }

        //Thumbstick
        public static event Action<XRNode, float> OnPrimaryAxisClick;
        public static void PrimaryAxisClick(XRNode deviceType, float value) { OnPrimaryAxisClick?.Invoke(deviceType, value); }

        public static event Action<XRNode, Vector2, float> OnPrimaryAxisValue;
        /// <summary>
        /// The deathZ float is handed to subscribers unchanged; the vector is not filtered against
        /// it here.
        /// </summary>
        public static void PrimaryAxisValue(XRNode deviceType, Vector2 value, float deathZ) { OnPrimaryAxisValue?.Invoke(deviceType, value, deathZ); }

        //Touchpad
        public static event Action<XRNode, float> OnSecondaryAxisClick;
        public static void SecondaryAxisClick(XRNode deviceType, float value) { OnSecondaryAxisClick?.Invoke(deviceType, value); }

        public static event Action<XRNode, Vector2, float> OnSecondaryAxisValue;
        /// <summary>
        /// Same signature as the primary axis pair, raised for the touchpad.
        /// </summary>
        public static void SecondaryAxisvalue(XRNode deviceType, Vector2 value, float deathZ) { OnSecondaryAxisValue?.Invoke(deviceType, value, deathZ); }

        //XButton
        public static event Action<XRNode, float> OnXButtonClick;
        /// <summary>
        /// Each face button has a click and a value event; which one a listener subscribes to
        /// decides whether it follows the press or the analog amount.
        /// </summary>
        public static void XButtonClick(XRNode deviceType, float value) { OnXButtonClick?.Invoke(deviceType, value); }

        public static event Action<XRNode, float> OnXButtonValue;
        public static void XButtonValue(XRNode deviceType, float value) { OnXButtonValue?.Invoke(deviceType, value); }

        //YButton
        public static event Action<XRNode, float> OnYButtonClick;
        public static void YButtonCLick(XRNode deviceType, float value) { OnYButtonClick?.Invoke(deviceType, value); }

        public static event Action<XRNode, float> OnYButtonValue;
        public static void YButtonValue(XRNode deviceType, float value) { OnYButtonValue?.Invoke(deviceType, value); }

        //AButton
        public static event Action<XRNode, float> OnAButtonClick;
        public static void AButtonClick(XRNode deviceType, float value) { OnAButtonClick?.Invoke(deviceType, value); }

        public static event Action<XRNode, float> OnAButtonValue;
        public static void AButtonValue(XRNode deviceType, float value) { OnAButtonValue?.Invoke(deviceType, value); }

        //BButton
        public static event Action<XRNode, float> OnBButtonClick;
        public static void BButtonClick(XRNode deviceType, float value) { OnBButtonClick?.Invoke(deviceType, value); }

        public static event Action<XRNode, float> OnBButtonValue;
        public static void BButtonValue(XRNode deviceType, float value) { OnBButtonValue?.Invoke(deviceType, value); }
    }
    #endregion
}
