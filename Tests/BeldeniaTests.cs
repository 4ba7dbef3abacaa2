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
    /// the settings panel, the window title, the platform switches, the meeting's main-thread queue
    /// and the development build's voice example.
    /// Each test builds the objects the scene would hold.
    /// </summary>
    public class BeldeniaTests : MeetingTest
    {
        private static InputField Field(Transform parent, string name)
        {
            var field = Scenes.Child(parent, name).AddComponent<InputField>();
            field.textComponent = Scenes.Child(field.transform, "Text").AddComponent<Text>();
            return field;
        }

        [Fact]
        public void CustomerDayLogin_TheNameAloneJoinsTheFixedMeeting()
        {
            StartMeetingServer("{ \"meetingId\": \"55\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }");
            RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Nothing;
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();

            // The scene's login: the name field and Connect go to the meeting-info client.
            GameObject go = Scenes.Inactive("CustomerDayLogin");
            var login = go.AddComponent<RENDABEXCustomerDayLogin>();
            login.meetingInfoClient = Client;
            login.UserNameTextField = Field(go.transform, "UserName");
            login.UserNameTextField.onValueChanged.AddListener(Client.UsernameChanged);
            login.ConnectButton = Scenes.Button(go.transform, "Connect", "CONNECT");
            login.ConnectButton.onClick.AddListener(Client.FindMirrorServer);
            go.SetActive(true);
            EngineLoop.RunFor(0.1f);
            Assert.False(login.ConnectButton.interactable);

            login.UserNameTextField.TypeText("Bob");
            EngineLoop.RunFrame();
            Assert.True(login.ConnectButton.interactable);
            login.ConnectButton.onClick.Invoke();

            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            Assert.Equal("55", Manager.MeetingID);
            Assert.True(WaitFor(() => Call("GET", "meeting/55/clients").Contains("Bob"), 10));
        }

        [Fact]
        public void VirtualKeyboard_TypesIntoTheAddressField_WithShiftAndBackspace()
        {
            new GameObject("NetworkManager").AddComponent<NetworkManager>().networkAddress = "127.0.0.1";
            new GameObject("KeyInputEvents").AddComponent<RENDABEXKeyInputEvents>();
            GameObject panel = Scenes.Inactive("KeyboardPanel");
            InputField address = Field(panel.transform, "AddressInput");
            GameObject keyboard = Scenes.Inactive("VRKeyboard", panel.transform);
            Button keyA = Scenes.Button(keyboard.transform, "KeyA");
            Scenes.Child(keyA.transform, "Label").AddComponent<Text>().text = "A";
            keyA.onClick.AddListener(keyA.gameObject.AddComponent<RENDABEXTriggerKeyInput>().Set("uppercaseOption", true).KeyInput);
            var extra = keyboard.AddComponent<RENDABEXTriggerKeyboardExtraButton>();
            var trigger = panel.AddComponent<RENDABEXTriggerKeyboard>().Set("vrKeyboard", keyboard).Set("myInputfield", address.gameObject);
            panel.SetActive(true);
            EngineLoop.RunFrame();
            Assert.Equal("127.0.0.1", address.text);

            trigger.triggerKeyboardstart();
            EngineLoop.RunFrame();
            Assert.True(keyboard.activeSelf);
            extra.BackSpaceButton();
            keyA.onClick.Invoke();
            extra.ShiftButton();
            keyA.onClick.Invoke();
            Assert.Equal("127.0.0.aA", address.text);
            Assert.Equal("A", keyA.GetComponentInChildren<Text>().text);

            trigger.triggerKeyboardstart();
            Assert.False(keyboard.activeSelf);
        }

        [Fact]
        public void SettingsPanel_SavesResolutionFullScreenAndQuality_AppliedAtTheNextStart()
        {
            Resolution[] modes = Screen.resolutions;
            int highest = QualitySettings.names.Length - 1;
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.SetQualityLevel(highest);
            Screen.resolutions = new[] { (800, 600, 60), (1280, 720, 60), (1280, 720, 75), (1920, 1080, 60) }
                .Select(m => new Resolution { width = m.Item1, height = m.Item2, refreshRate = m.Item3 }).ToArray();
            try
            {
                GameObject go = Scenes.Inactive("SettingsPanel");
                var resolution = Scenes.Child(go.transform, "Resolution").AddComponent<Dropdown>();
                var fullScreen = Scenes.Child(go.transform, "FullScreen").AddComponent<Toggle>();
                var quality = Scenes.Child(go.transform, "Quality").AddComponent<Dropdown>();
                var panel = go.AddComponent<RENDABEX_SettingsPanel>()
                    .Set("resolutionsDropdown", resolution).Set("fullscreen", fullScreen).Set("qualityDropdown", quality);
                quality.onValueChanged.AddListener(panel.SetQuality);
                go.SetActive(true);

                Assert.Equal(new[] { "800 x 600", "1280 x 720", "1920 x 1080" }, resolution.options.Select(o => o.text));
                Assert.Equal((2, true, highest), (resolution.value, fullScreen.isOn, quality.value));

                resolution.value = 1;
                fullScreen.isOn = false;
                quality.value = 2;
                Assert.Equal((1280, 720, false, 2), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel()));
                go.SetActive(false);

                // The next start: the display as it comes up, then the start-up components.
                Screen.SetResolution(1920, 1080, true);
                QualitySettings.SetQualityLevel(highest);
                GameObject startup = new GameObject("Startup");
                startup.AddComponent<rendabexResolutionManager>();
                startup.AddComponent<RENDABEXInitPlayerPrefsStartup>();
                EngineLoop.RunFrame();
                Assert.Equal((1280, 720, false, 2), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel()));
            }
            finally
            {
                Screen.resolutions = modes;
                Screen.SetResolution(1920, 1080, true);
                QualitySettings.SetQualityLevel(highest);
            }
        }

        [Fact]
        public void WindowTitle_WithoutTheWindowsApi_LogsTheErrorAndTheStartGoesOn()
        {
            var errors = new List<string>();
            Action<string, string, LogType> onLog = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += onLog;
            try
            {
                var title = new GameObject("WindowTitle").AddComponent<RENDABEXWindowTitleManager>();
                EngineLoop.RunFrame();
                Assert.True(title.enabled);
                Assert.Contains(errors, e => e.StartsWith("Error at set Window Title : "));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }

        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, false, "AndroidHidden RewiredInput ResolutionRow")]
        [InlineData(RuntimePlatform.WebGLPlayer, false, "AndroidHidden RewiredInput")]
        [InlineData(RuntimePlatform.Android, false, "MobileOnly RewiredInput")]
        [InlineData(RuntimePlatform.WindowsPlayer, true, "AndroidHidden MixedRealityToolkit")]
        public void PlatformSwitches_KeepOnlyTheObjectsOfTheirPlatform(RuntimePlatform platform, bool vr, string kept)
        {
            Application.platform = platform;
            XRSettings.LoadDeviceByName(vr ? "OpenXR" : "None");
            try
            {
                GameObject scene = Scenes.Inactive("Scene");
                Scenes.Child(scene.transform, "AndroidHidden").AddComponent<DestoryOnAndroid>();
                Scenes.Child(scene.transform, "MobileOnly").AddComponent<DestoryOnNonAndroid>();
                Scenes.Child(scene.transform, "WindowsHidden").AddComponent<DisableOnWindows>();
                scene.AddComponent<RENDABEXPlattformManager>()
                    .Set("rewiredInputManager", Scenes.Child(scene.transform, "RewiredInput"))
                    .Set("MixedRealityToolkit", Scenes.Child(scene.transform, "MixedRealityToolkit"))
                    .Set("GameObjectsDeleteOnVR", new GameObject[0]);
                GameObject menu = Scenes.Child(scene.transform, "OptionsMenu");
                var options = menu.AddComponent<RENDABEXPlattformOptionsMenue>().Set("resolutionSetting", Scenes.Child(scene.transform, "ResolutionRow"));
                foreach (string row in new[] { "logoutButton", "steuerungButton", "steuerungPanel", "playername", "augenHoehe", "laufgeschwindigkeit",
                    "sprunghoehe", "fullscreenToggle", "grafikqualitaet", "enableMinimapButton", "MiniMap", "ServerChangeRow" })
                {
                    options.Set(row, Scenes.Child(menu.transform, row));
                }
                scene.SetActive(true);
                EngineLoop.RunFrame();
                EngineLoop.RunFrame();

                string[] switched = { "AndroidHidden", "MobileOnly", "WindowsHidden", "RewiredInput", "MixedRealityToolkit", "ResolutionRow" };
                Assert.Equal(kept, string.Join(" ", switched.Where(name => GameObject.Find(name) != null)));
            }
            finally
            {
                XRSettings.LoadDeviceByName("None");
            }
        }

        /// <summary>The client's meeting scene as the network manager loads it on joining.</summary>
        private static void MeetingScene()
        {
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            SceneManager.LoadScene(Scenes.Game);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void MeetingScene_WorkQueuedFromAnotherThread_RunsOnTheMainThreadInTheNextFrame()
        {
            MeetingScene();
            int mainThread = Environment.CurrentManagedThreadId;
            var ran = new List<int>();
            System.Threading.Tasks.Task.Run(() => EventProcessor.Instance.QueueEvent(() => ran.Add(Environment.CurrentManagedThreadId))).Wait();
            Assert.Empty(ran);
            EngineLoop.RunFrame();
            Assert.Equal(new[] { mainThread }, ran);
        }

        [Fact]
        public void DevelopmentBuild_TheVoiceExamplesMicrophone_BitrateUpAndDownOnTheKeys1And2()
        {
            Debug.isDebugBuild = true;
            try
            {
                MeetingScene();
                Mumble.MumbleMicrophone mic = UnityEngine.Object.FindObjectOfType<MumbleTester>().MyMumbleMic;
                int bitrate = mic.GetBitrate();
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
