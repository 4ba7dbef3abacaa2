/*
 * Lets the user enter, test and store the host of the meeting service, and offers a factory reset.
 * The host is kept without a scheme under "VPCServiceURL". SetServiceUrl copies it into the input
 * field, and TestAndSavei4MeetingServiceURL checks its syntax, starts a liveness check that
 * colours the indicator, and stores it. On WebGL outside the editor, the field only shows the
 * address the meeting client already uses.
 */
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.I4.Deeplinking;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Lean.Localization;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RENDABEX.i4MEETING.Optionsmenu {
    public class RENDABEXFeedbackPanelTMPro : MonoBehaviour {
        public Button SaveButton;
        public TMPro.TMP_InputField InputField;

        [SerializeField] private Image ConnectionIndicatorImage;

        private IMeetingInfo MeetingInfoClient;

        void OnEnable() {
            try {
                // GameObject.Find returns null when no such object exists, and the resulting
                // exception is caught and logged below.
                MeetingInfoClient = GameObject.Find("MeetingInfoClient").GetComponent<IMeetingInfo>();
                if (RENDABEXPlatformHelper.IsWebGL && !RENDABEXPlatformHelper.IsEditor) {
                    if (MeetingInfoClient != null) {
                        InputField.text = MeetingInfoClient.WebServiceURL;
                    }
                }
                else {
                    // The saved host is put into the field before testing, because the test reads
                    // the field's text.
                    SetServiceUrl();
                    TestAndSavei4MeetingServiceURL();
                }
            }
            catch (Exception e) {
                UnityEngine.Debug.LogError("Error at check MeetingServiceUrl : " + e.Message + " - " + e.StackTrace);
            }
        }

        public void TestAndSavei4MeetingServiceURL() {

            MeetingInfoClient = GameObject.Find("MeetingInfoClient").GetComponent<IMeetingInfo>();
            if (MeetingInfoClient == null) { return; }

            string tempVPCUrl = InputField.text.Trim();

            // The scheme is added only for this syntax check. The trimmed text without a scheme is
            // what gets passed on and saved.
            if (!Uri.TryCreate("https://" + tempVPCUrl, UriKind.Absolute, out Uri newVPCUri)) {
                string title = LeanLocalization.GetTranslationText("MISC/INVALIDHOST");
                string msg = LeanLocalization.GetTranslationText("MISC/INVALIDHOSTMSG");
                // Both dialog callbacks turn the indicator red, and nothing is saved on this path.
                RENDABEXDialogManager.Instance.ShowOkDialog(title, msg, "OK", () => ConnectionIndicatorImage.color = Color.red, 
                    () => ConnectionIndicatorImage.color = Color.red
                    );
                return;
            }

            string cleanedUri = tempVPCUrl;
            
            if (MeetingInfoClient != null) {
                // The first callback reports the result: it re-enables SaveButton and sets the
                // indicator red or green. The second callback disables SaveButton and shows
                // yellow. When each one runs is decided inside IsVPCServiceAlive.
                MeetingInfoClient.IsVPCServiceAlive(cleanedUri, (isAlive, VpcServiceVersion, MirrorVersion) => {

                    SaveButton.interactable = true;

                    if (!isAlive) {
                        string title = LeanLocalization.GetTranslationText("MISC/INVALIDHOST");
                        string msg = LeanLocalization.GetTranslationText("MISC/INVALIDHOSTMSG");
                        RENDABEXDialogManager.Instance.ShowOkDialog(title, msg, "OK", () => ConnectionIndicatorImage.color = Color.red, 
                            () => ConnectionIndicatorImage.color = Color.red
                            );
                        ConnectionIndicatorImage.color = Color.red;
                        return;
                    }

                    ConnectionIndicatorImage.color = Color.green;

                    // Update Version Text
                    gameObject.GetComponent<RENDABEXVersionText>()?.updateVersionText(VpcServiceVersion, MirrorVersion);

                }, () => {
                    SaveButton.interactable = false;
                    ConnectionIndicatorImage.color = Color.yellow;
                });
            }

            // Saving does not depend on the liveness result: a host that passes the syntax check
            // is stored whether or not the service answers.
            MeetingInfoClient?.WebServiceChanged(tempVPCUrl);
            PlayerPrefs.SetString("VPCServiceURL", tempVPCUrl);
            PlayerPrefs.Save();
            SetServiceUrl();
        }

        public void FactoryReset() {
            RENDABEXDialogManager.Instance.ShowOkCancelDialog(LeanLocalization.GetTranslationText("EXTRAS/FACTORYRESET"),
                LeanLocalization.GetTranslationText("EXTRAS/FACTORYRESETMSG"),
                "OK", 
                "CANCEL",
                () => {
                    // The order matters: DeleteAll in ResetPlayerPrefs would otherwise erase the
                    // host that Reseti4MeetingServiceURL writes.
                    ResetPlayerPrefs();
                    Reseti4MeetingServiceURL();
                }
                );
        }

        public void Reseti4MeetingServiceURL() {
            if (Application.platform == RuntimePlatform.WebGLPlayer) {
                Uri deepLinkUrl = DeeplinkHandler.ReadUriFromDeepLink();
                if (deepLinkUrl != null) {
                    PlayerPrefs.SetString("VPCServiceURL", deepLinkUrl.Host.Replace("www.", ""));
                    PlayerPrefs.Save();
                    SetServiceUrl();
                }
            }
            else {
                PlayerPrefs.SetString("VPCServiceURL", "vpc-service.example");
                PlayerPrefs.Save();
                SetServiceUrl();
                // Outside WebGL the default host is tested and stored right away. On WebGL no test
                // runs.
                TestAndSavei4MeetingServiceURL();
            }          
        }

        private void SetServiceUrl() {
            // SetTextWithoutNotify keeps the field's change listeners from firing for a value that
            // came from storage.
            InputField.SetTextWithoutNotify(PlayerPrefs.GetString("VPCServiceURL", "vpc-service.example"));
        }

        private void ResetPlayerPrefs() {
            PlayerPrefs.DeleteAll();
            RENDABEXUiEvents.ResetPlayerPrefs();
            //Reset Keybindings
            try {
                // Only player 0's controllers are reset, each to the default maps of its
                // controller type. An exception here also skips the model reload that follows
                // inside the same try.
                Rewired.Player rePlayer = ReInput.players.GetPlayer(0);
                // Reset Controller Maps
                foreach (Controller c in rePlayer.controllers.Controllers) {
                    rePlayer.controllers.maps.LoadDefaultMaps(c.type);
                }
                //Reset Character Model
                RENDABEXCharacterEvents.ReloadModel();
            }
            catch (Exception e) {
                Debug.LogError("Error at reset Player prefs: " + e.Message);
            }
        }
    }
}
