/*
 * Forwards backspace and shift presses to the RENDABEXKeyInputEvents singleton through its
 * KeyboardBackSpace and KeyboardShift methods.
 */
using RENDABEX.i4MEETING.Utility;
using UnityEngine;


    public class RENDABEXTriggerKeyboardExtraButton : MonoBehaviour
    {

        public void BackSpaceButton()
        {
            RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.KeyboardBackSpace();
        }

        public void ShiftButton()
        {
            RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.KeyboardShift();
        }
    }
