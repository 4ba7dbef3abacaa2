/*
 * Shows the stored "PlayerName" in a TMP input field when enabled. Typing updates the shown name
 * through the RENDABEXCharacterEvents singleton; only setNewPlayerName writes the name to
 * PlayerPrefs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXTriggerShowNameInMenuTMPro : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField userName;

    void OnEnable()
    {
        userName.text = PlayerPrefs.GetString("PlayerName");
        // The listener is added after the stored name is written into the field, so that
        // assignment does not trigger ShowMyName.
        userName.onValueChanged.AddListener(setNewPlayerNameEvent);
    }

    void OnDisable()
    {
        userName.onValueChanged.RemoveListener(setNewPlayerNameEvent);
    }

    public void setNewPlayerName(string name)
    {
        PlayerPrefs.SetString("PlayerName", name);
        PlayerPrefs.Save();
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.ShowMyName(name);
    }

    public void setNewPlayerNameEvent(string name)
    {
        RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.ShowMyName(name);
    }
}
