/*
 * Applies the resolution and fullscreen mode saved in PlayerPrefs once at start, falling back to
 * the current screen values when nothing is saved.
 */
using System;
using UnityEngine;

public class rendabexResolutionManager : MonoBehaviour
{
    void Start()
    {
        int height = PlayerPrefs.GetInt("ScreenResolutionHeight", Screen.currentResolution.height);
        int width = PlayerPrefs.GetInt("ScreenResolutionWidth", Screen.currentResolution.width);

        try
        {
            Screen.SetResolution(width, height, Screen.fullScreen, Screen.currentResolution.refreshRate);
        }
        catch
        {
            // 800 × 600 is used only when the first SetResolution call throws.
            Screen.SetResolution(800, 600, Screen.fullScreen, Screen.currentResolution.refreshRate);
        }

        try
        {
            // FullScreen is stored as 1 for on; any other stored value turns fullscreen off.
            Screen.fullScreen = PlayerPrefs.GetInt("FullScreen", Screen.fullScreen ? 1 : 0) == 1;
        }
        catch (Exception)
        {
        }
    }
}
