using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Mirror;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.RadialMenu;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The older 035 classes that still serve a job: the customer-day login, the virtual keyboard,
    /// the window title, the platform switches, the meeting's main-thread queue and the development
    /// build's voice example.
    /// </summary>
    public class BeldeniaTests : MeetingTest
    {
        /// <summary>
        /// Fires the button's click listeners directly by object name. If the object is missing,
        /// GameObject.Find returns null and the test fails with a null reference instead of an
        /// assertion message.
        /// </summary>
        private static void Click(string name) => GameObject.Find(name).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void CustomerDayLogin_TheNameAloneJoinsTheFixedMeeting()
        {
            StartMeetingServer("{ \"meetingId\": \"55\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }");
            RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Nothing;
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            EngineLoop.RunFor(0.1f);

            // The lobby's customer-day button shows its login in place of the login panel.
            Click("CustomerDayButton");
            // The fixed meeting ID is already set when the customer-day login opens. Its Connect
            // button stays disabled until a name is typed.
            EngineLoop.RunFor(0.1f);
            Assert.Null(GameObject.Find("LoginPanel"));
            Assert.Equal("55", Client.MeetingID);
            var connect = GameObject.Find("CustomerDayConnectButton").GetComponent<Button>();
            Assert.False(connect.interactable);

            GameObject.Find("CustomerDayUserName").GetComponent<InputField>().TypeText("Bob");
            EngineLoop.RunFrame();
            Assert.True(connect.interactable);
            connect.onClick.Invoke();

            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            Assert.Equal("55", Manager.MeetingID);
            // The service's client list is polled rather than read once, because it may list Bob
            // later than the local player appears.
            Assert.True(WaitFor(() => Call("GET", "meeting/55/clients").Contains("Bob"), 10));
        }

        [Fact]
        public void VirtualKeyboard_TypesIntoTheAddressField_WithShiftAndBackspace()
        {
            Scenes.StartClient();
            EngineLoop.RunFrame();
            var address = GameObject.Find("AddressInput").GetComponent<InputField>();
            Assert.Equal("localhost", address.text);
            Assert.Null(GameObject.Find("VRKeyboard"));

            Click("KeyboardButton");
            EngineLoop.RunFrame();
            GameObject keyboard = GameObject.Find("VRKeyboard");
            // Worked example: "localhost" loses its last letter to Backspace ("localhos"), then
            // gets "a", then "A" with Shift on, then "7", which Shift leaves unchanged, giving
            // "localhosaA7".
            Click("BackSpaceKey");
            Click("KeyA");
            var shift = GameObject.Find("ShiftKey").GetComponent<Toggle>();
            shift.isOn = true;
            Click("KeyA");
            Click("Key7");
            Assert.Equal("localhosaA7", address.text);
            // With Shift on, the letter keys show upper case and the Shift label turns black.
            // Turning Shift off restores lower case and a white label.
            Assert.Equal("A", GameObject.Find("KeyA").GetComponentInChildren<Text>().text);
            Assert.Equal(Color.black, shift.GetComponentInChildren<Text>().color);
            shift.isOn = false;
            Assert.Equal("a", GameObject.Find("KeyA").GetComponentInChildren<Text>().text);
            Assert.Equal(Color.white, shift.GetComponentInChildren<Text>().color);

            // The keyboard reference from before is reused because GameObject.Find does not return
            // inactive objects, and the second click only deactivates the keyboard.
            Click("KeyboardButton");
            Assert.False(keyboard.activeSelf);
        }

        [Fact]
        public void WindowTitle_WithoutTheWindowsApi_LogsTheErrorAndTheStartGoesOn()
        {
            var errors = new List<string>();
            // Only errors are collected. The handler is removed in finally because
            // logMessageReceived is static and would otherwise outlive this test.
            Action<string, string, LogType> onLog = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += onLog;
            try
            {
                Scenes.StartClient();
                EngineLoop.RunFrame();
                Assert.True(GameObject.Find("Startup").GetComponent<RENDABEXWindowTitleManager>().enabled);
                // On the default test platform the title call fails. The manager stays enabled,
                // only logs the error, and the lobby still comes up with its Connect button.
                Assert.Contains(errors, e => e.StartsWith("Error at set Window Title : "));
                Assert.NotNull(GameObject.Find("ConnectButton"));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }

        [Fact]
        public void RewiredUiModule_TakesTheTaggedInputManager()
        {
            Scenes.StartClient();
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            var module = GameObject.Find("EventSystem").GetComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
            Assert.NotNull(module.RewiredInputManager);
            Assert.Same(GameObject.FindGameObjectWithTag("RewiredInputManager").GetComponent<InputManager>(), module.RewiredInputManager);
        }

        /// <summary>
        /// Windows keeps both the quit button and the resolution setting, WebGL keeps only the quit
        /// button, and Android keeps neither.
        /// </summary>
        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, true, true)]
        [InlineData(RuntimePlatform.WebGLPlayer, true, false)]
        [InlineData(RuntimePlatform.Android, false, false)]
        public void PlatformSwitches_TheLobbyKeepsOnlyTheObjectsOfItsPlatform(RuntimePlatform platform, bool quit, bool resolution)
        {
            // The platform is set before the scene starts. EngineTest puts it back to LinuxPlayer
            // for the next test.
            Application.platform = platform;
            Scenes.StartClient();
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            Assert.Equal(quit, GameObject.Find("QuitButton") != null);

            UnityEngine.Object.FindObjectOfType<RENDABEX.i4MEETING.UI.Lobby.RENDABEXLoginPanel>().OpenOptionsUi();
            EngineLoop.RunFrame();
            var menu = UnityEngine.Object.FindObjectOfType<RENDABEX.i4MEETING.Optionsmenu.RENDABEXManueCanvas>();
            Assert.Equal(resolution, menu.transform.Find("SettingsPanel/ResolutionSetting").gameObject.activeSelf);
        }

        [Theory]
        [InlineData(RuntimePlatform.Android, true)]
        [InlineData(RuntimePlatform.WindowsPlayer, false)]
        public void PlatformSwitches_OnAPhone_TheMeetingHasTouchControlsShowingTheToolInUse(RuntimePlatform platform, bool phone)
        {
            Application.platform = platform;
            // Null means the event was never raised. On Windows the expectation is null, so
            // raising it with false would fail the test.
            bool? phoneScreen = null;
            Action<bool> onScreen = on => phoneScreen = on;
            RENDABEXPlatformEvents.onAndroidScreen += onScreen;
            try
            {
                StartMeetingServer("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }");
                JoinAsClient("DEMO", "Bob");
                Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
                EngineLoop.RunFor(0.2f);
                Assert.Equal(phone ? true : null, phoneScreen);
                GameObject touch = GameObject.Find("MobileTouchControls");
                Assert.Equal(phone, touch != null);
                if (phone)
                {
                    // Switching the laser tool on shows the tool button with that tool's icon.
                    // Switching it off removes the active tool button.
                    GameObject.Find("LaserTool").GetComponent<Toggle>().isOn = true;
                    Assert.Equal("LaserToolIcon", GameObject.Find("ToolButton").transform.Find("Icon").GetComponent<Image>().sprite.name);
                    GameObject.Find("LaserTool").GetComponent<Toggle>().isOn = false;
                    Assert.Null(GameObject.Find("ToolButton"));
                }
            }
            finally
            {
                RENDABEXPlatformEvents.onAndroidScreen -= onScreen;
            }
        }

        /// <summary>The client's meeting scene as the network manager loads it on joining.</summary>
        private static void MeetingScene()
        {
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            // The game scene is loaded straight after the lobby without joining a meeting, and one
            // frame lets its objects start.
            SceneManager.LoadScene(Scenes.Game);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void MeetingScene_WorkQueuedFromAnotherThread_RunsOnTheMainThreadInTheNextFrame()
        {
            MeetingScene();
            int mainThread = Environment.CurrentManagedThreadId;
            var ran = new List<int>();
            // Wait() ensures the work was queued from a pool thread before the checks. The empty
            // list shows that queuing alone runs nothing.
            System.Threading.Tasks.Task.Run(() => EventProcessor.Instance.QueueEvent(() => ran.Add(Environment.CurrentManagedThreadId))).Wait();
            Assert.Empty(ran);
            EngineLoop.RunFrame();
            Assert.Equal(new[] { mainThread }, ran);
        }

        [Fact]
        public void DevelopmentBuild_TheVoiceExamplesMicrophone_BitrateUpAndDownOnTheKeys1And2()
        {
            // The debug flag is static, so it is turned off again in finally even if an assertion
            // fails.
            Debug.isDebugBuild = true;
            try
            {
                MeetingScene();
                Mumble.MumbleMicrophone mic = UnityEngine.Object.FindObjectOfType<MumbleTester>().MyMumbleMic;
                int bitrate = mic.GetBitrate();
                // Key 1 raises the bitrate by 5000 and each press of key 2 lowers it by 5000, so
                // the bitrate ends 5000 below where it started. Each key is released for a frame
                // before the next press, so the same key twice counts as two presses.
                foreach ((KeyCode key, int change) in new[] { (KeyCode.Alpha1, 5000), (KeyCode.Alpha2, -5000), (KeyCode.Alpha2, -5000) })
                {
                    UnityEngine.Input.SetKey(key, true);
                    EngineLoop.RunFrame();
                    UnityEngine.Input.SetKey(key, false);
                    EngineLoop.RunFrame();
                    bitrate += change;
                    Assert.Equal(bitrate, mic.GetBitrate());
                }
            }
            finally
            {
                Debug.isDebugBuild = false;
            }
        }
    }
}
