/*
 * Reports whether the pointer is really confined. It combines Unity's Cursor.lockState with the
 * Win32 clip rectangle read through GetClipCursor from user32.dll, and counts that rectangle as a
 * lock only when it is no larger than the game screen.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace RENDABEX.i4MEETING.Player.Manager
{
    public static class CursorLock
    {
        public static bool ActualState => pointerLocked && Cursor.lockState != CursorLockMode.None;

        private readonly struct MSRectStruct
        {
            private readonly int Left;
            private readonly int Top;
            private readonly int Right;
            private readonly int Bottom;

            /// <summary>
            /// Turns right and bottom edges into a size, e.g. Left 100 and Right 1380 give width
            /// 1280.
            /// </summary>
            public static implicit operator RectInt(MSRectStruct rect) { return new RectInt(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top); }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern bool GetClipCursor(out MSRectStruct lprect);

        private static bool pointerLocked
        {
            get
            {
                // A failed native call counts as unlocked, so ActualState is then false.
                if (!GetClipCursor(out MSRectStruct lpRect)) return false;
                RectInt screenRectInt = lpRect;
                return screenRectInt.width <= Screen.width && screenRectInt.height <= Screen.height;
            }
        }
    }
}
