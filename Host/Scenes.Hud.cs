/*
 * Builds, in code, what a meeting needs on the player and on the client's screen: the laser, info
 * tool and networked marker, then the main camera, the radial menu, the user rights, the HUD, tool
 * window, tutorial, loading and abuse report templates. The partial hooks AddToPlayerTools and
 * AddToMeetingHud attach these to the player object and the meeting UI. Each template starts as an
 * EngineLoop.NewPrefab root and is wired through chained Set calls, each returning the same
 * component. Managers receive the finished roots as their prefabs. The marker template must be
 * registered in the network manager's spawn list so that Mirror can spawn its copies.
 */
using Mirror;
using RENDABEX.i4MEETING.MiniMap;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.Player.Common;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlayerUI;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.UI.AbuseReport;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// In a meeting: the player's laser, info tool and marker, and on the client the main camera
    /// with its zoom, the user's rights, the radial menu, the HUD with its tool window, the tutorial
    /// panel, the loading progress and the abuse report.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The marker the markers spawner places, known to the network manager.</summary>
        public static GameObject MarkerTemplate { get; private set; }

        #region Player

        /// <summary>
        /// Gives the player a thin line (0.01 wide at both ends) for the laser, and a marker
        /// spawner holding a freshly built marker template; each call builds a new template and
        /// replaces MarkerTemplate.
        /// </summary>
        static partial void AddToPlayerTools(GameObject player)
        {
            var tube = player.AddComponent<LineRenderer>();
            tube.startWidth = 0.01f;
            tube.endWidth = 0.01f;
            // A LayerMask of -1 has all 32 bits set, so the laser's ray can hit objects on every
            // layer.
            player.AddComponent<RENDABEXLineRenderer>().Set("tubeRenderer", tube).Set("hitLayers", (LayerMask)(-1));
            player.AddComponent<RENDABEXMarkerSpawner>().Set("marker", AddMarkerTemplate());
        }

        /// <summary>
        /// The marker: a networked arrow the server spawns for everyone; the player template is made
        /// while the network manager's object is built, so the manager is there already.
        /// </summary>
        public static GameObject AddMarkerTemplate()
        {
            // MarkerTemplate is set before registration, so the property and the spawn list refer
            // to the same object.
            MarkerTemplate = EngineLoop.NewPrefab("Marker");
            // Mirror spawns only objects carrying a NetworkIdentity, so the template needs one
            // before it goes into spawnPrefabs.
            MarkerTemplate.AddComponent<NetworkIdentity>();
            MarkerTemplate.AddComponent<MeshRenderer>();
            // NetworkManagerObject must already exist and carry a RENDABEXNetworkManager here, or
            // this line throws; registering the template lets clients create the copies the server
            // spawns.
            NetworkManagerObject.GetComponent<RENDABEXNetworkManager>().spawnPrefabs.Add(MarkerTemplate);
            return MarkerTemplate;
        }

        #endregion

        #region Meeting

        /// <summary>
        /// Sets up the client's side of a meeting under the given UI object; each manager gets its
        /// own child object named after it.
        /// </summary>
        static partial void AddToMeetingHud(GameObject ui)
        {
            // The returned camera is not kept; the camera is found later through its MainCamera
            // tag.
            MainCamera();
            // The radial menu's manager goes before the menu and the user's rights it listens to,
            // so that it lets go of them first when the meeting ends.
            RadialMenu(ui.transform);
            Child(ui.transform, "UserRightsManager").AddComponent<RENDABEXUserRightsManager>();

            // MeetingOptionsMenu is set only by AddToMeetingOptions, so the UI manager gets null
            // as its options menu unless that hook has run before this one.
            GameObject go = Child(ui.transform, "PlayerUiManager");
            go.AddComponent<RENDABEXPlayerUiManager>()
                .Set("PlayerUI_2_0_Prefab", HudTemplate())
                .Set("ToolWindowPrefab", ToolWindowTemplate())
                .Set("TooltipManagerPrefab", EngineLoop.NewPrefab("TooltipManager"))
                .Set("HowTo_2_0_Prefab", HowToTemplate())
                .Set("OptionsMenuPrefab", MeetingOptionsMenu);

            // Two dialogs come from the same builder, one for desktop and one for VR, told apart
            // only by their root names.
            Child(ui.transform, "ProgressDialogManager").AddComponent<ProgressDialogManager>()
                .Set("ProgressDialogNonVRPrefab", ProgressDialogTemplate("ProgressDialog"))
                .Set("ProgressDialogVRPrefab", ProgressDialogTemplate("ProgressDialogVR"));

            Child(ui.transform, "AbuseReportManager").AddComponent<RENDABEXAbuseReportManager>()
                .Set("AbuseReportPrefab", AbuseReportTemplate());
        }

        /// <summary>The main camera, its stacked UI camera and the zoom.</summary>
        public static Camera MainCamera()
        {
            // Components are added while the object is inactive and it is switched on at the end,
            // so they start with their settings already in place.
            GameObject go = Inactive("Main Camera");
            // The MainCamera tag is what Camera.main looks for.
            go.tag = "MainCamera";
            var camera = go.AddComponent<Camera>();
            camera.fieldOfView = 60f;
            // The UI camera is a child, so it follows the main camera; both keep a 60° field of
            // view, so the two views match.
            var uiCamera = Child(go.transform, "UI Camera").AddComponent<Camera>();
            uiCamera.fieldOfView = 60f;
            go.AddComponent<CSGUICamera>().cameraStack.Add(uiCamera);
            go.AddComponent<RENDABEXZoomCamera>();
            go.SetActive(true);
            return camera;
        }

        /// <summary>The radial menu "rendabexMenu", its manager and its input from the desktop's buttons.</summary>
        private static void RadialMenu(Transform parent)
        {
            // The menu, its manager and its input share one canvas.
            GameObject canvas = Child(parent, "RadialMenuCanvas");
            canvas.AddComponent<Canvas>();
            Child(canvas.transform, "RadialMenuManager").AddComponent<RENDABEXRadialMenuManager>();
            // The menu gets the same name as its object, "rendabexMenu".
            Child(canvas.transform, "rendabexMenu").AddComponent<UltimateRadialMenu>().radialMenuName = "rendabexMenu";
            var input = Child(canvas.transform, "RadialMenuInput").AddComponent<RENDABEXRadialMenuInputManager>();
            input.customInput = true;
        }

        #endregion

        #region HUD

        /// <summary>
        /// Adds an Image to a new child; the HUD builders use it for every plain picture.
        /// </summary>
        private static Image Img(Transform parent, string name) => Child(parent, name).AddComponent<Image>();

        /// <summary>
        /// Each call makes its own 8×8 texture named after the icon and a sprite covering all of
        /// it, with the pivot at the bottom-left corner; equal names do not share a texture.
        /// </summary>
        private static Sprite Icon(string name)
        {
            var texture = new Texture2D(8, 8) { name = name };
            return Sprite.Create(texture, new Rect(0, 0, 8, 8), Vector2.zero);
        }

        /// <summary>
        /// A toggle whose target graphic is a new Image on the same object; with no group it
        /// switches on its own. The Options overload with a bool sets isOn instead and adds no
        /// Image.
        /// </summary>
        private static Toggle Toggle(Transform parent, string name, ToggleGroup group = null)
        {
            var toggle = Child(parent, name).AddComponent<Toggle>();
            toggle.targetGraphic = toggle.gameObject.AddComponent<Image>();
            toggle.group = group;
            return toggle;
        }

        /// <summary>
        /// PlayerUI_2_0: meeting ID, presenter flag, voice icons, the laser and info tools, zoom,
        /// the four tool window toggles with their activity marks, and the minimap.
        /// </summary>
        public static GameObject HudTemplate()
        {
            // The HUD root: one canvas with RENDABEXPlayerUI_2_0, and each HUD part is a child
            // whose component is handed to it under its field name.
            GameObject root = EngineLoop.NewPrefab("PlayerUI_2_0");
            root.AddComponent<Canvas>();
            var hud = root.AddComponent<RENDABEXPlayerUI_2_0>();
            Transform t = root.transform;

            GameObject voice = Child(t, "Voice");
            hud.Set("MeetingIDText", Text(t, "MeetingID"))
                .Set("PresenterFlag", Child(t, "PresenterFlag"))
                .Set("VoiceObject", voice)
                .Set("VoiceSeparator", Child(t, "VoiceSeparator"));
            // The six voice pictures are children of Voice, and each is handed over under a field
            // of the same name.
            foreach (string image in new[] { "VoiceOn", "VoiceOff", "VoiceIndicator", "VoiceLevel", "MegaphoneLevel", "Megaphone" })
            {
                hud.Set(image, Img(voice.transform, image));
            }

            Transform tools = Child(t, "Tools").transform;
            var toolGroup = tools.gameObject.AddComponent<ToggleGroup>();
            // allowSwitchOff lets both tools be off at once; without it the group would always
            // keep one tool on.
            toolGroup.allowSwitchOff = true;
            // Only these two toggles sit under Tools, so the icon loop that follows reaches
            // exactly them; its cast to Image holds because Toggle() always makes the target an
            // Image.
            hud.Set("LaserTool", Toggle(tools, "LaserTool", toolGroup))
                .Set("InfoTool", Toggle(tools, "InfoTool", toolGroup));
            // Each tool's icon, which the tool events hand on (the phone's touch button shows it).
            foreach (Toggle tool in tools.GetComponentsInChildren<Toggle>())
            {
                ((Image)tool.targetGraphic).sprite = Icon(tool.name + "Icon");
            }

            GameObject zoom = Child(t, "Zoom");
            var pictogram = Child(zoom.transform, "ZoomLevelPiktogram").AddComponent<ZoomLevelPiktogram>();
            // The pictogram's four steps: i from 1 to 4 gives Level1Image to Level4Image, each an
            // Image on a child named Level1 to Level4.
            for (int i = 1; i <= 4; i++)
            {
                pictogram.Set("Level" + i + "Image", Img(pictogram.transform, "Level" + i));
            }
            hud.Set("ZoomLevelPiktogram", pictogram).Set("ZoomButton", Button(zoom.transform, "ZoomButton"));

            Transform windows = Child(t, "ToolWindows").transform;
            var windowGroup = windows.gameObject.AddComponent<ToggleGroup>();
            windowGroup.allowSwitchOff = true;
            hud.Set("ToolWindowToggleGroup", windowGroup);
            // Each window name yields two fields, for example "Chat" gives ChatToolWindowToggle
            // and ChatToolIndicator, and the indicator is an Image under its own toggle.
            foreach (string window in new[] { "Poi", "Info", "User", "Chat" })
            {
                Toggle toggle = Toggle(windows, window + "ToolWindowToggle", windowGroup);
                hud.Set(window + "ToolWindowToggle", toggle).Set(window + "ToolIndicator", Img(toggle.transform, "Indicator"));
            }

            GameObject miniMap = Child(t, "MiniMap");
            // The minimap toggle stays outside both toggle groups, so it switches independently of
            // the tools and windows.
            hud.Set("MiniMapToggle", Toggle(miniMap.transform, "MiniMapToggle"))
                .Set("MiniMapAnimator", miniMap.AddComponent<Animator>());
            GameObject miniMapCamera = Child(miniMap.transform, "MiniMapCamera");
            miniMapCamera.AddComponent<Camera>().orthographic = true;
            // Shader.Find looks the shader up by name and yields null when no loaded shader has
            // that name.
            miniMapCamera.AddComponent<MiniMapCameraSettings>().Set("shader", Shader.Find("RENDABEX/MiniMap"));
            // The finished root goes to AddToHudQuarerex before it is returned.
            AddToHudQuarerex(root);
            return root;
        }

        /// <summary>
        /// The tool window: the sliding dialog with title, icon and the area it fills with the
        /// visit points, the object info (with its preview), the users or the chat.
        /// </summary>
        public static GameObject ToolWindowTemplate()
        {
            // The tool window root; the item templates below are separate roots handed over as
            // prefabs, not children of the window.
            GameObject root = EngineLoop.NewPrefab("ToolWindow");
            root.AddComponent<Canvas>();
            var window = root.AddComponent<RENDABEXToolWindow>();
            GameObject dialog = Child(root.transform, "Dialog");
            // The dialog's RectTransform is what slides; AnimationDuration is set as a float of
            // 0.1.
            window.Set("DialogTransform", dialog.AddComponent<RectTransform>())
                .Set("title", Text(dialog.transform, "Title"))
                .Set("DialogIcon", Img(dialog.transform, "Icon"))
                .Set("RootObjectToFill", Child(dialog.transform, "Content"))
                .Set("AnimationDuration", 0.1f);
            // Six icons, each handed over under the field of the same name.
            foreach (string icon in new[] { "POIIcon", "InfoIcon", "UsersIcon", "ChatIcon", "UserIcon", "PresenterIcon" })
            {
                window.Set(icon, Icon(icon));
            }

            // The scroll view's Content is both the ScrollRect's content and a
            // VerticalLayoutGroup, so the items added to it stack in a column.
            GameObject scrollView = EngineLoop.NewPrefab("ScrollView");
            GameObject content = Child(scrollView.transform, "Content");
            scrollView.AddComponent<ScrollRect>().content = content.AddComponent<RectTransform>();
            content.AddComponent<VerticalLayoutGroup>();
            window.Set("ScrollViewPrefab", scrollView);

            // A user row: a button with icon and name, a request symbol beside it, and three
            // sprites for the waiting, accepted and rejected states.
            GameObject user = EngineLoop.NewPrefab("UserItem");
            Button userButton = Button(user.transform, "UserButton");
            user.AddComponent<UserItem>()
                .Set("UserIconOnButton", Img(userButton.transform, "Icon"))
                .Set("UserButton", userButton)
                .Set("UserNameTextObject", Text(userButton.transform, "Name"))
                .Set("UserCallAllPlayersRequestSymbol", Img(user.transform, "RequestSymbol"))
                .Set("WaitingImage", Icon("Waiting"))
                .Set("AcceptImage", Icon("Accept"))
                .Set("RejectImage", Icon("Reject"));
            window.Set("UsersPrefab", user);

            // A point of interest row; its button goes into PoiItem's field named UserButton.
            GameObject poi = EngineLoop.NewPrefab("PoiItem");
            Button poiButton = Button(poi.transform, "Button");
            poi.AddComponent<PoiItem>().Set("UserButton", poiButton).Set("POINameTextObject", Text(poiButton.transform, "Name"));
            window.Set("PoiPrefab", poi);

            // The information title has no script of its own: an Image, a Button and a Title text
            // only.
            GameObject infoTitle = EngineLoop.NewPrefab("InformationTitle");
            infoTitle.AddComponent<Image>();
            infoTitle.AddComponent<Button>();
            Text(infoTitle.transform, "Title");
            window.Set("InformationTitlePrefab", infoTitle);

            GameObject info = EngineLoop.NewPrefab("InformationItem");
            info.AddComponent<InfoItem>().Set("InfoTypeTextObject", Text(info.transform, "Key")).Set("InfoValueTextObject", Text(info.transform, "Value"));
            window.Set("InformationPrefab", info);

            // The preview shows, in a RawImage, what the child PreviewCamera sees, with
            // PreviewCameraManager on the root.
            GameObject preview = EngineLoop.NewPrefab("Preview");
            preview.AddComponent<RawImage>();
            preview.AddComponent<PreviewCameraManager>();
            Child(preview.transform, "PreviewCamera").AddComponent<Camera>();
            window.Set("PreviewPrefab", preview);

            GameObject chat = EngineLoop.NewPrefab("ChatItem");
            chat.AddComponent<ChatItem>()
                .Set("UserNameTextObject", Text(chat.transform, "Name"))
                .Set("SendTimeTextObject", Text(chat.transform, "Time"))
                .Set("ChatMessageTextObject", Text(chat.transform, "Message"));
            window.Set("ChatPrefab", chat);

            // The chat's input row, a message field and a send button, handed over under the field
            // name ChatButtomPrefab.
            GameObject chatInput = EngineLoop.NewPrefab("ChatInput");
            Input(chatInput.transform, "MessageInput");
            Button(chatInput.transform, "SendButton");
            window.Set("ChatButtomPrefab", chatInput);
            return root;
        }

        /// <summary>The tutorial panel: the keys for moving, jumping, crouching, speaking and the menu.</summary>
        public static GameObject HowToTemplate()
        {
            // The tutorial root, with its Animator handed to the panel's component.
            GameObject root = EngineLoop.NewPrefab("HowTo_2_0");
            root.AddComponent<Canvas>();
            var howTo = root.AddComponent<RENDABEXHowToUi_2_0>().Set("animator", root.AddComponent<Animator>());
            // Nine keys, each a child text handed over as the key plus "Text", for example
            // ForwardText.
            foreach (string key in new[] { "Forward", "Backward", "Left", "Right", "Jump", "Crouch", "Speak", "Options", "FreeCursor" })
            {
                howTo.Set(key + "Text", Text(root.transform, key));
            }
            AddToHowToQuarerex(root);
            return root;
        }

        #endregion

        #region Loading progress and abuse report

        /// <summary>The loading dialog: one bar (fill and file name) per load.</summary>
        public static GameObject ProgressDialogTemplate(string name)
        {
            // Called once per dialog kind; each call builds its own ProgressBar template.
            GameObject root = EngineLoop.NewPrefab(name);
            root.AddComponent<Canvas>();
            GameObject bar = EngineLoop.NewPrefab("ProgressBar");
            bar.AddComponent<LoadingObject>()
                .Set("FillImageObject", Img(bar.transform, "Fill"))
                .Set("LoadingObjectNameObject", Text(bar.transform, "Name"));
            // The dialog puts one bar copy per load under Progressbars.
            root.AddComponent<RENDABEXProgressDialog>()
                .Set("ProgressbarsParent", Child(root.transform, "Progressbars"))
                .Set("ProgressImagePrefab", bar);
            return root;
        }

        /// <summary>The abuse report: e-mail, text, the screenshot preview and its toggle, send and discard.</summary>
        public static GameObject AbuseReportTemplate()
        {
            GameObject root = EngineLoop.NewPrefab("AbuseReport");
            // The canvas is kept, because the dialog is given it below.
            var canvas = root.AddComponent<Canvas>();
            var dialog = root.AddComponent<RENDABEXAbuseReportDialog>();
            GameObject preview = Child(root.transform, "Screenshot");
            Toggle attach = Toggle(root.transform, "AttachScreenshot");
            // The screenshot is attached unless the user turns this off.
            attach.isOn = true;
            Button send = Button(root.transform, "SendButton", "SEND");
            // Send and discard call the dialog directly; the send button is also handed to the
            // dialog below.
            send.onClick.AddListener(dialog.Send);
            Button(root.transform, "DiscardButton", "DISCARD").onClick.AddListener(dialog.Discard);
            dialog.Set("SendButton", send)
                .Set("EMailAdressInput", Input(root.transform, "EMail"))
                .Set("WhatWouldYourReportInput", Input(root.transform, "Report"))
                .Set("ScreenshotPreviewRawImage", preview.AddComponent<RawImage>())
                .Set("aspectRatioFitter", preview.AddComponent<AspectRatioFitter>())
                .Set("AttachScreenshotToggle", attach)
                .Set("canvas", canvas);
            return root;
        }

        #endregion
    }
}
