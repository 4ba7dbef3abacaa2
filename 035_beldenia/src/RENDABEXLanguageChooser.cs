/*
 * Fills a child Dropdown with the languages LeanLocalization currently knows, preselects the one
 * loaded first, and applies whichever option is chosen to all localized content.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using System;
using TMPro;

public class RENDABEXLanguageChooser : MonoBehaviour
{
    Dropdown LanguageDropdown;

    bool started;

    void Start()
    {
		LanguageDropdown = GetComponentInChildren<Dropdown>();
	
		LanguageDropdown.ClearOptions();

		// If no entry matches the current language, index 0 stays selected, which is the first
		// option.
		int i_LoadedLanguage = 0;
		int i_Curr = 0;

		foreach (var entry in LeanLocalization.CurrentLanguages)
		{
			if(LeanLocalization.GetFirstCurrentLanguage() == entry.Key) 
				i_LoadedLanguage = i_Curr;
			
			LanguageDropdown.options.Add(new Dropdown.OptionData(entry.Key));
			i_Curr++;
		}
		
		LanguageDropdown.onValueChanged.AddListener(LanguageChanged);
		
		LanguageDropdown.value = i_LoadedLanguage;
		LanguageDropdown.RefreshShownValue();

        // The listener is invoked directly so the preselected language is applied even when
        // assigning value raised no change event, as when it is already 0.
        LanguageDropdown.onValueChanged.Invoke(i_LoadedLanguage);

        started = true;
	}

	void OnEnable()
	{
        // Start adds the listener on the first enable; this adds it again only on later enables,
        // after OnDisable removed every listener.
        if(started)
            LanguageDropdown.onValueChanged.AddListener(LanguageChanged);
	}

	void OnDisable()
	{
		LanguageDropdown?.onValueChanged?.RemoveAllListeners();
	}

	void LanguageChanged(int arg0)
	{
		try
		{
			Lean.Localization.LeanLocalization.SetCurrentLanguageAll(LanguageDropdown.options[arg0].text);
		}			
		catch (Exception e)
		{
			Debug.Log("Can not set new Language: " + e.Message);
		}
    }
}
