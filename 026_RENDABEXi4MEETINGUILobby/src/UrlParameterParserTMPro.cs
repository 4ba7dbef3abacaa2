/*
 * Fills the lobby's meeting ID and username inputs from a deeplink URI and from command-line
 * parameters, and passes those values and other query settings to the IMeetingInfo component.
 * Start subscribes to the deeplink event and reads the current deeplink at the end of the frame,
 * then checks the command line one frame later; each later deeplink event triggers a new read.
 * Values go into both the desktop and mobile input fields, the meeting info and the login panel,
 * and they are written once more after the frame ends.
 */
using RENDABEX.I4.Deeplinking;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Utility;
using System.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RENDABEX.i4MEETING.UI.Lobby
{
    public class UrlParameterParserTMPro : RENDABEXSingleton<UrlParameterParserTMPro>
    {
        /// <summary>
        /// Rebuilt on every deeplink read, and it holds query parameter names in lower case.
        /// </summary>
        private Dictionary<string, string> ParameterNameValuePairs;

        [SerializeField]
        private GameObject meetingInfoClientGameObject;

        [SerializeField]
        private TMP_InputField MeetingIDInputField;

        [SerializeField]
        private TMP_InputField MeetingIDMobileInputField;

        [SerializeField]
        private TMP_InputField UsernameInputField;

        [SerializeField]
        private TMP_InputField UsernameMobileInputField;

        [SerializeField]
        private RENDABEXLoginPanel loginPanel;

        private string _WebGLServiceURL;
        public string WebGLServiceURL { get { return _WebGLServiceURL; } }


        private IMeetingInfo meetingInfo;

        /// <summary>
        /// Repeats the meeting ID writes after the current frame has rendered; UpdateMeetingID
        /// starts it after writing the same value directly.
        /// </summary>
        IEnumerator delayedMeetingID(string meetingId)
        {
            yield return new WaitForEndOfFrame();
            MeetingIDInputField.text = meetingId;
            MeetingIDMobileInputField.text = meetingId;
            meetingInfo.MeetingIDChanged(meetingId);
        }

        IEnumerator delayedUsername(string Username)
        {
            yield return new WaitForEndOfFrame();
            UsernameInputField.text = Username;
            UsernameMobileInputField.text = Username;
            meetingInfo.UsernameChanged(Username);
        }

        void Start()
        {
            meetingInfo = meetingInfoClientGameObject.GetComponent<IMeetingInfo>();
            DeeplinkHandler.onDeeplink += ReadDeeplink;
            ReadDeeplink();

            StartCoroutine(CheckCommandLinedelayed());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DeeplinkHandler.onDeeplink -= ReadDeeplink;
        }

        private void ReadDeeplink()
        {
            StartCoroutine(ReadDeeplinkCoroutine());
        }

        /// <summary>
        ///  Löscht alle Eingaben der Textfelder
        /// </summary>
        public void ResetInputs() 
        {
            // Only the text of the four fields is cleared; no meeting info or login panel call is
            // made here.
            MeetingIDInputField.text = string.Empty;
            UsernameInputField.text = string.Empty;
            MeetingIDMobileInputField.text = string.Empty;
            UsernameMobileInputField.text = string.Empty;
        }

        public void UpdateUsername(string Username)
        {
            // Null or empty values leave the fields and the meeting info unchanged.
            if (string.IsNullOrEmpty(Username))
                return;

            UsernameInputField.text = Username;
            UsernameMobileInputField.text = Username;
            meetingInfo.UsernameChanged(Username);
            loginPanel.UsernameChanged(Username);
            StartCoroutine(delayedUsername(Username));
        }

        public void UpdateMeetingID(string MeetingID)
        {
            if (string.IsNullOrEmpty(MeetingID))
                return;

            // Meeting IDs are upper-cased before use, so "ab12" becomes "AB12".
            MeetingID = MeetingID.ToUpper();

            MeetingIDInputField.text = MeetingID;
            MeetingIDMobileInputField.text = MeetingID;
            meetingInfo.MeetingIDChanged(MeetingID);
            loginPanel.MeetingIDChanged(MeetingID);
            StartCoroutine(delayedMeetingID(MeetingID));
        }

        public IEnumerator ReadDeeplinkCoroutine()
        {

            yield return new WaitForEndOfFrame();

            System.Uri uri = DeeplinkHandler.ReadUriFromDeepLink();

            // When there is no deeplink, nothing is changed.
            if (uri == null)
                yield break;

            try
            {
                ParameterNameValuePairs = new Dictionary<string, string>();
                var queryParameters = HttpUtility.ParseQueryString(uri.Query);
                foreach (var key in queryParameters.AllKeys)
                {
                    // Names are lower-cased so that "MeetingID" and "meetingid" both match the
                    // checks below; values keep their case.
                    ParameterNameValuePairs.Add(key.ToLower(), queryParameters[key]);
                }

                // Only the exact value "true" turns on development mode; "True" does not.
                if (ParameterNameValuePairs.ContainsKey("development") && ParameterNameValuePairs["development"] == "true")
                    RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion = true;

                if (ParameterNameValuePairs.ContainsKey("pwd"))
                {
                    meetingInfo.PasswordChanged(ParameterNameValuePairs["pwd"]);
                }
                if (ParameterNameValuePairs.ContainsKey("username"))
                {
                    UpdateUsername(ParameterNameValuePairs["username"]);
                }
                // The username is applied before the meeting ID, and both are applied before
                // autologin at the end.
                if (ParameterNameValuePairs.ContainsKey("meetingid"))
                {
                    UpdateMeetingID(ParameterNameValuePairs["meetingid"]);
                }

                if (ParameterNameValuePairs.ContainsKey("webservice"))
                {
                    meetingInfo.WebServiceChanged(ParameterNameValuePairs["webservice"]);
                    _WebGLServiceURL = ParameterNameValuePairs["webservice"];
                }
                else
                {
                    meetingInfo.WebServiceChanged(uri.Host.Replace("www.", ""));
                    PlayerPrefs.SetString("VPCServiceURL", uri.Host.Replace("www.", ""));

                    _WebGLServiceURL = uri.Host.Replace("www.", "");
                }

                if (ParameterNameValuePairs.ContainsKey("autologin") && ParameterNameValuePairs["autologin"] == "true")
                {                    
                    // Autologin runs last, after the password, username, meeting ID and web
                    // service have been passed on.
                    meetingInfo.StartAutoLogin();
                }

            }
            catch (Exception ex)
            {
                // An exception skips the remaining parameters and is only logged.
                Debug.Log("Error : " + ex.Message);
            }
        }

        private IEnumerator CheckCommandLinedelayed()
        {
            yield return null;
            try
            {
                // Each command-line value has its own try block, so a failure reading the meeting
                // ID does not stop the username check.
                if (CommandLine.Instance.TryGet_MeetingID(out string commandLineMeetingID))
                {
                    UpdateMeetingID(commandLineMeetingID);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Can not set MeetingID by CommandLine Parameter : " + e.Message);
            }

            try
            {
                if (CommandLine.Instance.TryGet_Username(out string Username))
                {
                    UpdateUsername(Username);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Can not set Username by CommandLine Parameter : " + e.Message);
            }
            yield return null;
        }
    }
}
