/*
 * Logs the given text to the Unity console through a public method that UI events can target.
 */
using UnityEngine;

public class RENDABEXTextButton : MonoBehaviour
{
    public void DebugMe(string text)
    {
        Debug.Log(text);
    }
}
