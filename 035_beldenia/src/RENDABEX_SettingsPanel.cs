/*
 * Fills the resolution and quality dropdowns on desktop platforms and applies and stores the
 * chosen settings as PlayerPrefs keys. OnEnable builds the options and adds the resolution and
 * fullscreen listeners; SetQuality is not wired there. OnDisable and OnDestroy write the current
 * screen size to the resolution keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEX_SettingsPanel : MonoBehaviour
{
    [SerializeField] private Dropdown resolutionsDropdown;
    [SerializeField] private Toggle fullscreen;
    [SerializeField] private Dropdown qualityDropdown;

    private Resolution[] resolutions;
    private List<Resolution> resListNext = new List<Resolution>();

    private void OnEnable()
    {
        // Covers only the Windows player and editor, the macOS player and the Linux player; on
        // other platforms the controls are left as they are.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            SetupResolutionDropdown();
            fullscreen.isOn = Screen.fullScreen;
            qualityDropdown.options.Clear();

            foreach (string name in QualitySettings.names)
            {
                qualityDropdown.options.Add(new Dropdown.OptionData(name));
            }

            // A saved level takes priority over the current one. The dropdown index equals the
            // quality level because the options follow the order of QualitySettings.names.
            int qualityIndex = PlayerPrefs.GetInt("Quality", QualitySettings.GetQualityLevel());
            QualitySettings.SetQualityLevel(qualityIndex);
            qualityDropdown.value = qualityIndex;
            qualityDropdown.RefreshShownValue();

            resolutionsDropdown.onValueChanged.AddListener(delegate { SetResolution(resolutionsDropdown.value); });
            fullscreen.onValueChanged.AddListener(delegate { SetFullScreen(fullscreen.isOn); });
        }
    }

    #region Methods

    /// <summary>
    /// Drops entries whose width and height equal the previous entry's, such as refresh-rate
    /// variants, and keeps resListNext aligned with the options. For example, 1920x1080@60,
    /// 1920x1080@144 and 2560x1440@60 give two options.
    /// </summary>
    void SetupResolutionDropdown()
    {
        resolutions = Screen.resolutions;
        resolutionsDropdown.ClearOptions();

        resListNext.Clear();

        // The saved size, or the current screen size if none is saved, decides which option starts
        // selected.
        int currResolutionHeight = PlayerPrefs.GetInt("ScreenResolutionHeight", Screen.height);
        int currResolutionWidth = PlayerPrefs.GetInt("ScreenResolutionWidth", Screen.width);

        string option = "";
        option = resolutions[0].width.ToString() + " x " + resolutions[0].height.ToString();
        resolutionsDropdown.options.Add(new Dropdown.OptionData(option));
        resListNext.Add(resolutions[0]);

        for (int i = 1; i < resolutions.Length; i++)
        {
            if(resolutions[i].width != resolutions[i - 1].width || resolutions[i].height != resolutions[i - 1].height)
            {
                option = resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString();
                resolutionsDropdown.options.Add(new Dropdown.OptionData(option));
                resListNext.Add(resolutions[i]);
            }
        }

        // Selects the matching option. Without a match, the last option is chosen; for example, a
        // saved size missing from three options selects index 2.
        int index = 0;
        foreach (var res in resListNext)
        {
            if (res.height == currResolutionHeight && res.width == currResolutionWidth)
            {
                resolutionsDropdown.value = index;
                resolutionsDropdown.RefreshShownValue();
                return;
            }
            else
            {
                index++;

                if(index == resListNext.Count)
                    resolutionsDropdown.value = index - 1;
            }
        }

    }

    public void SetResolution(int resolutionIndex)
    {
        // The index comes from the dropdown, so it refers to resListNext and not to
        // Screen.resolutions.
        Resolution resolution = resListNext[resolutionIndex];

        // Keeps the current fullscreen state and refresh rate.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen, Screen.currentResolution.refreshRate);

        PlayerPrefs.SetInt("ScreenResolutionHeight", resolution.height);
        PlayerPrefs.SetInt("ScreenResolutionWidth", resolution.width);
        PlayerPrefs.Save();
    }

    public void SetQuality(int qualityIndex)
    {        
        QualitySettings.SetQualityLevel(qualityIndex, true);

        // Stores the level read back from QualitySettings after the change.
        PlayerPrefs.SetInt("Quality", QualitySettings.GetQualityLevel());
        PlayerPrefs.Save();
    }

    public void SetFullScreen(bool isFullscreen)
    {        
        Screen.fullScreen = isFullscreen;

        PlayerPrefs.SetInt("FullScreen", (isFullscreen) ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ResetPlayerPrefs()
    {
        // Removes every PlayerPrefs key, including the ones other scripts store.
        PlayerPrefs.DeleteAll();
    }

    void OnDisable()
    {
        PlayerPrefs.SetInt("ScreenResolutionHeight", Screen.height);
        PlayerPrefs.SetInt("ScreenResolutionWidth", Screen.width);
    }

    void OnDestroy()
    {
        PlayerPrefs.SetInt("ScreenResolutionHeight", Screen.height);
        PlayerPrefs.SetInt("ScreenResolutionWidth", Screen.width);
    }

    #endregion
}
