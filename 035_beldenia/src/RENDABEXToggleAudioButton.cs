using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hides this button whenever no object tagged "RENDABEXVoiceManager" exists when it is enabled.
/// </summary>
public class RENDABEXToggleAudioButton : MonoBehaviour
{
    private void OnEnable()
    {
        if (GameObject.FindGameObjectWithTag("RENDABEXVoiceManager") == null)
        {
            this.gameObject.SetActive(false);
        }
    }
}
