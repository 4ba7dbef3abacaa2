/*
 * Builds the options menu template with six tabbed panels, the help screen it opens, and the scene
 * objects its settings act on: the directional light, the floor, the focus notice and the Tab
 * navigation. AddToLobby and AddToMeetingOptions are the hooks that place these in the lobby and
 * in a meeting, and each of them builds its own menu. Inside the menu, each tab toggle shows or
 * hides its panel through SetActive, and all panels start inactive. The panel builders hand their
 * rows to RENDABEXPlatformOptionsMenue, and the character and menu components get their parts
 * through chained Set calls. AddToMeetingOptions stores the meeting's menu in MeetingOptionsMenu,
 * which AddToMeetingHud passes on, so it has to run first.
 */
using System.IO;
using Lean.Localization;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.UI.Common;
using RENDABEX.i4MEETING.UI.Lobby;
using RENDABEX.i4MEETING.VR.Common;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The options menu ("Options_Menu_v2") with its tabs and panels, the help screen it opens,
    /// and the scene objects the settings act on: the directional light, the floor, the focus
    /// notice and the Tab navigation.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The meeting's options menu template, for the opener of the menu in a meeting.</summary>
        public static GameObject MeetingOptionsMenu { get; private set; }

        #region Scene objects

        /// <summary>
        /// Builds the localisation first, then a new options menu for the lobby's menu manager, the
        /// field layout, the Tab navigation and the sun.
        /// </summary>
        static partial void AddToLobby(GameObject canvas, LobbyMenuManager menu, RENDABEXLoginPanel panel)
        {
            Localization();
            menu.Set("OptionsUiPrefab", OptionsMenuTemplate());

            // The fields one under the other, so that Tab goes from the meeting ID to the name.
            float y = 120f;
            // Each name must be a direct child of the login panel, or Find returns null and the
            // assignment throws. The y values run 120, 60, 0 and -60, so the four rows stand 60
            // apart from top to bottom.
            foreach (string name in new[] { "MeetingIDInput", "UsernameInput", "ConnectButton", "QuitButton" })
            {
                panel.transform.Find(name).localPosition = new Vector3(0f, y, 0f);
                y -= 60f;
            }
            Child(canvas.transform, "InputNavigator").AddComponent<InputNavigator>();
            // Each call makes a new light, so the lobby and the meeting each get their own.
            DirectionalLight();
        }

        static partial void AddToMeetingOptions(GameObject ui)
        {
            // A separate menu from the lobby's, built again here and kept for the meeting HUD.
            MeetingOptionsMenu = OptionsMenuTemplate();
            DirectionalLight();

            // The ground one stands and teleports on: its top at y = 0, on the teleport layer.
            GameObject floor = new GameObject("Floor");
            floor.tag = "Floor";
            floor.layer = TeleportLayer;
            floor.AddComponent<MeshRenderer>();
            var ground = floor.AddComponent<BoxCollider>();
            // A box 0.1 high centred at y = -0.05 spans from -0.1 to 0, so its top face lies at 0;
            // 200 wide and deep, it reaches 100 each way from the origin.
            ground.size = new Vector3(200f, 0.1f, 200f);
            ground.center = new Vector3(0f, -0.05f, 0f);
            floor.AddComponent<RENDABEXFloorManager>();

            // The focus notice is a template: Inactivity gets it as a prefab to show when the
            // window loses focus.
            GameObject focusLost = EngineLoop.NewPrefab("FocusLostPanel");
            focusLost.AddComponent<Canvas>();
            Text(focusLost.transform, "Message", "Click into the window to continue");
            Child(ui.transform, "Inactivity").AddComponent<RENDABEXInactivity>().Set("FocusLostPrefab", focusLost);
            Child(ui.transform, "InputNavigator").AddComponent<InputNavigator>();
        }

        /// <summary>The scene's sun: the light whose shadows the graphics settings switch.</summary>
        public static GameObject DirectionalLight()
        {
            // Tagged so the graphics settings can find it; soft shadows are the starting state
            // that ToggleShadows switches.
            GameObject go = Inactive("Directional Light");
            go.tag = "DirectionalLight";
            Light light = go.AddComponent<Light>();
            light.type = LightType.Directional;
            light.shadows = LightShadows.Soft;
            go.AddComponent<ToggleShadows>();
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// The scene's localisation: its languages, each with the phrase file shipped with the
        /// scripts (Localization/&lt;language&gt;.txt beside the program).
        /// </summary>
        private static void Localization()
        {
            // The languages and their phrase sources are added while the object is inactive, and
            // it is activated only at the end.
            GameObject go = Inactive("LeanLocalization");
            go.AddComponent<LeanLocalization>();
            // Two entries: English with the code en, German with de.
            foreach (var (language, code) in new[] { ("English", "en"), ("German", "de") })
            {
                LeanLocalization.AddLanguage(language, code);
                // Each language gets its own LeanLanguageCSV on the same object.
                var phrases = go.AddComponent<LeanLanguageCSV>();
                phrases.Language = language;
                // For English this reads <BaseDirectory>/Localization/English.txt; if the file or
                // folder is missing, File.ReadAllText throws and the building of the lobby stops
                // here.
                phrases.Source = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Localization", language + ".txt"))) { name = language };
            }
            go.SetActive(true);
        }

        #endregion

        #region Options menu

        /// <summary>
        /// The menu's root, its tabs (avatar, settings, audio, controls, extras, service) with one
        /// panel each, and the buttons to resume, leave, exit, open help and report content.
        /// </summary>
        public static GameObject OptionsMenuTemplate()
        {
            // The menu root carries the menu component, the platform options, the character events
            // and the saving of the character choice.
            GameObject root = EngineLoop.NewPrefab("Options_Menu_v2");
            root.AddComponent<Canvas>();
            var menu = root.AddComponent<RENDABEXManueCanvas>();
            var platform = root.AddComponent<RENDABEXPlatformOptionsMenue>();
            var character = root.AddComponent<RENDABEXTriggerCharacterEvents>();
            root.AddComponent<RENDABEXSavePlayerPrefCharacter>();

            GameObject tabs = Child(root.transform, "Tabs");
            var group = tabs.AddComponent<ToggleGroup>();
            // Makes a tab in the shared group; its onValueChanged both shows or hides the panel
            // and recolours the label, so only the panel of the tab that is on is visible. The
            // label shows the tab's name until its phrase is translated.
            Toggle Tab(string name, string phrase, GameObject panel)
            {
                GameObject go = Child(tabs.transform, name);
                var toggle = go.AddComponent<Toggle>();
                toggle.group = group;
                toggle.onValueChanged.AddListener(panel.SetActive);
                GameObject label = Text(go.transform, "Label", name).gameObject;
                label.AddComponent<RENDABEXLeanLocalizedTextMeshPro>()
                    .Set("translationName", phrase).Set("FallbackText", name);
                toggle.onValueChanged.AddListener(label.AddComponent<RENDABEXTabButtonColorChangerTMPro>().SetColor);
                return toggle;
            }

            // The panels are built before the tabs, because each tab needs its panel; all of them
            // start inactive.
            GameObject avatar = AvatarPanel(root.transform, character, platform);
            GameObject settings = SettingsPanel(root.transform, platform);
            GameObject audio = AudioPanel(root.transform);
            GameObject controls = ControlsPanel(root.transform);
            GameObject extras = ExtrasPanel(root.transform, platform);
            GameObject service = ServicePanel(root.transform, platform);
            // The avatar tab is kept so the menu can use it as its start page.
            Toggle start = Tab("AvatarTab", "MENU/AVATAR", avatar);
            Tab("SettingsTab", "MENU/SETTINGS", settings);
            Tab("AudioTab", "MENU/AUDIO", audio).gameObject.AddComponent<RENDABEXToggleAudioButton>();
            // The controls tab and panel are kept for the platform options below.
            Toggle controlsTab = Tab("ControlsTab", "MENU/CONTROLS", controls);
            Tab("ExtrasTab", "MENU/EXTRAS", extras);
            Tab("ServiceTab", "MENU/SERVICE", service);

            Transform buttons = Child(root.transform, "Buttons").transform;
            Button(buttons, "ResumeButton", "RESUME").onClick.AddListener(menu.ResumeGame);
            Button logout = Button(buttons, "LogoutButton", "LOGOUT");
            logout.onClick.AddListener(menu.Logout);
            Button(buttons, "ExitButton", "EXIT").onClick.AddListener(menu.ExitGame);
            Button help = Button(buttons, "HelpButton", "HELP");
            help.onClick.AddListener(menu.OpenHelp);
            Button report = Button(buttons, "ContentReportButton", "REPORT");
            report.onClick.AddListener(menu.OpenAbuseRepor);
            // The third-party screen starts hidden, and its close button calls the menu.
            GameObject thirdParty = Child(root.transform, "ThirdParty");
            thirdParty.SetActive(false);
            Button(thirdParty.transform, "CloseButton", "CLOSE").onClick.AddListener(menu.CloseThirdParty);

            menu.Set("StartPage", start)
                .Set("LogoutButton", logout.gameObject)
                .Set("HelpScreen", HelpScreenTemplate())
                .Set("thirdParty", thirdParty);
            // The platform options component gets the buttons, tab and panel it works on.
            platform.Set("logoutButton", logout.gameObject)
                .Set("ContentReportButton", report.gameObject)
                .Set("HelpButton", help.gameObject)
                .Set("steuerungButton", controlsTab.gameObject)
                .Set("steuerungPanel", controls);
            // The root and the character events go to AddToOptionsMenuQuarerex before the root is
            // returned.
            AddToOptionsMenuQuarerex(root, character);
            return root;
        }

        /// <summary>
        /// A panel is a child that starts inactive, so it shows only once its tab is switched on.
        /// </summary>
        private static GameObject Panel(Transform root, string name)
        {
            GameObject panel = Child(root, name);
            panel.SetActive(false);
            return panel;
        }

        /// <summary>
        /// min and max are set before the value, because the slider clamps the value to its current
        /// range (0 to 1 at first), which would turn 4 into 1.
        /// </summary>
        private static Slider Slider(Transform parent, string name, float min, float max, float value)
        {
            var slider = Child(parent, name).AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            // Ranges of at least 2 snap to whole numbers: speed 1–7 spans 6 and steps by 1, while
            // a volume 0–1 spans 1 and stays continuous.
            slider.wholeNumbers = max - min >= 2f;
            slider.value = value;
            return slider;
        }

        private static Toggle Toggle(Transform parent, string name, bool on)
        {
            var toggle = Child(parent, name).AddComponent<Toggle>();
            toggle.isOn = on;
            return toggle;
        }

        /// <summary>
        /// The dropdown shows its chosen entry in a Label text child.
        /// </summary>
        private static TMP_Dropdown Dropdown(Transform parent, string name)
        {
            GameObject go = Child(parent, name);
            var dropdown = go.AddComponent<TMP_Dropdown>();
            dropdown.captionText = Text(go.transform, "Label");
            return dropdown;
        }

        /// <summary>Name, avatar model and colour, eye height, walking speed and jump height.</summary>
        private static GameObject AvatarPanel(Transform root, RENDABEXTriggerCharacterEvents character, RENDABEXPlatformOptionsMenue platform)
        {
            // The avatar panel; its rows go both to the character component and, by row, to the
            // platform options.
            GameObject panel = Panel(root, "AvatarPanel");

            GameObject nameRow = Child(panel.transform, "PlayerName");
            TMP_InputField name = Input(nameRow.transform, "NameInput");
            var showName = nameRow.AddComponent<RENDABEXTriggerShowNameInMenuTMPro>().Set("userName", name);
            // The name is passed on when editing ends, not on each keystroke.
            name.onEndEdit.AddListener(showName.setNewPlayerName);

            GameObject models = Child(panel.transform, "Models");
            var modelGroup = models.AddComponent<ToggleGroup>();
            // None is switched on by the group itself: the opener of the menu shows the saved model.
            modelGroup.allowSwitchOff = true;
            // Each model toggle calls TriggerCharacterChange with its own index as a persistent
            // listener's fixed argument, Model0 with 0 and Model1 with 1; a lambda here would
            // capture the single loop variable i.
            for (int i = 0; i < 2; i++)
            {
                GameObject model = Child(models.transform, "Model" + i);
                var toggle = model.AddComponent<Toggle>();
                toggle.group = modelGroup;
                UnityEventTools.AddIntPersistentListener(toggle.onValueChanged, character.TriggerCharacterChange, i);
                Child(model.transform, "Image").AddComponent<Image>();
            }
            GameObject colors = Child(panel.transform, "Colors");
            // Four swatches; the name uses the child count before the swatch exists and the
            // argument the count after, so the first is Color0 with index 0 and the last Color3
            // with index 3.
            foreach (Color color in new[] { new Color(0.887f, 0.615f, 0.213f), new Color(0.2f, 0.4f, 0.8f), new Color(0.3f, 0.7f, 0.3f), new Color(0.8f, 0.2f, 0.2f) })
            {
                GameObject swatch = Child(colors.transform, "Color" + colors.transform.childCount);
                swatch.AddComponent<Image>().color = color;
                UnityEventTools.AddIntPersistentListener(swatch.AddComponent<Button>().onClick, character.TriggerCharColor, colors.transform.childCount - 1);
            }
            character.Set("content", models).Set("colorContent", colors).Set("playerNameInputField", name);

            GameObject height = Child(panel.transform, "AugenHoehe");
            TMP_InputField heightInput = Input(height.transform, "HeightInput");
            // The eye height is bound to the float preference PlayerHight, with "1.70" as its
            // default.
            heightInput.gameObject.AddComponent<RENDABEXInputFieldExtensionTMPro>()
                .Set("PlayerPrefName", "PlayerHight")
                .Set("DefaultValue", "1.70")
                .Set("prefType", RENDABEXGlobals.PlayerPrefType.FLOAT);
            // After the binding on the same field: a value put back by the check is the one saved.
            var hight = heightInput.gameObject.AddComponent<RENDABEXHightInputTMPro>()
                .Set("Highttext", heightInput)
                .Set("MaxHeight", 2.1f)
                .Set("MinHeight", 1.2f)
                .Set("Default", 1.7f);
            // Each press moves the height by 0.1 up or down; the checker keeps it between 1.2 and
            // 2.1, with 1.7 as its default.
            UnityEventTools.AddFloatPersistentListener(Button(height.transform, "UpButton", "+").onClick, hight.upHight, 0.1f);
            UnityEventTools.AddFloatPersistentListener(Button(height.transform, "DownButton", "-").onClick, hight.DownHight, 0.1f);

            GameObject speed = Child(panel.transform, "Laufgeschwindigkeit");
            // Walking speed runs from 1 to 7 in whole steps and starts at 4; each change goes to
            // RENDABEXPlayerMoveSpeed.
            Slider speedSlider = Slider(speed.transform, "SpeedSlider", 1f, 7f, 4f);
            speedSlider.onValueChanged.AddListener(speed.AddComponent<RENDABEXPlayerMoveSpeed>().Set("moveSpeedSlider", speedSlider).OnValueChanged);

            GameObject jump = Child(panel.transform, "Sprunghoehe");
            // Jump height runs from 1 to 5 in whole steps and starts at 2; each change is saved
            // through SaveJumpHeigth.
            Slider jumpSlider = Slider(jump.transform, "JumpSlider", 1f, 5f, 2f);
            jumpSlider.onValueChanged.AddListener(jump.AddComponent<RENDABEXJumpHeigth>().Set("JumpStrength", jumpSlider).SaveJumpHeigth);

            platform.Set("playername", nameRow)
                .Set("augenHoehe", height)
                .Set("laufgeschwindigkeit", speed)
                .Set("sprunghoehe", jump);
            return panel;
        }

        /// <summary>Resolution, full screen, quality, shadows and language.</summary>
        private static GameObject SettingsPanel(Transform root, RENDABEXPlatformOptionsMenue platform)
        {
            // Resolution, full screen, quality, shadows and language are all handed to the
            // settings component.
            GameObject panel = Panel(root, "SettingsPanel");
            GameObject resolution = Child(panel.transform, "ResolutionSetting");
            // Full screen starts on.
            Toggle fullscreen = Toggle(panel.transform, "FullscreenToggle", true);
            GameObject quality = Child(panel.transform, "Grafikqualitaet");
            GameObject language = Child(panel.transform, "Language");
            TMP_Dropdown languages = Dropdown(language.transform, "LanguageDropdown");
            language.AddComponent<RENDABEXLanguageChooserTMPro>();
            // The quality and shadow dropdowns share the Grafikqualitaet row, so whatever the
            // platform options do with that row reaches both.
            panel.AddComponent<RENDABEXSettingsPanelTMPro>()
                .Set("resolutionsDropdown", Dropdown(resolution.transform, "ResolutionDropdown"))
                .Set("fullscreen", fullscreen)
                .Set("qualityDropdown", Dropdown(quality.transform, "QualityDropdown"))
                .Set("shadowDropdown", Dropdown(quality.transform, "ShadowDropdown"))
                .Set("languageDropdown", languages);
            platform.Set("fullscreenToggle", fullscreen.gameObject)
                .Set("resolutionSetting", resolution)
                .Set("grafikqualitaet", quality);
            return panel;
        }

        /// <summary>Microphone and volumes through the voice manager, with the development block.</summary>
        private static GameObject AudioPanel(Transform root)
        {
            // The audio panel; AddToOptionsAudio then adds the Volumes child with its row template
            // for the mixer groups.
            GameObject panel = Panel(root, "AudioPanel");
            GameObject debug = Child(panel.transform, "Debug");
            // Both volume sliders run from 0 to 1 and start at full; the debug texts sit under the
            // Debug child.
            panel.AddComponent<RENDABEXAudioPanel>()
                .Set("inputDeviceDropdown", Dropdown(panel.transform, "InputDeviceDropdown"))
                .Set("inputVolumeSlider", Slider(panel.transform, "InputVolumeSlider", 0f, 1f, 1f))
                .Set("outputDeviceDropdown", Dropdown(panel.transform, "OutputDeviceDropdown"))
                .Set("outputVolumeSlider", Slider(panel.transform, "OutputVolumeSlider", 0f, 1f, 1f))
                .Set("DebugObject", debug)
                .Set("samplerateText", Text(debug.transform, "Samplerate"))
                .Set("connectionQualityText", Text(debug.transform, "LostPackets"))
                .Set("codecVersionText", Text(debug.transform, "Codec"));
            AddToOptionsAudio(panel);
            return panel;
        }

        /// <summary>The device list, one row per binding and a sensitivity slider per axis.</summary>
        private static GameObject ControlsPanel(Transform root)
        {
            GameObject panel = Panel(root, "ControlsPanel");
            GameObject buttonRow = EngineLoop.NewPrefab("ButtonRow");
            // Both buttons start with empty labels; ActionSetText takes the first TextMeshProUGUI
            // under the button, or null if there is none.
            Button main = Button(buttonRow.transform, "ActionSetButton", "");
            Button alt = Button(buttonRow.transform, "ActionSetAltButton", "");
            buttonRow.AddComponent<RENDABEXButtonRow>().Set("ActionName", Text(buttonRow.transform, "ActionName"))
                .Set("ActionSetButton", main).Set("ActionSetText", main.GetComponentInChildren<TextMeshProUGUI>())
                .Set("ActionSetAltButton", alt).Set("ActionSetAltText", alt.GetComponentInChildren<TextMeshProUGUI>());
            // The sensitivity row's slider runs from 0.1 to 3 and starts at 1.
            GameObject axisRow = EngineLoop.NewPrefab("AxisRow");
            axisRow.AddComponent<RENDABEXAxisRow>().Set("ActionName", Text(axisRow.transform, "ActionName"))
                .Set("SensitivitySlider", Slider(axisRow.transform, "SensitivitySlider", 0.1f, 3f, 1f));

            GameObject rows = Child(panel.transform, "Rows");
            var remapping = panel.AddComponent<RENDABEXControlRemapping>();
            remapping.controllerNameUIText = Text(panel.transform, "ControllerName");
            remapping.statusUIText = Text(panel.transform, "Status");
            remapping.controllerTypes = Dropdown(panel.transform, "ControllerDropdown");
            // Choosing another controller in the dropdown goes to the remapping component.
            remapping.controllerTypes.onValueChanged.AddListener(remapping.OnDropDownValueChanged);
            // The remapping component gets the row templates and the Rows RectTransform to fill.
            remapping.Set("ButtonRowPrefab", buttonRow)
                .Set("AxisRowPrefab", axisRow)
                .Set("buttonGroupTransform", rows.AddComponent<RectTransform>());
            return panel;
        }

        /// <summary>Floor, minimap and tutorial.</summary>
        private static GameObject ExtrasPanel(Transform root, RENDABEXPlatformOptionsMenue platform)
        {
            GameObject panel = Panel(root, "ExtrasPanel");
            // The floor and tutorial toggles start on and the minimap starts off.
            Toggle ground = Toggle(Child(panel.transform, "Floor").transform, "FloorToggle", true);
            GameObject minimapRow = Child(panel.transform, "MiniMap");
            Toggle minimap = Toggle(minimapRow.transform, "MiniMapToggle", false);
            Toggle howTo = Toggle(Child(panel.transform, "HowTo").transform, "HowToToggle", true);
            var extras = panel.AddComponent<RENDABEXExtraPanel>()
                .Set("groundToggle", ground)
                .Set("minimapToggle", minimap)
                .Set("howToToggle", howTo);
            // The listeners are added after the toggles are handed over, so each change reaches
            // the extras component.
            ground.onValueChanged.AddListener(extras.ToggleGround);
            minimap.onValueChanged.AddListener(extras.ToggleMiniMap);
            howTo.onValueChanged.AddListener(extras.ToggleHowTo);
            // The platform options get the minimap toggle and its whole row.
            platform.Set("enableMinimapButton", minimap.gameObject).Set("MiniMap", minimapRow);
            return panel;
        }

        /// <summary>The meeting-service host with its test indicator, the versions and the factory reset.</summary>
        private static GameObject ServicePanel(Transform root, RENDABEXPlatformOptionsMenue platform)
        {
            GameObject panel = Panel(root, "ServicePanel");
            GameObject row = Child(panel.transform, "ServerChangeRow");
            var feedback = panel.AddComponent<RENDABEXFeedbackPanelTMPro>();
            feedback.InputField = Input(row.transform, "ServiceInput");
            feedback.SaveButton = Button(row.transform, "SaveButton", "SAVE");
            // Saving first tests the entered service address, then saves it.
            feedback.SaveButton.onClick.AddListener(feedback.TestAndSavei4MeetingServiceURL);
            feedback.Set("ConnectionIndicatorImage", Child(row.transform, "Indicator").AddComponent<Image>());
            panel.AddComponent<RENDABEXVersionText>().Set("_version", Text(panel.transform, "VersionText"));
            // The factory reset is handled by the same feedback component.
            Button(panel.transform, "FactoryResetButton", "FACTORY RESET").onClick.AddListener(feedback.FactoryReset);
            platform.Set("ServerChangeRow", row);
            return panel;
        }

        /// <summary>The help screen with a layout per device kind and the "show at start" choice.</summary>
        private static GameObject HelpScreenTemplate()
        {
            // Each layout is a separate template whose Keys text shows the layout's name.
            GameObject help = EngineLoop.NewPrefab("HelpScreen");
            help.AddComponent<Canvas>();
            GameObject Layout(string name)
            {
                GameObject layout = EngineLoop.NewPrefab(name);
                Text(layout.transform, "Keys", name);
                return layout;
            }
            var screen = help.AddComponent<RENDABEXHelpScreenLanguage>()
                .Set("keyboardLayout", Layout("KeyboardLayout"))
                .Set("WebGLLayout", Layout("WebGLLayout"))
                .Set("mobileLayout", Layout("MobileLayout"))
                .Set("layoutCanvas", Child(help.transform, "Layouts"))
                .Set("showOnStart", Toggle(help.transform, "ShowOnStart", true));
            // The close button calls the help screen's CloseThis.
            Button(help.transform, "CloseButton", "CLOSE").onClick.AddListener(screen.CloseThis);
            return help;
        }

        #endregion
    }
}
