/*
 * Drives the lobby login panel. It forwards meeting ID, username, connect and credential
 * login/logout actions to the IMeetingInfo component on a configured object, and it mirrors
 * character events and login results back into the UI. While enabled it listens to character,
 * login and reset events. On start it draws the avatar from saved player prefs and shows a pending
 * disconnect reason. The avatar image uses the sprite at the saved model index, tinted with the
 * saved color; a saved pure white color is replaced by the default tint unless
 * RENDABEXPlatformHelper.IsQuarerex is true.
 */
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlatformHelper;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using RENDABEX.i4MEETING.PlayerEvents;

using TMPro;

namespace RENDABEX.i4MEETING.UI.Lobby
{
    public class RENDABEXLoginPanel : MonoBehaviour
    {

        [SerializeField]
        private GameObject _meetingInfoClientGameObject;

        [SerializeField]
        private LobbyMenuManager _lobbyMenuManager;

        [SerializeField]
        private Image _currentModel;

        [SerializeField]
        private RENDABEXAvatarSprites _AvatarSprites;

        [SerializeField]
        private GameObject _LoginWithCredentialsGameObject;
        [SerializeField]
        private GameObject _LogoutWithCredentialsGameObject;

        private TMP_Text _textMeshPro = null;

        /// <summary>
        /// Taken from the configured object in Awake. The forwarding methods use null-conditional
        /// calls, so they do nothing when no IMeetingInfo was found.
        /// </summary>
        private IMeetingInfo _meetingInfo;

        public void MeetingIDChanged(string x)
        {
            _meetingInfo?.MeetingIDChanged(x);
        }

        public void UsernameChanged(string x)
        {
            _meetingInfo?.UsernameChanged(x);
        }

        public void findMirrerServer()
        {
            _meetingInfo?.FindMirrorServer();
        }

        public void OpenOptionsUi()
        {
            _lobbyMenuManager.OpenOptionsUi();
        }



        void Awake()
        {
            // Resolved in Awake so the interface is available before Start and before the event
            // handlers run.
            _meetingInfo = _meetingInfoClientGameObject.GetComponent<IMeetingInfo>();
        }

        void OnEnable()
        {
            // Each subscription here is removed in OnDisable, so a disabled panel receives none of
            // these events.
            RENDABEXCharacterEvents.OnChangeCharColor += ColorChanged;
            RENDABEXCharacterEvents.OnChangeCharModel += ModelChanged;
            RENDABEXCharacterEvents.OnReloadModel += UpdateModel;

            PrireToInfoEvents.OnLoggedInWithCredientalsError += OnLoginWithCredentialsError;
            PrireToInfoEvents.OnLoggedInWithCredientialsSuccess += OnLoginWithCredentialsSuccess;
            PrireToInfoEvents.OnLoggedOutWithCredientalsSuccess += OnLogoutWithCredentialsSuccess;

            RENDABEXUiEvents.OnResetPlayerPrefs += OnResetPlayerPrefs;
        }

        void Start()
        {


            UpdateModel();
            // The logged-in user name is later written into this text, which is the first TMP_Text
            // under the logout object.
            _textMeshPro = _LogoutWithCredentialsGameObject.GetComponentInChildren<TMPro.TMP_Text>();

            // Back in the lobby after a disconnect with a reason: it is shown once.
            if (RENDABEXNetworkError.ShortNetworkError != RENDABEXShortNetworkError.Nothing)
            {
                RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", RENDABEXNetworkError.DisconnectReason);
                RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Nothing;
            }
        }

        private void OnDisable()
        {
            RENDABEXCharacterEvents.OnChangeCharColor -= ColorChanged;
            RENDABEXCharacterEvents.OnChangeCharModel -= ModelChanged;
            RENDABEXCharacterEvents.OnReloadModel -= UpdateModel;

            PrireToInfoEvents.OnLoggedInWithCredientalsError -= OnLoginWithCredentialsError;
            PrireToInfoEvents.OnLoggedInWithCredientialsSuccess -= OnLoginWithCredentialsSuccess;
            PrireToInfoEvents.OnLoggedOutWithCredientalsSuccess -= OnLogoutWithCredentialsSuccess;
            RENDABEXUiEvents.OnResetPlayerPrefs -= OnResetPlayerPrefs;
        }

        private void OnResetPlayerPrefs() 
        {
            // Clears the forwarded meeting ID and username, logs out of the credential login, and
            // then asks the meeting info to reset its stored values.
            MeetingIDChanged("");
            UsernameChanged("");
            _meetingInfo?.LogoutFromVPC_Auth();
            _meetingInfo?.ResetUsernameMeetingID();
        }

        public void OnConnect()
        {
            findMirrerServer();
            // Clears the UI selection so the connect button does not stay selected.
            EventSystem.current.SetSelectedGameObject(null);
        }

        public void onQuit()
        {
            // In a WebGL build the page is navigated to a blank page instead of calling
            // Application.Quit.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                Application.OpenURL("about:blank");
                return;
            }
            Application.Quit();
        }

        public void OnLoginWithCredentials()
        {
            // The second argument of each call is the text used when no translation exists.
            string title = LeanLocalization.GetTranslationText("LOBBY/LOGIN", "Login", true);
            string username = LeanLocalization.GetTranslationText("LOBBY/USERNAME", "Username", true);
            string password = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_PLACHOLDER", "Password", true);

            // OK passes the entered values to _meetingInfo.LoginWithCredentials, and the result
            // arrives later through the PrireToInfoEvents handlers below.
            RENDABEXDialogManager.Instance.ShowPasswordInputDialog(title, username, password, "OK", "CANCEL",
                _meetingInfo.LoginWithCredentials, null, null);
        }

        public void OnLogoutWithCredentials()
        {
            _meetingInfo?.LogoutFromVPC_Auth();
        }

        private void OnLoginWithCredentialsSuccess()
        {
            // Relies on Start having cached _textMeshPro.
            _textMeshPro.text = _meetingInfo.LoggedInUserName;
            SetLoginWithCredentialsVisible(false);
        }

        private void OnLoginWithCredentialsError()
        {
            SetLoginWithCredentialsVisible(true);
        }

        private void OnLogoutWithCredentialsSuccess()
        {
            SetLoginWithCredentialsVisible(true);
        }

        private void SetLoginWithCredentialsVisible(bool visible)
        {
            // After each call exactly one of the login and logout objects is active.
            _LoginWithCredentialsGameObject.SetActive(visible);
            _LogoutWithCredentialsGameObject.SetActive(!visible);
        }

        private void ModelChanged(int which)
        {
            // The value of which must be a valid index into the avatar sprite array.
            _currentModel.sprite = _AvatarSprites.AvatarSprites[which];
        }

        private void ColorChanged(float red, float green, float blue)
        {
            _currentModel.color = new Color(red, green, blue);
        }

        public void UpdateModel()
        {
            float red, green, blue;
            int gender;

            red = PlayerPrefs.GetFloat("PlayerColorRed", 0.887f); //0.887f, 0.615f, 0.213f
            green = PlayerPrefs.GetFloat("PlayerColorGreen", 0.615f);
            blue = PlayerPrefs.GetFloat("PlayerColorBlue", 0.213f);
            gender = PlayerPrefs.GetInt("CharacterGender", 0);

            _currentModel.sprite = _AvatarSprites.AvatarSprites[gender];
            _currentModel.color = new Color(red, green, blue);

            // A saved color of 1,1,1 makes the tint equal Color.white, because the built color has
            // alpha 1. The defaults are then written and UpdateModel runs again. For example, a
            // saved 1,1,1 becomes 0.887,0.615,0.213, which is not white, so the second call stops
            // there. When IsQuarerex is true, white is kept.
            if (_currentModel.color == Color.white && !RENDABEXPlatformHelper.IsQuarerex)
            {
                PlayerPrefs.SetFloat("PlayerColorRed", 0.887f);
                PlayerPrefs.SetFloat("PlayerColorGreen", 0.615f);
                PlayerPrefs.SetFloat("PlayerColorBlue", 0.213f);
                PlayerPrefs.Save();
                UpdateModel();
            }
        } // UpdateModel() 

    }
}
