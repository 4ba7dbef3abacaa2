/*
 * Builds and drives the graphics settings panel, keeping every choice in PlayerPrefs. On desktop
 * it has a resolution list and a fullscreen toggle; on desktop and mobile it has quality and
 * shadow dropdowns. OnEnable fills each dropdown and sets its saved value before adding listeners,
 * so restoring values does not call the setters. A change in the language dropdown also calls
 * UpdateQuality, which rebuilds the localized labels at the end of the frame. OnDisable records
 * the current screen size for the active mode and removes the listeners it added.
 */
using System;
using System.Collections.Generic;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using TMPro;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Optionsmenu
{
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

		private Resolution[] resolutions;

		/// <summary>
		/// Holds the filtered resolutions in the same order as the dropdown options, so dropdown
		/// index i maps to resListNext[i].
		/// </summary>
		private List<Resolution> resListNext = new List<Resolution>();

		private void OnEnable()
		{
			// On any other platform nothing is filled or hooked up.
			if (RENDABEXPlatformHelper.IsDesktopPlatform || RENDABEXPlatformHelper.IsMobilePlatform)
			{
				if (RENDABEXPlatformHelper.IsDesktopPlatform)
				{
					SetupResolutionDropdown();
					// The chained assignment makes both the toggle state and whether the
					// resolution dropdown can be used follow the current fullscreen state.
					fullscreen.isOn = resolutionsDropdown.interactable = Screen.fullScreen;
				}

				qualityDropdown.options.Clear();
				foreach (var quality in QualitySettings.names)
				{
					// Labels are looked up under "SCREEN/QUALITY/" plus the upper-case level name,
					// with the raw name as fallback.
					qualityDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/QUALITY/"+quality.ToUpper(),quality,true)));
				}

				// Uses the saved quality index, or the current level when none is saved.
				int index = PlayerPrefs.GetInt("Quality", QualitySettings.GetQualityLevel());
				QualitySettings.SetQualityLevel(index);
				qualityDropdown.value = index;
				qualityDropdown.RefreshShownValue();
				UpdateQuality(index);

				//LightShadows
				shadowDropdown.options.Clear();
				// Options follow the LightShadows enum order (None, Hard, Soft), which lets
				// SetShadows cast the dropdown index straight back to the enum.
				foreach (var lightshadow in Enum.GetValues(typeof(LightShadows)))
				{
					shadowDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/SHADOWS/"+lightshadow.ToString().ToUpper(),lightshadow.ToString(),true)));
				}

				// Shows the saved shadow index (default 0, None) but does not apply it to the
				// lights here.
				int sindex = PlayerPrefs.GetInt("Shadows", 0);
				shadowDropdown.value = sindex;
				shadowDropdown.RefreshShownValue();

				qualityDropdown.onValueChanged.AddListener(SetQuality);
				shadowDropdown.onValueChanged.AddListener(SetShadows);

				resolutionsDropdown.onValueChanged.AddListener(SetResolution);
				fullscreen.onValueChanged.AddListener(SetFullScreen);

				//Event
				languageDropdown.onValueChanged.AddListener(UpdateQuality);
			}
		}

		private void SetupResolutionDropdown()
		{
			resolutions = Screen.resolutions;
			resolutionsDropdown.ClearOptions();

			resListNext.Clear();

			int lastResolutionHeight = PlayerPrefs.GetInt("ScreenResolutionHeight", Screen.height);
			int lastResolutionWidth = PlayerPrefs.GetInt("ScreenResolutionWidth", Screen.width);

			for (int i = 0; i < resolutions.Length; i++)
			{
				// Resolutions smaller than 800 by 600 are never offered.
				if (resolutions[i].width < 800 || resolutions[i].height < 600)
					continue;
				// Skips an entry with the same size as the one just before it in the raw array,
				// for example one size listed at two refresh rates. Only adjacent duplicates are
				// caught.
				if (i > 0 && resolutions[i].width == resolutions[i - 1].width && resolutions[i].height == resolutions[i - 1].height)
					continue;
				string option = resolutions[i].width + " x " + resolutions[i].height;
				resolutionsDropdown.options.Add(new TMP_Dropdown.OptionData(option));
				resListNext.Add(resolutions[i]);
			}

			// Picks the first entry matching the saved size. If none matches, the counter reaches
			// the count and the last entry is chosen: with 3 entries, j becomes 3 and the value is
			// 2.
			int j = 0;
			foreach (var res in resListNext)
			{
				if (res.height == lastResolutionHeight && res.width == lastResolutionWidth)
				{
					resolutionsDropdown.value = j;
					resolutionsDropdown.RefreshShownValue();
					return;
				}
				else
				{
					j++;
					if (j == resListNext.Count)
					{
						resolutionsDropdown.value = j - 1;
					}
				}
			}


		}

		public void SetResolution(int resolutionIndex)
		{
			// The index comes from the dropdown and must be within resListNext; this always
			// switches to full screen.
			Resolution newResolution = resListNext[resolutionIndex];
			Screen.SetResolution(newResolution.width, newResolution.height, true,
				Screen.currentResolution.refreshRate);

			// The saved size is what SetupResolutionDropdown preselects next time.
			PlayerPrefs.SetInt("ScreenResolutionHeight", newResolution.height);
			PlayerPrefs.SetInt("ScreenResolutionWidth", newResolution.width);
			PlayerPrefs.Save();
		}

		public void SetShadows(int schadowsIndex)
		{
			// Only objects tagged "DirectionalLight" that carry a ToggleShadows component are
			// changed.
			GameObject[] lights = GameObject.FindGameObjectsWithTag("DirectionalLight");
			foreach (GameObject light in lights)
			{
				ToggleShadows lightCmp = light.GetComponent<ToggleShadows>();
				if (lightCmp != null)
				{
					lightCmp.ShadowSetting = (LightShadows) schadowsIndex;
				}
			}
			
			PlayerPrefs.SetInt("Shadows", schadowsIndex);
			PlayerPrefs.Save();
		}

		public void SetQuality(int qualityIndex)
		{
			// The level is applied with its expensive changes, and the stored value is read back
			// from QualitySettings. The saved shadow choice is then applied again and the change
			// event is raised.
			QualitySettings.SetQualityLevel(qualityIndex, true);
			PlayerPrefs.SetInt("Quality", QualitySettings.GetQualityLevel());
			PlayerPrefs.Save();
			SetShadows(shadowDropdown.value);
			RENDABEXSettingsEvents.QualitySettingsChanged();
		}

		public void UpdateQuality(int value)
		{
			StartCoroutine(VerzUpdateQuality());

		}

		System.Collections.IEnumerator VerzUpdateQuality()
		{
			// Waits until the end of the frame before rebuilding the labels, so they are built
			// after that frame's updates.
			yield return new WaitForEndOfFrame();
			qualityDropdown.options.Clear();
			foreach (var quality in QualitySettings.names)
			{
				qualityDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/QUALITY/"+quality.ToUpper(),quality,true)));
			}

			// Reapplies the saved level without setting the dropdown value; RefreshShownValue only
			// redraws the current choice with the new labels.
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Quality", QualitySettings.GetQualityLevel()));
			qualityDropdown.RefreshShownValue();

			shadowDropdown.options.Clear();
			foreach (var lightshadow in Enum.GetValues(typeof(LightShadows)))
			{
				shadowDropdown.options.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText("SCREEN/SHADOWS/"+lightshadow.ToString().ToUpper(),lightshadow.ToString(),true)));
			}

			int sindex = PlayerPrefs.GetInt("Shadows", 0);
			shadowDropdown.value = sindex;
			shadowDropdown.RefreshShownValue();
		}

		public void SetFullScreen(bool isFullscreen)
		{
			Resolution resolution;
			if (isFullscreen)
			{
				// Remembers the window size before going full screen so leaving full screen can
				// restore it.
				PlayerPrefs.SetInt("WindowedScreenResolutionWidth", Screen.width);
				PlayerPrefs.SetInt("WindowedScreenResolutionHeight", Screen.height);
				resolution = resListNext[resolutionsDropdown.value];
			}
			else
			{
				// In windowed mode the saved window size is used, or the current screen size if
				// none is saved.
				resolution = new Resolution
				{
					width = PlayerPrefs.GetInt("WindowedScreenResolutionWidth", Screen.width),
					height = PlayerPrefs.GetInt("WindowedScreenResolutionHeight", Screen.height)
				};
			}

			Screen.SetResolution(resolution.width, resolution.height, isFullscreen, Screen.currentResolution.refreshRate);
			PlayerPrefs.SetInt("FullScreen", (isFullscreen ? 1 : 0));
			PlayerPrefs.Save();
			// Resolution can only be picked while in full screen, matching OnEnable.
			resolutionsDropdown.interactable = isFullscreen;
		}

		/// <summary>
		///     Reset PlayerPrefs
		/// </summary>
		public void ResetPlayerPrefs()
		{
			// Removes every key this app has stored, including those from other panels such as
			// "MoveSpeed" and "PlayerName".
			PlayerPrefs.DeleteAll();
		}

		private void OnDisable()
		{
			Debug.Log($"isFullScreen: {Screen.fullScreen}");
			// The size goes into the slot for the current mode, so SetupResolutionDropdown and
			// SetFullScreen find it next time.
			if (Screen.fullScreen)
			{
				PlayerPrefs.SetInt("ScreenResolutionHeight", Screen.height);
				PlayerPrefs.SetInt("ScreenResolutionWidth", Screen.width);
			}
			else
			{
				PlayerPrefs.SetInt("WindowedScreenResolutionWidth", Screen.width);
				PlayerPrefs.SetInt("WindowedScreenResolutionHeight", Screen.height);
			}


			// Removing the listeners added in OnEnable keeps them from being registered twice when
			// the panel opens again.
			qualityDropdown.onValueChanged.RemoveListener(SetQuality);
			shadowDropdown.onValueChanged.RemoveListener(SetShadows);

			resolutionsDropdown.onValueChanged.RemoveListener(SetResolution);
			fullscreen.onValueChanged.RemoveListener(SetFullScreen);
		}
	}
}
