/*
 * Fills the name field from the "PlayerName" PlayerPrefs string each time it is enabled, which is
 * empty when nothing is stored. setNewPlayerName stores and saves a new name, then passes it to
 * RENDABEXCharacterEvents.ShowMyName.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXTriggerShowNameInManue : MonoBehaviour
{
    [SerializeField]
    private InputField userName;

    // Start is called before the first frame update
    void Start()
    {
    }

    void OnEnable()
    {
        userName.text = PlayerPrefs.GetString("PlayerName");
    }

    public void setNewPlayerName(string name)
    {
        PlayerPrefs.SetString("PlayerName", name);
        PlayerPrefs.Save();
        RENDABEXCharacterEvents.ShowMyName(name);
    }

}
