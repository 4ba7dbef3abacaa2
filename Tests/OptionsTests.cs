/*
 * Tests of the options menu, opened either from the lobby or from a meeting joined through the
 * service and server child processes that MeetingTest starts. Each test reaches menu entries by
 * their transform path, sets a toggle, dropdown, slider or field as a user would, runs engine
 * frames where the effect is deferred, and then asserts on PlayerPrefs, engine settings, the
 * player or static events. Lobby tests need StartLobby before OpenFromLobby; meeting tests need
 * JoinDemo before OpenInMeeting. Static events, platform flags, microphone lists and quality or
 * screen settings outlive a test, so tests that change them restore them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Lean.Localization;
using Mirror;
using Mumble;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.UI.Lobby;
using RENDABEX.i4MEETING.VR.Common;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The options menu in the lobby and in a meeting: its panels, the settings they save and
    /// apply, the controls, the service host, and the cursor and focus handling around it.
    /// </summary>
    public class OptionsTests : MeetingTest
    {
        /// <summary>
        /// The same meeting as the base class's DemoMeeting: meeting DEMO on server S1, which is
        /// the ID StartMeetingServer waits for in the service's server list.
        /// </summary>
        private const string Demo = "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }";

        #region Helpers

        /// <summary>
        /// Starts only the client's lobby, with no service or server process, unlike JoinAsClient,
        /// which also resets the network error and joins a meeting.
        /// </summary>
        private static void StartLobby()
        {
            // The client reads the service host from this key at start, so it must be set before
            // StartClient.
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            // A tenth of a second lets the lobby's start-up code run before tests look for its
            // objects.
            EngineLoop.RunFor(0.1f);
        }

        /// <summary>
        /// Opens the menu through the login panel's own opener, as the lobby's button does.
        /// </summary>
        private static RENDABEXManueCanvas OpenFromLobby()
        {
            Object.FindObjectOfType<RENDABEXLoginPanel>().OpenOptionsUi();
            // The canvas is looked up only after a frame, and the first one found is returned, so
            // callers close any earlier menu first.
            EngineLoop.RunFrame();
            return Object.FindObjectOfType<RENDABEXManueCanvas>();
        }

        /// <summary>
        /// In a meeting the menu is made from the meeting's template, as its opener does (the
        /// opener is the in-meeting UI's: RENDABEXUiEvents.OnOpenMenu).
        /// </summary>
        private static RENDABEXManueCanvas OpenInMeeting()
        {
            // The template is a prefab, so each call creates a fresh menu; the frame lets its
            // start-up code run.
            Object.Instantiate(Scenes.MeetingOptionsMenu);
            EngineLoop.RunFrame();
            return Object.FindObjectOfType<RENDABEXManueCanvas>();
        }

        /// <summary>
        /// Like the base class's JoinMeeting, but the service is told to report version 4.2.1,
        /// which the version-text asserts expect.
        /// </summary>
        private void JoinDemo()
        {
            // The empty argument leaves the server with its default arguments.
            StartMeetingServer(Demo, "", "--service-version 4.2.1");
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
        }

        /// <summary>
        /// Transform.Find gives null for a wrong path, so a renamed entry fails here with a null
        /// reference rather than at an assert.
        /// </summary>
        private static GameObject Part(Component menu, string path) => menu.transform.Find(path).gameObject;

        /// <summary>
        /// Throws the same way for a wrong path; gives null if the object lacks the component.
        /// </summary>
        private static T Part<T>(Component menu, string path) => Part(menu, path).GetComponent<T>();

        /// <summary>
        /// Invokes the listeners directly, so it clicks even a button that is not interactable.
        /// </summary>
        private static void Click(Component menu, string path) => Part<Button>(menu, path).onClick.Invoke();

        /// <summary>
        /// Resume closes the menu; the frame lets the closing take effect before callers check
        /// MenuIsShown or open another menu.
        /// </summary>
        private static void Close(Component menu)
        {
            Click(menu, "Buttons/ResumeButton");
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Setting isOn fires the toggle's listeners at once, which show the tab's panel; a tab
        /// already on fires nothing.
        /// </summary>
        private static void ShowTab(Component menu, string tab) => Part<Toggle>(menu, "Tabs/" + tab).isOn = true;

        /// <summary>
        /// Option texts in list order, for comparing whole lists with arrays.
        /// </summary>
        private static string[] Options(TMP_Dropdown dropdown) => dropdown.options.Select(o => o.text).ToArray();

        /// <summary>
        /// Whether player 0's input rules tagged UI are on; the menu and dialogs turn them on while
        /// the cursor is free.
        /// </summary>
        private static bool UiRulesOn => ReInput.players.GetPlayer(0).controllers.maps.mapEnabler.ruleSets.Find(r => r.tag == "UI").enabled;

        #endregion

        #region In the lobby

        [Fact]
        public void Lobby_OpensTheMenuWithoutTheMeetingEntries_ResumeShowsTheLobbyAgain_ExitQuits()
        {
            StartLobby();
            var lobby = GameObject.Find("LobbyCanvas").GetComponent<Canvas>();

            // Opening the menu hides the lobby canvas, which Close must bring back.
            RENDABEXManueCanvas menu = OpenFromLobby();
            Assert.True(RENDABEXManueCanvas.MenuIsShown);
            Assert.False(lobby.enabled);
            Assert.True(Part(menu, "AvatarPanel").activeSelf);
            // Entries that belong only to a meeting or to a phone stay inactive in the lobby on
            // the default platform.
            foreach (string entry in new[] { "Buttons/LogoutButton", "Buttons/ContentReportButton", "Buttons/HelpButton", "AvatarPanel/PlayerName",
                "AvatarPanel/Laufgeschwindigkeit", "AvatarPanel/Sprunghoehe", "ExtrasPanel/MiniMap" })
            {
                Assert.False(Part(menu, entry).activeSelf, entry);
            }
            // The Controls tab is offered in the lobby.
            Assert.True(Part(menu, "Tabs/ControlsTab").activeSelf);

            Close(menu);
            Assert.False(RENDABEXManueCanvas.MenuIsShown);
            Assert.True(lobby.enabled);

            // A freshly opened menu's Exit button requests the application to quit.
            Click(OpenFromLobby(), "Buttons/ExitButton");
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void Help_OnAPhone_OpensOneHelpScreenWithThePhoneLayout_ClosingItKeepsTheMenu()
        {
            // The help button is shown on a phone platform, which must be set before the lobby
            // starts.
            Application.platform = RuntimePlatform.Android;
            StartLobby();
            RENDABEXManueCanvas menu = OpenFromLobby();
            Assert.True(Part(menu, "Buttons/HelpButton").activeSelf);

            // Clicked twice to check that a second click does not open a second help screen;
            // Assert.Single below requires exactly one.
            Click(menu, "Buttons/HelpButton");
            Click(menu, "Buttons/HelpButton");
            EngineLoop.RunFrame();
            RENDABEXHelpScreenLanguage help = Assert.Single(Object.FindObjectsOfType<RENDABEXHelpScreenLanguage>());
            // The phone platform chooses the mobile layout, instantiated under Layouts.
            Assert.NotNull(help.transform.Find("Layouts/MobileLayout(Clone)"));

            // Closing the help screen removes it but leaves the menu shown.
            help.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrame();
            Assert.Empty(Object.FindObjectsOfType<RENDABEXHelpScreenLanguage>());
            Assert.True(RENDABEXManueCanvas.MenuIsShown);
        }

        [Fact]
        public void Language_ChosenInTheSettings_RelabelsTheTabsAndTheQualityAndShadowLists()
        {
            // Only the phrases the asserts check are given German text.
            LeanLocalization.AddPhrase("MENU/SETTINGS", "German", "Einstellungen");
            LeanLocalization.AddPhrase("SCREEN/QUALITY/HIGH", "German", "Hoch");
            LeanLocalization.AddPhrase("SCREEN/SHADOWS/SOFT", "German", "Weich");
            StartLobby();
            RENDABEXManueCanvas menu = OpenFromLobby();
            ShowTab(menu, "SettingsTab");
            EngineLoop.RunFrame();
            // The selected tab's label turns black while the others stay white.
            Assert.Equal((Color.black, Color.white), (Part<TMP_Text>(menu, "Tabs/SettingsTab/Label").color, Part<TMP_Text>(menu, "Tabs/AvatarTab/Label").color));
            var language = Part<TMP_Dropdown>(menu, "SettingsPanel/Language/LanguageDropdown");
            // English first and German second, so index 1 below picks German.
            Assert.Equal(new[] { "English", "German" }, Options(language));
            Assert.Contains("High", Options(Part<TMP_Dropdown>(menu, "SettingsPanel/Grafikqualitaet/QualityDropdown")));

            // Changing the dropdown value fires its listener; the frame lets the localized labels
            // refresh.
            language.value = 1;
            EngineLoop.RunFrame();
            Assert.Equal("German", LeanLocalization.CurrentLanguage);
            // The tab label and the entries of both graphics lists are relabelled from the added
            // phrases.
            Assert.Equal("Einstellungen", Part<TMP_Text>(menu, "Tabs/SettingsTab/Label").text);
            Assert.Contains("Hoch", Options(Part<TMP_Dropdown>(menu, "SettingsPanel/Grafikqualitaet/QualityDropdown")));
            Assert.Contains("Weich", Options(Part<TMP_Dropdown>(menu, "SettingsPanel/Grafikqualitaet/ShadowDropdown")));
        }

        [Fact]
        public void Graphics_QualityShadowsResolutionAndFullScreen_AreAppliedSaved_AndRestoredAtTheNextStart()
        {
            // Starts at quality level 5 and full-screen 1920 x 1080, so later values can only come
            // from the menu or from saved settings.
            QualitySettings.SetQualityLevel(5);
            Screen.SetResolution(1920, 1080, true);
            // Counts OnQualitySettingsChanged; the handler is removed in finally because the event
            // is static and would outlive this test.
            int qualityChanged = 0;
            Action onQuality = () => qualityChanged++;
            RENDABEXSettingsEvents.OnQualitySettingsChanged += onQuality;
            try
            {
                StartLobby();
                RENDABEXManueCanvas menu = OpenFromLobby();
                ShowTab(menu, "SettingsTab");
                var quality = Part<TMP_Dropdown>(menu, "SettingsPanel/Grafikqualitaet/QualityDropdown");
                var shadows = Part<TMP_Dropdown>(menu, "SettingsPanel/Grafikqualitaet/ShadowDropdown");
                var resolution = Part<TMP_Dropdown>(menu, "SettingsPanel/ResolutionSetting/ResolutionDropdown");
                // The quality dropdown shows the current level on opening.
                Assert.Equal(5, quality.value);
                // Index 1 in this list is 1280 x 720, which the steps below choose.
                Assert.Equal(new[] { "800 x 600", "1280 x 720", "1920 x 1080" }, Options(resolution));

                // Applied at once with no frame run, and the event fires exactly once.
                quality.value = 2;
                Assert.Equal(2, QualitySettings.GetQualityLevel());
                Assert.Equal(1, qualityChanged);
                // The dropdown index equals the LightShadows value, so Hard is index 1; it sets
                // both the directional light and the quality settings' shadows.
                shadows.value = (int)LightShadows.Hard;
                Assert.Equal(LightShadows.Hard, GameObject.FindGameObjectWithTag("DirectionalLight").GetComponent<Light>().shadows);
                Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
                // Changing the resolution keeps full screen.
                resolution.value = 1;
                Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
                // Turning full screen off also disables the resolution list.
                Part<Toggle>(menu, "SettingsPanel/FullscreenToggle").isOn = false;
                Assert.False(Screen.fullScreen);
                Assert.False(resolution.interactable);
                Close(menu);

                // The next start, full screen again at the display's size.
                EngineLoop.UnloadScene(true);
                // The same start values as before; everything asserted after StartLobby must come
                // from what the menu saved.
                QualitySettings.SetQualityLevel(5);
                Screen.SetResolution(1920, 1080, true);
                StartLobby();
                Assert.Equal(LightShadows.Hard, GameObject.FindGameObjectWithTag("DirectionalLight").GetComponent<Light>().shadows);
                // The saved quality, resolution and windowed mode are applied by the lobby alone,
                // before the menu opens.
                Assert.Equal((1280, 720, false, 2), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel()));
                menu = OpenFromLobby();
                ShowTab(menu, "SettingsTab");
                Assert.Equal(2, Part<TMP_Dropdown>(menu, "SettingsPanel/Grafikqualitaet/QualityDropdown").value);
                Assert.Equal(2, QualitySettings.GetQualityLevel());
                // The reopened dropdowns show the saved values; shadow index 1 is Hard, as above.
                Assert.Equal(1, Part<TMP_Dropdown>(menu, "SettingsPanel/Grafikqualitaet/ShadowDropdown").value);
                Assert.Equal(1, Part<TMP_Dropdown>(menu, "SettingsPanel/ResolutionSetting/ResolutionDropdown").value);
            }
            finally
            {
                // Restores the static event and the engine settings whether or not the asserts
                // passed, so other tests start the same way.
                RENDABEXSettingsEvents.OnQualitySettingsChanged -= onQuality;
                QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
                QualitySettings.shadows = ShadowQuality.All;
                Screen.SetResolution(1920, 1080, true);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Audio_PanelSetsTheVoiceManagersMicrophoneAndVolumes_DebugBlockOnlyInDevelopment(bool development)
        {
            // Two devices, with Headset saved as the choice, so it should be index 0.
            Microphone.devices = new[] { "Headset", "Webcam" };
            PlayerPrefs.SetString("RENDABEXAudioInputDevice", "Headset");
            try
            {
                StartLobby();
                // Set before the menu opens, since the Audio panel's Debug block is checked
                // against it below.
                RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion = development;
                RENDABEXManueCanvas menu = OpenFromLobby();
                // Without a voice manager in the scene the Audio tab is not offered.
                Assert.False(Part(menu, "Tabs/AudioTab").activeSelf);
                Close(menu);

                // The voice manager as the player's voice prefab brings it (no voice server here).
                var voiceObject = new GameObject("VoiceManager") { tag = "RENDABEXVoiceManager" };
                // The manager is tagged RENDABEXVoiceManager and given a MumbleUser child with a
                // microphone, which the Audio panel is expected to find.
                var voice = voiceObject.AddComponent<RENDABEXVoiceManager>();
                var user = Scenes.Child(voiceObject.transform, "MumbleUser").AddComponent<MumbleUser>();
                user.MyMumbleMic = user.gameObject.AddComponent<MumbleMicrophone>();
                // One frame for their start-up code before the menu looks for them.
                EngineLoop.RunFrame();

                menu = OpenFromLobby();
                ShowTab(menu, "AudioTab");
                var devices = Part<TMP_Dropdown>(menu, "AudioPanel/InputDeviceDropdown");
                Assert.Equal(new[] { "Headset", "Webcam" }, Options(devices));
                // The saved device is preselected.
                Assert.Equal(0, devices.value);
                // Choosing the second device saves its name and points a microphone on the user at
                // device index 1; Contains allows the user to have more than one microphone.
                devices.value = 1;
                Assert.Equal("Webcam", PlayerPrefs.GetString("RENDABEXAudioInputDevice"));
                Assert.Contains(user.GetComponents<MumbleMicrophone>(), m => m.MicNumberToUse == 1);

                // The input slider drives the manager's mic volume; the output slider drives both
                // the manager's volume for others and the user's player volume.
                Part<Slider>(menu, "AudioPanel/InputVolumeSlider").value = 0.4f;
                Part<Slider>(menu, "AudioPanel/OutputVolumeSlider").value = 0.3f;
                Assert.Equal(0.4f, voice.micVolume);
                Assert.Equal(0.3f, voice.otherPlayerVolume);
                Assert.Equal(0.3f, user.playerVolume);
                // The Debug block is shown exactly when the development flag is set, which the two
                // theory cases check both ways.
                Assert.Equal(development, Part(menu, "AudioPanel/Debug").activeSelf);
            }
            finally
            {
                // Leaves no microphones behind for later tests.
                Microphone.devices = new string[0];
            }
        }

        [Fact]
        public void ServiceHost_IsTestedAndSaved_RedOrGreen_WithTheVersions_FactoryResetAsksFirst()
        {
            Service = ChildProcess.StartService(Path.Combine(DataRoot, "service"), "--quiet --service-version 4.2.1");
            StartLobby();
            RENDABEXManueCanvas menu = OpenFromLobby();
            ShowTab(menu, "ServiceTab");
            var host = Part<TMP_InputField>(menu, "ServicePanel/ServerChangeRow/ServiceInput");
            var save = Part<Button>(menu, "ServicePanel/ServerChangeRow/SaveButton");
            var indicator = Part<Image>(menu, "ServicePanel/ServerChangeRow/Indicator");
            Assert.Equal("127.0.0.1", host.text);
            // Yellow while the host is being tested, with Save disabled until an answer comes.
            Assert.Equal(Color.yellow, indicator.color);
            Assert.False(save.interactable);

            // Green once the service answers, and Save becomes usable.
            Assert.True(EngineLoop.RunUntil(() => indicator.color == Color.green, 10));
            Assert.True(save.interactable);
            // Only the start is checked; in the lobby no server version is known.
            Assert.StartsWith("Client version: 1.0.0 - Service version: 4.2.1 - ", Part<TMP_Text>(menu, "ServicePanel/VersionText").text);

            // The test expects no answer from this host: the indicator turns red and an OK dialog
            // appears, yet the host is saved.
            host.text = "127.0.0.2";
            save.onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => indicator.color == Color.red, 10));
            Assert.NotNull(Object.FindObjectOfType<RENDABEXOkDialog>());
            Assert.Equal("127.0.0.2", PlayerPrefs.GetString("VPCServiceURL"));

            // A marker key, to see whether the factory reset clears saved settings.
            PlayerPrefs.SetInt("CharacterGender", 1);
            Click(menu, "ServicePanel/FactoryResetButton");
            RENDABEXOkCancelDialog ask = Object.FindObjectOfType<RENDABEXOkCancelDialog>();
            RENDABEX.I4.UI.Style.RENDABEXStyle style = ask.GetComponent<RENDABEX.I4.UI.Dialogs.Style.RENDABEXDialogStyleRuntimeHandler>().Style;
            // The confirm dialog takes its colours from its style: background Dark, OK button
            // MiddleLight, title Light.
            Assert.Equal((style.Dark, style.MiddleLight, style.Light), (ask.BackgroundImage.color, ask.OKButton.colors.normalColor, ask.Title.color));
            // Cancelling keeps every setting.
            ask.CancelButton.onClick.Invoke();
            EngineLoop.RunFrame();
            Assert.Equal(1, PlayerPrefs.GetInt("CharacterGender"));

            Click(menu, "ServicePanel/FactoryResetButton");
            // The second click opens a new dialog; excluding the cancelled one picks it.
            Object.FindObjectsOfType<RENDABEXOkCancelDialog>().Single(d => d != ask).OKButton.onClick.Invoke();
            // Confirming deletes the saved settings and puts the default host back into both
            // PlayerPrefs and the field.
            Assert.False(PlayerPrefs.HasKey("CharacterGender"));
            Assert.Equal("vpc-service.example", PlayerPrefs.GetString("VPCServiceURL"));
            Assert.Equal("vpc-service.example", host.text);
        }

        [Fact]
        public void EyeHeightField_IsCheckedAsTyped_SavedUnderItsKey_AndShownAgain()
        {
            StartLobby();
            RENDABEXManueCanvas menu = OpenFromLobby();
            var field = Part<TMP_InputField>(menu, "AvatarPanel/AugenHoehe/HeightInput");
            // The default eye height is shown with two decimals.
            Assert.Equal("1.70", field.text);

            // Text set without events puts the caret after 1, so typing ,85 gives 1,85; the field
            // shows 1.85 and saves 1.85 under PlayerHight.
            field.SetTextWithoutNotify("1");
            field.caretPosition = 1;
            field.TypeText(",85");
            Assert.Equal("1.85", field.text);
            Assert.Equal(1.85f, PlayerPrefs.GetFloat("PlayerHight"), 3);
            // Typing 3 at the start would make 31.85, which the field rejects, keeping 1.85.
            field.caretPosition = 0;
            field.TypeText("3");
            Assert.Equal("1.85", field.text);

            // Assigning 2.5 as a whole value is rejected too: the field falls back to 1.70 and
            // saves 1.7.
            field.text = "2.5";
            Assert.Equal("1.70", field.text);
            Assert.Equal(1.7f, PlayerPrefs.GetFloat("PlayerHight"), 3);
            // The component's step method, called directly; the test expects 2.10 shown and saved.
            field.GetComponent<RENDABEXHightInputTMPro>().upHight(0.5f);
            Assert.Equal("2.10", field.text);
            Assert.Equal(2.1f, PlayerPrefs.GetFloat("PlayerHight"), 3);

            Close(menu);
            // A reopened menu shows the saved height.
            Assert.Equal("2.10", Part<TMP_InputField>(OpenFromLobby(), "AvatarPanel/AugenHoehe/HeightInput").text);
        }

        [Fact]
        public void Controls_ARebindAndTheMouseSensitivity_AreSavedAndLoadedAtTheNextStart()
        {
            StartLobby();
            // Counts OnUpdateHowTo, which a rebind should raise; removed in finally because the
            // event is static.
            int tutorialUpdates = 0;
            Action onUpdate = () => tutorialUpdates++;
            RENDABEXUiEvents.OnUpdateHowTo += onUpdate;
            try
            {
                RENDABEXManueCanvas menu = OpenFromLobby();
                ShowTab(menu, "ControlsTab");
                // The rows the panel made when the menu opened go at the end of the frame.
                EngineLoop.RunFrame();
                Transform rows = menu.transform.Find("ControlsPanel/Rows");
                // The Jump row starts bound to Space.
                RENDABEXButtonRow jump = rows.GetComponentsInChildren<RENDABEXButtonRow>().Single(r => r.ActionName.text == "Jump");
                Assert.Equal("Space", jump.ActionSetText.text);

                // Clicking the row starts listening for a key; the 0.2 seconds let that begin
                // before the key is pressed.
                jump.ActionSetButton.onClick.Invoke();
                EngineLoop.RunFor(0.2f);
                // Presses J on the keyboard controller; the row must show J within 2 seconds, and
                // the key is released afterwards.
                ReInput.controllers.Keyboard.SetButtonElement((int)KeyCode.J, "J", true);
                Assert.True(EngineLoop.RunUntil(() => jump.ActionSetText.text == "J", 2));
                ReInput.controllers.Keyboard.SetButtonElement((int)KeyCode.J, "J", false);
                // One rebind raises OnUpdateHowTo exactly once.
                Assert.Equal(1, tutorialUpdates);

                // The panel has a single axis row, the mouse sensitivity.
                RENDABEXAxisRow mouse = Assert.Single(rows.GetComponentsInChildren<RENDABEXAxisRow>());
                Assert.Equal("Mouse sensitivity", mouse.ActionName.text);
                mouse.SensitivitySlider.value = 2f;
                // The slider sets the XY sensitivity of input behaviour 0 of player 0 at once.
                Assert.Equal(2f, ReInput.mapping.GetInputBehavior(0, 0).mouseXYAxisSensitivity);
                Close(menu);

                // Unloading the scene and resetting the input system drops the in-memory mapping,
                // so after StartLobby J and 2 must come from saved data.
                EngineLoop.UnloadScene(true);
                ReInput.Reset();
                StartLobby();
                // The saved binding is what the key names for JUMP now show.
                Assert.Equal("J", RENDABEXKeyLocalisation.GetButtonLocalisationFromAction("JUMP", "English"));
                Assert.Equal(2f, ReInput.mapping.GetInputBehavior(0, 0).mouseXYAxisSensitivity);
            }
            finally
            {
                RENDABEXUiEvents.OnUpdateHowTo -= onUpdate;
            }
        }

        [Theory]
        [InlineData("Left Shift + Space", "German", "Umschalt Links + Leertaste")]
        [InlineData("Space", "deutsch", "Leertaste")]
        [InlineData("Q", "German", "Q")]
        [InlineData("Left Shift + Space", "English", "Left Shift + Space")]
        public void KeyNames_AreTranslatedPartByPart(string key, string language, string shown)
        {
            // Compound names are split at +, each part translated and joined again; the word
            // deutsch selects German as well; a key with no translation, such as Q, and English
            // text stay unchanged.
            Assert.Equal(shown, RENDABEXKeyLocalisation.TranslateKeyboardNames(key, language));
        }

        [Fact]
        public void Tab_InTheLobby_MovesFromTheMeetingIDToTheName()
        {
            StartLobby();
            var meetingID = GameObject.Find("MeetingIDInput");
            var name = GameObject.Find("UsernameInput").GetComponent<TMP_InputField>();
            // Starts with the meeting ID field selected, as when the user types there.
            EventSystem.current.SetSelectedGameObject(meetingID);
            try
            {
                // Holding Tab for one frame moves the selection to the name field and focuses it
                // for typing.
                UnityEngine.Input.SetKey(KeyCode.Tab, true);
                EngineLoop.RunFrame();
                Assert.Same(name.gameObject, EventSystem.current.currentSelectedGameObject);
                Assert.True(name.isFocused);
            }
            finally
            {
                // Releases the held Tab so later tests do not see it.
                UnityEngine.Input.ResetInputAxes();
            }
        }

        #endregion

        #region In a meeting

        [Fact]
        public void Meeting_TheMenuFreesTheCursorUntilTheLastDialogCloses_ShowsTheVersions_LogoutLeaves()
        {
            // After the join and one frame the cursor is locked for game input.
            JoinDemo();
            EngineLoop.RunFrame();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            // The service version reaches the client later than the join, so it is waited for.
            Assert.True(EngineLoop.RunUntil(() => VersionManager.Instance.VPCServiceVersion == "4.2.1", 10));

            RENDABEXManueCanvas menu = OpenInMeeting();
            // Logout is offered in a meeting, unlike in the lobby.
            Assert.True(Part(menu, "Buttons/LogoutButton").activeSelf);
            // The menu frees and shows the cursor and turns the UI input rules on.
            Assert.Equal((CursorLockMode.None, true, true), (Cursor.lockState, Cursor.visible, UiRulesOn));
            ShowTab(menu, "ServiceTab");
            // In a meeting the version line also names the server's version.
            Assert.Equal("Client version: 1.0.0 - Service version: 4.2.1 - Server version: " + VersionManager.Instance.MirrorServerVersion,
                Part<TMP_Text>(menu, "ServicePanel/VersionText").text);

            // The radial menu opens over it; the main-menu button closes the menu, the cursor stays free.
            RENDABEXCursorManager.Instance.ShowRadialMenu();
            // MAINMENU pressed for one frame and released closes the menu while the radial menu
            // stays open.
            Rewired.Player input = ReInput.players.GetPlayer(0);
            input.SetButton("MAINMENU", true);
            EngineLoop.RunFrame();
            input.SetButton("MAINMENU", false);
            EngineLoop.RunFrame();
            Assert.False(RENDABEXManueCanvas.MenuIsShown);
            // The cursor stays free because the radial menu is still shown.
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            RENDABEXCursorManager.Instance.HideRadialMenu();
            // With the last dialog hidden the cursor is locked and hidden again and the UI rules
            // go off.
            Assert.Equal((CursorLockMode.Locked, false, false), (Cursor.lockState, Cursor.visible, UiRulesOn));

            // Logging out disconnects and returns to the lobby, which may take several frames.
            Click(OpenInMeeting(), "Buttons/LogoutButton");
            Assert.True(EngineLoop.RunUntil(() => !NetworkClient.isConnected && GameObject.Find("LobbyCanvas") != null, 10));
        }

        /// <summary>
        /// The index of the active character model, or -1 if none is active.
        /// </summary>
        private static int ShownModel(RENDABEXPlayerController player)
            => Array.FindIndex(player.GetComponent<RENDABEXChangeMyCharacter>().CharmodelGet(), m => m.activeSelf);

        [Fact]
        public void Meeting_AvatarNameModelColourAndMovement_AreAppliedAtStartAndFromTheMenu_SavedAndSyncedByTheServer()
        {
            // Settings saved before the join, which the player should pick up at start.
            PlayerPrefs.SetInt("CharacterGender", 1);
            PlayerPrefs.SetFloat("PlayerColorRed", 0.2f);
            PlayerPrefs.SetFloat("PlayerColorGreen", 0.4f);
            PlayerPrefs.SetFloat("PlayerColorBlue", 0.8f);
            PlayerPrefs.SetFloat("MoveSpeed", 2f);
            JoinDemo();
            var player = Manager.localPlayer.GetComponent<RENDABEXPlayerController>();
            // With MoveSpeed saved as 2 the player walks at speed 3.
            Assert.Equal(3f, player.PlayerSpeed);
            // Model and colour reach the player through the server, so they are waited for.
            Assert.True(EngineLoop.RunUntil(() => ShownModel(player) == 1 && player.PlayerSkinColor.b == 0.8f, 10));

            RENDABEXManueCanvas menu = OpenInMeeting();
            var name = Part<TMP_InputField>(menu, "AvatarPanel/PlayerName/NameInput");
            // The name is set while the field is active and committed when it is deactivated, as
            // typing and leaving the field would.
            name.ActivateInputField();
            name.text = "Robert";
            name.DeactivateInputField();
            // Model 0 and colour 3 are chosen; the model previews are tinted with the chosen
            // colour, checked on Model1.
            Part<Toggle>(menu, "AvatarPanel/Models/Model0").isOn = true;
            Click(menu, "AvatarPanel/Colors/Color3");
            Assert.Equal(new Color(0.8f, 0.2f, 0.2f), Part<Image>(menu, "AvatarPanel/Models/Model1/Image").color);
            Part<Slider>(menu, "AvatarPanel/Laufgeschwindigkeit/SpeedSlider").value = 6f;
            Part<Slider>(menu, "AvatarPanel/Sprunghoehe/JumpSlider").value = 4f;
            // Each step moves the eye height by 0.1 from 1.70: three up and one down give 1.70 +
            // 0.3 - 0.1 = 1.90.
            foreach (string button in new[] { "UpButton", "UpButton", "UpButton", "DownButton" })
            {
                Click(menu, "AvatarPanel/AugenHoehe/" + button);
            }

            // Speed changes locally and at once: the slider's 6 gives 18.
            Assert.Equal(18f, player.PlayerSpeed);
            Assert.True(EngineLoop.RunUntil(() => player.PlayerName == "Robert" && ShownModel(player) == 0 && player.PlayerSkinColor.r == 0.8f, 10));
            // All choices are saved; the height is rounded to 3 places because it is stored as a
            // float.
            Assert.Equal(("Robert", 0, 0.8f, 6f, 4, 1.9f), (PlayerPrefs.GetString("PlayerName"), PlayerPrefs.GetInt("CharacterGender"),
                PlayerPrefs.GetFloat("PlayerColorRed"), PlayerPrefs.GetFloat("MoveSpeed"), PlayerPrefs.GetInt("JumpStrength"), (float)Math.Round(PlayerPrefs.GetFloat("PlayerHight"), 3)));

            Close(menu);
            // The head sits at the chosen eye height.
            Assert.Equal(1.9f, player.GetHeadTransform().localPosition.y, 3);
            // Standing on the floor it jumps, lands, and jumps again.
            Assert.Equal(0f, player.transform.position.y, 3);
            // One frame of JUMP with strength 4 gives the take-off speed sqrt(2 · 4 · 9.81) ≈
            // 8.86, less one frame of gravity, as asserted.
            ReInput.players.GetPlayer(0).SetButton("JUMP", true);
            EngineLoop.RunFrame();
            ReInput.players.GetPlayer(0).SetButton("JUMP", false);
            Assert.Equal(Mathf.Sqrt(4f * 2f * 9.81f) - 9.81f * Time.deltaTime, player.velocity.y, 3);
            // It must land back on the floor at height 0.
            Assert.True(EngineLoop.RunUntil(() => player.PlayerIsGrounded, 5));
            Assert.Equal(0f, player.transform.position.y, 3);
            // Held for 0.2 seconds, the second jump rises above 1 m, so landing allows another
            // jump.
            ReInput.players.GetPlayer(0).SetButton("JUMP", true);
            EngineLoop.RunFor(0.2f);
            ReInput.players.GetPlayer(0).SetButton("JUMP", false);
            Assert.True(player.transform.position.y > 1f);
        }

        [Fact]
        public void Meeting_TheViewTurnsWhileGameInputIsOn_TheTalkKeyIsBound_AHiddenControlsTabFollowsTheLanguage()
        {
            JoinDemo();
            EngineLoop.RunFrame();
            var player = Manager.localPlayer.GetComponent<RENDABEXPlayerController>();
            Transform head = player.GetHeadTransform();

            // Walking moves the view (the main camera) with the player.
            Rewired.Player input = ReInput.players.GetPlayer(0);
            // The main camera is the view that follows the player.
            Transform view = Camera.main.transform;
            Vector3 start = player.transform.position, seen = view.position;
            input.SetAxis("WALK", 1f);
            // Walks until 2 m along the player's forward direction.
            Assert.True(EngineLoop.RunUntil(() => Vector3.Dot(player.transform.position - start, player.transform.forward) >= 2f, 5));
            input.SetAxis("WALK", 0f);
            // The camera moved by the same vector, within a millimetre.
            Assert.True(Vector3.Distance(player.transform.position - start, view.position - seen) < 1e-3f);

            // The mouse turns the player and tilts the head, no further than straight up; the view with them.
            input.SetAxis("HORIZONTALVIEW", 30f);
            // Two frames of 30 sideways turn the player to 60 degrees; two frames of 50 upwards
            // would pass straight up, so the head stops there.
            input.SetAxis("VERTICALVIEW", 50f);
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            input.SetAxis("VERTICALVIEW", 0f);
            Assert.Equal(60f, player.transform.eulerAngles.y, 1);
            // Straight up is shown as 270 degrees of local x rotation.
            Assert.Equal(270f, head.localEulerAngles.x, 1);
            // The camera shares the player's right and looks straight up.
            Assert.True(Vector3.Distance(player.transform.right, view.right) < 1e-3f && Vector3.Distance(Vector3.up, view.forward) < 1e-3f);

            // With the menu open the view stays.
            RENDABEXManueCanvas menu = OpenInMeeting();
            // With the menu open, turning input no longer moves the player.
            EngineLoop.RunFrame();
            input.SetAxis("HORIZONTALVIEW", 0f);
            Assert.Equal(60f, player.transform.eulerAngles.y, 1);
            // The head rotation value settles at straight up rather than going further.
            Assert.True(EngineLoop.RunUntil(() => Mathf.Abs(player.PlayerHeadRotationEuler.x - 270f) < 0.1f, 10));

            // The tutorial shows the key that talks.
            ShowTab(menu, "ExtrasTab");
            // Turning the tutorial off and on shows it again; its Speak label names the talk key,
            // V.
            Part<Toggle>(menu, "ExtrasPanel/HowTo/HowToToggle").isOn = false;
            Part<Toggle>(menu, "ExtrasPanel/HowTo/HowToToggle").isOn = true;
            // Relies on the tutorial object's name HowTo_2_0(Clone).
            Assert.Equal("V", GameObject.Find("HowTo_2_0(Clone)").transform.Find("Speak").GetComponent<TMP_Text>().text);

            // The Controls tab, hidden while the language changes, names the keys in the new one.
            ShowTab(menu, "ControlsTab");
            // The frame lets the rows be built before they are looked up.
            EngineLoop.RunFrame();
            // Finds a row by its shown action name, which changes with the language.
            TMP_Text Key(string action) => menu.transform.Find("ControlsPanel/Rows").GetComponentsInChildren<RENDABEXButtonRow>().Single(r => r.ActionName.text == action).ActionSetText;
            Assert.Equal("Space", Key("Jump").text);
            // Switching tabs hides the Controls tab while the language changes.
            ShowTab(menu, "SettingsTab");
            EngineLoop.RunFrame();
            Part<TMP_Dropdown>(menu, "SettingsPanel/Language/LanguageDropdown").value = 1;
            EngineLoop.RunFrame();
            Assert.Equal("German", LeanLocalization.CurrentLanguage);
            ShowTab(menu, "ControlsTab");
            EngineLoop.RunFrame();
            // Back on the tab, the rows name actions and keys in German.
            Assert.Equal("Leertaste", Key("Springen").text);
        }

        [Fact]
        public void Meeting_FloorMinimapAndTutorialToggles_AndTheNoticeWhileTheWindowHasNoFocus()
        {
            // The floor is saved as off before the join.
            PlayerPrefs.SetInt("GroundToggle", 0);
            // Null until the minimap event is raised, so an event that never fires fails the
            // assert.
            bool? minimap = null;
            int tutorials = 0;
            Action<bool> onMinimap = on => minimap = on;
            Action onTutorial = () => tutorials++;
            // Both static events are unsubscribed in finally.
            RENDABEXWorldEvents.onSetMiniMapState += onMinimap;
            RENDABEXUiEvents.OnInitHowTo += onTutorial;
            try
            {
                JoinDemo();
                EngineLoop.RunFrame();
                var floor = GameObject.FindGameObjectWithTag("Floor").GetComponent<Renderer>();
                // The saved setting hides the floor renderer at start.
                Assert.False(floor.enabled);

                RENDABEXManueCanvas menu = OpenInMeeting();
                ShowTab(menu, "ExtrasTab");
                var ground = Part<Toggle>(menu, "ExtrasPanel/Floor/FloorToggle");
                Assert.False(ground.isOn);
                // The floor shows at once when toggled on.
                ground.isOn = true;
                Assert.True(floor.enabled);
                // Raises onSetMiniMapState with true.
                Part<Toggle>(menu, "ExtrasPanel/MiniMap/MiniMapToggle").isOn = true;
                Assert.True(minimap);
                var tutorial = Part<Toggle>(menu, "ExtrasPanel/HowTo/HowToToggle");
                // Off saves 0; on again raises OnInitHowTo once.
                tutorial.isOn = false;
                Assert.Equal(0, PlayerPrefs.GetInt("HowToEnabled"));
                tutorial.isOn = true;
                Assert.Equal(1, tutorials);
                // All three toggles are saved as 1.
                Assert.Equal((1, 1, 1), (PlayerPrefs.GetInt("GroundToggle"), PlayerPrefs.GetInt("MiniMapEnabled"), PlayerPrefs.GetInt("HowToEnabled")));
                Close(menu);

                // Losing window focus shows the focus-lost notice.
                Application.isFocused = false;
                EngineLoop.RunFrame();
                Assert.NotNull(GameObject.Find("FocusLostPanel(Clone)"));
                Application.isFocused = true;
                EngineLoop.RunFrame();
                // Two frames after focus returns the notice is gone and the cursor is locked and
                // hidden again.
                EngineLoop.RunFrame();
                Assert.Null(GameObject.Find("FocusLostPanel(Clone)"));
                Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
            }
            finally
            {
                // Restores focus even if an assert failed, so later tests run focused.
                Application.isFocused = true;
                RENDABEXWorldEvents.onSetMiniMapState -= onMinimap;
                RENDABEXUiEvents.OnInitHowTo -= onTutorial;
            }
        }

        #endregion
    }
}
