/*
 * Fills the audio settings panel each time it is enabled, using the object tagged
 * RENDABEXVoiceManager. Input devices go into a dropdown with the saved choice preselected, and
 * the output dropdown gets one localized default entry. Both volume sliders start at the voice
 * manager's values and write changes back to it. If no such object or component is found, nothing
 * is filled. Listeners are attached in OnEnable and removed in OnDisable, so enabling the panel
 * again does not stack them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using System.Collections.Generic;
using System;


public class RENDABEXAudioPanel : MonoBehaviour
{
    [SerializeField]
    [Header("Input")]
    private TMP_Dropdown inputDeviceDropdown;
    [SerializeField]
    private Slider inputVolumeSlider;

    [SerializeField]
    [Header("Output")]
    private TMP_Dropdown outputDeviceDropdown;
    [SerializeField]
    private Slider outputVolumeSlider;

    [SerializeField]
    [Header("Debug")]
    private GameObject DebugObject;

    [SerializeField]
    private TMP_Text samplerateText;
    [SerializeField]
    private TMP_Text connectionQualityText;
    [SerializeField]
    private TMP_Text codecVersionText;

    void OnEnable()
    {
        // Hidden first; only the debug block below turns it back on.
        if (DebugObject != null)
            DebugObject.SetActive(false);
        GameObject obj = GameObject.FindGameObjectWithTag("RENDABEXVoiceManager");
        if (obj != null)
        {
            RENDABEXVoiceManager voiceManager = obj.GetComponent<RENDABEXVoiceManager>();
            if (voiceManager != null)
            {
                #region Input Device Dropdown
                // Each section has its own try block, so an exception in one is logged and the
                // later sections still run.
                try
                {
                    // List of options
                    inputDeviceDropdown.options.Clear(); //löscht vorherige Einträge
                    List<TMP_Dropdown.OptionData> InputDeviceOptionsList = new List<TMP_Dropdown.OptionData>(); // Neue Liste

                    // If several devices match the saved name, the last match wins. With no match,
                    // index stays -1 and the dropdown selection is left as it is. Example: devices
                    // A, B, C with saved B give index 1.
                    string lastSetInputDevice = PlayerPrefs.GetString("RENDABEXAudioInputDevice", "null");
                    int i = 0;
                    int index = -1;
                    foreach (string device in voiceManager.inputDevices)
                    {
                        InputDeviceOptionsList.Add(new TMP_Dropdown.OptionData { image = null, text = device });
                        if (string.Compare(device, lastSetInputDevice) == 0)
                        {
                            index = i;
                        }
                        i++;
                    }

                    // Options were cleared above, so dropdown positions line up with the
                    // InputDeviceOptionsList indices the listener reads.
                    inputDeviceDropdown.AddOptions(InputDeviceOptionsList);
                    if (index >= 0)
                    {
                        // value is set before the listener is attached, so preselecting the saved
                        // device does not write it back to PlayerPrefs.
                        inputDeviceDropdown.value = index;
                        inputDeviceDropdown.RefreshShownValue();
                    }
                    // The choice is applied to the voice manager and saved right away, so it is
                    // preselected the next time the panel opens.
                    inputDeviceDropdown.onValueChanged.AddListener(delegate
                    {
                        voiceManager.inputDevice = InputDeviceOptionsList[inputDeviceDropdown.value].text;
                        PlayerPrefs.SetString("RENDABEXAudioInputDevice", InputDeviceOptionsList[inputDeviceDropdown.value].text);
                        PlayerPrefs.Save();
                    });
                }
                catch (Exception e)
                {
                    Debug.Log("Error at fill Input Device Dropdown: " + e.Message);
                }
                #endregion
                #region Output Device Dropdown
                try
                {
                    // List of options
                    outputDeviceDropdown.options.Clear(); //löscht vorherige Einträge
                    List<TMP_Dropdown.OptionData> OutputDeviceOptionsList = new List<TMP_Dropdown.OptionData>(); // Neue Liste
                    // Only this one entry is offered and no listener is added, so choosing it
                    // changes nothing.
                    OutputDeviceOptionsList.Add(new TMP_Dropdown.OptionData { image = null, text = LeanLocalization.GetTranslationText("AUDIO/DEFAULTOUTPUT", "Default Device") });

                    outputDeviceDropdown.AddOptions(OutputDeviceOptionsList);
                }
                catch (Exception e)
                {
                    Debug.Log("Error at fill Output Device Dropdown : " + e.Message);
                }
                #endregion
                #region Input Volume Slider
                try
                {
                    // Add listener for when the value of the Slider changes, to take action
                    inputVolumeSlider.value = voiceManager.micVolume; //Lesen
                    // Attached after the slider takes the manager's current volume, so that first
                    // assignment does not feed back; later moves set micVolume directly.
                    inputVolumeSlider.onValueChanged.AddListener(delegate (float volume)
                    {
                        voiceManager.micVolume = volume;
                    });
                }
                catch (Exception e)
                {
                    Debug.Log("Error at fill input volume : " + e.Message);
                }
                #endregion
                #region Output Volume Slider
                try
                {
                    // Add listener for when the value of the Slider changes, to take action
                    outputVolumeSlider.value = voiceManager.otherPlayerVolume; //Lesen
                    // Same pattern as the input slider, writing otherPlayerVolume.
                    outputVolumeSlider.onValueChanged.AddListener(delegate (float volume)
                    {
                        voiceManager.otherPlayerVolume = volume;
                    });
                }
                catch (Exception e)
                {
                    Debug.Log("Error at fill output volume : " + e.Message);
                }
                #endregion
                #region debug info

                try
                {
                    // Shown only when the network manager singleton exists and reports a
                    // development version. The values are a snapshot taken here and are not
                    // refreshed while the panel stays open.
                    if (RENDABEXNetworkManager.RENDABEXSingelton != null && RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion)
                    {
                        DebugObject.SetActive(true);
                        samplerateText.text = voiceManager.micSamplerate.ToString();
                        connectionQualityText.text = voiceManager.lostPackages.ToString();

                        codecVersionText.text = voiceManager.versionInformations;
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Error at fill audio debug info : " + e.Message);
                }
                #endregion
            }
        }
    }

    void OnDisable()
    {
        // RemoveAllListeners clears only listeners added from code, which are the ones OnEnable
        // attached; listeners set up in the inspector stay.
        inputVolumeSlider.onValueChanged.RemoveAllListeners();
        outputVolumeSlider.onValueChanged.RemoveAllListeners();
        inputDeviceDropdown.onValueChanged.RemoveAllListeners();
        outputDeviceDropdown.onValueChanged.RemoveAllListeners();
    }
}
