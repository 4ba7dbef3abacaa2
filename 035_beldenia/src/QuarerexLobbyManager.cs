/*
 * Reads launch parameters from a deep link and uses them to toggle a login/logout object. The
 * coroutine waits for the end of the frame, reads the link's URI, parses its query into a
 * dictionary with lower-cased names, and sets isSpecialAvatar from the specialavatar parameter
 * before showing or hiding LoginLogout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using RENDABEX.I4.Deeplinking;
using RestSharp.Contrib;
using System.Collections.Specialized;

public class QuarerexLobbyManager : MonoBehaviour
{
    const string QUAREREX_MEETING_ID = "CZBT";

    [SerializeField]
    private RENDABEXLoginPanel RENDABEXLoginPanel = null;

    [SerializeField]
    private TMP_InputField MeetingIdInput = null;

    [SerializeField]
    private RENDABEXAvatarSprites RENDABEXAvatarSprites = null;

    [SerializeField]
    private GameObject LoginPageRootObject;

    [SerializeField]
    private LobbyMenuManager LobbyMenuManager = null;

    [SerializeField]
    private GameObject QuarerexVideoPlayer = null;

    [SerializeField]
    private List<GameObject> ObjectsToHide = null;

    [SerializeField]
    private List<Sprite> AvatarSprites = null;

    [SerializeField]
    private RENDABEXRadialMenuInputManager RENDABEXRadialMenuInputManager = null;

    [SerializeField]
    GameObject LoginLogout = null;

    [HideInInspector]
    public bool isSpecialAvatar = false;

    private Dictionary<string, string> ParameterNameValuePairs;

    private void Start()
    {
        Destroy(this.gameObject);
    }

    void ReadDeeplink()
    {
        StartCoroutine(ReadDeeplinkCoroutine());
    }

    public IEnumerator ReadDeeplinkCoroutine()
    {
        yield return new WaitForEndOfFrame();
        Uri deepLink = DeeplinkHandler.ReadUriFromDeepLink();

        // With no deep link nothing is parsed and LoginLogout keeps its current state.
        if (deepLink == null)
            yield break;

        try
        {
            ParameterNameValuePairs = new Dictionary<string, string>();
            NameValueCollection query = HttpUtility.ParseQueryString(deepLink.Query);
            foreach (string key in query.AllKeys)
            {
                // Names are lower-cased so matching ignores case; two names differing only in case
                // make Add throw, which the catch below logs, skipping the LoginLogout update.
                ParameterNameValuePairs.Add(key.ToLower(), query[key]);
            }

            if (ParameterNameValuePairs.ContainsKey("specialavatar"))
            {
                // Only the exact value "451" counts: ?SpecialAvatar=451 gives true, while a
                // missing parameter leaves the flag unchanged.
                isSpecialAvatar = ParameterNameValuePairs["specialavatar"] == "451";
            }

            LoginLogout.SetActive(isSpecialAvatar);
        }
        catch (Exception e)
        {
            Debug.Log("Error : " + e.Message);
        }
    }
}
