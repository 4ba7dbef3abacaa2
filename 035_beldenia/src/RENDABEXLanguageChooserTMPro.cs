/*
 * Lists LeanLocalization's current languages in a child TMP_Dropdown, preselects the one loaded
 * first, and switches all localized content to whichever option is picked. The change listener is
 * removed in OnDisable and added again on every later enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using System;
using TMPro;

/// <summary>
/// The TextMeshPro version of RENDABEXLanguageChooser, with the same order of setup steps.
/// </summary>
public class RENDABEXLanguageChooserTMPro : MonoBehaviour
{
    TMP_Dropdown LanguageDropdown;

    bool started;

    void Start()
    {
        LanguageDropdown = GetComponentInChildren<TMP_Dropdown>();

        LanguageDropdown.ClearOptions();

        int i_LoadedLanguage = 0;
        int i_Curr = 0;

        foreach (var entry in LeanLocalization.CurrentLanguages)
        {
            // A current language that matches no entry leaves index 0 selected, which is the first
            // option.
            if (LeanLocalization.GetFirstCurrentLanguage() == entry.Key)
                i_LoadedLanguage = i_Curr;

            LanguageDropdown.options.Add(new TMP_Dropdown.OptionData(entry.Key));
            i_Curr++;
        }

        LanguageDropdown.onValueChanged.AddListener(LanguageChanged);

        LanguageDropdown.value = i_LoadedLanguage;
        LanguageDropdown.RefreshShownValue();

        // Calls the listener directly so the preselected language is applied even if setting value
        // raised no change event.
        LanguageDropdown.onValueChanged.Invoke(i_LoadedLanguage);

        started = true;
    }

    void OnEnable()
    {
        if (started)
            LanguageDropdown.onValueChanged.AddListener(LanguageChanged);
    }

    void OnDisable()
    {
        // RemoveAllListeners clears every listener on this event, not only LanguageChanged.
        LanguageDropdown?.onValueChanged?.RemoveAllListeners();
    }

    void LanguageChanged(int arg0)
    {
        try
        {
            // The option text is the language name itself, so it goes straight to
            // SetCurrentLanguageAll; any exception, such as an index outside the options, is
            // logged rather than thrown.
            LeanLocalization.SetCurrentLanguageAll(LanguageDropdown.options[arg0].text);
        }
        catch (Exception e)
        {
            Debug.Log("Can not set new Language: " + e.Message);
        }
    }
}
