/*
 * Binds a legacy InputField to one PlayerPrefs key whose type, name and default come from the
 * inspector. OnEnable attaches InputValueChanged and loads the stored value into the field; every
 * later edit parses the text and saves it.
 */
using System;
using RENDABEX.i4MEETING.Globals;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class RENDABEXInputFieldExtension : MonoBehaviour
{
    [SerializeField] private RENDABEXGlobals.PlayerPrefType prefType;
    [SerializeField] private string PlayerPrefName = "Default";
    [SerializeField] private string DefaultValue = "Default";

    void Start()
    {
    }

    private void OnEnable()
    {
        // The listener is attached before the text is set, so the assignments below already run
        // InputValueChanged and write the loaded value back.
        GetComponent<InputField>().onValueChanged.AddListener(InputValueChanged);
        
        switch (prefType)
        {
            case RENDABEXGlobals.PlayerPrefType.String:
                GetComponent<InputField>().text = PlayerPrefs.GetString(PlayerPrefName, DefaultValue);
                PlayerPrefs.SetString(PlayerPrefName, GetComponent<InputField>().text);
                PlayerPrefs.Save();
                break;
            case RENDABEXGlobals.PlayerPrefType.Int:
                int dInt = 0;
                // A default that is not a number, such as "Default", leaves dInt at 0.
                Int32.TryParse(DefaultValue, out dInt);
                GetComponent<InputField>().text = PlayerPrefs.GetInt(PlayerPrefName, dInt).ToString();
                break;
            case RENDABEXGlobals.PlayerPrefType.Float:
                float d = 0;
                float.TryParse(DefaultValue, out d);
                GetComponent<InputField>().text = PlayerPrefs.GetFloat(PlayerPrefName, d).ToString();
                break;
        }
    }

    private void InputValueChanged(string arg0)
    {
        switch (prefType)
        {
            case RENDABEXGlobals.PlayerPrefType.Int:
                int dInt;
                // Int and float values are saved only when the text parses, so a partial entry
                // such as "-" keeps the last stored number. Strings are saved as typed.
                if(Int32.TryParse(arg0, out dInt))
                    PlayerPrefs.SetInt(PlayerPrefName, dInt);
                break;
            case RENDABEXGlobals.PlayerPrefType.String:
                PlayerPrefs.SetString(PlayerPrefName, arg0);
                break;
            case RENDABEXGlobals.PlayerPrefType.Float:
                float d;
                if (float.TryParse(arg0, out d))
                    PlayerPrefs.SetFloat(PlayerPrefName, d);
                break;
        }

        PlayerPrefs.Save();
    }

    void Update()
    {
        
    }
}
