/*
 * Connects one InputField to the shared virtual keyboard events. A start event toggles the
 * keyboard object. Key events append their text, and backspace events remove the last character.
 * Start fills the field with the Mirror NetworkManager's networkAddress and only logs if that step
 * throws.
 */
using Mirror;
using RENDABEX.i4MEETING.Utility;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXTriggerKeyboard : MonoBehaviour
{

    [SerializeField]
    private GameObject vrKeyboard;
    [SerializeField]
    private GameObject myInputfield;
    
    void OnEnable()
    {
        // Every enabled instance subscribes, so with several instances a single key press is
        // appended to each of their fields.
        RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onStartKeyboard += startKeyboard;
        RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onKeyboardPressedKey += updateText;
        RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onKeyboardBackSpace += backSpaceText;
    }

    void OnDisable()
    {
        RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onStartKeyboard -= startKeyboard;
        RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onKeyboardPressedKey -= updateText;
        RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onKeyboardBackSpace -= backSpaceText;
    }

    private void Start()
    {
        try
        {
            myInputfield.GetComponent<InputField>().text = NetworkManager.singleton.networkAddress;
        }
        catch
        {
            Debug.Log("Client Input Feld nicht gefunden. Das Object existiert womöglich nicht " + " RENDABEXTriggerKeyboard.cs");
        }
    }

    public void triggerKeyboardstart()
    {
        RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.StartKeyboard();
    }

    private void startKeyboard()
    {
        // Toggling: a second start call hides the keyboard again.
        vrKeyboard.SetActive(!vrKeyboard.activeSelf);
    }

    private void updateText(string text)
    {
        myInputfield.GetComponent<InputField>().text += text;
    }

    private void backSpaceText()
    {
        InputField tempIF = myInputfield.GetComponent<InputField>();
        // An empty field is left as it is, since Remove would throw on index -1.
        if (tempIF.text.Length > 0)
        {
            tempIF.text = tempIF.text.Remove(tempIF.text.Length - 1);
        }
    }
}
