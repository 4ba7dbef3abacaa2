/*
 * Opens a text dialog prefilled with the saved service URL, and on OK passes a new URL to the
 * PrireToInfoClient on the object named MeetingInfoClient, stores it in PlayerPrefs and refreshes
 * the feedback panel.
 */
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.MeetingInfo;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class RENDABEXServerAdressDialog : MonoBehaviour
{
    public void OpenDialog()
    {
        // GameObject.Find runs before the dialog opens, so an active object named
        // MeetingInfoClient must exist at that point.
        Transform tmp = GameObject.Find("MeetingInfoClient").transform;

        RENDABEXDialogManager.Instance.ShowTextInputDialog("ServerAdress", PlayerPrefs.GetString("VPCServiceURL", "vpc-service.example"),
            "Enter text...", "OK", "CANCEL", inputText =>
                {
                    // Input with no letter or digit, such as only spaces, is ignored and nothing
                    // is saved.
                    if (inputText.Any(x => char.IsLetterOrDigit(x)))
                    {
                        tmp.GetComponent<PrireToInfoClient>().WebServiceChanged(inputText);
                        PlayerPrefs.SetString("VPCServiceURL", inputText);
                        PlayerPrefs.Save();
                        // This object must also carry a RENDABEXFeedbackPanel, which is refreshed
                        // once the new URL is saved.
                        transform.GetComponent<RENDABEXFeedbackPanel>().SetServiceUrl();
                    }

                },
            () => { Debug.Log("Cancel"); },
            () => { Debug.Log("Exit"); }
        );
    }
}
