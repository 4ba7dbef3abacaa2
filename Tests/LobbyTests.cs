using System;
using System.IO;
using System.Linq;
using Host;
using RENDABEX.I4.Deeplinking;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.FeedbackArea;
using RENDABEX.i4MEETING.MeetingInfo;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlayerEvents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lobby against the meeting service: sign-in, meeting look-up, service check, the
    /// prefilled fields and the status toasts.
    /// </summary>
    public class LobbyTests : EngineTest
    {
        private ChildProcess service;

        private static PrireToInfoClient Client => Scenes.NetworkManagerObject.GetComponent<PrireToInfoClient>();

        private void StartLobby(string serviceArguments)
        {
            service = ChildProcess.StartService(Path.Combine(DataRoot, "service"), "--quiet " + serviceArguments);
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            EngineLoop.RunFor(0.1f);
        }

        private static T Dialog<T>(Func<T, bool> match = null) where T : RENDABEXDialogBase
            => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(d => match == null || match(d));

        public override void Dispose()
        {
            base.Dispose();
            service?.Dispose();
        }

        [Fact]
        public void SignIn_SavesCredentialsThatSignInAgainAtStart_AndSignOut()
        {
            StartLobby("--user alice:secret");
            int signedIn = 0, signedOut = 0;
            Action onIn = () => signedIn++, onOut = () => signedOut++;
            PrireToInfoEvents.OnLoggedInWithCredientialsSuccess += onIn;
            PrireToInfoEvents.OnLoggedOutWithCredientalsSuccess += onOut;
            try
            {
                Client.LoginWithCredentials("alice", "secret", true);
                Assert.True(EngineLoop.RunUntil(() => signedIn == 1, 10));
                string saved = PlayerPrefs.GetString("CredentialsUsername");
                Assert.NotEqual("", saved);
                Assert.NotEqual("alice", saved);
                Assert.Equal("alice", Client.LoggedInUserName);

                // The next start signs in again with the saved credentials.
                EngineLoop.UnloadScene(true);
                Scenes.StartClient();
                Assert.True(EngineLoop.RunUntil(() => signedIn == 2, 10));

                Client.LogoutFromVPC_Auth();
                Assert.True(EngineLoop.RunUntil(() => signedOut == 1, 10));
                Assert.Equal("", PlayerPrefs.GetString("CredentialsUsername"));
            }
            finally
            {
                PrireToInfoEvents.OnLoggedInWithCredientialsSuccess -= onIn;
                PrireToInfoEvents.OnLoggedOutWithCredientalsSuccess -= onOut;
            }
        }

        [Fact]
        public void SignIn_WithWrongPassword_ShowsTheErrorAndSavesNothing()
        {
            StartLobby("--user alice:secret");
            int failed = 0;
            Action onError = () => failed++;
            PrireToInfoEvents.OnLoggedInWithCredientalsError += onError;
            try
            {
                Client.LoginWithCredentials("alice", "wrong", true);
                Assert.True(EngineLoop.RunUntil(() => failed == 1, 10));
                Assert.NotNull(Dialog<RENDABEXOkDialog>(d => d.Title.text == "ERROR"));
                Assert.Equal("", PlayerPrefs.GetString("CredentialsUsername"));
            }
            finally
            {
                PrireToInfoEvents.OnLoggedInWithCredientalsError -= onError;
            }
        }

        [Fact]
        public void LookUp_OfAPasswordMeeting_AsksAgainAfterAWrongPassword_ThenJoins()
        {
            StartLobby("--meeting id=SECRET,port=7777,password=pw,role=presenter");
            Client.MeetingIDChanged("SECRET");
            Client.UsernameChanged("Bob");
            Client.FindMirrorServer();

            Assert.True(EngineLoop.RunUntil(() => Dialog<RENDABEXTextInputDialog>() != null, 10));
            RENDABEXTextInputDialog ask = Dialog<RENDABEXTextInputDialog>();
            ask.InputField.text = "not the password";
            ask.OKButton.onClick.Invoke();

            Assert.True(EngineLoop.RunUntil(() => Dialog<RENDABEXTextInputDialog>(d => d != ask && d.Title.text.StartsWith("WRONG PASSWORD")) != null, 10));
            RENDABEXTextInputDialog again = Dialog<RENDABEXTextInputDialog>(d => d != ask);
            again.InputField.text = "pw";
            again.OKButton.onClick.Invoke();

            RENDABEXNetworkManager manager = RENDABEXNetworkManager.RENDABEXSingelton;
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
            PrireToInfoEvents.OnJoinMeetingError += onError;
            try
            {
                Client.MeetingIDChanged("NOPE");
                Client.UsernameChanged("Bob");
                Client.FindMirrorServer();
                Assert.True(EngineLoop.RunUntil(() => error != null, 10));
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
            Client.IsVPCServiceAlive("127.0.0.1", (alive, version, mirror) => result = (alive, version), () => { });
            Assert.True(EngineLoop.RunUntil(() => result != null, 10));
            Assert.True(result.Value.alive);
            Assert.Equal("4.2.1", result.Value.version);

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
            Application.platform = RuntimePlatform.WindowsPlayer;
            Application.version = running;
            try
            {
                StartLobby("--app-version windowsDesktop=http://127.0.0.1/setup.exe@" + offered);
                bool shown = EngineLoop.RunUntil(() => Dialog<RENDABEXOkCancelDialog>() != null, 3);
                Assert.Equal(offers, shown);
                if (offers)
                {
                    Dialog<RENDABEXOkCancelDialog>().OKButton.onClick.Invoke();
                    Assert.Contains("http://127.0.0.1/setup.exe", Application.OpenedURLs);
                }
            }
            finally
            {
                Application.version = "1.0.0";
            }
        }

        [Fact]
        public void DeepLink_PrefillsTheLobby_AndConnectNeedsBothFields()
        {
            StartLobby("");
            var link = new GameObject("Deeplink").AddComponent<TaltaRen>();
            try
            {
                link.Deeplink("i4meeting://join?meetingid=abc1&username=Anna&webservice=127.0.0.1");
                EngineLoop.RunFor(0.2f);

                var meetingID = GameObject.Find("MeetingIDInput").GetComponent<TMP_InputField>();
                var userName = GameObject.Find("UsernameInput").GetComponent<TMP_InputField>();
                var connect = GameObject.Find("ConnectButton").GetComponent<Button>();
                Assert.Equal("ABC1", meetingID.text);
                Assert.Equal("Anna", userName.text);
                Assert.Equal("ABC1", Client.MeetingID);
                Assert.Equal("Anna", Client.PlayerName);
                Assert.Equal("127.0.0.1", Client.WebServiceURL);
                Assert.True(connect.interactable);

                userName.text = " ";
                EngineLoop.RunFor(0.1f);
                Assert.False(connect.interactable);
                meetingID.text = "xyz";
                Assert.Equal("XYZ", meetingID.text);
            }
            finally
            {
                link.Deeplink(null);
            }
        }

        [Fact]
        public void StatusToasts_ShowWhatTheStatusEventsRaise()
        {
            StartLobby("");
            RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged("Starting client", 1);
            RENDABEXFeedbackAreaSystemEvent.ConnectStatusChanged("Connecting...", true);
            EngineLoop.RunFor(0.1f);
            var area = UnityEngine.Object.FindObjectOfType<RENDABEXFeedbackArea>();
            Assert.NotNull(area);
            var texts = area.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToList();
            Assert.Contains("Starting client", texts);
            Assert.Contains("Connecting...", texts);
        }
    }
}
