/*
 * Takes a client from login to a running Mirror connection. The flow goes: an optional OAuth login
 * against an auth REST service, a request to a meeting REST service for the Mirror server port and
 * user role, and then the Mirror network manager is pointed at that server and its client is
 * started. UserToken, the meeting fields and m_SecureToggle are shared state that every request
 * builder reads at the moment it runs. Each main coroutine has a running flag that makes
 * overlapping starts collapse into one run. Start also checks the service for a newer client
 * build, and IsVPCServiceAlive reports whether a given host answers and which versions it reports.
 */
using System;
using System.Text;
using System.Collections;
using System.Security.Cryptography;

using UnityEngine;
using UnityEngine.Networking;

using Mirror;
using Mirror.SimpleWeb;

using Lean.Localization;

using Newtonsoft.Json;


using VPC_Service_API.Model;
using VPC_AuthService_API.Model;


using RENDABEX.VPC_Auth_Service_API;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.UI.Lobby;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Crypto;
using RENDABEX.i4MEETING.PlayerEvents;

using RENDABEX.i4MEETING.Network.WebError;

using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Player.Common;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.PlatformHelper;
using TMPro;

namespace RENDABEX.i4MEETING.MeetingInfo
{
	public class PrireToInfoClient : MonoBehaviour, IMeetingInfo
	{
		/// <summary>
		/// Inserted unchanged into the meeting service URL path, so its exact text becomes part of
		/// the route; an empty ID produces ".../meeting//mirrorserverinfo".
		/// </summary>
		private string m_MeetingID="";
        private string m_Webservice = "devvpc.example";
        private string m_Playername = "";
        /// <summary>
        /// An empty value tells StartJoinMeetingCoroutine to send a plain GET; any other value is
        /// posted as the "password" form field exactly as stored.
        /// </summary>
        private string m_MeetingPassword = "";

        /// <summary>
        /// Sent as the "client" field when logging in and as the "realm" field when refreshing a
        /// token.
        /// </summary>
        private readonly string REALM = "RENDABEX";

        /// <summary>
        /// Set from the login request's username before the server answers, so it holds the last
        /// attempted name even when that login fails.
        /// </summary>
        private string m_LoginUsername = "";
        /// <summary>
        /// Null means not logged in, and requests then go without an Authorization header; the
        /// login and refresh coroutines set it, and failures and logout clear it.
        /// </summary>
        OAuthToken UserToken = null;

        /// <summary>
        /// Re-entry guards, one per coroutine: each coroutine waits one frame, then quits if its
        /// flag is already set, so only the first of several overlapping starts does any work.
        /// </summary>
        private bool StartMeetingJoinCoroutineRunning = false;
        private bool getMeetingInfoCoroutineRunning = false;
        private bool joinMeetingCoroutineRunning = false;

        private bool PasswordCoroutineRunning = false;
        /// <summary>
        /// Makes sure OnWebSocketError is subscribed to the transport only once, and tells
        /// OnDestroy whether there is a subscription to remove.
        /// </summary>
        private bool haveListener = false;
        public string WebServiceURL { get { return m_Webservice; } }
        public string MeetingID { get { return m_MeetingID; } }
        public string MeetingPassword { get { return m_MeetingPassword; } }

        /// <summary>
        /// True selects https with fixed path prefixes and port 443 for Mirror; false selects plain
        /// http with fixed service ports and the raw Mirror port the service returns.
        /// </summary>
        private bool m_SecureToggle = true;
        public bool IsSecure { get { return m_SecureToggle; } }

        public string LoggedInUserName { get { return m_LoginUsername; } }
        public string PlayerName { get { return m_Playername; } }




        /// <summary>
        /// Read by FindMirrorServer for a WebGL service URL and cleared through
        /// ResetUsernameMeetingID.
        /// </summary>
        public UrlParameterParserTMPro urlParameterParserTMPro;

        /// <summary>
        /// These setters only store the value; this one also passes the new host to the diagnostics
        /// so the log shows the current service.
        /// </summary>
        public void WebServiceChanged(string value)
		{
			m_Webservice = value;
            RENDABEXDiagnostic.SetWebservice(m_Webservice);
        }

		public void MeetingIDChanged(string value)
		{
			m_MeetingID = value;
		}

		public void UsernameChanged(string value)
		{
			m_Playername = value;
		}

		public void PasswordChanged(string value)
		{
			m_MeetingPassword = value;
		}

		/// <summary>
		/// The flag is read whenever a URL or transport port is built, so changing it affects the
		/// next request and not one already in flight.
		/// </summary>
		public void DisableSecure()
		{
			m_SecureToggle = false;
		}

		public void EnableSecure()
		{
			m_SecureToggle = true;
		}

		/// <summary>
		/// Clears token and flags so a reloaded component starts with no login and no running
		/// coroutine.
		/// </summary>
		private void Start()
		{
            UserToken = null;
            getMeetingInfoCoroutineRunning = false;
            joinMeetingCoroutineRunning = false;
            PasswordCoroutineRunning = false;

            // get saved Parameters
            if (!String.IsNullOrEmpty(PlayerPrefs.GetString("VPCServiceURL", "")))
            {
                // A saved service URL overrides the default host before any request is built
                // below.
                m_Webservice = PlayerPrefs.GetString("VPCServiceURL", "");
            }

            
           
            // Server builds skip the version check and the automatic login with saved credentials.
            if (!RENDABEXPlatformHelper.IsServerPlatform) 
            {
                // check if a new Version is avaliable
                StartCoroutine(CheckForUpdatedVersion(m_Webservice, m_SecureToggle));

                // saved user?
                checkSavedUserCredentials();
            }

			// Print Diagnostic values into log
			RENDABEXDiagnostic.SetWebservice(m_Webservice);
        }

        private void OnDestroy()
        {
            // Removes the handler only if JoinMeeting added it and the network manager singleton
            // still exists, so destroying this object never touches a missing transport.
            if(haveListener && RENDABEXNetworkManager.RENDABEXSingelton != null)
            {
                RENDABEXNetworkManager.RENDABEXSingelton.Transport.OnClientError -= OnWebSocketError;
            }
        }


        //////////////////////////////////////////////////////////////////////
        // VPC_Auth service
        //////////////////////////////////////////////////////////////////////
        private void checkSavedUserCredentials()
        {
            // Both values are stored AES-encrypted by SaveCredentialsEncrypted; an empty string
            // for either means nothing is saved, and the login is skipped.
            var username = PlayerPrefs.GetString("CredentialsUsername", "");
            var password = PlayerPrefs.GetString("CredentialsPassword", "");

            // If decryption throws, both stored values are blanked and saved, so the next start
            // does not hit the same failure.
            try
            {
                if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
                {
                    var dectyp_Username = RENDABEX.i4MEETING.Crypto.RENDABEXCryptData.AESDecryption(username);
                    var dectyp_Password = RENDABEX.i4MEETING.Crypto.RENDABEXCryptData.AESDecryption(password);

                    // False because the pair was just read from storage and does not need to be
                    // written back.
                    StartCoroutine(VPC_AuthServiceGetToken(dectyp_Username, dectyp_Password, false));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at decrypt Credentails : " + e.Message);
                PlayerPrefs.SetString("CredentialsUsername", "");
                PlayerPrefs.SetString("CredentialsPassword", "");
                PlayerPrefs.Save();
            }
        }
        /// <summary>
        /// Posts client, username and password as a form to the auth base URL plus "login" and
        /// turns a 200 JSON reply into UserToken. With SaveCredentails true the pair is stored
        /// encrypted, but only after the token has been parsed. The result reaches listeners
        /// through PrireToInfoEvents as a success or error event.
        /// </summary>
        private IEnumerator VPC_AuthServiceGetToken(string Username, string Password, bool SaveCredentails)
        {
            var URI = CreateVPCAuthREST_URL();
            URI = URI + "login";
            WWWForm form = new WWWForm();
            form.AddField("client", REALM);
            form.AddField("username", Username);
            form.AddField("password", Password);
            m_LoginUsername = Username;

            UnityWebRequest www;
            www = UnityWebRequest.Post(URI,form);
            // Only URLs that isAOficellyUrl does not match get the WebRequestCert certificate
            // handler; matched URLs keep the default certificate handling.
            if (!isAOficellyUrl(URI))
            {
                www.certificateHandler = new WebRequestCert();
            }

            var operation = www.SendWebRequest();
            // Polling isDone each frame keeps the coroutine suspended until the request ends, so a
            // caller that yields on this coroutine resumes only after UserToken has been updated.
            while (!operation.isDone)
            {
                yield return null;
            }

            // bad reviever
            if ((www.result == UnityWebRequest.Result.ConnectionError) || (www.result == UnityWebRequest.Result.DataProcessingError) || (www.result == UnityWebRequest.Result.ProtocolError))
            {
                Debug.Log("Error at get OAuth token : " + www.error);
                VPC_AuthError(www.responseCode, www.downloadHandler.text);
                
                UserToken = null;
                PrireToInfoEvents.LoggedInWithCredientalsError();
                www.Dispose();
                yield break;

            }

            // A non-error status other than 200 leaves UserToken unchanged and raises no login
            // event.
            if(www.responseCode == 200)
            {
                Debug.Log("Successfully got Token from VPC_Auth Service!!");
                try
                {
                    // Any parse failure, including a null result that makes the property reads
                    // throw, is caught and reported as a login error without setting a token.
                    VPC_AuthService_API.Model.Auth auth = JsonConvert.DeserializeObject<VPC_AuthService_API.Model.Auth>(www.downloadHandler.text);
                    
                    UserToken = new OAuthToken
                    {
                        Token = auth.AccessToken,
                        RefreshToken = auth.RefreshToken,
                        ExpireIn = auth.ExpiresIn,
                        RefreshExpireIn = auth.RefreshExpiresIn
                    };

                    if(SaveCredentails)
                    {
                        Debug.Log("Save Credentials!");
                        // save Credentials encrypted
                        SaveCredentialsEncrypted(Username, Password);
                    }
                    PrireToInfoEvents.LoggedInWithCredientialsSuccess();
                }
                catch (Exception e)
                {
                    PrireToInfoEvents.LoggedInWithCredientalsError();
                    Debug.LogError("Error at set OAuthToken : " + e.Message);
                }
            }

            www.Dispose();
            yield break;
        }
        /// <summary>
        /// Posts the realm and refresh token with the current access token as bearer, and on 200
        /// replaces UserToken with the new pair. A failed request sets UserToken to null, and
        /// StartJoinMeetingCoroutine reads that null to abandon the join. A reply that cannot be
        /// parsed only logs and keeps the old token.
        /// </summary>
        private IEnumerator VPC_AuthServiceRefreshToken(string AccessToken, string refreshToken)
        {
            var URI = CreateVPCAuthREST_URL();
            URI = URI + "refreshtoken";
            WWWForm form = new WWWForm();
            form.AddField("realm", REALM);
            form.AddField("token", refreshToken);

            UnityWebRequest www;
            www = UnityWebRequest.Post(URI, form);
            www.SetRequestHeader("Authorization" , "Bearer " + AccessToken);
            if (!isAOficellyUrl(URI))
            {
                www.certificateHandler = new WebRequestCert();
            }

            var operation = www.SendWebRequest();
            while (!operation.isDone)
            {
                yield return null;
            }

            // bad receiver
            if ((www.result == UnityWebRequest.Result.ConnectionError) || (www.result == UnityWebRequest.Result.DataProcessingError) || (www.result == UnityWebRequest.Result.ProtocolError))
            {
                Debug.Log("Refresh Token Error! " + www.error);
                UserToken = null;
                VPC_AuthError(www.responseCode, www.downloadHandler.text);
                www.Dispose();
                yield break;
            }

            // The new token object replaces the old one as a whole, so expiry values always match
            // the tokens they came with.
            if(www.responseCode == 200)
            {
                try
                {
                    VPC_AuthService_API.Model.Auth auth = JsonConvert.DeserializeObject<VPC_AuthService_API.Model.Auth>(www.downloadHandler.text);
               
                    UserToken = new OAuthToken
                    {
                        Token = auth.AccessToken,
                        RefreshToken = auth.RefreshToken,
                        ExpireIn = auth.ExpiresIn,
                        RefreshExpireIn = auth.RefreshExpiresIn
                    };
                }
                catch (Exception e)
                {
                    Debug.LogError("Error at set OAuthToken : " + e.Message);
                }
        
            }

            
            www.Dispose();
            yield break;
        }
        /// <summary>
        /// Posts the refresh token with the access token as bearer; a failed request and a 200
        /// reply both end in VPC_AuthForceLogout, so the local login and saved credentials are
        /// cleared either way.
        /// </summary>
        private IEnumerator VPC_AuthServiceLogout(string AccessToken, string refreshToken)
        {
            var URI = CreateVPCAuthREST_URL();
            URI = URI + "logout";
            WWWForm form = new WWWForm();
            form.AddField("refresh_token", refreshToken);

            UnityWebRequest www;
            www = UnityWebRequest.Post(URI, form);
            www.SetRequestHeader("Authorization", "Bearer " + AccessToken);
            if (!isAOficellyUrl(URI))
            {
                www.certificateHandler = new WebRequestCert();
            }

            var operation = www.SendWebRequest();
            while (!operation.isDone)
            {
                yield return null;
            }

            // bad receiver
            if ((www.result == UnityWebRequest.Result.ConnectionError) || (www.result == UnityWebRequest.Result.DataProcessingError) || (www.result == UnityWebRequest.Result.ProtocolError))
            {
                Debug.Log("LogOut Error! " + www.error);
                VPC_AuthError(www.responseCode, www.downloadHandler.text);
                PrireToInfoEvents.LoggedOutWithCredientalsError();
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
            yield break;
        }
        /// <summary>
        /// Logs out locally without contacting the service: it drops the token, blanks the saved
        /// credentials and signals a successful logout. LogoutFromVPC_Auth calls it directly when
        /// there is no token.
        /// </summary>
        private void VPC_AuthForceLogout()
        {
            UserToken = null;
            DeleteSavedCredentails();
            PrireToInfoEvents.LoggedOutWithCredientalsSuccess();
        }
        /// <summary>
        /// A 401 always produces the fixed localized "credentials invalid" text. Any other status
        /// takes its text from exception.Message in the JSON body. If that body cannot be parsed,
        /// the error is only logged and no dialog appears.
        /// </summary>
        private void VPC_AuthError(long ResponseCode, string downloadText)
        {
            // 401
            if(ResponseCode == 401)
            {
                var message = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/LOGINERROR","Cannot login: {0}");
                message = string.Format(message, RENDABEXWebRequestErrorManager.GetErrorMessage
                    (LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CREDENTIALSINVALID","Credentials invalid")));
                RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);

                RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", message);

                return;
            }
            
            try
            {
                var downloadJson = JsonConvert.DeserializeObject<AuthExceptionJson>(downloadText);

                var message = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/LOGINERROR", "Cannot login: {0}");
                message = string.Format(message, RENDABEXWebRequestErrorManager.GetErrorMessage(downloadJson.exception.Message));
                RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);

                RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", message);
            }
            catch (Exception e)
            {
                Debug.LogError("Error at convert Authservice Exception : " + e.Message);
            }
            
            
        }

        //////////////////////////////////////////////////////////////////////
        // User Credentials
        //////////////////////////////////////////////////////////////////////
        private void SaveCredentialsEncrypted(string Username, string Password)
        {
            PlayerPrefs.SetString("CredentialsUsername", RENDABEX.i4MEETING.Crypto.RENDABEXCryptData.AESEncryption(Username));
            PlayerPrefs.SetString("CredentialsPassword", RENDABEX.i4MEETING.Crypto.RENDABEXCryptData.AESEncryption(Password));
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Writes empty strings instead of deleting the keys, so readers get "" and treat it as no
        /// saved login.
        /// </summary>
        private void DeleteSavedCredentails()
        {
            PlayerPrefs.SetString("CredentialsUsername", "");
            PlayerPrefs.SetString("CredentialsPassword", "");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Starts the join flow after a two-second delay; see loginDelayed.
        /// </summary>
        public void StartAutoLogin()
        { 
            StartCoroutine(loginDelayed());
        }

        private IEnumerator loginDelayed()
        {
            yield return new WaitForSeconds(2.0f);
            FindMirrorServer();
        }

        /// <summary>
        /// On a WebGL player outside the editor, the service host may come from URL parameters. The
        /// singleton parser is read first and the serialized field second, so the field's value
        /// wins when both are set. On every platform it then starts the join coroutine.
        /// </summary>
        public void FindMirrorServer()
        {
            if (RENDABEXPlatformHelper.IsWebGL && !RENDABEXPlatformHelper.IsEditor)
            {
                if (RENDABEXSingleton<UrlParameterParserTMPro>.Instance == null)
                    Debug.LogWarning("ParameterPaser ist null");

                if (RENDABEXSingleton<UrlParameterParserTMPro>.Instance != null && !string.IsNullOrEmpty(RENDABEXSingleton<UrlParameterParserTMPro>.Instance.WebGLServiceURL))
                {
                    m_Webservice = RENDABEXSingleton<UrlParameterParserTMPro>.Instance.WebGLServiceURL;
                }

                if (!String.IsNullOrEmpty(urlParameterParserTMPro.WebGLServiceURL))
                {
                    m_Webservice = urlParameterParserTMPro.WebGLServiceURL;
                }
            }

            StartCoroutine(StartJoinMeetingCoroutine());
        }

        /// <summary>
        /// Public entry for a login form; the outcome reaches the UI only through the
        /// PrireToInfoEvents login events.
        /// </summary>
        public void LoginWithCredentials(string Username, string Password, bool SaveCredentails)
        {
            StartCoroutine(VPC_AuthServiceGetToken(Username, Password, SaveCredentails));
        }
        /// <summary>
        /// With a token, the server logout runs and its coroutine clears local state; without one,
        /// local state is cleared at once.
        /// </summary>
        public void LogoutFromVPC_Auth()
        {
            if(UserToken is not null)
            {
                StartCoroutine(VPC_AuthServiceLogout(UserToken.Token, UserToken.RefreshToken));
                return;
            }
            VPC_AuthForceLogout();
        }

        /// <summary>
        /// Asks the VPC servive for password, meetingID, mirrorserver port, user role and
        /// reconnects to selected meeting when neccessary.
        /// </summary>
        private IEnumerator StartJoinMeetingCoroutine()
        {
            // Waiting one frame before checking the flag lets a second start in the same frame see
            // the flag the first start sets.
            yield return null;
            if (StartMeetingJoinCoroutineRunning)
                yield break;

            StartMeetingJoinCoroutineRunning = true;

            // With no token at all the join continues anonymously; with an expired token it first
            // refreshes, or logs in again with the saved credentials.
            if(UserToken is not null)
            {
                if (UserToken.isExpire)
                {
                    if(UserToken.isExpire && !UserToken.isRefreshExpire)
                    {
                        // Yielding a nested IEnumerator makes Unity run it to completion before
                        // this coroutine continues, so UserToken is current by the null check
                        // below.
                        yield return VPC_AuthServiceRefreshToken(UserToken.Token, UserToken.RefreshToken);
                    }
                    else
                    {
                        // Taken when the refresh token has expired as well: the saved encrypted
                        // credentials are decrypted and used for a full login without saving them
                        // again.
                        var username = PlayerPrefs.GetString("CredentialsUsername", "");
                        var password = PlayerPrefs.GetString("CredentialsPassword", "");
                        var dectyp_Username = RENDABEX.i4MEETING.Crypto.RENDABEXCryptData.AESDecryption(username);
                        var dectyp_Password = RENDABEX.i4MEETING.Crypto.RENDABEXCryptData.AESDecryption(password);

                        yield return VPC_AuthServiceGetToken(dectyp_Username, dectyp_Password, false);
                    }
                }

                

                // Both nested coroutines set UserToken to null when their request fails, so a
                // failed refresh or login ends the join here and releases the guard.
                if(UserToken is null)
                {
                    StartMeetingJoinCoroutineRunning = false;
                    yield break;
                }
            }

            // only ask for infos when they are not set in URL Parameters
            if (string.IsNullOrEmpty(m_MeetingPassword)) 
            {
                // No known password: a GET that may answer 401 and lead to the password dialog;
                // otherwise the stored password is posted directly.
                yield return AskForMirrorServerInfos();
            } else {
                yield return PasswordCoroutine(m_MeetingPassword);
            }

            StartMeetingJoinCoroutineRunning = false;

        }


        /// <summary>
        /// Requests Mirror server port and role with a GET to the meeting service URL. A 401 status
        /// means a password is needed and opens the password dialog, which continues through
        /// PasswordCoroutine. Any other error shows a connection error. Success hands the port and
        /// role to JoinMeeting.
        /// </summary>
        private IEnumerator AskForMirrorServerInfos()
        {
            yield return null;
            if (getMeetingInfoCoroutineRunning)
                yield break;

            getMeetingInfoCoroutineRunning = true;

            var message = LeanLocalization.GetTranslationText("FEEDBACK/CONNECTING","Connecting...");
            // Shows the connecting indicator; each failure path below hides it again.
            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged(message, true);

            var URI = CreateVPCServiceREST_URL();

            UnityWebRequest www;
            www = UnityWebRequest.Get(URI);
            if(UserToken is not null)
            {
                www.SetRequestHeader("Authorization", "Bearer " + UserToken.Token);
            }
            if (!isAOficellyUrl(URI))
            {
                www.certificateHandler = new WebRequestCert();
            }

            var operation = www.SendWebRequest();
            while (!operation.isDone)
            {
                yield return null;
            }

            // bad reviever
            if ((www.result == UnityWebRequest.Result.ConnectionError) || (www.result == UnityWebRequest.Result.DataProcessingError) || (www.result == UnityWebRequest.Result.ProtocolError))
            {
                // 401 -> the meeting needs a password, so we ask for it
                if(www.responseCode == 401)
                {
                    // Hides no dialog here: OpenPasswordDialog clears the connecting indicator and
                    // replaces it with the password prompt.
                    message = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_TITLE", "Password required!");
                    Debug.Log(message);
                    RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
                    PrireToInfoEvents.JoinMeetingError(message);
                    // The dialog's OK callback hashes the input and runs PasswordCoroutine; its
                    // cancel and close callbacks reset getMeetingInfoCoroutineRunning again.
                    OpenPasswordDialog();
                    getMeetingInfoCoroutineRunning = false;
                    www.Dispose();
                    yield break;
                }

                // The transport error text is used for connection errors and the status code for
                // the rest; ConnectionError may replace either with a message from the body.
                ConnectionError(www.responseCode, www.result == UnityWebRequest.Result.ConnectionError, www.error, www.downloadHandler.text);
                getMeetingInfoCoroutineRunning = false;
               
                Debug.Log(www.error);
                PrireToInfoEvents.JoinMeetingError(www.error);
                RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("", false);
                www.Dispose();
                yield break;
            }

            try
            {
                Debug.Log("GET: " + operation.webRequest.downloadHandler.text);
                // The JoinMeeting event is raised before the body is parsed, so a parse failure
                // below follows it with a JoinMeetingError event.
                PrireToInfoEvents.JoinMeeting();
                MirrorServerInfo serverinfo = JsonConvert.DeserializeObject<MirrorServerInfo>(operation.webRequest.downloadHandler.text);
                // Started, not yielded: this coroutine finishes and clears its flag while
                // JoinMeeting runs in parallel.
                StartCoroutine(JoinMeeting(m_MeetingID, serverinfo.MirrorServerPort, serverinfo.CurrentRole));
            }
            catch (Exception e)
            {
                message = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/ERROR", "Error : {0}");
                message = string.Format(message, RENDABEXWebRequestErrorManager.GetErrorMessage(e.Message));
                Debug.LogError(message);
                RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
                RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("", false);
                RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", message);
                getMeetingInfoCoroutineRunning = false;
                PrireToInfoEvents.JoinMeetingError(message);
            }

            getMeetingInfoCoroutineRunning = false;
        }

        /// <summary>
        /// Hands player name, meeting ID and role to the network manager, sets the transport
        /// address and port from m_SecureToggle, and starts the Mirror client. An already active
        /// client is shut down first. Failures while configuring show an error dialog and raise
        /// JoinMeetingError.
        /// </summary>
        private IEnumerator JoinMeeting(string meetingID, int ServerPort, string userRole = "user")
        {
            string message = "";
            yield return null;
            if (joinMeetingCoroutineRunning)
            {
                Debug.Log("joinMeetingCoroutineRunning is Runnung -> break");
                yield break;
            }

            joinMeetingCoroutineRunning = true;

            // allready a Client?
            if (NetworkClient.active)
            {
                Debug.Log("Client is already runnung, shutdown client.");
                NetworkClient.Shutdown();
                yield return null;
            }

            try
            {
                message = LeanLocalization.GetTranslationText("FEEDBACK/PROCESSINGDATA", "Ask for MirrorServer Information...");
                
                RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
                // If the network manager singleton is missing, no client is started and no error
                // is shown.
                if (RENDABEXNetworkManager.RENDABEXSingelton != null)
                {
                    message = LeanLocalization.GetTranslationText("FEEDBACK/STARTINGSESSION", "Start Client...");
                    RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
                    // info for network manager
                    RENDABEXNetworkManager.RENDABEXSingelton.playername = m_Playername;
                    RENDABEXNetworkManager.RENDABEXSingelton.MeetingID = meetingID;
                    RENDABEXNetworkManager.RENDABEXSingelton.userMode = userRole;

                    // The subscription is made once and lasts for the object's lifetime; OnDestroy
                    // removes it.
                    if (!haveListener)
                    {
                        haveListener = true;
                        RENDABEXNetworkManager.RENDABEXSingelton.Transport.OnClientError += OnWebSocketError;
                    }
                    
                    // we have a secure connection over nginx
                    if (m_SecureToggle)
                    {
                        RENDABEXNetworkManager.RENDABEXSingelton.Transport.port = 443;
                        RENDABEXNetworkManager.RENDABEXSingelton.networkAddress = m_Webservice + "/mirrorServer/" + ServerPort.ToString();
                    }
                    else
                    {
                        // The port is cast to ushort, so the service value is expected to fit in 0
                        // to 65535; the host alone is the address.
                        RENDABEXNetworkManager.RENDABEXSingelton.Transport.port = (ushort)ServerPort;
                        RENDABEXNetworkManager.RENDABEXSingelton.networkAddress = m_Webservice;
                    }
                    RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("", false);
                    RENDABEXNetworkManager.RENDABEXSingelton.StartClient();
                }
            }
            catch (Exception e)
            {
                message = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/ERROR", "Error : {0}");
                message = string.Format(message, RENDABEXWebRequestErrorManager.GetErrorMessage(e.Message));
                Debug.LogError(message);
                RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
                RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("", false);
                RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", message);
                joinMeetingCoroutineRunning = false;
                PrireToInfoEvents.JoinMeetingError(message);
            }

            joinMeetingCoroutineRunning = false;
        }

        /// <summary>
        /// Called by the transport on client errors. It builds the message from the error kind and
        /// reason, reports it to the feedback area and the JoinMeetingError event, and stops the
        /// client from either dialog callback.
        /// </summary>
        private void OnWebSocketError(TransportError error, string reason)
        {
            var message = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/WEBSOCKETERROR", "WebSocket Error : {0}");
            message = string.Format(message,RENDABEXWebRequestErrorManager.GetErrorMessage(string.Format("{0} - {1}", error, reason)));
            Debug.Log(message);
            RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
            PrireToInfoEvents.JoinMeetingError(message);

            RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", message,
            "OK",
            () =>
            {
                RENDABEXNetworkManager.RENDABEXSingelton.StopClient();
            },
            () =>
            {
                RENDABEXNetworkManager.RENDABEXSingelton.StopClient();
            });
        }

        /// <summary>
		/// Client -> request meeting informations : MeetingID, port, role
		/// </summary>
		private IEnumerator PasswordCoroutine(string HashedPassword)
        {
            // Same one-frame wait and guard as the other join coroutines; a second call while a
            // password request is pending does nothing.
            yield return null;
            if (PasswordCoroutineRunning)
                yield break;

            PasswordCoroutineRunning = true;

            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged(LeanLocalization.GetTranslationText("FEEDBACK/CONNECTING", "Connecting..."), true);

            var URI = CreateVPCServiceREST_URL();

            WWWForm form = new WWWForm();
            // Sent as given: OpenPasswordDialog passes a SHA-512 Base64 hash of the typed text,
            // while StartJoinMeetingCoroutine passes m_MeetingPassword unchanged.
            form.AddField("password", HashedPassword);

            UnityWebRequest www;
            www = UnityWebRequest.Post(URI, form);
            if (UserToken is not null)
            {
                www.SetRequestHeader("Authorization", "Bearer " + UserToken.Token);
            }
            if (!isAOficellyUrl(URI))
            {
                www.certificateHandler = new WebRequestCert();
            }
            var operation = www.SendWebRequest();
            while (!operation.isDone)
            {
                yield return null;
            }

            // bad reviever
            if ((www.result == UnityWebRequest.Result.ConnectionError) || (www.result == UnityWebRequest.Result.DataProcessingError) || (www.result == UnityWebRequest.Result.ProtocolError))
            {
                // when wrong pass, we get  an error and ask for pass again
                if (www.responseCode == 403)
                {
                    // A 403 status means the password was rejected, and the prompt is shown again
                    // with the wrong-password title.
                    var message = "WRONG PASSWORD!";
                    Debug.Log(message);
                    RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
                    // The flag is cleared before the half-second wait, so a PasswordCoroutine
                    // started from the reopened dialog is not turned away.
                    PasswordCoroutineRunning = false;

                    yield return null;
                    yield return new WaitForSecondsRealtime(.5f);
                    // The rejected password is dropped; OpenPasswordDialog then sets the field to
                    // an empty string.
                    m_MeetingPassword = null;
                    OpenPasswordDialog(true);
                    www.Dispose();
                    yield break;
                }

                // Errors other than 403 end the attempt with a dialog and do not reopen the
                // password prompt.
                ConnectionError(www.responseCode, www.result == UnityWebRequest.Result.ConnectionError, www.error, www.downloadHandler.text);
                PasswordCoroutineRunning = false;
                www.Dispose();
                yield break;
            }

            try
            {
                // A body that cannot be parsed is dropped silently here; the flags below are still
                // reset, so a new attempt can start.
                Debug.Log("GET: " + operation.webRequest.downloadHandler.text);
                MirrorServerInfo serverinfo = JsonConvert.DeserializeObject<MirrorServerInfo>(operation.webRequest.downloadHandler.text);
                StartCoroutine(JoinMeeting(m_MeetingID, serverinfo.MirrorServerPort, serverinfo.CurrentRole));
            }
            catch (Exception)
            {
            }

            // Also clears the meeting-info flag, so a later GET through AskForMirrorServerInfos is
            // not blocked.
            getMeetingInfoCoroutineRunning = false;
            PasswordCoroutineRunning = false;
            www.Dispose();
        }


       
        /* Prepair Message for dialog to tell user that ther eis a Connection Error
        *            is has an JSON error response, message will be changed
        */
        private void ConnectionError(long ResponseCode, bool isNetworkError, string wwwError, string DownloadedText)
        {
            var message = "";

            var messageTemplate = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CONNECTIONERROR", "Connection Error : {0}");

            if (isNetworkError)
                message = string.Format(messageTemplate, RENDABEXWebRequestErrorManager.GetErrorMessage(wwwError));
            else
                message = string.Format(messageTemplate, RENDABEXWebRequestErrorManager.GetErrorMessage(ResponseCode));

            // convert Error Message to JSON and get Message from json
            try
            {
                // Runs after the default message is built, so an unparsable or message-less body
                // still leaves a usable message.
                VPC_Service_API.Model.Error downloadJson = JsonConvert.DeserializeObject<VPC_Service_API.Model.Error>(DownloadedText);
                if (!string.IsNullOrWhiteSpace(downloadJson.Message))
                {
                    message = string.Format(messageTemplate, RENDABEXWebRequestErrorManager.GetErrorMessage(downloadJson.Message));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at deserialized ErrorMessage: " + e.Message + "\n" + DownloadedText);
            }

            // Logged as a warning with the raw status code next to the final message.
            Debug.LogWarning("Connection Error : " + ResponseCode + " - " + message);

            RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(message, RENDABEXNetworkStatus.Error);
            RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", message);
        }

        /// <summary>
		///	To have a hash of the password we hash it with sha512
		/// </summary>
		/// <param name="unhashedPassword"></param>
		/// <returns></returns>
		private string CreatePasswordHash(string unhashedPassword)
        {
            var inputBytes = System.Text.Encoding.UTF8.GetBytes(unhashedPassword);
            using (HashAlgorithm hashAlgorithm = new SHA512Managed())
            {
                var hash = hashAlgorithm.ComputeHash(inputBytes);
                return System.Convert.ToBase64String(hash);
            }
        }

        /// <summary>
        /// Shows Password Dialog
        /// </summary>
        /// <param name="wrongPassword"></param>
        private void OpenPasswordDialog(bool wrongPassword = false)
        {
            string title = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_TITLE", "Password required!");
            string message = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_MESSAGE", "Password required to join meeting {0}");
            message = string.Format(message, m_MeetingID);
            string placeholder = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_PLACHOLDER", "Password...");
            m_MeetingPassword = "";

            // Hides the connecting indicator while the dialog waits for input.
            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("", false);

            if (wrongPassword)
            {
                title = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_WRONG_PASSWORD", "WRONG PASSWORD! TRY AGAIN LOOSER!");
            }

            RENDABEXDialogManager.Instance.ShowTextInputDialog(
                title,
                message,
                placeholder,
                "OK",
                "CANCEL",
                (string inputText) =>
                {
                    // The typed text is hashed before sending and is not kept in
                    // m_MeetingPassword.
                    StartCoroutine(PasswordCoroutine(CreatePasswordHash(inputText)));

                },
                () =>
                {
                    getMeetingInfoCoroutineRunning = false;
                },
                () =>
                {
                    getMeetingInfoCoroutineRunning = false;
                },
                RENDABEXDialogType.Normal,
                TMP_InputField.ContentType.Password
                );
        }

        /// <summary>
        /// http://<host domain>:<webservicePort>/<servicepath>/<meetinginfopath>/ requires and :id as parameter!
        /// can be configurated in appsettings.json
        /// </summary>
        private string CreateVPCServiceREST_URL()
        {
            // add a check if secure is true that we use standard port 443, dont need to add because of parsing is same as www...
            var protocol = "https";

            // if unsecure, change protocol of request and port
            var servicePath = "/service";
            if (!m_SecureToggle) {
                protocol = "http";
                servicePath = ":8084";
            }
            var service = protocol + "://" + m_Webservice + servicePath + "/api/v1/vpc/svc/meeting/" + m_MeetingID + "/mirrorserverinfo";


            return service;
        }
        /// <summary>
        /// http://<host domain>:<webservicePort>/<servicepath>/<meetinginfopath>/ -> authService
        /// can be configurated in appsettings.json
        /// </summary>
        private string CreateVPCAuthREST_URL()
        {
            // add a check if secure is true that we use standard port 443, dont need to add because of parsing is same as www...
            var protocol = "https";

            // if unsecure, change protocol of request and port
            var authPath = "/authService";
            if (!m_SecureToggle)
            {
                protocol = "http";
                authPath = ":8083";
            }
            var auth = protocol + "://" + m_Webservice + authPath + "/api/v1/auth/";


            return auth;
        }


        /// <summary>
        /// gets Platform spezifig informration for version check
        /// </summary>
        /// <param name="versionsJson"> all versions </param>
        /// <param name="URL"> outputparameter - url to updated package </param>
        /// <returns> true on update avaiable otherswise false </returns>
        private bool CheckClientVersion(string versionsJson,out string URL)
        {
            URL = "";

            Versions versions = null;
            var NewVersionAvailable = false;
            
            try
            {
                 versions = JsonConvert.DeserializeObject<Versions>(versionsJson);
            }
            catch(Exception e)
            {
                Debug.LogError("Error at convert json : " + e.Message);
            }

            // could not deserialized
            if(versions is null)
            {
                Debug.LogError("can not convert json : " + versionsJson);
                return NewVersionAvailable;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    URL = versions.Android.UpdateUrl;
                    NewVersionAvailable = false;
                    break;
                case RuntimePlatform.WindowsPlayer:
                    if (!RENDABEXPlatformHelper.IsVR)
                    {
                        URL = versions.WindowsDesktop.UpdateUrl;

                        // handle portable version extra -> url is same, just filetype is different!
                        if (System.IO.File.Exists(System.IO.Path.Combine(Application.dataPath, "Portable.txt")))
                        {
                            URL = URL.Remove(URL.Length - 4);
                            URL = URL + "_PORTABLE.exe";
                        }

                        if (CheckApplicationVersion(versions.WindowsDesktop._Version))
                        {
                            NewVersionAvailable = true;
                        }
                    }
                    else
                    {
                        URL = versions.WindowsVR.UpdateUrl;
                        if (CheckApplicationVersion(versions.WindowsVR._Version))
                        {
                            NewVersionAvailable = true;
                        }
                    }

                    break;
                case RuntimePlatform.OSXPlayer:
                    URL = versions.IOS.UpdateUrl;
                    NewVersionAvailable = false;
                    break;
                case RuntimePlatform.WindowsEditor:
                    URL = versions.WindowsDesktop.UpdateUrl;
                    NewVersionAvailable = false;
                    break;
                case RuntimePlatform.WebGLPlayer:
                    NewVersionAvailable = false;
                    break;
            }
            
            return NewVersionAvailable;
        }



        /// <summary>
        /// Returns true when UpdateVersion is greater than the numeric parts of
        /// Application.version. Parts of the app version that are not whole numbers are skipped, so
        /// "1.2b.3" reads as [1, 3]. Equal versions, and any exception, give false.
        /// </summary>
        private bool CheckApplicationVersion(System.Collections.Generic.List<int> UpdateVersion)
        {
            try
            {
                // get app version
                var versionString = UnityEngine.Application.version.Split('.');
                var appVersion = new System.Collections.Generic.List<int>();

                foreach (var str in versionString)
                {
                    if (int.TryParse(str, out var value))
                    {
                        appVersion.Add(value);
                    }
                }

                // Both lists are padded with zeros to the same length; the padding is added to the
                // caller's list too.
                while (appVersion.Count < UpdateVersion.Count)
                {
                    appVersion.Add(0);
                }
                while (UpdateVersion.Count < appVersion.Count)
                {
                    UpdateVersion.Add(0);
                }


                var checkNextNumber = true;
                // The first differing position decides. Example: app "1.2.3" and update [1, 3] are
                // padded to [1, 3, 0]; position 0 is equal, and at position 1, 3 > 2 returns true.
                for (var j = 0; j < appVersion.Count && j < UpdateVersion.Count; j++)
                {
                    if (UpdateVersion[j] > appVersion[j] && checkNextNumber)
                    {
                        return true;
                    }
                    else if (UpdateVersion[j] == appVersion[j])
                    {
                        checkNextNumber = true;
                    }
                    else if (UpdateVersion[j] < appVersion[j])
                    {
                        return false;
                    }
                }
            }
            catch(Exception e)
            {
                Debug.LogError("Error at Check Application Version " + e.Message);
            }
           
            return false;
        }

        /// <summary>
        ///	Compares Client version from the service and local Version and opens dialog to open or download update
        /// </summary>
        private IEnumerator CheckForUpdatedVersion(string host, bool secure)
        {
            // A half-second wait before the request; nothing here depends on other coroutines
            // finishing first.
            yield return new WaitForSeconds(.5f);

            var URI = "";
            // Builds the versions URL with the same secure and insecure scheme, path and port
            // choices as CreateVPCServiceREST_URL.
            if (secure)
            {
                URI = "https://" + host + "/service/api/v1/vpc/svc/versions";
            }
            else
            {
                URI = "http://" + host + ":8084/api/v1/vpc/svc/versions";
            }

            Debug.Log("CheckForUpdateVersion :" + URI);

            UnityWebRequest www;
            www = UnityWebRequest.Get(URI);
            if (!isAOficellyUrl(URI))
            {
                www.certificateHandler = new WebRequestCert();
            }
            var operation = www.SendWebRequest();
            while (!operation.isDone)
            {
                yield return null;
            }

            // bad reviever
            if ((www.result != UnityWebRequest.Result.ConnectionError) && (www.result != UnityWebRequest.Result.DataProcessingError) && (www.result != UnityWebRequest.Result.ProtocolError))
            {
                try
                {
                    string URL;
                    if (CheckClientVersion(operation.webRequest.downloadHandler.text, out URL))
                    {
                        // NewVersionDialogWasShown is set before the dialog opens, so repeated
                        // checks from Start and IsVPCServiceAlive prompt at most once while that
                        // flag stays set.
                        if (RENDABEXInitManager.Instance != null && !RENDABEXInitManager.Instance.NewVersionDialogWasShown)
                        {
                            Debug.Log("Check Client version result: newer version Available, ask user");
                            RENDABEXInitManager.Instance.NewVersionDialogWasShown = true;

                            RENDABEXDialogManager.Instance.ShowOkCancelDialog(
                            LeanLocalization.GetTranslationText("LOBBY/VERSION/DIALOG_TITLE"),
                            LeanLocalization.GetTranslationText("LOBBY/VERSION/DIALOG_BODY"),
                            LeanLocalization.GetTranslationText("LOBBY/VERSION/DOWNLOAD"),
                            LeanLocalization.GetTranslationText("LOBBY/VERSION/CANCEL"),
                            () =>
                            {
                                // The URL chosen by CheckClientVersion is captured by the
                                // callback, so the download button opens the package for this
                                // platform.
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
                    else
                    {
                        Debug.Log("Check Client version result: no newer version Available");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Can not check Version " + e.Message);
                }
            }

            www.Dispose();
            yield break;
        }

        /// <summary>
        /// Lobbyclick connect to service -> shows versionstring that compares server and client,
        /// marker if webservice is alive
        /// </summary>
        /// <param name="host"></param>
        /// <param name="onFinish"> bool bool -> isVaild, string -> Service Version string, string -> MirrorVersion string </param>
        /// <param name="onChecking"></param>
        public void IsVPCServiceAlive(string host, Action<bool, string, string> onFinish, Action onChecking)
        {
            StartCoroutine(IsVPCServiceAliveCoroutine(host, onFinish, onChecking));
        }
        /// <summary>
        /// Sends a GET to the status URL of the given host and calls onFinish with whether it
        /// returned 200, the service version and the Mirror server version. onChecking runs right
        /// after sending, so the UI can show progress.
        /// </summary>
        internal IEnumerator IsVPCServiceAliveCoroutine(string host, Action<bool, string, string> onFinish, Action onChecking)
        {
            var ServiceVersion = "1.0";
            var serverIsVaild = false;

            var URI = "";
            if (IsSecure)
            {
                URI = "https://" + host + "/service/api/v1/vpc/svc/status";
            }
            else
            {
                URI = "http://" + host + ":8084/api/v1/vpc/svc/status";
            }
            Debug.Log("Send webrequest to : " + URI);

            UnityWebRequest www;
            www = UnityWebRequest.Get(URI);
            if (!isAOficellyUrl(URI))
            {
                www.certificateHandler = new WebRequestCert();
            }
            var operation = www.SendWebRequest();
            // onChecking is invoked directly and must not be null, while onFinish below is
            // null-checked.
            onChecking.Invoke();
            while (!operation.isDone)
            {
                yield return null;
            }
            // Only a 200 counts as alive; every other status or a transport failure reports false
            // with the default version "1.0".
            if (www.responseCode == 200)
            {
                serverIsVaild = true;

                // ask for Update
                StartCoroutine(CheckForUpdatedVersion(m_Webservice, m_SecureToggle));
                // unpack ersion
                try
                {
                    // The version is the text after the first "- Version " in the JSON Message;
                    // "Service - Version 2.4" gives "2.4". A message without that marker throws,
                    // and the default "1.0" is kept.
                    var gotVersionString = JsonConvert.DeserializeObject<VPC_Service_API.Model.Error>(operation.webRequest.downloadHandler.text).Message.Split(new[] { "- Version " }, StringSplitOptions.None)[1];

                    Debug.Log("gotVersionString : " + gotVersionString);
                    if (!string.IsNullOrEmpty(gotVersionString))
                        ServiceVersion = gotVersionString;
                }
                catch (Exception e)
                {
                    Debug.LogError("Error at DeserializeObject : " + e.Message);
                }
            }

            // "---" is reported when the version manager does not exist or reading its value
            // throws.
            var MirrorVersion = "---";
            try
            {
                if (VersionManager.Instance != null)
                {
                    MirrorVersion = VersionManager.Instance.MirrorServerVersion;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Could not get MirrorServer Version : " + e.Message);
            }

            onFinish?.Invoke(serverIsVaild, ServiceVersion, MirrorVersion);
            www.Dispose();
            yield break;
        }

       

        /// <summary>
		/// Clear the username and the meeting id cashed values. use to prevent them from showing up next startup
		/// </summary>
		public void ResetUsernameMeetingID()
		{
			// Clears only the inputs held by the parser; the meeting ID and player name stored in
			// this component are left as they are.
			urlParameterParserTMPro?.ResetInputs();
		}

        /// <summary>
        /// A case-insensitive substring test on the whole URL, so a match in the host or in the
        /// path counts; a URL that matches keeps default certificate handling in every request
        /// here.
        /// </summary>
        private bool isAOficellyUrl(string url)
        {
            var lowerUrl = url.ToLower();

            if (lowerUrl.Contains("openworld.i4meeting"))
            {
                return true;
            }
            else if (lowerUrl.Contains("devworld"))
            {
                return true;
            }

            return false;
        }
    }
}
