/*
 * Fills the audio options panel from a tagged voice manager each time the panel is enabled, and
 * wires its controls back to that manager. Current values are read first and listeners are
 * attached afterwards, and OnDisable removes them so the next OnEnable does not stack duplicates.
 * The chosen input device is also kept in PlayerPrefs and matched by name the next time the panel
 * opens. Each section has its own try block, so an exception in one is logged and the rest still
 * run. Debug readouts appear only for development versions.
 */
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Player.Common;
using Lean.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RENDABEX.i4MEETING.Optionsmenu {
    public class RENDABEXAudioPanel : MonoBehaviour {
        [Header("Input")]
        [SerializeField] TMP_Dropdown inputDeviceDropdown;
        [SerializeField] Slider inputVolumeSlider;

        [Header("Output")]
        [SerializeField] TMP_Dropdown outputDeviceDropdown;
        [SerializeField] Slider outputVolumeSlider;

        [Header("Debug"), SerializeField] GameObject DebugObject;
        [SerializeField] private TMP_Text samplerateText;
        [SerializeField] private TMP_Text connectionQualityText;
        [SerializeField] private TMP_Text codecVersionText;

        void OnEnable() {
            //Hide Debuginformation
            if (DebugObject != null) {
                // Hidden first, so it stays off unless the development check further down turns it
                // on again.
                DebugObject.SetActive(false);
            }

            // Without an object carrying this tag and a voice manager component, nothing is filled
            // and no listeners are attached.
            GameObject VoiceManagerObject = GameObject.FindGameObjectWithTag("RENDABEXVoiceManager");
            if (VoiceManagerObject != null) {
                RENDABEXVoiceManager voiceManager = VoiceManagerObject.GetComponent<RENDABEXVoiceManager>();
                if (voiceManager != null) {
                    //input options
                    try {
                        // Clearing first keeps dropdown indices aligned with
                        // InputDeviceOptionsList, which the listener indexes directly.
                        inputDeviceDropdown.options.Clear();
                        List<TMP_Dropdown.OptionData> InputDeviceOptionsList = new List<TMP_Dropdown.OptionData>();
                        // When nothing is saved, the literal "null" is compared instead. Unless a
                        // device has that name, CurrentPositionDropdown stays -1 and the current
                        // selection is kept.
                        string InputDeviceFromPlayerPrefs = PlayerPrefs.GetString("RENDABEXAudioInputDevice", "null");
                        int i = 0;
                        int CurrentPositionDropdown = -1;
                        foreach (string device in voiceManager.inputDevices) {
                            InputDeviceOptionsList.Add(
                                new TMP_Dropdown.OptionData {
                                    image = null,
                                    text = device
                                }
                            );
                            // The match is case-sensitive, and with duplicate names the last one
                            // wins: for devices A, B, A with A saved, index 2 is selected.
                            if (String.Compare(device, InputDeviceFromPlayerPrefs) == 0) {
                                CurrentPositionDropdown = i;
                            }
                            i++;
                        }
                        inputDeviceDropdown.AddOptions(InputDeviceOptionsList);
                        if (CurrentPositionDropdown >= 0) {
                            inputDeviceDropdown.value = CurrentPositionDropdown;
                            inputDeviceDropdown.RefreshShownValue();
                        }

                        // Attached after the value is set, so restoring the saved device does not
                        // write it back. The selected index maps straight into the captured list.
                        inputDeviceDropdown.onValueChanged.AddListener((value) => {
                            voiceManager.inputDevice = InputDeviceOptionsList[value].text;
                            PlayerPrefs.SetString("RENDABEXAudioInputDevice", InputDeviceOptionsList[value].text);
                            PlayerPrefs.Save();
                        });

                    }
                    catch (Exception e) {
                        Debug.LogError("Error at fill Input Device Dropdown: " + e.Message);
                    }
                    //output options, only the default device is listed
                    try {
                        // Offers one localized entry and gets no listener, so this dropdown
                        // changes nothing on the voice manager.
                        outputDeviceDropdown.options.Clear();
                        List<TMP_Dropdown.OptionData> OutputDeviceOptionsList = new List<TMP_Dropdown.OptionData>();

                        OutputDeviceOptionsList.Add(
                        new TMP_Dropdown.OptionData {
                            image = null,
                            text = LeanLocalization.GetTranslationText("AUDIO/DEFAULTOUTPUT", "Default Device")
                        }
                    );
                        outputDeviceDropdown.AddOptions(OutputDeviceOptionsList);

                    }
                    catch (Exception e) {
                        Debug.LogError("Error at fill Output Device Dropdown : " + e.Message);
                    }

                    //input volume
                    try {
                        // Set before the listener exists, so loading the current volume does not
                        // echo back into micVolume.
                        inputVolumeSlider.value = voiceManager.micVolume;
                        inputVolumeSlider.onValueChanged.AddListener((volume) => {
                            voiceManager.micVolume = volume;
                        });
                    }
                    catch (Exception e) {
                        Debug.LogError("Error at fill input volume : " + e.Message);
                    }

                    //output volume
                    try {
                        // Same order as the input volume: read first, then listen.
                        outputVolumeSlider.value = voiceManager.otherPlayerVolume;
                        outputVolumeSlider.onValueChanged.AddListener((volume) => {
                            voiceManager.otherPlayerVolume = volume;
                        });
                    }
                    catch (Exception e) {
                        Debug.LogError("Error at fill output volume : " + e.Message);
                    }

                    //Only for development versions
                    try {
                        // Checks both the singleton and its flag, so a missing network manager
                        // leaves the debug block hidden.
                        if (RENDABEXNetworkManager.RENDABEXSingelton != null &&
                            RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion) {
                            DebugObject.SetActive(true);
                            samplerateText.text = voiceManager.micSamplerate.ToString();
                            connectionQualityText.text = voiceManager.lostPackages.ToString();
                            codecVersionText.text = voiceManager.versionInformations;
                        }
                    }
                    catch (Exception e) {
                        Debug.LogError("Error at fill audio debug info : " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// RemoveAllListeners drops only listeners added at runtime, which are the ones OnEnable
        /// adds again. Persistent listeners set in the inspector stay.
        /// </summary>
        private void OnDisable() {
            inputVolumeSlider.onValueChanged.RemoveAllListeners();
            outputVolumeSlider.onValueChanged.RemoveAllListeners();
            inputDeviceDropdown.onValueChanged.RemoveAllListeners();
            outputDeviceDropdown.onValueChanged.RemoveAllListeners();
        }
    }
}
