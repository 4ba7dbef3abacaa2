/*
 * Fills a dropdown with the current language names, selects the active language, and applies
 * whichever language is chosen through LeanLocalization.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using System;

namespace RENDABEX.i4MEETING.Optionsmenu {
    public class RENDABEXLanguageChooserTMPro : MonoBehaviour {
        private TMP_Dropdown LanguageDropdown;

        private bool started;

        private void Start() {
            LanguageDropdown = GetComponentInChildren<TMP_Dropdown>();

            LanguageDropdown.ClearOptions();
            int langPos = 0;
            int counter = 0;
            foreach (var kvp in LeanLocalization.CurrentLanguages) {
                if (LeanLocalization.GetFirstCurrentLanguage() == kvp.Key) {
                    langPos = counter;
                }

                LanguageDropdown.options.Add(new TMP_Dropdown.OptionData(kvp.Key));
                counter++;
            }

            LanguageDropdown.onValueChanged.AddListener(LanguageChanged);

            LanguageDropdown.value = langPos;
            LanguageDropdown.RefreshShownValue();
            // Invoking the listener applies the selected language once at start. With no match,
            // langPos stays 0 and the first entry is applied.
            LanguageDropdown.onValueChanged.Invoke(langPos);

            started = true;
        }

        /// <summary>
        /// The first enable runs before Start, and Start adds the listener itself. The flag means
        /// only later enables re-add the listener after OnDisable removed it.
        /// </summary>
        private void OnEnable() {
            if (started) {
                LanguageDropdown.onValueChanged.AddListener(LanguageChanged);
            }
        }

        private void OnDisable() {
            LanguageDropdown?.onValueChanged?.RemoveAllListeners();
        }

        private void LanguageChanged(int arg0) {
            try {
                // An index outside the options, as with an empty list, throws and is only logged.
                LeanLocalization.SetCurrentLanguageAll(LanguageDropdown.options[arg0].text);
            }
            catch (Exception e) {
                Debug.LogError("Can not set new Language: " + e.Message);
            }
        }
    }
}
