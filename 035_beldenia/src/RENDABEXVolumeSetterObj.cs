using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// One volume row of the audio options: shows a mixer group's saved volume on its slider and, when
/// the slider moves, saves it and sets the group's mixer level, as RENDABEXVolumeOnSpawn does at
/// start.
/// </summary>
public class RENDABEXVolumeSetterObj : MonoBehaviour
{
    [SerializeField] private TMP_Text groupLabel;
    [SerializeField] private Slider volumeSlider;

    private string group;
    private AudioMixer audioMixer;

    #region Volume

    public void InitializeGroup(string _group, AudioMixer _audioMixer)
    {
        group = _group;
        audioMixer = _audioMixer;

        if (groupLabel != null)
        {
            groupLabel.text = group;
        }

        // The saved volume is linear from 0 to 1 and defaults to 1.
        volumeSlider.value = PlayerPrefs.GetFloat(group + "_Volume", 1f);
        volumeSlider.onValueChanged.AddListener(SetVolume);
    }

    public void SetVolume(float _volume)
    {
        PlayerPrefs.SetFloat(group + "_Volume", _volume);
        // Same scale as RENDABEXVolumeOnSpawn: 25 dB per decade, 1 gives 0 dB.
        audioMixer.SetFloat(group + "_Volume", Mathf.Log10(_volume) * 25f);
    }

    #endregion Volume
}
