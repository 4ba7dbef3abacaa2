// Stand-in for the game engine's old input manager (Input, KeyCode, Touch) and the mouse cursor
// (Cursor, CursorLockMode): plain holders of device state that the host or a test sets with the
// stand-in setters below. A key or button pressed or released through them counts as "down" or
// "up" during the next frame the engine loop runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private class State
        {
            public bool Held;
            public int DownFrame = -1;
            public int UpFrame = -1;
        }

        private static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        private static State Of(KeyCode key)
        {
            if (!keys.TryGetValue(key, out State s))
                keys[key] = s = new State();
            return s;
        }

        #region Stand-in setters

        /// <summary>Stand-in: presses (true) or releases (false) a key; mouse buttons are KeyCode.Mouse0...</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            lock (keys)
            {
                State s = Of(key);
                if (s.Held == pressed)
                    return;
                s.Held = pressed;
                if (pressed)
                    s.DownFrame = Time.frameCount + 1;
                else
                    s.UpFrame = Time.frameCount + 1;
            }
        }

        /// <summary>Stand-in: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        /// <summary>Stand-in: the value GetAxis gives for that axis (0 for an axis never set).</summary>
        public static void SetAxis(string axisName, float value)
        {
            lock (axes)
                axes[axisName] = value;
        }

        /// <summary>Stand-in: releases every key and button and sets every axis back to 0.</summary>
        public static void ResetInputAxes()
        {
            lock (keys)
                keys.Clear();
            lock (axes)
                axes.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        /// <summary>Stand-in setter: the names of the joysticks present.</summary>
        public static string[] JoystickNames { get; set; } = new string[0];

        /// <summary>Stand-in setter: the touches of this frame.</summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        /// <summary>Stand-in setter: the pointer's position in pixels (origin at the bottom left).</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Stand-in setter: how far the mouse wheel turned this frame (y: up is positive).</summary>
        public static Vector2 mouseScrollDelta { get; set; }

        #endregion

        public static bool GetKey(KeyCode key)
        {
            lock (keys)
                return keys.TryGetValue(key, out State s) && s.Held;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            lock (keys)
                return keys.TryGetValue(key, out State s) && s.DownFrame == Time.frameCount;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            lock (keys)
                return keys.TryGetValue(key, out State s) && s.UpFrame == Time.frameCount;
        }

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            lock (axes)
                return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static string[] GetJoystickNames() => (string[])JoystickNames.Clone();

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
    }

    public enum CursorLockMode { None, Locked, Confined }

    /// <summary>The pointer's visibility and lock, as the scripts set them.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
