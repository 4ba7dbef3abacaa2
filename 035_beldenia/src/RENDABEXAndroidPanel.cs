/*
 * Backs the lobby panel on Android. Text input and buttons are forwarded to the meeting info
 * client (meeting ID, user name, server search, credential login and logout) and to the lobby menu
 * manager. While enabled, it listens to character colour, model and reload events and to the
 * credential login results. It uses these to update a preview Image and to swap the login and
 * logout controls. On each UpdateModel call the preview takes its sprite and colour from
 * PlayerPrefs; otherwise it uses the event values directly. None of the serialized references is
 * null-checked, so all of them must be assigned.
 */
using Lean.Localization;
using Microsoft.MixedReality.Toolkit.Utilities;
using Mirror;
using RENDABEX.i4MEETING.MeetingInfo;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.UI.Lobby;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RENDABEXAndroidPanel
/// Description: Handles user input for the login as well as connecting and quitting
/// </summary>
public class RENDABEXAndroidPanel : MonoBehaviour
{
    [SerializeField]
    private PrireToInfoClient _meeintInfoClient;

    [SerializeField]
    private LobbyMenuManager _lobbyMenuManager;


    /// <summary>
    /// Preview image whose sprite and tint follow the chosen character.
    /// </summary>
    [SerializeField]
    private Image _currentModel;
    /// <summary>
    /// Sprites indexed by the character model number; ModelChanged and UpdateModel both index into
    /// it directly.
    /// </summary>
    [SerializeField]
    private Sprite[] _models;

    /// <summary>
    /// The login and logout controls are always kept in opposite active states by
    /// SetLoginWithCredentialsVisible.
    /// </summary>
    [SerializeField]
    private GameObject LoginWithCredentialsGameObject;
    [SerializeField]
    private GameObject LogoutWithCredentialsGameObject;



    public void MeetingIDChanged(string x)
    {
        _meeintInfoClient.MeetingIDChanged(x);
    }
    public void UsernameChanged(string x)
    {
        _meeintInfoClient.UsernameChanged(x);
    }
  
    public void findMirrerServer()
    {
        _meeintInfoClient.FindMirrorServer();
    }

    public void OpenOptionsUi()
    {
        _lobbyMenuManager.OpenOptionsUi();
    }

    /// <summary>
    /// Subscriptions are made in OnEnable and removed in OnDisable, so a panel that is disabled and
    /// enabled again keeps receiving events.
    /// </summary>
    private void OnEnable()
    {
        RENDABEXCharacterEvents.OnChangeCharColor += ColorChanged;
        RENDABEXCharacterEvents.OnChangeCharModel += ModelChanged;
        RENDABEXCharacterEvents.OnReloadModel += UpdateModel;

        PrireToInfoEvents.OnLoggedInWithCredientialsSuccess += OnLoginWithCredentialsSuccess;
        PrireToInfoEvents.OnLoggedInWithCredientalsError += OnLoginWithCredentialsError;
        PrireToInfoEvents.OnLoggedOutWithCredientalsSuccess += OnLogoutWithCredentialsSuccess;

        // Called after subscribing so the preview shows the saved character at once, not only
        // after the first reload event.
        UpdateModel();
    }

    private void OnDisable()
    {
        RENDABEXCharacterEvents.OnChangeCharColor -= ColorChanged;
        RENDABEXCharacterEvents.OnChangeCharModel -= ModelChanged;
        RENDABEXCharacterEvents.OnReloadModel -= UpdateModel;

        PrireToInfoEvents.OnLoggedInWithCredientialsSuccess -= OnLoginWithCredentialsSuccess;
        PrireToInfoEvents.OnLoggedInWithCredientalsError -= OnLoginWithCredentialsError;
        PrireToInfoEvents.OnLoggedOutWithCredientalsSuccess -= OnLogoutWithCredentialsSuccess;
    }
    public void OnConnect()
    {
       
        findMirrerServer();
      
    }

    public void onQuit()
    {
        Application.Quit();
    }


    /// <summary>
    /// Titles and placeholders come from Lean Localization, with the English text as fallback when
    /// no translation is found. LoginWithCredentials of the meeting info client is handed to the
    /// dialog as its callback.
    /// </summary>
    public void OnLoginWithCredentials()
    {
        string title = LeanLocalization.GetTranslationText("LOBBY/LOGIN", "Login");
        string userNamePlaceholder = LeanLocalization.GetTranslationText("LOBBY/USERNAME", "Username");
        string passwordPlaceholder = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_PLACHOLDER", "Password");

        RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowPasswordInputDialog(title, userNamePlaceholder, passwordPlaceholder, "OK", "CANCEL",
            _meeintInfoClient.LoginWithCredentials, null, null);
    }

    public void OnLogoutWithCredentials()
    {
        _meeintInfoClient.LogoutFromVPC_Auth();
    }

    private void OnLoginWithCredentialsSuccess()
    {
        SetLoginWithCredentialsVisible(false);
    }

    /// <summary>
    /// A failed login shows the login control again, the same state as after a logout.
    /// </summary>
    private void OnLoginWithCredentialsError()
    {
        SetLoginWithCredentialsVisible(true);
    }

    private void OnLogoutWithCredentialsSuccess()
    {
        SetLoginWithCredentialsVisible(true);
    }

    /// <summary>
    /// true shows login and hides logout, and false does the reverse, so exactly one of the two is
    /// active.
    /// </summary>
    private void SetLoginWithCredentialsVisible(bool visible)
    {
        LoginWithCredentialsGameObject.SetActive(visible);
        LogoutWithCredentialsGameObject.SetActive(!visible);
    }

    /// <summary>
    /// which must be a valid index into _models, or the array access throws.
    /// </summary>
    private void ModelChanged(int which)
    {
        _currentModel.sprite = _models[which];
    }

    /// <summary>
    /// Components are in Unity's 0 to 1 range; the three-argument Color constructor sets alpha to
    /// 1.
    /// </summary>
    private void ColorChanged(float red, float green, float blue)
    {
        _currentModel.color = new Color(red, green, blue);
    }

    public void UpdateModel()
    {
        // Defaults apply when no colour has been saved, giving a tint of (0.887, 0.615, 0.213).
        float red = PlayerPrefs.GetFloat("PlayerColorRed", 0.887f);
        float green = PlayerPrefs.GetFloat("PlayerColorGreen", 0.615f);
        float blue = PlayerPrefs.GetFloat("PlayerColorBlue", 0.213f);
        // This is the same CharacterGender key that RENDABEXCharacterSelection writes (0 or 1), so
        // _models needs at least two sprites.
        _currentModel.sprite = _models[PlayerPrefs.GetInt("CharacterGender", 0)];
        _currentModel.color = new Color(red, green, blue);
    }
}
