/*
 * Drives a login form with a fixed meeting ID. After the first frame it passes MeetingID to the
 * meeting info client, it forwards password changes, and each frame it enables the connect button
 * only while the user name is not blank.
 */
using System.Collections;
using RENDABEX.i4MEETING.MeetingInfo;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXCustomerDayLogin : MonoBehaviour
{
    public PrireToInfoClient meetingInfoClient;
    public string MeetingID = "55";
    public Button ConnectButton;
    public InputField UserNameTextField;

    public void OnUserNameValueChanged(string name)
    {
        UserNameTextField.text = name;        
    }

    IEnumerator SetMeetingAndId()
    {
        yield return new WaitForEndOfFrame();
        meetingInfoClient.MeetingIDChanged(MeetingID);
    }

    public void OnPasswordChanged(string pw)
    {
        meetingInfoClient.PasswordChanged(pw);
    }

    void Start()
    {
        StartCoroutine(SetMeetingAndId());
    }

    void Update()
    {
        ConnectButton.interactable = (!string.IsNullOrWhiteSpace(UserNameTextField.text));
    }
}
