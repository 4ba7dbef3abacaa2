/*
 * Lobby login panel that forwards meeting ID, user name and connect requests to a
 * PrireToInfoClient, opens a password dialog for credential login, and swaps the login and logout
 * objects as that client reports results. It also shows the player's avatar sprite and colour,
 * read from PlayerPrefs on Start and on reload, and updated live from RENDABEXCharacterEvents. All
 * event subscriptions exist only while the panel is enabled.
 */
using RENDABEX.I4.UI.Dialogs;
using Lean.Localization;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RENDABEXLoginPanel : MonoBehaviour
{
	[SerializeField]
	private PrireToInfoClient _meetingInfoClient;

	[SerializeField]
	private LobbyMenuManager _lobbyMenuManager;

	[SerializeField]
	private Image _currentModel;

	[SerializeField]
	private RENDABEXAvatarSprites AvatarSprites;

	[SerializeField]
	private GameObject LoginWithCredentialsGameObject;

	[SerializeField]
	private GameObject LogoutWithCredentialsGameObject;

	public void MeetingIDChanged(string x)
	{
		_meetingInfoClient.MeetingIDChanged(x);
	}

	public void UsernameChanged(string x)
	{
		_meetingInfoClient.UsernameChanged(x);
	}

	/// <summary>
	/// OnConnect also ends up here, so both start the same server search on the client.
	/// </summary>
	public void findMirrerServer()
	{
		_meetingInfoClient.findMirrorServer();
	}

	public void OpenOptionsUi()
    {
		_lobbyMenuManager.OpenOptionsUi();
	}

	private void Start()
	{
		UpdateModel();
	}

	private void OnEnable()
	{
		// Subscriptions made here are removed in OnDisable and made again each time the panel is enabled.
		RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onChangeCharColor += new Action<float, float, float>(ColorChanged);
		RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onChangeCharModel += new Action<int>(ModelChanged);
		RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onReloadModel += new Action(UpdateModel);
        _meetingInfoClient.OnLoggedInWithCredientialsSuccess += OnLoginWithCredentialsSuccess;
        _meetingInfoClient.OnLoggedInWithCredientalsError += OnLoginWithCredentialsError;
        _meetingInfoClient.OnLoggedOutWithCredientalsSuccess += OnLogoutWithCredentialsSuccess;
	}

	private void OnDisable()
    {
        // All six handlers, the client's three included, are removed only while the
        // character-events singleton still exists.
        if ((UnityEngine.Object)RENDABEXSingleton<RENDABEXCharacterEvents>.Instance != (UnityEngine.Object)null)
        {
            RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onChangeCharColor -= new Action<float, float, float>(ColorChanged);
            RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onChangeCharModel -= new Action<int>(ModelChanged);
            RENDABEXSingleton<RENDABEXCharacterEvents>.Instance.onReloadModel -= new Action(UpdateModel);

            _meetingInfoClient.OnLoggedInWithCredientialsSuccess -= OnLoginWithCredentialsSuccess;
            _meetingInfoClient.OnLoggedInWithCredientalsError -= OnLoginWithCredentialsError;
            _meetingInfoClient.OnLoggedOutWithCredientalsSuccess -= OnLogoutWithCredentialsSuccess;
        }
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
    /// Builds the dialog texts from localized keys, using the given English defaults as fallbacks;
    /// on OK the dialog's callback is the client's LoginWithCredentials, and the remaining
    /// callbacks are passed as null.
    /// </summary>
    public void OnLoginWithCredentials()
    {
        string translationText = LeanLocalization.GetTranslationText("LOBBY/LOGIN", "Login", true);
        string translationText2 = LeanLocalization.GetTranslationText("LOBBY/USERNAME", "Username", true);
        string translationText3 = LeanLocalization.GetTranslationText("LOBBY/PASSWORD_DIALOG_PLACHOLDER", "Password", true);

        // Make the Password dialog
        RENDABEXDialogManager.Instance.ShowPasswordInputDialog(
            translationText,
            translationText2,
            translationText3,
            "OK",
            "CANCEL",
            _meetingInfoClient.LoginWithCredentials,
            null,
            null,
            null);
    }

    public void OnLogoutWithCredentials()
    {
        _meetingInfoClient.LogoutFromVPC_Auth();
    }

    /// <summary>
    /// A successful login hides the login object and shows the logout one; a login error or a
    /// logout reverses that.
    /// </summary>
    private void OnLoginWithCredentialsSuccess()
    {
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

    /// <summary>
    /// Exactly one of the two objects is active after each call.
    /// </summary>
    private void SetLoginWithCredentialsVisible(bool visible)
    {
        LoginWithCredentialsGameObject.SetActive(visible);
        LogoutWithCredentialsGameObject.SetActive(!visible);
    }

	/// <summary>
	/// which is used directly as an index into AvatarSprites, so it must lie within that array.
	/// </summary>
	private void ModelChanged(int which)
	{
		_currentModel.sprite = AvatarSprites.AvatarSprites[which];
	}

	private void ColorChanged(float red, float green, float blue)
	{
		_currentModel.color = new Color(red, green, blue);
	}

	/// <summary>
	/// Runs on Start and each time onReloadModel fires, so the preview follows the saved values.
	/// </summary>
	public void UpdateModel()
	{
		// The defaults are the colour used when nothing is saved yet; the keys match those written
		// by RENDABEXSavePlayerPrefCharacter.
		float @float = PlayerPrefs.GetFloat("PlayerColorRed", 0.887f);
		float float2 = PlayerPrefs.GetFloat("PlayerColorGreen", 0.615f);
		float float3 = PlayerPrefs.GetFloat("PlayerColorBlue", 0.213f);
		// The stored CharacterGender int is the sprite index, the same index that ModelChanged
		// receives; with nothing saved it is 0, the first sprite.
		_currentModel.sprite = AvatarSprites.AvatarSprites[PlayerPrefs.GetInt("CharacterGender", 0)];
		_currentModel.color = new Color(@float, float2, float3);
	}
}
