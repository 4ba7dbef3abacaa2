/*
 * Builds the volume UI at start by spawning one copy of the volumeSetter prefab under the volume
 * container for each mixer group. Master and Annotations are always added, while Mumble is added
 * only when an object tagged RENDABEXVoiceManager exists. Each copy is bound to its group name and
 * the mixer through InitializeGroup.
 */
using UnityEngine;
using UnityEngine.Audio;

public class RENDABEXAudioMixer : MonoBehaviour
{
    [SerializeField] AudioMixer audioMixer;
    [SerializeField] GameObject volumeSetter;
    [SerializeField] GameObject volume;
    // Start is called before the first frame update
    void Start()
    {
        GameObject tempObj = Instantiate(volumeSetter, volume.transform);
        // The prefab must carry RENDABEXVolumeSetterObj, otherwise the InitializeGroup call below
        // throws.
        RENDABEXVolumeSetterObj volumeSetterObj = tempObj.GetComponent<RENDABEXVolumeSetterObj>();
        volumeSetterObj.InitializeGroup("Master", audioMixer);

        if (GameObject.FindGameObjectWithTag("RENDABEXVoiceManager") != null)
        {
            GameObject tempObj2 = Instantiate(volumeSetter, volume.transform);
            RENDABEXVolumeSetterObj volumeSetterObj2 = tempObj2.GetComponent<RENDABEXVolumeSetterObj>();
            volumeSetterObj2.InitializeGroup("Mumble", audioMixer);
        }

        GameObject tempObj4 = Instantiate(volumeSetter, volume.transform);
        RENDABEXVolumeSetterObj volumeSetterObj4 = tempObj4.GetComponent<RENDABEXVolumeSetterObj>();
        volumeSetterObj4.InitializeGroup("Annotations", audioMixer);
    }

   
}
