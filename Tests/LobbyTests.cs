using System;
using System.IO;
using System.Linq;
using Host;
using RENDABEX.I4.Deeplinking;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.FeedbackArea;
using RENDABEX.i4MEETING.MeetingInfo;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.PlayerEvents;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lobby against the meeting service: sign-in, meeting look-up, service check, the
    /// prefilled fields, the options, the reason of a disconnect, the languages and the status
    /// toasts.
    /// </summary>
    public class LobbyTests : MeetingTest
    {
        /// <summary>
        /// Stays null in tests that use the base class's meeting server instead, which is why
        /// Dispose uses ?.
        /// </summary>
        private ChildProcess service;

        private void StartLobby(string serviceArguments)
        {
            // "--quiet" comes before the test's own arguments, and the service keeps its files
            // under this test's data folder.
            service = ChildProcess.StartService(Path.Combine(DataRoot, "service"), "--quiet " + serviceArguments);
            // Set before StartClient, so the lobby that starts up finds this service address.
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            // A tenth of a second of engine time lets the lobby finish starting before the test
            // acts on it.
            EngineLoop.RunFor(0.1f);
        }

        /// <summary>
        /// With no match given, this returns the first open dialog of that type, or null when none
        /// is open. The RunUntil conditions rely on that null to wait for a dialog.
        /// </summary>
        private static T Dialog<T>(Func<T, bool> match = null) where T : RENDABEXDialogBase
            => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(d => match == null || match(d));

        private static Button LobbyButton(string name) => GameObject.Find(name).GetComponent<Button>();

        /// <summary>The lobby's sign-in button, then the dialog's fields, "remember" and OK.</summary>
        private static void SignIn(string user, string password)
        {
            // The dialog only exists after the click and one frame, so it is looked up after
            // RunFrame.
            LobbyButton("LoginButton").onClick.Invoke();
            EngineLoop.RunFrame();
            RENDABEXPasswordInputDialog dialog = Dialog<RENDABEXPasswordInputDialog>();
            dialog.UsernameInputFieldComponent.text = user;
            dialog.PasswordInputFieldComponent.text = password;
            // "Remember" is switched on, and the sign-in test relies on this to find the saved
            // username afterwards.
            dialog.RememberLoginToggle.isOn = true;
            dialog.OKButton.onClick.Invoke();
        }

        /// <summary>The meeting ID and the name typed into the lobby, then its Connect.</summary>
        private static void Connect(string meetingID, string name)
        {
            GameObject.Find("MeetingIDInput").GetComponent<TMP_InputField>().text = meetingID;
            GameObject.Find("UsernameInput").GetComponent<TMP_InputField>().text = name;
            LobbyButton("ConnectButton").onClick.Invoke();
        }

        private static RENDABEXManueCanvas OpenOptions()
        {
            LobbyButton("OptionsButton").onClick.Invoke();
            EngineLoop.RunFrame();
            // Null if the button opened no menu; callers assert on it or use it straight away.
            return UnityEngine.Object.FindObjectOfType<RENDABEXManueCanvas>();
        }

        public override void Dispose()
        {
            // The engine is reset first and the service process stopped afterwards.
            base.Dispose();
            service?.Dispose();
        }

        [Fact]
        public void SignIn_WithTheLobbyButtons_WrongThenRightPassword_SavedForTheNextStart_ThenSignOut()
        {
            // The service accepts the one name and password given after --user, separated by a
            // colon.
            StartLobby("--user alice:secret");
            GameObject login = GameObject.Find("LoginWithCredentials"), logout = GameObject.Find("LogoutWithCredentials");

            SignIn("alice", "wrong");
            // A wrong password must bring up an OK dialog titled ERROR within ten seconds of
            // engine time. It must also leave the login control shown and nothing saved.
            Assert.True(EngineLoop.RunUntil(() => Dialog<RENDABEXOkDialog>(d => d.Title.text == "ERROR") != null, 10));
            Assert.True(login.activeSelf && !logout.activeSelf);
            Assert.Equal("", PlayerPrefs.GetString("CredentialsUsername"));

            SignIn("alice", "secret");
            Assert.True(EngineLoop.RunUntil(() => logout.activeSelf && !login.activeSelf, 10));
            Assert.Equal("alice", logout.GetComponentInChildren<TMP_Text>().text);
            // The saved value is neither empty nor the plain name, so the test only checks that
            // something other than the name itself is kept.
            string saved = PlayerPrefs.GetString("CredentialsUsername");
            Assert.NotEqual("", saved);
            Assert.NotEqual("alice", saved);

            // The next start signs in again with the saved credentials; sign-out forgets them.
            EngineLoop.UnloadScene(true);
            Scenes.StartClient();
            // Unloading the scene and starting the client again acts as the next program start.
            // PlayerPrefs survive it but scene objects do not, so both controls are looked up
            // afresh.
            login = GameObject.Find("LoginWithCredentials");
            logout = GameObject.Find("LogoutWithCredentials");
            Assert.True(EngineLoop.RunUntil(() => !login.activeSelf, 10));
            Assert.Equal("alice", logout.GetComponentInChildren<TMP_Text>().text);

            LobbyButton("LogoutButton").onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => login.activeSelf && !logout.activeSelf, 10));
            // Sign-out clears the saved username as well as switching the controls back.
            Assert.Equal("", PlayerPrefs.GetString("CredentialsUsername"));
        }

        [Fact]
        public void LookUp_OfAPasswordMeeting_AsksAgainAfterAWrongPassword_ThenJoins()
        {
            // "--meeting" gives the meeting's fields: its ID, the port the join is sent to, the
            // password and the role the join receives.
            StartLobby("--meeting id=SECRET,port=7777,password=pw,role=presenter");
            // Client's own methods are called instead of typing into the lobby fields, so
            // FindMirrorServer runs the look-up directly.
            Client.MeetingIDChanged("SECRET");
            Client.UsernameChanged("Bob");
            Client.FindMirrorServer();

            // The password prompt is a text input dialog, found as soon as one exists.
            Assert.True(EngineLoop.RunUntil(() => Dialog<RENDABEXTextInputDialog>() != null, 10));
            RENDABEXTextInputDialog ask = Dialog<RENDABEXTextInputDialog>();
            ask.InputField.text = "not the password";
            ask.OKButton.onClick.Invoke();

            // The second prompt is told apart from the first by reference and by a title starting
            // with WRONG PASSWORD, since the first may still be in the scene.
            Assert.True(EngineLoop.RunUntil(() => Dialog<RENDABEXTextInputDialog>(d => d != ask && d.Title.text.StartsWith("WRONG PASSWORD")) != null, 10));
            RENDABEXTextInputDialog again = Dialog<RENDABEXTextInputDialog>(d => d != ask);
            again.InputField.text = "pw";
            again.OKButton.onClick.Invoke();

            RENDABEXNetworkManager manager = RENDABEXNetworkManager.RENDABEXSingelton;
            // The join shows when the network manager takes the meeting ID. Name, role, address
            // and port then come from the look-up: the address is the service host and the port is
            // 7777 from the meeting's arguments.
            Assert.True(EngineLoop.RunUntil(() => manager.MeetingID == "SECRET", 10));
            Assert.Equal("Bob", manager.playername);
            Assert.Equal("presenter", manager.userMode);
            Assert.Equal("127.0.0.1", manager.networkAddress);
            Assert.Equal(7777, manager.Transport.port);
        }

        [Fact]
        public void LookUp_OfAnUnknownMeeting_ReportsTheError()
        {
            StartLobby("");
            string error = null;
            Action<string> onError = e => error = e;
            // The join-error event is static, so the handler is removed in finally.
            PrireToInfoEvents.OnJoinMeetingError += onError;
            try
            {
                Client.MeetingIDChanged("NOPE");
                Client.UsernameChanged("Bob");
                Client.FindMirrorServer();
                Assert.True(EngineLoop.RunUntil(() => error != null, 10));
                // The error text carries the 404 of the failed look-up, an ERROR dialog is open,
                // and the network manager keeps an empty meeting ID.
                Assert.Contains("404", error);
                Assert.NotNull(Dialog<RENDABEXOkDialog>(d => d.Title.text == "ERROR"));
                Assert.Equal("", RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
            }
            finally
            {
                PrireToInfoEvents.OnJoinMeetingError -= onError;
            }
        }

        [Fact]
        public void ServiceCheck_ReportsALiveAndADeadService()
        {
            StartLobby("--service-version 4.2.1");
            (bool alive, string version)? result = null;
            // The test keeps the alive flag and the version and ignores the third value; the last
            // argument is an empty action.
            Client.IsVPCServiceAlive("127.0.0.1", (alive, version, mirror) => result = (alive, version), () => { });
            Assert.True(EngineLoop.RunUntil(() => result != null, 10));
            Assert.True(result.Value.alive);
            Assert.Equal("4.2.1", result.Value.version);

            // After the service process is stopped, the same check must report the service as not
            // alive.
            service.Dispose();
            result = null;
            Client.IsVPCServiceAlive("127.0.0.1", (alive, version, mirror) => result = (alive, version), () => { });
            Assert.True(EngineLoop.RunUntil(() => result != null, 10));
            Assert.False(result.Value.alive);
        }

        [Theory]
        [InlineData("1.2.3", "1.2.0", true)]
        [InlineData("1.0.9", "2.0.5", false)]
        public void VersionCheck_OffersOnlyANewerDesktopBuild(string offered, string running, bool offers)
        {
            // The update offer is only tested as a Windows player with a chosen running version.
            // finally puts the base class's version back.
            Application.platform = RuntimePlatform.WindowsPlayer;
            Application.version = running;
            try
            {
                // The argument gives the platform entry, then the download address, then after @
                // the version offered.
                StartLobby("--app-version windowsDesktop=http://127.0.0.1/setup.exe@" + offered);
                // Waits at most three seconds. Offering 1.2.3 against running 1.2.0 is newer, so a
                // dialog appears and RunUntil returns true. Offering 1.0.9 against 2.0.5 is older,
                // so RunUntil returns false, which is the expected result.
                bool shown = EngineLoop.RunUntil(() => Dialog<RENDABEXOkCancelDialog>() != null, 3);
                Assert.Equal(offers, shown);
                if (offers)
                {
                    Dialog<RENDABEXOkCancelDialog>().OKButton.onClick.Invoke();
                    // OK opens the offered download address, which the host records in
                    // Application.OpenedURLs.
                    Assert.Contains("http://127.0.0.1/setup.exe", Application.OpenedURLs);
                }
            }
            finally
            {
                Application.version = "1.0.0";
            }
        }

        [Fact]
        public void DeepLink_HandedInAtRunTime_RefillsTheLobby_ConnectNeedsBothFields_AutologinJoins()
        {
            StartLobby("--meeting id=DEMO,port=7777");
            // Where the system sends a link opened while the program runs.
            GameObject deeplinking = GameObject.Find("Deeplinking");
            // Kept so the stored link can be reset in finally.
            DeeplinkHandler link = deeplinking.GetComponent<DeeplinkHandler>();
            try
            {
                // SendMessage calls Deeplink by name on the object's components, with the link as
                // its argument.
                deeplinking.SendMessage("Deeplink", "i4meeting://join?meetingid=abc1&username=Anna&webservice=127.0.0.1");
                EngineLoop.RunFor(0.2f);

                var meetingID = GameObject.Find("MeetingIDInput").GetComponent<TMP_InputField>();
                var userName = GameObject.Find("UsernameInput").GetComponent<TMP_InputField>();
                var connect = GameObject.Find("ConnectButton").GetComponent<Button>();
                // The lobby upper-cases the meeting ID, so "abc1" becomes ABC1. Client then holds
                // the ID, the name and the service address from the link.
                Assert.Equal("ABC1", meetingID.text);
                Assert.Equal("Anna", userName.text);
                Assert.Equal("ABC1", Client.MeetingID);
                Assert.Equal("Anna", Client.PlayerName);
                Assert.Equal("127.0.0.1", Client.WebServiceURL);
                Assert.True(connect.interactable);

                // A name made only of a space disables Connect after a short run of the loop.
                userName.text = " ";
                EngineLoop.RunFor(0.1f);
                Assert.False(connect.interactable);
                // A lower-case ID shows up upper-cased at once, without running a frame.
                meetingID.text = "xyz";
                Assert.Equal("XYZ", meetingID.text);

                // A link with autologin: the lobby is filled again and the meeting looked up and joined.
                deeplinking.SendMessage("Deeplink", "i4meeting://join?meetingid=demo&username=Bob&webservice=127.0.0.1&autologin=true");
                EngineLoop.RunFor(0.2f);
                Assert.Equal("DEMO", meetingID.text);
                Assert.Equal("Bob", userName.text);
                // With autologin the look-up and join run without Connect being pressed, replacing
                // the values of the first link.
                Assert.True(EngineLoop.RunUntil(() => Manager.MeetingID == "DEMO", 10));
                Assert.Equal("Bob", Manager.playername);
            }
            finally
            {
                // Handing in null resets the handler's stored link after the test.
                link.Deeplink(null);
            }
        }

        [Fact]
        public void OptionsButton_OpensTheMenuInPlaceOfTheLobby_WithTheServiceHost()
        {
            StartLobby("");
            RENDABEXManueCanvas menu = OpenOptions();
            Assert.NotNull(menu);
            // While the menu is open, the lobby's canvas is disabled.
            Assert.False(GameObject.Find("LobbyCanvas").GetComponent<Canvas>().enabled);
            // Switching to the service tab and running a frame brings up the service panel, whose
            // field holds the address set before the start.
            menu.transform.Find("Tabs/ServiceTab").GetComponent<Toggle>().isOn = true;
            EngineLoop.RunFrame();
            Assert.Equal("127.0.0.1", menu.transform.Find("ServicePanel/ServerChangeRow/ServiceInput").GetComponent<TMP_InputField>().text);
        }

        [Fact]
        public void Kicked_TheLobbyThatComesBack_ShowsTheReasonOnce()
        {
            // This test uses the base class's meeting server rather than the lobby service, with
            // one meeting on port 7777.
            StartMeetingServer("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }");
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            EngineLoop.RunFor(0.1f);
            Connect("DEMO", "Bob");
            Assert.True(JoinedWithPlayer(), Server.Output);
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Bob"), 10));

            // The connection ID of the local player tells the kick command whom to remove.
            int connection = Manager.localPlayer.GetComponent<IPlayer>().PlayerConnectionID;
            Call("POST", "meeting/DEMO/command/kickplayer", "{ \"params\": [\"" + connection + "\"] }");
            Func<RENDABEXOkDialog, bool> kicked = d => d.Message.text == "Kicked from the Server";
            // Being kicked returns the client to the lobby and shows the reason in an OK dialog;
            // up to 15 seconds are allowed.
            Assert.True(EngineLoop.RunUntil(() => Dialog(kicked) != null, 15));
            Assert.NotNull(GameObject.Find("LobbyCanvas"));
            // Only the reason: the connection's close ends without an error.
            EngineLoop.RunFor(3);
            // Compares the texts of every open OK dialog after three more seconds, so any second
            // dialog fails the test.
            Assert.Equal(new[] { "Kicked from the Server" }, UnityEngine.Object.FindObjectsOfType<RENDABEXOkDialog>().Select(d => d.Message.text));

            // The lobby loaded again without a new disconnect says nothing more.
            SceneManager.LoadScene(Scenes.Lobby);
            // The lobby is loaded directly, with no disconnect before it.
            EngineLoop.RunFor(0.2f);
            Assert.NotNull(GameObject.Find("LobbyCanvas"));
            // The reason is shown only for the disconnect that caused it, so this lobby opens no
            // kicked dialog.
            Assert.Null(Dialog(kicked));
        }

        [Fact]
        public void Language_ChosenInTheOptions_TranslatesTheMenuTheSignInAndTheLookUpError()
        {
            StartLobby("");
            RENDABEXManueCanvas menu = OpenOptions();
            var settings = menu.transform.Find("Tabs/SettingsTab/Label").GetComponent<TMP_Text>();
            Assert.Equal("Settings", settings.text);
            settings.GetComponentInParent<Toggle>().isOn = true;
            EngineLoop.RunFrame();
            // Index 1 of the dropdown selects the language whose texts are asserted here. The tab
            // label changes from Settings to Einstellungen after one frame.
            menu.transform.Find("SettingsPanel/Language/LanguageDropdown").GetComponent<TMP_Dropdown>().value = 1;
            EngineLoop.RunFrame();
            Assert.Equal("Einstellungen", settings.text);
            // Resume closes the menu, so the lobby buttons can be used again.
            menu.transform.Find("Buttons/ResumeButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrame();

            LobbyButton("LoginButton").onClick.Invoke();
            EngineLoop.RunFrame();
            RENDABEXPasswordInputDialog signIn = Dialog<RENDABEXPasswordInputDialog>();
            // The sign-in dialog opened after the change shows its title and placeholder in the
            // chosen language.
            Assert.Equal("Anmelden", signIn.Title.text);
            Assert.Equal("Benutzername", ((TMP_Text)signIn.UsernameInputFieldComponent.placeholder).text);
            signIn.CancelButton.onClick.Invoke();

            Connect("NOPE", "Bob");
            // The whole message is matched: the look-up error is translated and given the
            // translated connection-error prefix.
            Assert.True(EngineLoop.RunUntil(() => Dialog<RENDABEXOkDialog>(d => d.Message.text == "Verbindungsfehler: Das Meeting existiert nicht.") != null, 10));
        }

        [Fact]
        public void StatusToasts_ShowWhatTheStatusEventsRaise()
        {
            StartLobby("");
            // Raised directly through the feedback events, without any network activity behind
            // them.
            RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged("Starting client", 1);
            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("Connecting...", true);
            EngineLoop.RunFor(0.1f);
            var area = UnityEngine.Object.FindObjectOfType<RENDABEXFeedbackArea>();
            Assert.NotNull(area);
            // Collects the text of every TextMeshPro child of the area, so both toasts are looked
            // for at once.
            var texts = area.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToList();
            Assert.Contains("Starting client", texts);
            Assert.Contains("Connecting...", texts);
        }

        [Fact]
        public void ConnectToast_ShownAgainWithinThreeSecondsOfItsHide_Stays()
        {
            StartLobby("");
            // Timeline of the test: shown at 0 s, hidden at once, shown again at 1 s, checked at 4
            // s. The text must still be there three seconds after the second show.
            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("Connecting...", true);
            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("", false);
            EngineLoop.RunFor(1f);
            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("Connecting...", true);
            EngineLoop.RunFor(3f);
            var area = UnityEngine.Object.FindObjectOfType<RENDABEXFeedbackArea>();
            Assert.NotNull(area);
            Assert.Contains("Connecting...", area.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        }
    }
}
