/*
 * Singleton hub for keyboard input events. Each public method raises its matching event, passing
 * the key string for KeyboardPressedKey, and does nothing when no listener is subscribed.
 * Listeners reach it through RENDABEXSingleton's Instance.
 */
using RENDABEX.i4MEETING.Utility;
using UnityEngine;
using UnityEngine.UI;
using System;

public class RENDABEXKeyInputEvents : RENDABEXSingleton<RENDABEXKeyInputEvents>
{
    #region Rewired Keyboard Events
    public event Action<string> onKeyboardPressedKey;
    public void KeyboardPressedKey(string x)
    {
        // The null check keeps the raise from throwing when nothing is subscribed.
        if (onKeyboardPressedKey != null)
        {
            onKeyboardPressedKey(x);
        }
    }

    public event Action onStartKeyboard;
    public void StartKeyboard()
    {
        if (onStartKeyboard != null)
        {
            onStartKeyboard();
        }
    }

    public event Action onKeyboardBackSpace;
    public void KeyboardBackSpace()
    {
        if (onKeyboardBackSpace != null)
        {
            onKeyboardBackSpace();
        }
    }

  
    public event Action onKeyboardShift;
    public void KeyboardShift()
    {
        if (onKeyboardShift != null)
        {
            onKeyboardShift();
        }
    }
    #endregion
}
