/*
 * Binds a TMP input field to one PlayerPrefs key of the configured type. OnEnable loads the stored
 * value, or DefaultValue, into the field, and every edit writes the parsed value back and saves.
 * Because the listener is attached before the text is set, a loaded value that differs from the
 * field's text is written straight back once.
 */
using RENDABEX.i4MEETING.Globals;
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.Optionsmenu {
    [RequireComponent(typeof(TMP_InputField))]
    public class RENDABEXInputFieldExtensionTMPro : MonoBehaviour {
        [SerializeField] string PlayerPrefName = "Default";
        [SerializeField] string DefaultValue = "Default";
        [SerializeField] private RENDABEXGlobals.PlayerPrefType prefType;

        void OnEnable() {
            TMP_InputField inputField = GetComponent<TMP_InputField>();
            inputField.onValueChanged.AddListener(InputValueChanged);

            switch (prefType) {
                case RENDABEXGlobals.PlayerPrefType.FLOAT:
                    float defaultValueFloat = 0;
                    CultureInfo cInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();
                    cInfo.NumberFormat.CurrencyDecimalSeparator = ".";
                    // If DefaultValue does not parse, TryParse sets the default to 0.
                    float.TryParse(DefaultValue, NumberStyles.Any, cInfo, out defaultValueFloat);
                    // Floats are shown with two decimals, so a stored 1.8 appears as "1.80".
                    inputField.text = PlayerPrefs.GetFloat(PlayerPrefName, defaultValueFloat).ToString("0.00");
                    break;

                case RENDABEXGlobals.PlayerPrefType.INT:
                    int defaultValueInt = 0;
                    Int32.TryParse(DefaultValue, out defaultValueInt);
                    inputField.text = PlayerPrefs.GetInt(PlayerPrefName, defaultValueInt).ToString();
                    break;

                case RENDABEXGlobals.PlayerPrefType.STRING:
                    inputField.text = PlayerPrefs.GetString(PlayerPrefName, DefaultValue);
                    break;
            }
        }

        private void OnDisable() {
            GetComponent<TMP_InputField>().onValueChanged.RemoveListener(InputValueChanged);
        }

        private void InputValueChanged(string arg0) {
            switch (prefType) {
                case RENDABEXGlobals.PlayerPrefType.FLOAT:
                    float defaultValueFloat = 0;
                    CultureInfo cInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();
                    cInfo.NumberFormat.CurrencyDecimalSeparator = ".";
                    // Nothing is stored when DefaultValue itself does not parse.
                    if (float.TryParse(DefaultValue, NumberStyles.Any, cInfo, out defaultValueFloat)) {
                        float valueToSet = defaultValueFloat;
                        // On failure TryParse sets valueToSet to 0 and overwrites the preset
                        // default. Text that does not parse, such as an empty field, therefore
                        // stores 0.
                        float.TryParse(arg0, NumberStyles.Any, cInfo, out valueToSet);
                        PlayerPrefs.SetFloat(PlayerPrefName, valueToSet);
                    }

                    break;

                case RENDABEXGlobals.PlayerPrefType.INT:
                    int valueToSetInt;
                    // Integer text that does not parse leaves the stored value unchanged.
                    if (int.TryParse(arg0, out valueToSetInt)) { PlayerPrefs.SetInt(PlayerPrefName, valueToSetInt); }

                    break;

                case RENDABEXGlobals.PlayerPrefType.STRING:
                    PlayerPrefs.SetString(PlayerPrefName, arg0);
                    break;
            }

            // Saves after every edit, including edits that stored nothing.
            PlayerPrefs.Save();
        }
    }
}
