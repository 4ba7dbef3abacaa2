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
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The older 035 classes that still serve a job: the customer-day login, the virtual keyboard,
    /// the window title, the platform switches, the old radial menu and the request window.
    /// </summary>
    public class BeldeniaTests : MeetingTest
    {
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
            Click("BackSpaceKey");
            Click("KeyA");
            var shift = GameObject.Find("ShiftKey").GetComponent<Toggle>();
            shift.isOn = true;
            Click("KeyA");
            Click("Key7");
            Assert.Equal("localhosaA7", address.text);
            Assert.Equal("A", GameObject.Find("KeyA").GetComponentInChildren<Text>().text);
            Assert.Equal(Color.black, shift.GetComponentInChildren<Text>().color);
            shift.isOn = false;
            Assert.Equal("a", GameObject.Find("KeyA").GetComponentInChildren<Text>().text);
            Assert.Equal(Color.white, shift.GetComponentInChildren<Text>().color);

            Click("KeyboardButton");
            Assert.False(keyboard.activeSelf);
        }

        [Fact]
        public void WindowTitle_WithoutTheWindowsApi_LogsTheErrorAndTheStartGoesOn()
        {
            var errors = new List<string>();
            Action<string, string, LogType> onLog = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += onLog;
            try
            {
                Scenes.StartClient();
                EngineLoop.RunFrame();
                Assert.True(GameObject.Find("Startup").GetComponent<RENDABEXWindowTitleManager>().enabled);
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

        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, true, true)]
        [InlineData(RuntimePlatform.WebGLPlayer, true, false)]
        [InlineData(RuntimePlatform.Android, false, false)]
        public void PlatformSwitches_TheLobbyKeepsOnlyTheObjectsOfItsPlatform(RuntimePlatform platform, bool quit, bool resolution)
        {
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

        [Fact]
        public void OldRadialMenu_TheStickPicksAnEntry_SelectSwitchesTheMode()
        {
            new GameObject("RadialEvents").AddComponent<RENDABEX_RadialEvents>();
            GameObject floor = new GameObject("Floor");
            floor.AddComponent<MeshRenderer>();
            var trigger = Scenes.Inactive("Player").AddComponent<RENDABEXTriggerRadial>().Set("floor", floor);
            trigger.Images = Enum.GetValues<RENDABEXImageKategories>()
                .Select(k => new RENDABEXIconImages { I_Kategories = k, I_Sprite = new Sprite { name = k.ToString() } }).ToArray();
            trigger.gameObject.SetActive(true);
            int changed = 0;
            trigger.OnCurrentModeChanged += () => changed++;

            GameObject element = EngineLoop.NewPrefab("RadialElement");
            element.AddComponent<Toggle>();
            var icon = element.AddComponent<RENDABEXImageReference>();
            icon.image = Scenes.Child(element.transform, "Icon").AddComponent<Image>();
            icon.other = new[] { Scenes.Child(element.transform, "Frame") };
            GameObject menu = Scenes.Inactive("RadialMenu");
            menu.AddComponent<RENDABEXRadialManue>()
                .Set("radialPanel", Scenes.Child(menu.transform, "Panel"))
                .Set("toggleGroup", Scenes.Child(menu.transform, "Toggles").AddComponent<ToggleGroup>())
                .Set("radialElement", element)
                .Set("radialSpacer", EngineLoop.NewPrefab("Spacer"))
                .Set("buttonList", new List<GameObject>());
            menu.SetActive(true);
            EngineLoop.RunFrame();
            Assert.Equal("overview", GameObject.Find("b02").GetComponent<RENDABEXImageReference>().image.sprite.name);

            // The stick to the right points at the second entry (clockwise from the top).
            Player player = ReInput.players.GetPlayer(0);
            Input.SetAxis("HorizontalView", 1f);
            EngineLoop.RunFrame();
            Input.SetAxis("HorizontalView", 0f);
            player.SetButton("SELECT", true);
            EngineLoop.RunFrame();
            player.SetButton("SELECT", false);
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();

            Assert.Equal(RENDABEXRadialElementFunktion.highlight, trigger.currentMode);
            Assert.Equal(1, changed);
            Assert.Equal(new[] { false, true, false }, trigger.radialElements.Take(3).Select(e => e.Re_Toggled));
            Assert.True(menu == null);
        }

        [Theory]
        [InlineData("YesButton", true)]
        [InlineData("NoButton", false)]
        public void RequestWindow_AsksYesOrNo_SendsTheAnswerAndCloses(string pressed, bool answer)
        {
            GameObject window = Scenes.Inactive("RequestWindow");
            GameObject head = Scenes.Child(window.transform, "Head");
            head.AddComponent<Image>();
            var body = Scenes.Child(window.transform, "Body").AddComponent<Text>();
            var request = window.AddComponent<RENDABEXAnfrageFenster>()
                .Set("headText", Scenes.Child(head.transform, "HeadText").AddComponent<Text>())
                .Set("bodyText", body)
                .Set("okeyButton", Scenes.Button(window.transform, "OkButton").gameObject)
                .Set("yesButton", Scenes.Button(window.transform, "YesButton").gameObject)
                .Set("noButton", Scenes.Button(window.transform, "NoButton").gameObject);
            window.SetActive(true);
            bool? sent = null;
            Action<bool> onAnswer = a => sent = a;
            RENDABEXRadialEvents.onGetAskedForPort += onAnswer;
            try
            {
                request.GenerateWindow("Request", "Anna asks you to come to her.");
                Assert.Equal("Anna asks you to come to her.", body.text);
                Assert.Null(GameObject.Find("OkButton"));

                GameObject.Find(pressed).GetComponent<Button>().onClick.Invoke();
                EngineLoop.RunFrame();
                Assert.Equal(answer, sent);
                Assert.True(window == null);
            }
            finally
            {
                RENDABEXRadialEvents.onGetAskedForPort -= onAnswer;
            }
        }
    }
}
