/*
 * Captures the screen when the dialog starts, lets the user enter an e-mail address and report
 * text, and sends the report to the server over Mirror. The canvas stays off until the screenshot
 * coroutine has grabbed the frame. Update controls whether Send is available. Send encodes the
 * report, closes the dialog through RENDABEXAbuseReportManager and shows a confirmation.
 */
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.Network.Wrapper;
using RENDABEX.i4MEETING.Utility;
using Lean.Localization;
using Mirror;
using System;
using System.Net.Mail;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RENDABEX.i4MEETING.Player.Manager;
using TMPro;

namespace RENDABEX.i4MEETING.UI.AbuseReport
{
    public class RENDABEXAbuseReportDialog : MonoBehaviour
    {

        [SerializeField] private Button SendButton;
        
        
        [SerializeField] private TMP_InputField EMailAdressInput;
        [SerializeField] private TMP_InputField WhatWouldYourReportInput;
        
        [SerializeField] private RawImage ScreenshotPreviewRawImage;
        [SerializeField] private Toggle AttachScreenshotToggle;
        [SerializeField]private Canvas canvas;
        [SerializeField] private AspectRatioFitter aspectRatioFitter;
        private string EMail;

        private bool EmailIsValidate;

        private Texture2D Screenshot;

        void Awake()
        {
            // Hidden until the screenshot is taken, so the dialog's own UI is not in the captured
            // frame.
            canvas.enabled = false;
        }
        
        private void Start()
        {
            EMail = EMailAdressInput.text;
            EmailIsValidate = false;
            StartCoroutine(StartUpAbuseDialog());
        }

        /// <summary>
        /// Waits for the end of the frame so the framebuffer holds the finished image, copies the
        /// whole screen into Screenshot and shows it in the preview, then turns the canvas on only
        /// at the following end of frame.
        /// </summary>
        IEnumerator StartUpAbuseDialog()
        {
            Debug.Log("Create Sreenshot for Content Report!");
            // Wait till the last possible moment before screen rendering to hide the UI

            yield return new WaitForEndOfFrame();
            // Get a screengrab texture of the game
            int width = Screen.width;
            int height = Screen.height;
            Screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
            Screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            Screenshot.Apply();
            ScreenshotPreviewRawImage.texture = Screenshot;
            // Keeps the preview's proportions: 1920x1080 gives 1.777. The float cast avoids
            // integer division, which would give 1.
            aspectRatioFitter.aspectRatio = (float)Screenshot.width / Screenshot.height;

            yield return new WaitForEndOfFrame();
            // Load the actual UI again
            canvas.enabled = true;
        }
        
        private void OnEnable()
        {
            RENDABEXCursorManager.Instance?.ShowNewDialog(this.gameObject);
        }
        private void OnDisable()
        {
            RENDABEXCursorManager.Instance?.HideDialog(this.gameObject);
        }
        
        public void Discard()
        {
            RENDABEXAbuseReportManager.Instance?.CloseAbuseReport();
        }

        public void Send()
        {
            
            byte[] pngData = new byte[1];
            if (AttachScreenshotToggle.isOn)
            {
               pngData = Screenshot.EncodeToPNG(); 
            }
            
            sendAbuseMessage(EMailAdressInput.text, WhatWouldYourReportInput.text, pngData);
            // Discard destroys this dialog's GameObject through the manager. The cursor is then
            // registered on the manager's object so it stays available for the OK dialog, and both
            // its confirm and cancel callbacks release it.
            Discard();
            RENDABEXCursorManager.Instance?.ShowNewDialog(RENDABEXAbuseReportManager.Instance.gameObject);
            RENDABEXDialogManager.Instance?.ShowOkDialog(LeanLocalization.GetTranslationText("INGAME/REPORT/REPORT_CONTENT/SEND_CONFIRMATION_TITLE"), LeanLocalization.GetTranslationText("INGAME/REPORT/REPORT_CONTENT/SEND_CONFIRMATION_BODY"), "OK",
                () =>
                {
                    RENDABEXCursorManager.Instance?.HideDialog(RENDABEXAbuseReportManager.Instance.gameObject);
                }, () =>
                {
                    RENDABEXCursorManager.Instance?.HideDialog(RENDABEXAbuseReportManager.Instance.gameObject);
                });
        }

        private void OnDestroy()
        {
            // Textures created at runtime are not freed with the component, so the screenshot is
            // destroyed explicitly.
            Destroy(Screenshot);
        }

        private void Update()
        {
            
            // Validation runs only when the address text changes, not on every frame.
            if (!String.Equals(EMailAdressInput.text,EMail))
            {
                EMail =EMailAdressInput.text;
                EmailIsValidate = IsValidEmail(EMail);
            }

            // Sending needs a valid address and at least 11 characters of report text. Exactly 10
            // characters keeps the button disabled.
            if (EmailIsValidate && WhatWouldYourReportInput.text.Length > 10)
            {
                SendButton.interactable = true;
            }
            else
            {
                SendButton.interactable = false;
            }

        }

        void sendAbuseMessage(string Email , string whatToReport, byte[] pngScreenshot)
        {
            string screenShotString = "";
            if (pngScreenshot != null)
            {
                screenShotString = System.Convert.ToBase64String(pngScreenshot);
            }
            
            // The payload is the prefix AbuseReport: followed by JSON holding the address, the
            // current meeting ID, the report text and the Base64 screenshot.
            string serializedMsg = "AbuseReport:" +RENDABEXServiceAPIHelper.AbuseReportAsJson(Email,RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, whatToReport, screenShotString);
            string[] wrapped = RENDABEXMessageWrapper.SendWrappedMessage(serializedMsg);
            // A null result sends nothing. Otherwise each returned string goes out as its own
            // RENDABEXWrappedMessage.
            if (wrapped != null)
            {
                foreach (var wrappedMessage in wrapped)
                {
                    RENDABEXWrappedMessage msg = new RENDABEXWrappedMessage()
                    {
                        Message = wrappedMessage
                    };
                    // Pieces go on the reliable channel: the server needs every piece to join
                    // the report.
                    NetworkClient.Send(msg, Channels.Reliable);
                }
            }
        }
        
        
        public static bool IsValidEmail(string email)
        {
            try {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch {
                return false;
            }
        }
        
    }
}
