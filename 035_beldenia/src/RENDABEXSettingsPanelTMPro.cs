/*
 * Builds a graphics settings panel from Unity's screen and quality data and keeps the choices in
 * PlayerPrefs. On enabling, and only on the Windows editor and player, the macOS player and WebGL,
 * it fills the resolution, quality and shadow dropdowns with localized labels. It selects the
 * stored values and then hooks the change handlers, which OnDisable unhooks again. Each Set method
 * applies its change at once and saves it under its own PlayerPrefs key. UpdateQuality rebuilds
 * the quality and shadow labels at the end of the frame, and it also runs whenever the language
 * dropdown changes.
 */
using Lean.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXSettingsPanelTMPro : MonoBehaviour
{
    [SerializeField]
    private TMP_Dropdown resolutionsDropdown;
    [SerializeField]
    private Toggle fullscreen;
    [SerializeField]
    private TMP_Dropdown qualityDropdown;
    [SerializeField]
    private TMP_Dropdown shadowDropdown;
    [SerializeField]
    private TMP_Dropdown languageDropdown;

    /// <summary>
    /// resolutions holds the raw Screen.resolutions list. resListNext keeps only the entries that
    /// were turned into dropdown options, in the same order, so a dropdown index maps straight into
    /// it.
    /// </summary>
    private Resolution[] resolutions;
    private List<Resolution> resListNext = new List<Resolution>();

    void OnEnable()
    {
        // On every other platform the dropdowns stay untouched and no listeners are attached.
        if (Application.platform == RuntimePlatform.WindowsEditor
        || Application.platform == RuntimePlatform.WindowsPlayer
        || Application.platform == RuntimePlatform.OSXPlayer
        || Application.platform == RuntimePlatform.WebGLPlayer)
        {
            SetupResolutionDropdown();
            fullscreen.isOn = Screen.fullScreen;

            qualityDropdown.options.Clear();

            foreach (string name in QualitySettings.names)
            {               
                // The key is the quality name in upper case, and the raw name is passed as
                // fallback text. The options follow QualitySettings.names order, so an option
                // index equals the quality level index.
                qualityDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/QUALITY/" + name.ToUpper(), name, true)));         
            }

            // A stored level wins; when none is stored, the level already active is kept. The
            // value is both applied and selected so that the dropdown and QualitySettings agree.
            var currentQuality = PlayerPrefs.GetInt("Quality", QualitySettings.GetQualityLevel());
            QualitySettings.SetQualityLevel(currentQuality);
            qualityDropdown.value = currentQuality;
            qualityDropdown.RefreshShownValue();
            UpdateQuality(currentQuality);

            shadowDropdown.options.Clear();

            foreach (LightShadows shadow in Enum.GetValues(typeof(LightShadows)))
            {
                shadowDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/SHADOWS/" + shadow.ToString().ToUpper(), shadow.ToString(), true)));
            }

            // SetShadows casts the index straight to LightShadows, and the options follow
            // Enum.GetValues order. So index 0 is None, 1 is Hard and 2 is Soft.
            var currentShadow = PlayerPrefs.GetInt("Shadows", 0);
            shadowDropdown.value = currentShadow;
            shadowDropdown.RefreshShownValue();

            // The listeners are added only after the initial values are set, so the assignments
            // above do not reach these handlers through these registrations.
            qualityDropdown.onValueChanged.AddListener(SetQuality);
            shadowDropdown.onValueChanged.AddListener(SetShadows);

            resolutionsDropdown.onValueChanged.AddListener(SetResolution);
            fullscreen.onValueChanged.AddListener(SetFullScreen);

            // The language index passed in is ignored; a language change only triggers the delayed
            // relabel.
            languageDropdown.onValueChanged.AddListener(UpdateQuality);
        }
    }

    void SetupResolutionDropdown()
    {
        resolutions = Screen.resolutions;
        resolutionsDropdown.ClearOptions();

        resListNext.Clear();

        // If no size was stored, the current screen size is preselected.
        var selectedHeight = PlayerPrefs.GetInt("ScreenResolutionHeight", Screen.height);
        var selectedWidth = PlayerPrefs.GetInt("ScreenResolutionWidth", Screen.width);

        string res = "";
        // Assumes Screen.resolutions holds at least one entry; the first entry is always listed.
        res = resolutions[0].width.ToString() + " x " + resolutions[0].height.ToString();
        resolutionsDropdown.options.Add(new TMP_Dropdown.OptionData(res));
        resListNext.Add(resolutions[0]);

        for (int i = 1; i < resolutions.Length; i++)
        {
            // Only neighbouring entries are compared. A size listed at several refresh rates in a
            // row, such as 1920x1080 at 60 and at 144, becomes one "1920 x 1080" option, and the
            // first entry of that run is kept.
            if (resolutions[i].width != resolutions[i - 1].width || resolutions[i].height != resolutions[i - 1].height)
            {
                res = resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString();
                resolutionsDropdown.options.Add(new TMP_Dropdown.OptionData(res));
                resListNext.Add(resolutions[i]);
            }
        }

        // Looks for the stored size. With options [1280x720, 1920x1080] and a stored 2560x1440,
        // the counter reaches 2, which equals Count, so index 1 (the last option) is selected.
        var currentResolutionIndex = 0;
        foreach (var item in resListNext)
        {
            if (item.height == selectedHeight && item.width == selectedWidth)
            {
                resolutionsDropdown.value = currentResolutionIndex;
                resolutionsDropdown.RefreshShownValue();
                return;
            }

            currentResolutionIndex++;

            if (currentResolutionIndex == resListNext.Count)
            {
                resolutionsDropdown.value = currentResolutionIndex - 1; //Setze den Index auf den größten Index
            }
        }
    }

    public void SetResolution(int resolutionIndex)
    {
        // The index is valid only because the options and resListNext were filled together. The
        // fullscreen state and the current refresh rate are carried over.
        Resolution resolution = resListNext[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen, Screen.currentResolution.refreshRate);
        PlayerPrefs.SetInt("ScreenResolutionHeight", resolution.height);
        PlayerPrefs.SetInt("ScreenResolutionWidth", resolution.width);
        PlayerPrefs.Save();
    }

    public void SetShadows(int schadowsIndex)
    {      
        // Only objects tagged DirectionalLight that carry a ToggleShadows component are changed;
        // all others are skipped.
        foreach (GameObject directionale in GameObject.FindGameObjectsWithTag("DirectionalLight"))
        {
            ToggleShadows tsObject = directionale.GetComponent<ToggleShadows>();

            if (tsObject != null)
            {              
               tsObject.ShadowSetting = (LightShadows)schadowsIndex;
            }
        }

        PlayerPrefs.SetInt("Shadows", schadowsIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets a specific quality level.
    /// </summary>
    /// <param name="qualityIndex">Index of the quality level.</param>
    public void SetQuality(int qualityIndex)
    {
        // The true argument also applies the level's expensive changes. The value stored
        // afterwards is read back from QualitySettings rather than taken from the argument.
        QualitySettings.SetQualityLevel(qualityIndex, true);

        PlayerPrefs.SetInt("Quality", QualitySettings.GetQualityLevel());
        PlayerPrefs.Save();
        //Shadow-Settings disables itself, enable it again.
        SetShadows(shadowDropdown.value);
    }


    public void UpdateQuality(int value)
    {
        // The int argument is ignored, so this method fits any int-valued dropdown event.
        StartCoroutine(VerzUpdateQuality());
    }


    IEnumerator VerzUpdateQuality()
    {
        // The rebuild runs at the end of the frame, not inside the dropdown callback that started
        // it.
        yield return new WaitForEndOfFrame();

        qualityDropdown.options.Clear();

        foreach (string name in QualitySettings.names)
        {
            qualityDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/QUALITIES/" + name.ToUpper(), name, true)));
        }           

        // qualityDropdown.value is left unchanged, so RefreshShownValue only redraws the same
        // index with its new label.
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Quality", QualitySettings.GetQualityLevel()));

        qualityDropdown.RefreshShownValue();

        shadowDropdown.options.Clear();

        foreach (LightShadows shadow in Enum.GetValues(typeof(LightShadows)))
        {
            shadowDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/SHADOWS/" + shadow.ToString().ToUpper(), shadow.ToString(), true)));
        }

        var currentShadow = PlayerPrefs.GetInt("Shadows", 0);
        // If the stored index differs from the one shown, assigning it raises onValueChanged, and
        // once OnEnable has hooked SetShadows that call applies and saves the shadows again.
        shadowDropdown.value = currentShadow;
        shadowDropdown.RefreshShownValue();
    }


    public void SetFullScreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
        int boolAsInt = isFullscreen ? 1 : 0; // 1 == true
        PlayerPrefs.SetInt("FullScreen", boolAsInt);
        PlayerPrefs.Save();
    }

    public void ResetPlayerPrefs()
    {
        // Removes every PlayerPrefs key, including "PlayerName" and "GroundEnabled", which other
        // classes here use.
        PlayerPrefs.DeleteAll();
    }

    void OnDisable()
    {
        // Records the screen size in use when the panel closes, so the next
        // SetupResolutionDropdown preselects it.
        PlayerPrefs.SetInt("ScreenResolutionHeight", Screen.height);
        PlayerPrefs.SetInt("ScreenResolutionWidth", Screen.width);

        qualityDropdown.onValueChanged.RemoveListener(SetQuality);
        shadowDropdown.onValueChanged.RemoveListener(SetShadows);

        resolutionsDropdown.onValueChanged.RemoveListener(SetResolution);
        fullscreen.onValueChanged.RemoveListener(SetFullScreen);
    }
    void OnDestroy()
    {
        // Stores the size once more when the object is destroyed.
        PlayerPrefs.SetInt("ScreenResolutionHeight", Screen.height);
        PlayerPrefs.SetInt("ScreenResolutionWidth", Screen.width);
    }
}
