/*
 * Applies the saved volumes for Master, Mumble and Annotations to the mixer as soon as it spawns,
 * then destroys its own GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class RENDABEXVolumeOnSpawn : MonoBehaviour
{
    [SerializeField] AudioMixer audioMixer;

    private float volume;
    private void Awake()
    {
        try
        {
            SetAudioLevel("Master");
            SetAudioLevel("Mumble");            
            SetAudioLevel("Annotations");
        }
        catch (Exception e)
        {
            Debug.LogError("Error in RENDABEXVolumeOnSpawn.cs " + e);
        }
      
        Destroy(this.gameObject);
    }

    void SetAudioLevel(string name)
    {
        volume = PlayerPrefs.GetFloat(name + "_Volume", 1f);
        // The stored linear level is mapped to decibels: 1 gives 0 dB and 0.1 gives −25 dB, and a
        // missing key defaults to 1.
        audioMixer.SetFloat(name + "_Volume", Mathf.Log10(volume) * 25f);
    }
}
