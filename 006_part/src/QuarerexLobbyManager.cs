/*
 * Prepares the lobby for the Quarerex platform and destroys itself on any other. Start hides
 * listed objects, writes fixed player preferences and fills the meeting ID. It then sets
 * isSpecialAvatar from a deeplink query, re-read whenever DeeplinkHandler raises onDeeplink, or
 * from desktop command-line arguments. QuarerexOptionsMenuManager finds this component by the
 * QuarerexLobbyManager tag and reads that flag.
 */
using System.Collections;
using System.Collections.Generic;
using RENDABEX.i4MEETING.PlatformHelper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RENDABEX.i4MEETING.UI.Lobby;
using Mirror;
using System;
using System.Collections.Specialized;
using System.Web;
using RENDABEX.I4.Deeplinking;

public class QuarerexLobbyManager : MonoBehaviour
{
    const string QUAREREX_MEETING_ID = "4WVG";

    [SerializeField]
    private RENDABEXLoginPanel RENDABEXLoginPanel;

    [SerializeField]
    private TMP_InputField MeetingIdInput;

    [SerializeField]
    private RENDABEXAvatarSprites RENDABEXAvatarSprites;

    [SerializeField]
    private GameObject LoginPageRootObject;

    [SerializeField]
    private LobbyMenuManager LobbyMenuManager;

    [SerializeField]
    private GameObject QuarerexVideoPlayer;

    [SerializeField]
    private List<GameObject> ObjectsToHide;

    [SerializeField]
    private List<Sprite> AvatarSprites;

    [SerializeField]
    private MonoBehaviour RENDABEXRadialMenuInputManager;

    [SerializeField]
    private GameObject LoginLogout;

    [HideInInspector]
    public bool isSpecialAvatar = false;

    Dictionary<string, string> ParameterNameValuePairs;

    private void Start()
    {
        if (!RENDABEXPlatformHelper.IsQuarerex)
        {
            Destroy(gameObject);
        }
        else
        {
            StartCoroutine(ReadDeeplinkCoroutine());
            DeeplinkHandler.onDeeplink += ReadDeeplink;
            Instantiate(QuarerexVideoPlayer, LoginPageRootObject.transform);
            foreach (GameObject ObjectToHide in ObjectsToHide)
            {
                ObjectToHide.SetActive(false);
            }

            // Forces a white colour, gender 0 and jump strength 5 before UpdateModel runs.
            PlayerPrefs.SetFloat("PlayerColorRed", 1);
            PlayerPrefs.SetFloat("PlayerColorGreen", 1);
            PlayerPrefs.SetFloat("PlayerColorBlue", 1);
            PlayerPrefs.SetInt("CharacterGender", 0);
            PlayerPrefs.SetInt("JumpStrength", 5);

            RENDABEXAvatarSprites.AvatarSprites = AvatarSprites.ToArray();

            RENDABEXLoginPanel.UpdateModel();

            MeetingIdInput.text = QUAREREX_MEETING_ID;

        // A WebGL build outside the editor takes the meeting ID from the HTML page instead of the
        // default, while desktop builds check the command-line arguments.
        if (RENDABEXPlatformHelper.IsWebGL && !RENDABEXPlatformHelper.IsEditor)
        {
            MeetingIdInput.text = RENDABEXQuarerexStreamActivator.GetMeetingIdFromHTML();
        }
        else if (RENDABEXPlatformHelper.IsDesktopPlatform)
        {
            checkArgumentsForSpecialAvatar();
        }

        PlayerPrefs.SetInt("Quality", 0);
            PlayerPrefs.Save();

            QualitySettings.SetQualityLevel(0);

            if (RENDABEXRadialMenuInputManager != null)
            {
                RENDABEXRadialMenuInputManager.enabled = false;
            }
        }
    }

    private void OnDestroy()
    {
        DeeplinkHandler.onDeeplink -= ReadDeeplink;
    }

    void ReadDeeplink()
    {
        StartCoroutine(ReadDeeplinkCoroutine());
    }

    public IEnumerator ReadDeeplinkCoroutine()
    {
        // Reads DeeplinkHandler only at the end of the frame; a null URI ends the coroutine with
        // nothing changed.
        yield return new WaitForEndOfFrame();


        Uri YourURL = DeeplinkHandler.ReadUriFromDeepLink();
        if (YourURL == null)
        {
            yield break;
        }
        try
        {

            ParameterNameValuePairs = new Dictionary<string, string>();
            NameValueCollection collection = HttpUtility.ParseQueryString(YourURL.Query);

            foreach (var key in collection.AllKeys)
            {
                // Lowercasing lets SpecialAvatar match, but two keys that differ only by case make
                // Add throw; the catch then logs it and LoginLogout is left as it was.
                ParameterNameValuePairs.Add(key.ToLower(), collection[key]);
            }

            if (ParameterNameValuePairs.ContainsKey("specialavatar"))
            {
                isSpecialAvatar = ParameterNameValuePairs["specialavatar"] == "451";
            }

            // Also runs when the parameter is absent, applying the flag's current value.
            LoginLogout.SetActive(isSpecialAvatar);


        }
        catch (Exception e)
        {
            Debug.Log("Error : " + e.Message);
        }
    }

    private void checkArgumentsForSpecialAvatar()
    {
        string[] arrArgs = Environment.GetCommandLineArgs();
        foreach (var item in arrArgs)
        {

            // Substring match, and the argument must split on ':' into exactly two parts:
            // -specialavatar:x gives false, while a bare -specialavatar keeps the flag yet still
            // sets LoginLogout. With several matching arguments the last one wins.
            if (item.Contains("-specialavatar"))
            {
                var arrKeyValues = item.Split(':');

                if (arrKeyValues.Length == 2)
                {
                    isSpecialAvatar = arrKeyValues[1] == "451";
                }
                LoginLogout.SetActive(isSpecialAvatar);
            }
        }
    }

}
