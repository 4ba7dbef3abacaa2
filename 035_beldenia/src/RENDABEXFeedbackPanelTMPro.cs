using RENDABEX.I4.Deeplinking;
using Rewired;
using System;
using Lean.Localization;
using RENDABEX.I4.UI.Dialogs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RENDABEXFeedbackPanelTMPro : MonoBehaviour
{
    public Button SaveButton;
    public TMP_InputField InputField;
    [SerializeField] private Image ConnectionIndicatorImage;
    private PrireToInfoClient MeetingInfoClient;

    private void OnEnable()
    {
        // A missing "MeetingInfoClient" object, or any other exception here, is only logged, so
        // enabling the panel does not throw.
        try
        {
            MeetingInfoClient = GameObject.Find("MeetingInfoClient").GetComponent<PrireToInfoClient>();
            SetServiceUrl();
            TestAndSavei4MeetingServiceURL();
        }
        catch (Exception e)
        {
            Debug.Log("Error at check MeetingServiceUrl : " + e.Message);
        }
    }

    /// <summary>
    /// Test Url String follows i4Meeting Url convention and if the service is alive
    /// </summary>
    public void TestAndSavei4MeetingServiceURL()
    {
        MeetingInfoClient = GameObject.Find("MeetingInfoClient").GetComponent<PrireToInfoClient>();

        // Test  convention
        if (!Uri.TryCreate("https://" + InputField.text, UriKind.Absolute, out Uri uriResult))
        {
            string header = LeanLocalization.GetTranslationText("MISC/INVALIDHOST");
            string text = LeanLocalization.GetTranslationText("MISC/INVALIDHOSTMSG");
            RENDABEXDialogManager.Instance.ShowOkDialog(header, text, "OK", () =>
            {
                ConnectionIndicatorImage.color = Color.red;
            },
            () =>
            {
                ConnectionIndicatorImage.color = Color.red;
            });
            return;
        }

        string testURL = InputField.text;
        bool secure = MeetingInfoClient.secureToggle;

        // The code after this call does not depend on its callbacks. Once the URI parse succeeds,
        // the address is passed to the client and stored whether or not the service reports alive.
        MeetingInfoClient.IsVPCServiceAlive(testURL, secure, (isAlive, VpcServiceVersion, MirrorVersion) =>
        {
            SaveButton.interactable = true;
            if (!isAlive)
            {
                string header = LeanLocalization.GetTranslationText("MISC/INVALIDHOST");
                string text = LeanLocalization.GetTranslationText("MISC/INVALIDHOSTMSG");
                RENDABEXDialogManager.Instance.ShowOkDialog(header, text, "OK", () =>
                {
                    ConnectionIndicatorImage.color = Color.red;
                },
                () =>
                {
                    ConnectionIndicatorImage.color = Color.red;
                });
                ConnectionIndicatorImage.color = Color.red;
                return;
            }
            else
            {
                ConnectionIndicatorImage.color = Color.green;
                // Needs a RENDABEXVersionText on this same GameObject to show the reported
                // versions.
                gameObject.GetComponent<RENDABEXVersionText>().updateVersionText(VpcServiceVersion, MirrorVersion);
            }
        },
        () =>
        {
            // This second callback disables Save and shows yellow; the first callback turns Save
            // back on whatever its result.
            SaveButton.interactable = false;
            ConnectionIndicatorImage.color = Color.yellow;

        }
        );
        if (MeetingInfoClient != null)
        {
            MeetingInfoClient.WebServiceChanged(InputField.text);
        }
        PlayerPrefs.SetString("VPCServiceURL", InputField.text);
        PlayerPrefs.Save();
        SetServiceUrl();
    }

    public void FactoryReset()
    {
        RENDABEXDialogManager.Instance.ShowOkCancelDialog(LeanLocalization.GetTranslationText("EXTRAS/FACTORYRESET"), LeanLocalization.GetTranslationText("EXTRAS/FACTORYRESETMSG"), "OK", "CANCEL", () =>
        {
            // Preferences are wiped before the address is restored, so the restored address
            // survives DeleteAll.
            ResetPlayerPrefs();
            Reseti4MeetingServiceURL();
        });
    }

    public void Reseti4MeetingServiceURL()
    {
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Uri deepLinkUri = DeeplinkHandler.ReadUriFromDeepLink();
            if (deepLinkUri != null)
            {
                PlayerPrefs.SetString("VPCServiceURL", deepLinkUri.Host.Replace("www.", ""));
                PlayerPrefs.Save();
                SetServiceUrl();
            }
        }
        else
        {
            //for desktop if deeplink service is used stays default url
            PlayerPrefs.SetString("VPCServiceURL", "vpc-service.example");
            PlayerPrefs.Save();
            SetServiceUrl();
            TestAndSavei4MeetingServiceURL();
        }
    }

    private void SetServiceUrl()
    {
        // Falls back to the same default when the key is missing; SetTextWithoutNotify keeps the
        // field's change listeners from firing.
        InputField.SetTextWithoutNotify(PlayerPrefs.GetString("VPCServiceURL", "vpc-service.example"));
    }

    private void ResetPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        // The preferences are already deleted by the time a failure in remapping or model reload
        // is logged.
        try
        {
            Player Player1 = ReInput.players.GetPlayer(0);

            foreach (Controller controller in Player1.controllers.Controllers)
            {
                Player1.controllers.maps.LoadDefaultMaps(controller.type);
            }
            RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.ReloadModel();
        }
        catch (Exception e)
        {
            Debug.Log("Error at reset Player prefs: " + e.Message);
        }
    }
}
