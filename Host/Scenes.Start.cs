using System.Linq;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.I4.UI.Dialogs.Style;
using RENDABEX.I4.UI.Style;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.UI.Common;
using RENDABEX.i4MEETING.UI.Lobby;
using RENDABEX.i4MEETING.VR.Common;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the client's start and lobby hold besides the login: the start-up object (window
    /// title, saved display and quality, shader warm-up), the announcement banner, the
    /// customer-day login, the virtual keyboard under its address field, the Rewired input
    /// manager that the UI modules look for, the dialogs' colour style, and the platform switches
    /// (the desktop's quit, the phone's touch controls, the local player's phone screen).
    /// </summary>
    public static partial class Scenes
    {
        #region Start

        /// <summary>
        /// Rewired's input manager on its own object, tagged as the UI input modules and the server
        /// switch (which turns it off on a dedicated server) look for it.
        /// </summary>
        public static GameObject RewiredInputManager(GameObject networkManager)
        {
            GameObject go = Child(networkManager.transform, "RewiredInputManager");
            go.tag = "RewiredInputManager";
            go.AddComponent<ReCreateInputManagerOnSceneLoad>();
            return go;
        }

        static partial void AddToLobbyStart(GameObject canvas, LobbyMenuManager menu, RENDABEXLoginPanel panel)
        {
            GameObject startup = Inactive("Startup");
            startup.AddComponent<RENDABEXWindowTitleManager>();
            startup.AddComponent<rendabexResolutionManager>();
            startup.AddComponent<RENDABEXInitPlayerPrefsStartup>();
            startup.AddComponent<ShaderVariantPreloader>()
                .Set("target01", new ShaderVariantCollection { name = "Lobby" })
                .Set("target02", new ShaderVariantCollection { name = "Avatars" })
                .Set("target03", new ShaderVariantCollection { name = "Meeting" });
            startup.SetActive(true);

            AddRewiredModule(canvas);
            panel.transform.Find("QuitButton").gameObject.AddComponent<DestoryOnAndroid>();
            Announcement(canvas.transform);
            CustomerDayLogin(canvas.transform, panel.gameObject);
            VirtualKeyboard(canvas.transform);
        }

        /// <summary>The event system's UI module that takes its input from Rewired, and its finder of the manager.</summary>
        private static void AddRewiredModule(GameObject canvas)
        {
            GameObject eventSystem = canvas.transform.Find("EventSystem").gameObject;
            eventSystem.AddComponent<RewiredStandaloneInputModule>();
            eventSystem.AddComponent<findRewiredManager>();
        }

        #endregion

        #region Lobby

        /// <summary>The banner the announcement fills and shows while one is current, with its close button.</summary>
        private static void Announcement(Transform canvas)
        {
            GameObject area = Child(canvas, "AnnouncementArea");
            Button close = Button(area.transform, "CloseButton", "X");
            var destroy = close.gameObject.AddComponent<RENDABEXDestroy>();
            close.onClick.AddListener(() => destroy.DestroyThis(area));
            Child(canvas, "Announcement").AddComponent<RENDABEXAnnouncement>()
                .Set("AnnouncementArea", area)
                .Set("Message", Text(area.transform, "Message"));
        }

        private static InputField LegacyInput(Transform parent, string name)
        {
            var field = Child(parent, name).AddComponent<InputField>();
            field.textComponent = Child(field.transform, "Text").AddComponent<Text>();
            return field;
        }

        /// <summary>
        /// The customer-day login: only a name, for the day's fixed meeting. Its lobby button shows
        /// it in place of the login panel.
        /// </summary>
        private static void CustomerDayLogin(Transform canvas, GameObject loginPanel)
        {
            var meetingInfo = NetworkManagerObject.GetComponent<RENDABEX.i4MEETING.MeetingInfo.PrireToInfoClient>();
            GameObject go = Inactive("CustomerDayLogin", canvas);
            var login = go.AddComponent<RENDABEXCustomerDayLogin>();
            login.meetingInfoClient = meetingInfo;
            login.UserNameTextField = LegacyInput(go.transform, "CustomerDayUserName");
            login.UserNameTextField.onValueChanged.AddListener(meetingInfo.UsernameChanged);
            login.ConnectButton = Button(go.transform, "CustomerDayConnectButton", "CONNECT");
            login.ConnectButton.onClick.AddListener(meetingInfo.FindMirrorServer);

            Button open = Button(canvas, "CustomerDayButton", "CUSTOMER DAY");
            open.onClick.AddListener(() => go.SetActive(true));
            open.onClick.AddListener(() => loginPanel.SetActive(false));
        }

        /// <summary>
        /// The address field with the on-screen keyboard under it: a key per letter (with shift),
        /// digit and address sign, backspace, and shift as a toggle whose label shows it pressed.
        /// </summary>
        private static void VirtualKeyboard(Transform canvas)
        {
            // The keys' hub on the lobby itself, so that it outlives the keyboard when the lobby ends.
            canvas.gameObject.AddComponent<RENDABEXKeyInputEvents>();
            GameObject panel = Child(canvas, "KeyboardPanel");
            InputField address = LegacyInput(panel.transform, "AddressInput");
            GameObject keyboard = Child(panel.transform, "VRKeyboard");
            keyboard.SetActive(false);
            var trigger = panel.AddComponent<RENDABEXTriggerKeyboard>().Set("vrKeyboard", keyboard).Set("myInputfield", address.gameObject);
            Button(panel.transform, "KeyboardButton", "KEYBOARD").onClick.AddListener(trigger.triggerKeyboardstart);

            var extra = keyboard.AddComponent<RENDABEXTriggerKeyboardExtraButton>();
            foreach (char key in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789.:-")
            {
                GameObject go = Child(keyboard.transform, "Key" + key);
                go.AddComponent<Image>();
                Child(go.transform, "Label").AddComponent<Text>().text = key.ToString();
                var input = go.AddComponent<RENDABEXTriggerKeyInput>().Set("uppercaseOption", char.IsLetter(key));
                go.AddComponent<Button>().onClick.AddListener(input.KeyInput);
            }
            Button backSpace = Button(keyboard.transform, "BackSpaceKey");
            backSpace.onClick.AddListener(extra.BackSpaceButton);
            GameObject shift = Child(keyboard.transform, "ShiftKey");
            GameObject shiftLabel = Child(shift.transform, "Label");
            shiftLabel.AddComponent<Text>().text = "SHIFT";
            var shiftColor = shiftLabel.AddComponent<RENDABEX_ButtonTextColor>();
            var shiftToggle = shift.AddComponent<Toggle>();
            shiftToggle.onValueChanged.AddListener(on => extra.ShiftButton());
            shiftToggle.onValueChanged.AddListener(shiftColor.SetColor);
        }

        #endregion

        #region Dialogs

        /// <summary>The dialogs' colour style: the stylesheet and, per template, the parts it colours.</summary>
        static partial void AddToDialogs(RENDABEXDialogManager dialogs)
        {
            var style = ScriptableObject.CreateInstance<RENDABEXStyle>();
            style.name = "DefaultDialogColorStyle";
            style.AppBase = new Color(0f, 0.47f, 0.75f);
            style.Hover = new Color(0.2f, 0.6f, 0.9f);
            style.Dark = new Color(0.12f, 0.12f, 0.12f);
            style.MiddleDark = new Color(0.25f, 0.25f, 0.25f);
            style.MiddleLight = new Color(0.4f, 0.4f, 0.4f);
            style.Light = new Color(0.93f, 0.93f, 0.93f);
            RENDABEXDialogBase[] templates = { dialogs.OkDialogPrefab, dialogs.OkCancelDialogPrefab, dialogs.TextInputDialogPrefab,
                dialogs.PasswordInputDialogPrefab, dialogs.ButtonListDialogPrefab, dialogs.ProgressDialogPrefab };
            foreach (RENDABEXDialogBase dialog in templates)
            {
                Button[] buttons = dialog.GetComponentsInChildren<Button>(true);
                Toggle[] toggles = dialog.GetComponentsInChildren<Toggle>(true);
                foreach (Toggle toggle in toggles.Where(t => t.graphic == null))
                {
                    toggle.graphic = Child(toggle.transform, "Checkmark").AddComponent<Image>();
                }
                var bar = dialog as RENDABEXProgressBarDialog;
                var handler = dialog.gameObject.AddComponent<RENDABEXDialogStyleRuntimeHandler>();
                handler.Style = style;
                handler.Background = dialog.BackgroundImage;
                handler.Separators = new Image[0];
                handler.TitleBarButtons = buttons.Where(b => b.name == "ExitButton").ToArray();
                handler.Buttons = buttons.Where(b => b.name != "ExitButton").ToArray();
                handler.Texts = dialog.GetComponentsInChildren<TMP_Text>(true);
                handler.InputFields = dialog.GetComponentsInChildren<TMP_InputField>(true);
                handler.ProgressBars = bar != null ? new[] { bar.ProgressbarImage } : new Image[0];
                handler.ToggleButtons = toggles;
            }
        }

        #endregion

        #region Platform switches

        /// <summary>
        /// The phone's touch controls: the button of the tool in use, hidden while a loading dialog
        /// shows; the object is only kept on a phone.
        /// </summary>
        static partial void AddToMeetingPlatform(GameObject ui)
        {
            AddRewiredModule(ui);
            GameObject touch = Child(ui.transform, "MobileTouchControls");
            touch.AddComponent<DestoryOnNonAndroid>();
            var canvas = touch.AddComponent<Canvas>();
            Button tool = Button(touch.transform, "ToolButton");
            Image icon = Child(tool.transform, "Icon").AddComponent<Image>();
            tool.gameObject.SetActive(false);
            touch.AddComponent<MobileTouchControllerManager>().Set("ButtonImage", icon).Set("TouchControllerCanvas", canvas);
        }

        static partial void AddToPlayerPlatform(GameObject player)
        {
            player.AddComponent<RENDABEXPlatformControll>();
        }

        #endregion
    }
}
