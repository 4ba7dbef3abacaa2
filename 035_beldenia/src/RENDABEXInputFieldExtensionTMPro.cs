/*
 * TextMeshPro counterpart of the input-field binder. It loads one typed PlayerPrefs key into the
 * field on enable, formatting floats as "0.00", and saves each edit; the listener is removed on
 * disable.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_InputField))]
public class RENDABEXInputFieldExtensionTMPro : MonoBehaviour
{
    [SerializeField] private RENDABEXGlobals.PlayerPrefType prefType;
    [SerializeField] private string PlayerPrefName = "Default";
    [SerializeField] private string DefaultValue = "Default";

    private void OnEnable()
    {
        TMP_InputField inputField = GetComponent<TMP_InputField>();
        // The listener is added before the text is assigned, so loading the value also runs
        // InputValueChanged once.
        inputField.onValueChanged.AddListener(InputValueChanged);

        switch (prefType)
        {
            case RENDABEXGlobals.PlayerPrefType.Float:
                float d = 0;
                CultureInfo newCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                newCulture.NumberFormat.CurrencyDecimalSeparator = ".";

                // The float default is parsed with NumberStyles.Any and a culture copy whose
                // currency decimal separator is '.'. If parsing fails, d stays 0.
                float.TryParse(DefaultValue, NumberStyles.Any, newCulture, out d);
                inputField.text = PlayerPrefs.GetFloat(PlayerPrefName, d).ToString("0.00");
                break;
            case RENDABEXGlobals.PlayerPrefType.Int:
                int dInt = 0;
                Int32.TryParse(DefaultValue, out dInt);
                inputField.text = PlayerPrefs.GetInt(PlayerPrefName, dInt).ToString();
                break;

            case RENDABEXGlobals.PlayerPrefType.String:
                inputField.text = PlayerPrefs.GetString(PlayerPrefName, DefaultValue);
                break;
        }
    }

    private void OnDisable()
    {
        GetComponent<TMP_InputField>().onValueChanged.RemoveListener(InputValueChanged);
    }

    private void InputValueChanged(string arg0)
    {
        switch (prefType)
        {
            case RENDABEXGlobals.PlayerPrefType.Float:
                CultureInfo newCulture2 = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                newCulture2.NumberFormat.CurrencyDecimalSeparator = ".";

                float d = 0;
                // Float edits are saved only when DefaultValue itself parses; otherwise the field
                // never writes this key.
                if (float.TryParse(DefaultValue,  NumberStyles.Any, newCulture2, out d))
                {
                    float g = d;
                    // TryParse sets g to 0 when arg0 does not parse, so an empty or unparseable
                    // field stores 0, not the default.
                    float.TryParse(arg0, NumberStyles.Any, newCulture2, out g);
                    PlayerPrefs.SetFloat(PlayerPrefName, g);
                }
                break;
            case RENDABEXGlobals.PlayerPrefType.Int:
                int dInt;
				// Int text that does not parse leaves the stored value unchanged.
				if (Int32.TryParse(arg0, out dInt))
				    PlayerPrefs.SetInt(PlayerPrefName, dInt);
                break;
			case RENDABEXGlobals.PlayerPrefType.String:
			    PlayerPrefs.SetString(PlayerPrefName, arg0);
                    break;
            
        }

        PlayerPrefs.Save();
    }
}
