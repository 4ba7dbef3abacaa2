/*
 * Logs a user in against an auth REST service, keeps the returned OAuth token in memory, and uses
 * it to ask a meeting REST service for a meeting's mirror server before configuring and starting
 * the Mirror network client. Start applies a stored service host, starts an update check and tries
 * a silent login with stored encrypted credentials. The join flow runs StartJoinMeetingCoroutine,
 * which renews an expired token and then either GETs the server info or POSTs a meeting password.
 * A 401 opens a password dialog that hashes the input and posts it, and a 403 reopens that dialog.
 * Boolean flags, tested one frame after each coroutine starts, stop concurrent re-entry, and
 * failures are reported through network status events and OK dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Lean.Localization;
using Mirror;
using Mirror.SimpleWeb;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class PrireToInfoClient : MonoBehaviour
{
    /// <summary>
    /// Null means no valid login. Login and refresh set it, and failures and logout clear it. When
    /// it is null the meeting requests are sent without an Authorization header.
    /// </summary>
    OAuthToken UserToken;

    public UrlParameterParserTMPro urlParameterParserTMPro;
    /// <summary>
    /// Inserted into the mirror server info URL, the password dialog text and the network manager.
    /// If it stays empty, the URL contains "meeting//mirrorserverinfo".
    /// </summary>
    private string meetingID = "";
    /// <summary>
    /// Host name without a scheme. The URL builders read it at call time, so a change applies to
    /// the next request.
    /// </summary>
    public string webservice { get; set; } = "openworld.service.example";

    private string m_Playername = "";
    /// <summary>
    /// A non-empty value makes the join flow post it directly instead of sending the GET.
    /// OpenPasswordDialog resets it to empty.
    /// </summary>
    private string m_MeetingPassword = "";

    /// <summary>
    /// Sent as the "client" field on login and as the "realm" field on refresh.
    /// </summary>
    private readonly string REALM = "RENDABEX";
    /// <summary>
    /// True selects https with path prefixes and a port-443 tunnel. False selects http with
    /// explicit ports 8083/8084 and a direct connection to the mirror server port.
    /// </summary>
    public bool secureToggle = true;
    /// <summary>
    /// Parameterless events raised by the login and logout coroutines for the UI.
    /// </summary>
    public event Action OnLoggedInWithCredientialsSuccess;
    public event Action OnLoggedInWithCredientalsError;
    public event Action OnLoggedOutWithCredientalsSuccess;
    public event Action OnLoggedOutWithCredientalsError;

    void Start()
    {
        // Clears all token and re-entry state so that each component instance starts logged out
        // and idle.
        UserToken = null;

        getMeetingInfoCoroutineRunning = false;
        joinMeetingCoroutineRunning = false;
        PasswordCoroutineRunning = false;

        // The stored service URL overrides the default only when it is non-empty.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("VPCServiceURL", "")))
        {
            webservice = PlayerPrefs.GetString("VPCServiceURL", "");
        }
        // Linux server builds skip both the update prompt and the silent login.
        if (Application.platform != RuntimePlatform.LinuxServer)
        {
            StartCoroutine(CheckForUpdatedVersion(webservice, secureToggle));
            checkSavedUserCredentials();
        }

        // Runs after the PlayerPrefs override, so diagnostics get the host actually in use.
        RENDABEXDiagnostic.SetWebservice(webservice);
    }

    /// <summary>
    /// Attempts a silent login only when both stored values are non-empty. If decryption throws,
    /// both keys are blanked so the next start does not try again. The login passes false so the
    /// credentials are not re-saved.
    /// </summary>
    private void checkSavedUserCredentials()
    {
        string enc_Username = PlayerPrefs.GetString("CredentialsUsername", "");
        string enc_Password = PlayerPrefs.GetString("CredentialsPassword", "");
        try
        {
            if (!string.IsNullOrEmpty(enc_Username) && !string.IsNullOrEmpty(enc_Password))
            {
                string Username = RENDABEXCryptData.AESDecryption(enc_Username);
                string Password = RENDABEXCryptData.AESDecryption(enc_Password);

                StartCoroutine(VPC_AuthServiceGetToken(Username, Password, false));
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error at decrypt Credentails : " + e.Message);
            PlayerPrefs.SetString("CredentialsUsername", "");
            PlayerPrefs.SetString("CredentialsPassword", "");
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// POSTs the form to "&lt;auth base&gt;login". On an error result it reports the failure,
    /// clears UserToken and raises the error event. On 200 it maps the Auth model into a new
    /// OAuthToken, optionally saves the credentials, and raises the success event. A non-error
    /// result with another status code raises no event and leaves UserToken as it was.
    /// </summary>
    private IEnumerator VPC_AuthServiceGetToken(string Username, string Password, bool SaveCredentails)
    {
        string URL = CreateVPCAuthREST_URL() + "login";

        WWWForm form = new WWWForm();
        form.AddField("client", REALM);
        form.AddField("username", Username);
        form.AddField("password", Password);

        var www = UnityWebRequest.Post(URL, form);
        www.certificateHandler = new WebRequestCert();
        var operation = www.SendWebRequest();
        // Polls once per frame, so callers that yield this enumerator, such as
        // StartJoinMeetingCoroutine, resume only after the response is complete.
        while (!operation.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.DataProcessingError || www.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.Log("Error at get OAuth token : " + www.error);
            // The response body is read here, before Dispose releases the request.
            VPC_AuthError(www.responseCode, www.downloadHandler.text);
            UserToken = null;
            OnLoggedInWithCredientalsError?.Invoke();

            www.Dispose();
            yield break;
        }
        if (www.responseCode == 200)
        {
            Debug.Log("Successfully got Token from VPC_Auth Service!!");
            try
            {
                var json = JsonConvert.DeserializeObject<VPC_AuthService_API.Model.Auth>(www.downloadHandler.text);

                UserToken = new OAuthToken
                {
                    Token = json.AccessToken,
                    RefreshToken = json.RefreshToken,
                    ExpireIn = json.ExpiresIn,
                    RefreshExpireIn = json.RefreshExpiresIn
                };

                // Credentials are stored only after the service has accepted them and the token
                // has been parsed.
                if (SaveCredentails)
                {
                    Debug.Log("Save Credentials!");
                    SaveCredentialsEncrypted(Username, Password);
                }

                OnLoggedInWithCredientialsSuccess?.Invoke();
            }
            catch (Exception e)
            {
                OnLoggedInWithCredientalsError?.Invoke();
                Debug.Log("Error at set OAuthToken : " + e.Message);
            }
        }

        www.Dispose();
    }

    /// <summary>
    /// Sends the refresh token plus the realm, with the current access token as bearer. A failed
    /// request clears UserToken, which makes StartJoinMeetingCoroutine stop. No login events are
    /// raised, and if parsing a 200 response fails, the old token stays in place.
    /// </summary>
    private IEnumerator VPC_AuthServiceRefreshToken(string AccessToken, string refreshToken)
    {
        string URL = CreateVPCAuthREST_URL() + "refreshtoken";

        WWWForm form = new WWWForm();
        form.AddField("realm", REALM);
        form.AddField("token", refreshToken);

        var www = UnityWebRequest.Post(URL, form);
        www.SetRequestHeader("Authorization", "Bearer " + AccessToken);
        www.certificateHandler = new WebRequestCert();
        var operation = www.SendWebRequest();
        while (!operation.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.DataProcessingError || www.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.Log("Refresh Token Error! " + www.error);
            UserToken = null;
            VPC_AuthError(www.responseCode, www.downloadHandler.text);

            www.Dispose();
            yield break;
        }
        if (www.responseCode == 200)
        {
            try
            {
                var json = JsonConvert.DeserializeObject<VPC_AuthService_API.Model.Auth>(www.downloadHandler.text);

                UserToken = new OAuthToken
                {
                    Token = json.AccessToken,
                    RefreshToken = json.RefreshToken,
                    ExpireIn = json.ExpiresIn,
                    RefreshExpireIn = json.RefreshExpiresIn
                };

            }
            catch (Exception e)
            {
                Debug.Log("Error at set OAuthToken : " + e.Message);
            }
        }

        www.Dispose();
    }

    /// <summary>
    /// Posts the refresh token so the service ends the session. Both the error path and 200 end in
    /// VPC_AuthForceLogout, so local state is always cleared. On the error path, listeners receive
    /// the error event followed by the success event.
    /// </summary>
    private IEnumerator VPC_AuthServiceLogout(string AccessToken, string refreshToken)
    {
        string URL = CreateVPCAuthREST_URL() + "logout";

        WWWForm form = new WWWForm();
        form.AddField("refresh_token", refreshToken);

        var www = UnityWebRequest.Post(URL, form);
        www.SetRequestHeader("Authorization", "Bearer " + AccessToken);
        www.certificateHandler = new WebRequestCert();
        var operation = www.SendWebRequest();
        while (!operation.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.DataProcessingError || www.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.Log("LogOut Error! " + www.error);
            VPC_AuthError(www.responseCode, www.downloadHandler.text);
            OnLoggedOutWithCredientalsError?.Invoke();
            VPC_AuthForceLogout();

            www.Dispose();
            yield break;
        }
        if (www.responseCode == 200)
        {
            Debug.Log("Logout done!");
            VPC_AuthForceLogout();
        }

        www.Dispose();
    }

    /// <summary>
    /// Local logout. It drops the token and blanks the stored credentials so Start will not log in
    /// again, then raises the logout success event.
    /// </summary>
    private void VPC_AuthForceLogout()
    {
        UserToken = null;

        DeleteSavedCredentails();

        OnLoggedOutWithCredientalsSuccess?.Invoke();
    }

    /// <summary>
    /// A 401 shows a fixed "credentials invalid" text. Any other code parses the body as
    /// AuthExceptionJson and shows its exception message. If the body is empty or has another
    /// shape, the exception is caught and only logged, so no dialog appears.
    /// </summary>
    private void VPC_AuthError(long ResponseCode, string downloadText)
    {
        if (ResponseCode == 401)
        {
            // The second argument is the fallback text. Its {0} receives the message from the
            // error manager.
            string info = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/LOGINERROR", "Cannot login: {0}");

            info = string.Format(info, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CREDENTIALSINVALID", "Credentials invalid")));

            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);
            RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", info, "OK");

            return;
        }

        try
        {
            AuthExceptionJson Errormsg = Newtonsoft.Json.JsonConvert.DeserializeObject<AuthExceptionJson>(downloadText);
            string info = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/LOGINERROR", "Cannot login: {0}");
            info = string.Format(info, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(Errormsg.exception.Message));

            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);
            RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", info, "OK");
        }
        catch (Exception e)
        {
            Debug.Log("Error at convert Authservice Exception : " + e.Message);
            return;
        }
    }

    /// <summary>
    /// The encrypted values are read back by checkSavedUserCredentials and by the re-login branch
    /// of StartJoinMeetingCoroutine.
    /// </summary>
    private void SaveCredentialsEncrypted(string Username, string Password)
    {
        PlayerPrefs.SetString("CredentialsUsername", RENDABEXCryptData.AESEncryption(Username));
        PlayerPrefs.SetString("CredentialsPassword", RENDABEXCryptData.AESEncryption(Password));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Blank strings count as "nothing stored" in checkSavedUserCredentials.
    /// </summary>
    private void DeleteSavedCredentails()
    {
        PlayerPrefs.SetString("CredentialsUsername", "");
        PlayerPrefs.SetString("CredentialsPassword", "");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// UI input handler. It also keeps diagnostics in step with the host used by later requests.
    /// </summary>
    public void WebServiceChanged(string value)
    {
        webservice = value;
        RENDABEXDiagnostic.SetWebservice(webservice);
    }

    public void MeetingIDChanged(string value)
    {
        meetingID = value;
    }

    /// <summary>
    /// The stored name becomes the network manager's playername when JoinMeeting runs.
    /// </summary>
    public void UsernameChanged(string value)
    {
        m_Playername = value;
    }

    public void PasswordChanged(string value)
    {
        m_MeetingPassword = value;
    }

    /// <summary>
    /// Starts the join flow after a two-second delay. If the silent login from Start has not set
    /// UserToken by then, the join proceeds without a bearer header.
    /// </summary>
    public void StartAutoLogin()
    {
        StartCoroutine(loginDelayed());
    }

    IEnumerator loginDelayed()
    {
        yield return new WaitForSeconds(2.0f);
        findMirrorServer();
    }

    public void findMirrorServer()
    {
        StartCoroutine(StartJoinMeetingCoroutine());
    }

    /// <summary>
    /// Passing true for SaveCredentails stores the credentials for the next start, but only after a
    /// successful login.
    /// </summary>
    public void LoginWithCredentials(string Username, string Password, bool SaveCredentails)
    {
        StartCoroutine(VPC_AuthServiceGetToken(Username, Password, SaveCredentails));
    }

    /// <summary>
    /// With a token, the service is told to end the session. Without one, only local state is
    /// cleared and the success event is raised.
    /// </summary>
    public void LogoutFromVPC_Auth()
    {
        if (UserToken != null)
            StartCoroutine(VPC_AuthServiceLogout(UserToken.Token, UserToken.RefreshToken));
        else
            VPC_AuthForceLogout();
    }

    /// <summary>
    /// Re-entry guard for the whole join flow. Every exit after it is set clears it again.
    /// </summary>
    private bool StartMeetingJoinCoroutineRunning = false;

    /// <summary>
    /// Entry point of the join flow. After one frame, an existing token is renewed if it has
    /// expired. Then the server info is requested, either anonymously or with a meeting password.
    /// The nested enumerators are yielded, so the guard stays set until they finish. JoinMeeting
    /// itself is started separately and is not awaited.
    /// </summary>
    IEnumerator StartJoinMeetingCoroutine()
    {
        yield return new WaitForEndOfFrame();

        if (StartMeetingJoinCoroutineRunning)
        {
            yield break;
        }
        StartMeetingJoinCoroutineRunning = true;

        if (UserToken != null)
        {
            if (UserToken.isExpire)
            {
                // Inside the outer check only the refresh-token expiry matters. A live refresh
                // token is used for a refresh; otherwise the stored credentials are used for a
                // full login.
                if (UserToken.isExpire && !UserToken.isRefreshExpire)
                {
                    yield return VPC_AuthServiceRefreshToken(UserToken.Token, UserToken.RefreshToken);
                }
                else
                {
                    // Re-login path. It reuses the encrypted credentials without saving them
                    // again.
                    string enc_Username = PlayerPrefs.GetString("CredentialsUsername", "");
                    string enc_Password = PlayerPrefs.GetString("CredentialsPassword", "");

                    string Username = RENDABEXCryptData.AESDecryption(enc_Username);
                    string Password = RENDABEXCryptData.AESDecryption(enc_Password);

                    yield return VPC_AuthServiceGetToken(Username, Password, false);
                }
            }

            // Either renewal path clears UserToken on failure, and in that case the join is
            // abandoned without a request.
            if (UserToken == null)
            {
                StartMeetingJoinCoroutineRunning = false;
                yield break;
            }
        }

        // A preset password is posted exactly as stored. Only input typed into the dialog is
        // hashed first.
        if (string.IsNullOrEmpty(m_MeetingPassword))
        {
            yield return AskForMirrorServerInfos();
        }
        else
        {
            yield return PasswordCoroutine(m_MeetingPassword);
        }

        StartMeetingJoinCoroutineRunning = false;
    }

    /// <summary>
    /// Shared by AskForMirrorServerInfos, PasswordCoroutine and the password dialog callbacks.
    /// After a 401 it stays set while the dialog is open, and it is cleared by the dialog's
    /// cancel/close callbacks or when PasswordCoroutine finishes.
    /// </summary>
    private bool getMeetingInfoCoroutineRunning = false;

    /// <summary>
    /// GETs the meeting's mirror server info. A 401 means the meeting needs a password and opens
    /// the dialog. Other failures go to ConnectionError. On success, the MirrorServerInfo port and
    /// role are handed to JoinMeeting.
    /// </summary>
    IEnumerator AskForMirrorServerInfos()
    {
        Debug.Log("Ask for Meetinginformations from Service");

        yield return new WaitForEndOfFrame();

        if (getMeetingInfoCoroutineRunning)
        {
            yield break;
        }
        getMeetingInfoCoroutineRunning = true;

        string info = LeanLocalization.GetTranslationText("FEEDBACK/CONNECTING", "Connecting...");
        RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);

        string URI = CreateVPCServiceREST_URL();
        var www = UnityWebRequest.Get(URI);

        if (UserToken != null)
        {
            www.SetRequestHeader("Authorization", "Bearer " + UserToken.Token);
        }

        www.certificateHandler = new WebRequestCert();
        var operation = www.SendWebRequest();
        while (!operation.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.DataProcessingError || www.result == UnityWebRequest.Result.ConnectionError)
        {
            // Returns with the flag still set. The password dialog path clears it later.
            if (www.responseCode == 401)
            {
                info = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_TITLE", "Password required!");
                Debug.Log(info);
                RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);
                OpenPasswordDialog();
                www.Dispose();
                yield break;
            }
            //handle error
            ConnectionError(www.responseCode, www.result == UnityWebRequest.Result.ConnectionError, www.error, www.downloadHandler.text);

            getMeetingInfoCoroutineRunning = false;
            www.Dispose();
            yield break;
        }

        try
        {
            Debug.Log("GET: " + operation.webRequest.downloadHandler.text);
            var json = JsonConvert.DeserializeObject<VPC_Service_API.Model.MirrorServerInfo>(operation.webRequest.downloadHandler.text);
            // Started as its own coroutine, so this method finishes without waiting for the client
            // to start.
            StartCoroutine(JoinMeeting(meetingID, json.MirrorServerPort, json.CurrentRole));
        }
        catch (Exception e)
        {
            info = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/ERROR", "Error : {0}");

            info = string.Format(info, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(e.Message));

            Debug.Log(info);
            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);
            RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", info, "OK");
            getMeetingInfoCoroutineRunning = false;
        }
        getMeetingInfoCoroutineRunning = false;
    }

    private bool joinMeetingCoroutineRunning = false;

    /// <summary>
    /// Copies the player name, meeting id and role into the network manager, points the
    /// SimpleWebTransport at the mirror server and starts the client. If no network manager exists,
    /// only the status text is updated. Any exception, including a transport of another type
    /// failing the cast, is shown in an error dialog.
    /// </summary>
    IEnumerator JoinMeeting(string meetingID, int ServerPort, string userRole = "user")
    {
        string info = "";
        yield return new WaitForEndOfFrame();

        if (joinMeetingCoroutineRunning)
        {
            yield break;
        }
        joinMeetingCoroutineRunning = true;

        try
        {
            info = LeanLocalization.GetTranslationText("FEEDBACK/PROCESSINGDATA", "Ask for MirrorServer Information...");
            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);

            if (RENDABEXNetworkManager.RENDABEXSingelton != null)
            {
                info = LeanLocalization.GetTranslationText("FEEDBACK/STARTINGSESSION", "Start Client...");
                RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);

                RENDABEXNetworkManager.RENDABEXSingelton.playername = m_Playername;
                RENDABEXNetworkManager.RENDABEXSingelton.MeetingID = meetingID;
                RENDABEXNetworkManager.RENDABEXSingelton.userMode = userRole;

                // The handler is assigned only once per component. The assignment replaces any
                // OnClientError handler already set on the transport.
                if (!haveListener)
                {
                    haveListener = true;
                    ((SimpleWebTransport)RENDABEXNetworkManager.RENDABEXSingelton.Transport).OnClientError = onWebSocketError;
                }

                // Secure mode tunnels through the web host on port 443. For example, ServerPort
                // 7777 gives networkAddress "<host>/mirrorServer/7777". Insecure mode connects
                // straight to the host on port 7777.
                if (secureToggle == true)
                {
                    ((SimpleWebTransport)RENDABEXNetworkManager.RENDABEXSingelton.Transport).port = 443;
                    RENDABEXNetworkManager.RENDABEXSingelton.networkAddress = webservice + "/mirrorServer/" + ServerPort.ToString();
                }
                else
                {
                    ((SimpleWebTransport)RENDABEXNetworkManager.RENDABEXSingelton.Transport).port = (ushort)ServerPort;
                    RENDABEXNetworkManager.RENDABEXSingelton.networkAddress = webservice;
                }
                RENDABEXNetworkManager.RENDABEXSingelton.StartClient();
            }
        }
        catch (Exception e)
        {

            info = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/ERROR", "Error : {0}");

            info = string.Format(info, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(e.Message));

            Debug.Log(info);
            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);
            RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", info, "OK");
            joinMeetingCoroutineRunning = false;
        }
        joinMeetingCoroutineRunning = false;
    }

    private bool haveListener = false;

    /// <summary>
    /// Reports a client-side WebSocket failure. Both dialog callbacks stop the client, so it is
    /// stopped however the dialog is closed.
    /// </summary>
    void onWebSocketError(Exception arg0)
    {
        string info = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/WEBSOCKETERROR", "WebSocket Error : {0}");

        info = string.Format(info, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(arg0.Message));

        Debug.Log(info);
        RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);

        RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", info, "OK", () =>
        {
            RENDABEXNetworkManager.RENDABEXSingelton.StopClient();
        }, () =>
        {
            RENDABEXNetworkManager.RENDABEXSingelton.StopClient();
        });
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Re-entry guard for the password POST.
    /// </summary>
    bool PasswordCoroutineRunning = false;

    /// <summary>
    /// POSTs the password form to the same mirrorserverinfo URL. A 403 reopens the dialog marked as
    /// a wrong password. Other failures go to ConnectionError. On success it starts JoinMeeting
    /// like the GET path, and a body that cannot be parsed is ignored silently.
    /// </summary>
    IEnumerator PasswordCoroutine(string HashedPassword)
    {
        yield return new WaitForEndOfFrame();

        if (PasswordCoroutineRunning)
        {
            yield break;
        }
        PasswordCoroutineRunning = true;

        RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(LeanLocalization.GetTranslationText("FEEDBACK/CONNECTING", "Connecting..."), 3);

        string URI = CreateVPCServiceREST_URL();

        WWWForm form = new WWWForm();
        form.AddField("password", HashedPassword);

        var www = UnityWebRequest.Post(URI, form);
        if (UserToken != null)
        {
            www.SetRequestHeader("Authorization", "Bearer " + UserToken.Token);
        }

        www.certificateHandler = new WebRequestCert();
        var operation = www.SendWebRequest();
        while (!operation.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.DataProcessingError || www.result == UnityWebRequest.Result.ConnectionError)
        {
            if (www.responseCode == 403)
            {
                string message = "WRONG PASSWORD!";
                Debug.Log(message);
                RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(message, 3);
                // Cleared before the wait so that a retry submitted from the reopened dialog is
                // not rejected by the guard.
                PasswordCoroutineRunning = false;

                yield return new WaitForEndOfFrame();
                // Realtime wait, so the half-second pause still elapses when Time.timeScale is
                // zero.
                yield return new WaitForSecondsRealtime(0.5f);
                m_MeetingPassword = null;
                OpenPasswordDialog(true);
                www.Dispose();
                yield break;
            }

            //handle error
            ConnectionError(www.responseCode, www.result == UnityWebRequest.Result.ConnectionError, www.error, www.downloadHandler.text);
            // Also releases the info flag, which stayed set after the 401 that led to this
            // password attempt.
            getMeetingInfoCoroutineRunning = false;
            PasswordCoroutineRunning = false;
            www.Dispose();
            yield break;
        }

        try
        {
            Debug.Log("GET: " + operation.webRequest.downloadHandler.text);
            var json = JsonConvert.DeserializeObject<VPC_Service_API.Model.MirrorServerInfo>(operation.webRequest.downloadHandler.text);
            StartCoroutine(JoinMeeting(meetingID, json.MirrorServerPort, json.CurrentRole));
        }
        catch (Exception)
        {
        }

        getMeetingInfoCoroutineRunning = false;
        PasswordCoroutineRunning = false;
        www.Dispose();

    }

    /// <summary>
    /// Builds the message from the transport error text for network errors, otherwise from the HTTP
    /// status code. If the body parses as an Error with a non-blank Message, that message replaces
    /// it. Parse failures, including an empty body, are only logged and the base message is still
    /// shown.
    /// </summary>
    private void ConnectionError(long ResponseCode, bool isNetworkError, string wwwError, string DownloadedText)
    {
        string format = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CONNECTIONERROR", "Connection Error : {0}");
        string info;

        if (isNetworkError)
        {
            info = string.Format(format, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(wwwError));
        }
        else
        {
            info = string.Format(format, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(ResponseCode));
        }

        try
        {
            var json = JsonConvert.DeserializeObject<VPC_Service_API.Model.Error>(DownloadedText);
            if (!string.IsNullOrWhiteSpace(json.Message))
            {
                info = string.Format(format, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(json.Message));
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error at deserialized ErrorMessage: " + e.Message + "\n" + DownloadedText);
        }

        Debug.LogWarning("Connection Error : " + ResponseCode + " - " + info);
        RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(info, 3);
        RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", info, "OK");
    }

    /// <summary>
    /// Maps a status code to its HttpStatusCode enum name, for example 404 gives "NotFound". A code
    /// with no enum member, such as 599, gives its digits as text.
    /// </summary>
    private string ErrorCodeToErrorMessage(long ErrorCode)
    {
        System.Net.HttpStatusCode statusCode = (System.Net.HttpStatusCode)(int)ErrorCode;

        string returnValue = statusCode.ToString();

        string message = statusCode.ToString();

        return message;
    }

    /// <summary>
    /// SHA-512 over the UTF-8 bytes, Base64-encoded. The 64-byte digest always becomes an
    /// 88-character string, and equal input always gives equal output.
    /// </summary>
    private string createPasswordHash(string unhashedPassword)
    {
        var utf8 = Encoding.UTF8;
        var _bytes = utf8.GetBytes(unhashedPassword);
        using (var _SHA512 = new SHA512Managed())
        {
            return Convert.ToBase64String(_SHA512.ComputeHash(_bytes));
        }
    }

    /// <summary>
    /// Clears the preset password and asks for a new one. Submitting starts PasswordCoroutine with
    /// the hashed text, and cancel or close releases getMeetingInfoCoroutineRunning so that a later
    /// join can issue the GET again.
    /// </summary>
    private void OpenPasswordDialog(bool wrongPassword = false)
    {
        string heading = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_TITLE", "Password required!");
        string message = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_MESSAGE", "Password required to join meeting {0}");
        message = string.Format(message, meetingID);
        string placeholder = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_PLACHOLDER", "Password...");
        m_MeetingPassword = "";

        if (wrongPassword)
        {
            heading = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_WRONG_PASSWORD", "WRONG PASSWORD! TRY AGAIN LOOSER!");
        }

        RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowTextInputDialog(heading, message, "Enter text...", "OK", "CANCEL", (string inputText) =>
        {
            StartCoroutine(PasswordCoroutine(createPasswordHash(inputText)));
        }, () =>
        {
            getMeetingInfoCoroutineRunning = false;
        }, () =>
        {
            getMeetingInfoCoroutineRunning = false;
        }, default(RENDABEX.I4.UI.Dialogs.RENDABEXDialogType), TMPro.TMP_InputField.ContentType.Password);
    }

    private string CreateVPCServiceREST_URL()
    {
        string protocolType = "https";
        string port = "/service";
        if (!secureToggle)
        {
            protocolType = "http";
            port = ":8084";
        }

        return protocolType + "://" + webservice + port + "/api/v1/vpc/svc/meeting/" + meetingID + "/mirrorserverinfo";
    }

    /// <summary>
    /// Ends with a slash so callers can append "login", "refreshtoken" or "logout" directly.
    /// </summary>
    private string CreateVPCAuthREST_URL()
    {
        string protocolType = "https";
        string port = "/authService";
        if (!secureToggle)
        {
            protocolType = "http";
            port = ":8083";
        }

        return protocolType + "://" + webservice + port + "/api/v1/auth/";
    }

    /// <summary>
    /// Picks the Versions entry for the running platform and returns its update URL. Only
    /// WindowsPlayer compares version numbers; the other listed platforms always report false, and
    /// unlisted ones also leave URL empty. A missing entry throws, and the caller catches it.
    /// </summary>
    private bool CheckClientVersion(string versionsJson, out string URL)
    {
        URL = "";

        var data = JsonConvert.DeserializeObject<VPC_Service_API.Model.Versions>(versionsJson);

        bool newVersionAvailable = false;

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                URL = data.Android.UpdateUrl;
                newVersionAvailable = false;
                break;
            case RuntimePlatform.WindowsPlayer:
                URL = data.WindowsVR.UpdateUrl;
                if (CheckApplicationVersion(data.WindowsVR._Version))
                {
                    newVersionAvailable = true;
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                URL = data.IOS.UpdateUrl;
                newVersionAvailable = false;
                break;
            case RuntimePlatform.WindowsEditor:
                URL = data.WindowsDesktop.UpdateUrl;
                newVersionAvailable = false;
                break;
            case RuntimePlatform.LinuxServer:
                newVersionAvailable = false;
                break;
            default:
                break;
        }

        return newVersionAvailable;
    }

    /// <summary>
    /// Compares Application.version with the offered version segment by segment. Non-numeric
    /// segments are dropped, and the shorter list is padded with zeros, which changes the list
    /// passed in. It returns true at the first larger offered segment, provided no earlier segment
    /// was smaller. Current 1.4.2 against offered 1.5 becomes 1.5.0, and 5&gt;4 gives true. Current
    /// 1.5.0 against offered 1.4.9 gives false.
    /// </summary>
    private bool CheckApplicationVersion(List<int> UpdateVersion)
    {
        try
        {
            string[] splittedString = { };

            splittedString = Application.version.Split('.');

            List<int> currentVersion = new List<int>();

            foreach (string s in splittedString)
            {
                if (int.TryParse(s, out int version))
                {
                    currentVersion.Add(version);
                }
            }

            while (currentVersion.Count < UpdateVersion.Count)
            {
                currentVersion.Add(0);
            }

            while (UpdateVersion.Count < currentVersion.Count)
            {
                UpdateVersion.Add(0);
            }

            bool previousEqual = true;
            for (int i = 0; i < currentVersion.Count && i < UpdateVersion.Count; i++)
            {
                if ((UpdateVersion[i] > currentVersion[i]) && previousEqual)
                {
                    return true;
                }

                // Once an offered segment is smaller, later larger segments no longer count. Equal
                // segments leave previousEqual as it is.
                if (UpdateVersion[i] < currentVersion[i])
                {
                    previousEqual = false;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error at Check Application Version " + e.Message);
            return false;
        }

        return false;
    }

    /// <summary>
    /// After half a second, GETs the versions endpoint. If a newer client exists, it offers a
    /// download once. Failed requests are skipped silently and parse errors are logged as warnings.
    /// </summary>
    private IEnumerator CheckForUpdatedVersion(string host, bool secure)
    {
        yield return new WaitForSeconds(0.5f);

        string URI = "";
        if (secure)
        {
            URI = "https://" + host + "/service/api/v1/vpc/svc/versions";
        }
        else
        {
            URI = "http://" + host + ":8084/api/v1/vpc/svc/versions";
        }

        Debug.Log("CheckForUpdateVersion :" + URI);
        var www = UnityWebRequest.Get(URI);
        www.certificateHandler = new WebRequestCert();
        var operation = www.SendWebRequest();
        while (!operation.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (www.result != UnityWebRequest.Result.ProtocolError && www.result != UnityWebRequest.Result.DataProcessingError && www.result != UnityWebRequest.Result.ConnectionError)
        {
            try
            {
                if (CheckClientVersion(operation.webRequest.downloadHandler.text, out string URL))
                {
                    // show dialog
                    if (RENDABEXSingleton<RENDABEXInitManager>.Instance != null)
                    {
                        if (!RENDABEXSingleton<RENDABEXInitManager>.Instance.NewVersionDialogWasShown)
                        {
                            Debug.Log("Check Client version result: newer version Available, ask user");
                            // Set before the dialog is shown, so the prompt appears at most once
                            // for as long as the init manager's flag stays set, even though both
                            // Start and IsVPCServiceAlive trigger this check.
                            RENDABEXSingleton<RENDABEXInitManager>.Instance.NewVersionDialogWasShown = true;
                            RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowOkCancelDialog(
                                LeanLocalization.GetTranslationText("LOBBY/VERSION/DIALOG_TITLE"),
                                LeanLocalization.GetTranslationText("LOBBY/VERSION/DIALOG_BODY"),
                                LeanLocalization.GetTranslationText("LOBBY/VERSION/DOWNLOAD"),
                                LeanLocalization.GetTranslationText("LOBBY/VERSION/CANCEL"),
                                () =>
                                {
                                    Application.OpenURL(URL);
                                },
                                () =>
                                {
                                },
                                () =>
                                {
                                });
                        }
                    }
                }
                else
                {
                    Debug.Log("Check Client version result: no newer version Available");
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Can not check Version " + e.Message);
            }
        }

        www.Dispose();
    }

    /// <summary>
    /// Lets callers without coroutine access probe a host, for example when validating a service
    /// URL typed into the UI.
    /// </summary>
    public void IsVPCServiceAlive(string host, bool secure, Action<bool, string, string> onFinish, Action onChecking)
    {
        StartCoroutine(IsVPCServiceAliveCoroutine(host, secure, onFinish, onChecking));
    }

    /// <summary>
    /// Probes the status endpoint of the given host. onChecking runs right after the request is
    /// sent, and onFinish always runs at the end with validity, service version and mirror server
    /// version. The version check started on a 200 uses the component's webservice and
    /// secureToggle, not the host and secure arguments.
    /// </summary>
    internal IEnumerator IsVPCServiceAliveCoroutine(string host, bool secure, Action<bool, string, string> onFinish, Action onChecking)
    {
        string ServiceVersion = "1.0";

        bool serverIsVaild = false;

        string URI = "";
        if (secure)
        {
            URI = "https://" + host + "/service/api/v1/vpc/svc/status";
        }
        else
        {
            URI = "http://" + host + ":8084/api/v1/vpc/svc/status";
        }

        var www = UnityWebRequest.Get(URI);
        www.certificateHandler = new WebRequestCert();
        var operation = www.SendWebRequest();

        onChecking.Invoke();

        while (!operation.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (www.responseCode == 200)
        {
            serverIsVaild = true;
            StartCoroutine(CheckForUpdatedVersion(webservice, secureToggle));
        }


        try
        {
            // Takes the text after the first "- Version " in the Message. For example, "Service
            // running - Version 2.3" yields "2.3". If the marker is missing or the body does not
            // parse, an exception is caught and "1.0" is kept.
            string gotVersionString = JsonConvert.DeserializeObject<VPC_Service_API.Model.Error>(operation.webRequest.downloadHandler.text).Message.Split(new string[] { "- Version " }, System.StringSplitOptions.None)[1];
            Debug.Log("gotVersionString : " + gotVersionString);
            if (!string.IsNullOrEmpty(gotVersionString))
            {
                ServiceVersion = gotVersionString;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error at DeserializeObject : " + e.Message);
        }

        // "---" is reported when no object tagged VersionManager, or no VersionManager component
        // on it, is found.
        string MirrorServerVersionString = "---";
        try
        {
            GameObject VPCS = GameObject.FindGameObjectWithTag("VersionManager");
            if (VPCS != null)
            {
                VersionManager vc = VPCS.GetComponent<VersionManager>();
                if (vc != null)
                {
                    MirrorServerVersionString = vc.MirrorServerVersion;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Could not get MirrorServer Version : " + e.Message);
        }

        // Runs even when the request failed, with serverIsVaild false, so the caller always gets a
        // result.
        onFinish?.Invoke(serverIsVaild, ServiceVersion, MirrorServerVersionString);

        www.Dispose();

    }
}
