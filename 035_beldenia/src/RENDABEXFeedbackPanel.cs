/*
 * Shows the stored service address in a label and an input field, and lets the user edit and save
 * it by switching the field between locked and editable. Start loads the stored value, caches the
 * "MeetingInfoClient" transform and locks the field. When TriggerInputField leaves edit mode it
 * saves through UpdateServiceUrl, and TriggerButtonText then swaps the Edit and Save captions.
 * UpdateServiceUrl passes the address to PrireToInfoClient before writing it to "VPCServiceURL".
 * ResetPlayerPrefs clears all preferences, restores the default Rewired maps for player 0, reloads
 * the character model and destroys the options menu.
 */
using Rewired;
using RENDABEX.i4MEETING.MeetingInfo;
using RENDABEX.i4MEETING.PlayerEvents;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXFeedbackPanel : MonoBehaviour
{
    [SerializeField] private Text _adresse;
    [SerializeField] private InputField inputField;

    [SerializeField] private GameObject OptionsMenue;
    [SerializeField] private Text buttonServerEdit;
    [SerializeField] private Text buttonServerSave;
    private Transform meetingInfoClient;

    private void Start()
    {
        SetServiceUrl();
        // Cached here because UpdateServiceUrl looks up PrireToInfoClient on it; a scene without
        // "MeetingInfoClient" throws at this point.
        meetingInfoClient = GameObject.Find("MeetingInfoClient").transform;
        inputField.interactable = false;
        buttonServerSave.enabled = false;
        buttonServerEdit.enabled = true;
    }

    public void SetServiceUrl()
    {
        _adresse.text = PlayerPrefs.GetString("VPCServiceURL", "vpc-service.example");
        inputField.text = _adresse.text;
    }

    public void ToggleSecure(bool value)
    {
        GameObject NetworkManager = GameObject.FindGameObjectWithTag("NetworkManager");
        if (NetworkManager != null)
        {
            _ = NetworkManager.GetComponent<RENDABEXWebSocketSecureChooser>() != null;
        }
    }


    public void ResetPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        Player Player1 = ReInput.players.GetPlayer(0);

        foreach (Controller controller in Player1.controllers.Controllers)
        {
            Player1.controllers.maps.LoadDefaultMaps(controller.type);
        }
        RENDABEXCharacterEvents.ReloadModel();
        Destroy(OptionsMenue);
    }

    public void UpdateServiceUrl()
    {
        string newPath = inputField.text;
        // The input needs at least one letter or digit: "" or "  " is dropped without telling the
        // client or saving anything, while "a" passes.
        if (newPath.Any(x => char.IsLetterOrDigit(x)))
        {
            meetingInfoClient.GetComponent<PrireToInfoClient>().WebServiceChanged(newPath);
            PlayerPrefs.SetString("VPCServiceURL", newPath);
            PlayerPrefs.Save();
            // Re-reading the saved key makes the label and the field show exactly what was stored.
            transform.GetComponent<RENDABEXFeedbackPanel>().SetServiceUrl();
        }
    }

    public void TriggerInputField()
    {
        // A click while the field is editable ends editing, so the text is saved first and the
        // flip below then locks the field.
        if (inputField.interactable)
        {
            UpdateServiceUrl();
            Debug.Log(inputField.text);
        }

        inputField.interactable = !inputField.interactable;
    }

    public void TriggerButtonText()
    {
        // Reads the state that TriggerInputField just flipped, so Save shows while editing and
        // Edit shows otherwise.
        buttonServerSave.enabled = inputField.interactable;
        buttonServerEdit.enabled = !inputField.interactable;
    }
}
