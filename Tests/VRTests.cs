using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;
using Microsoft.MixedReality.Toolkit.XRSDK.OpenXR;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.VR.Base;
using RENDABEX.i4MEETING.VR.Common;
using RENDABEX.i4MEETING.VR.Interaction;
using ControllerMapEnabler = Rewired.ControllerMapEnabler;
using ReInput = Rewired.ReInput;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.XR;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

namespace Tests
{
    /// <summary>
    /// VR: the program adapting at start to a headset, controller models and input turned into
    /// the program's events, world-space canvases, the help screen and the Vive wand.
    /// </summary>
    public class VRTests : EngineTest
    {
        public VRTests()
        {
            CSGVRInteraction_RadialMenu.leftRight = false;
            CSGVRInteraction_RadialMenu.Input = Vector2.zero;
            CSGVRInteraction_RadialMenu.selectPressed = null;
        }

        public override void Dispose()
        {
            base.Dispose();
            XRSettings.LoadDeviceByName("None");
        }

        #region Helpers

        private static GameObject MainCamera(Vector3 position)
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = position;
            return camera;
        }

        private static bool Near(Vector3 expected, Vector3 actual) => Vector3.Distance(expected, actual) < 1e-4f;

        private static RENDABEXControllerLayout Layout(Transform hand) => hand.GetComponent<RENDABEXControllerManager>().layout;

        /// <summary>A VR meeting: the head, the radial menu, the XR rig and both controllers of the maker connected.</summary>
        private static CSGXROrigin VRMeeting(string maker = "Oculus")
        {
            XRSettings.LoadDeviceByName("OpenXR");
            SceneManager.SetActiveSceneName(Scenes.Game);
            MainCamera(new Vector3(0f, 1.6f, 0f));
            Scenes.BuildVRRadialMenu();
            CSGXROrigin origin = Scenes.BuildXRRig();
            InputDevices.Connect(XRNode.LeftHand, maker);
            InputDevices.Connect(XRNode.RightHand, maker);
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            return origin;
        }

        /// <summary>A button bound to both the layout's press action and its value action: pressed and let go.</summary>
        private static void Press(InputActionReference click, InputActionReference value)
        {
            click.action.SetValue(1f);
            value.action.SetValue(1f);
            click.action.SetValue(0f);
            value.action.SetValue(0f);
            EngineLoop.RunFrame();
        }

        #endregion

        #region Start in VR

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Start_WithAHeadset_SwapsTheDesktopInputForTheVRCanvasCameraAndEventSystem(bool headset)
        {
            if (headset)
            {
                XRSettings.LoadDeviceByName("OpenXR");
            }
            SceneManager.SetActiveSceneName(Scenes.Lobby);
            GameObject camera = MainCamera(Vector3.zero);
            camera.AddComponent<InputSystemUIInputModule>();
            camera.AddComponent<EventSystem>();
            var pose = camera.AddComponent<TrackedPoseDriver>();
            pose.enabled = false;
            var rewired = new GameObject("RewiredInputManager");
            var desktopHud = new GameObject("DesktopHud");
            var desktopEvents = new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject platform = Scenes.Inactive("PlatformManager");
            platform.AddComponent<RENDABEXPlatformManager>()
                .Set("vrCanvas", EngineLoop.NewPrefab("VRCanvas"))
                .Set("rewiredInputManager", rewired)
                .Set("GameObjectsDeleteOnVR", new[] { desktopHud });
            platform.SetActive(true);

            var player = new GameObject("VRPlayer");
            player.AddComponent<RENDABEXGetCameraSetup>();
            var vrEvents = new GameObject("VREventSystem").AddComponent<EventSystem>();
            vrEvents.enabled = false;
            vrEvents.gameObject.AddComponent<RENDABEXLookForEventSystem>();
            var raycastCamera = new GameObject("UIRaycastCamera").AddComponent<Camera>();
            var worldCanvas = new GameObject("WorldCanvas").AddComponent<Canvas>();
            worldCanvas.gameObject.AddComponent<CSGVRCanvasHelper>();
            EngineLoop.RunFrame();

            Assert.Null(camera.GetComponent<InputSystemUIInputModule>());
            Assert.Null(camera.GetComponent<EventSystem>());
            Assert.Equal(headset, GameObject.Find("VRCanvas(Clone)") != null);
            Assert.Equal(headset, rewired == null);
            Assert.Equal(headset, desktopHud == null);
            Assert.Equal(headset ? player.transform : null, camera.transform.parent);
            Assert.Equal(headset, pose.enabled);
            Assert.Equal(headset ? vrEvents : desktopEvents, EventSystem.current);
            Assert.Equal(headset ? raycastCamera : null, worldCanvas.worldCamera);
        }

        #endregion

        #region Controller models

        [Fact]
        public void ControllerModels_AreTheConnectedMakers_AndAnyDisconnectRemovesThem()
        {
            XRSettings.LoadDeviceByName("OpenXR");
            SceneManager.SetActiveSceneName(Scenes.Game);
            CSGXROrigin origin = Scenes.BuildXRRig();
            EngineLoop.RunFrame();
            Transform Model(Transform hand) => hand.Cast<Transform>().FirstOrDefault(t => t.GetComponent<RENDABEXControllerAnimation>() != null);
            Assert.Null(Model(origin.LeftController));

            InputDevice left = InputDevices.Connect(XRNode.LeftHand, "Oculus");
            Assert.Equal("OculusTouchLeft(Clone)", Model(origin.LeftController).name);
            Assert.Null(Model(origin.RightController));
            Assert.Equal(new Vector3(0f, 0f, -0.05f), Model(origin.LeftController).GetChild(0).localPosition);
            Assert.Equal("Oculus Touch Left", Layout(origin.LeftController).Name);

            InputDevice right = InputDevices.Connect(XRNode.RightHand, "HTC");
            Assert.Equal("HTCViveRight(Clone)", Model(origin.RightController).name);
            Assert.Equal("HTC Vive Right", Layout(origin.RightController).Name);

            InputDevices.Disconnect(right);
            EngineLoop.RunFrame();
            Assert.Null(Model(origin.LeftController));
            Assert.Null(Model(origin.RightController));

            InputDevices.Connect(XRNode.RightHand, "Oculus");
            Assert.Equal("OculusTouchLeft(Clone)", Model(origin.LeftController).name);
            Assert.Equal("OculusTouchRight(Clone)", Model(origin.RightController).name);
        }

        #endregion

        #region Controller input

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Stick_AimsTheTeleportCurve_AndLettingGoMovesTheRigOnlyOntoATeleportSurface(bool onFloor)
        {
            CSGXROrigin origin = VRMeeting();
            var floor = new GameObject("Floor") { layer = Scenes.TeleportLayer };
            floor.AddComponent<BoxCollider>().size = new Vector3(20f, 0.1f, 20f);
            var interactor = origin.RightController.GetComponentInChildren<XRRayInteractor>();
            var line = origin.RightController.GetComponentInChildren<LineRenderer>();
            Image backScreen = origin.GetComponentInChildren<RENDABEXCameraFader>().GetComponentInChildren<Image>();
            InputAction stick = Layout(origin.RightController).PrimaryAxisValue.action;

            stick.SetValue(new Vector2(0f, 0.9f));
            Assert.Equal(XRRayInteractor.LineType.ProjectileCurve, interactor.lineType);
            // The ray's line visual draws the curve; it ends just above the floor, or beyond it.
            Vector3 end = onFloor ? new Vector3(3f, 0.2f, 4f) : new Vector3(3f, 0.2f, 40f);
            line.positionCount = 3;
            line.SetPositions(new[] { Vector3.zero, new Vector3(1.5f, 1f, end.z / 2f), end });
            EngineLoop.RunFrame();
            Transform spot = origin.transform.Find("TeleportSpot(Clone)");
            Assert.Equal(end, spot.position);
            Assert.Equal(onFloor ? Color.green : Color.white, line.colorGradient.Evaluate(1f));

            stick.SetValue(Vector2.zero);
            Assert.True(Near(onFloor ? new Vector3(3f, 0.05f, 4f) : Vector3.zero, origin.transform.position));
            Assert.Equal(XRRayInteractor.LineType.StraightLine, interactor.lineType);
            Assert.True(spot == null);
            Assert.Equal(Color.white, line.colorGradient.Evaluate(1f));
            EngineLoop.RunFrame();
            Assert.Equal(onFloor, backScreen.color.a > 0f);
        }

        [Fact]
        public void Stick_PushedSideways_TurnsTheRig30DegreesOnRelease()
        {
            CSGXROrigin origin = VRMeeting();
            InputAction stick = Layout(origin.LeftController).PrimaryAxisValue.action;

            stick.SetValue(new Vector2(0.9f, 0f));
            Assert.Equal(0f, origin.transform.eulerAngles.y, 3);
            stick.SetValue(Vector2.zero);
            Assert.Equal(30f, origin.transform.eulerAngles.y, 3);

            stick.SetValue(new Vector2(-0.9f, 0.1f));
            stick.SetValue(new Vector2(-1f, 0f));
            stick.SetValue(Vector2.zero);
            Assert.Equal(0f, origin.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void Grip_OpensTheRadialMenuOnThatHand_TheStickSteersIt_AndTheTriggerChooses()
        {
            CSGXROrigin origin = VRMeeting();
            RENDABEXControllerLayout right = Layout(origin.RightController);
            RENDABEXRadialMenuManager menu = RENDABEXRadialMenuManager.Instance;
            Transform menuCanvas = menu.RadialMenu.transform.parent;
            origin.RightController.position = new Vector3(0.3f, 1.2f, 0.4f);
            int poiListOpened = 0;
            Action onPoiList = () => poiListOpened++;
            RENDABEXUiEvents.OnOpenPoiOverview += onPoiList;
            try
            {
                right.GripValue.action.SetValue(1f);
                Assert.True(menu.RadialMenuIsActiv);
                right.GripValue.action.SetValue(0f);
                Assert.False(menu.RadialMenuIsActiv);

                right.GripValue.action.SetValue(1f);
                EngineLoop.RunFrame();
                Assert.Equal(RenderMode.WorldSpace, menuCanvas.GetComponent<Canvas>().renderMode);
                Assert.Equal(origin.RightController.rotation * Quaternion.Euler(60f, 0f, 0f), menuCanvas.rotation);
                Assert.Equal(new Vector3(0f, 0.1f, 0.05f).magnitude, Vector3.Distance(origin.RightController.position, menuCanvas.position), 4);

                // Down on the stick is the third entry, the list of points of interest.
                right.PrimaryAxisValue.action.SetValue(new Vector2(0f, -1f));
                EngineLoop.RunFrame();
                Assert.Equal(XRRayInteractor.LineType.StraightLine, origin.RightController.GetComponentInChildren<XRRayInteractor>().lineType);
                Assert.Equal(2, menu.RadialMenu.CurrentButtonIndex);
                right.Trigger.action.SetValue(1f);
                EngineLoop.RunFrame();
                Assert.Equal(1, poiListOpened);
                Assert.False(menu.RadialMenuIsActiv);
            }
            finally
            {
                RENDABEXUiEvents.OnOpenPoiOverview -= onPoiList;
            }
        }

        [Fact]
        public void Buttons_AOrXOpenTheMainMenu_BOrYPushToTalk_OncePerPress()
        {
            CSGXROrigin origin = VRMeeting();
            RENDABEXControllerLayout left = Layout(origin.LeftController), right = Layout(origin.RightController);
            int menus = 0, talks = 0;
            Action onMenu = () => menus++, onTalk = () => talks++;
            RENDABEXUiEvents.OnOpenMenu += onMenu;
            RENDABEXVoiceEvents.OnPlayerPushToTalkInVR += onTalk;
            try
            {
                Press(right.AButton, right.AButtonValue);
                Assert.Equal((1, 0), (menus, talks));
                Press(left.XButton, left.XButtonValue);
                Assert.Equal((2, 0), (menus, talks));
                Press(right.BButton, right.BButtonValue);
                Assert.Equal((2, 1), (menus, talks));
                Press(left.YButton, left.YButtonValue);
                Assert.Equal((2, 2), (menus, talks));
            }
            finally
            {
                RENDABEXUiEvents.OnOpenMenu -= onMenu;
                RENDABEXVoiceEvents.OnPlayerPushToTalkInVR -= onTalk;
            }
        }

        [Fact]
        public void Trigger_ChecksForAnObjectAlongTheRayWhileHeld_AndOnceMoreOnRelease()
        {
            CSGXROrigin origin = VRMeeting();
            RENDABEXControllerLayout right = Layout(origin.RightController);
            Transform ray = origin.RightController.GetComponentInChildren<LineRenderer>().transform;
            origin.RightController.position = new Vector3(0.3f, 1.2f, 0.4f);
            origin.RightController.rotation = Quaternion.Euler(0f, 90f, 0f);
            var checks = new List<(Vector3 from, Vector3 direction, bool preview)>();
            Action<Vector3, Vector3, bool> onCheck = (from, direction, preview) => checks.Add((from, direction, preview));
            RENDABEXCharacterEvents.onVRCheckForObject += onCheck;
            try
            {
                right.TriggerValue.action.SetValue(0.95f);
                EngineLoop.RunFrame();
                EngineLoop.RunFrame();
                Assert.NotEmpty(checks);
                Assert.All(checks, c => Assert.Equal((ray.position, ray.forward, true), c));

                right.TriggerValue.action.SetValue(0.5f);
                EngineLoop.RunFrame();
                Assert.DoesNotContain(checks, c => !c.preview);
                right.TriggerValue.action.SetValue(0.1f);
                EngineLoop.RunFrame();
                EngineLoop.RunFrame();
                Assert.Equal((ray.position, ray.forward, false), checks.Last());
                int count = checks.Count;
                EngineLoop.RunFrame();
                Assert.Equal(count, checks.Count);
                Assert.Single(checks, c => !c.preview);
            }
            finally
            {
                RENDABEXCharacterEvents.onVRCheckForObject -= onCheck;
            }
        }

        #endregion

        #region World-space canvases

        [Fact]
        public void Canvases_InVR_TurnWorldSpaceFollowingTheHeadOrAHand_AndFlatAgainInTheLobby()
        {
            XRSettings.LoadDeviceByName("OpenXR");
            SceneManager.SetActiveSceneName(Scenes.Game);
            GameObject head = MainCamera(new Vector3(0f, 1.6f, 0f));
            head.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            CSGXROrigin origin = Scenes.BuildXRRig();
            Canvas Panel(string name, SolverType solver, Vector3 offset)
            {
                GameObject go = Scenes.Inactive(name);
                var canvas = go.AddComponent<Canvas>();
                go.AddComponent<RENDABEXChangeToMRTKCanvas>()
                    .Set("changeBack", true)
                    .Set("solvertype", solver)
                    .Set("offsetPosition", offset);
                go.SetActive(true);
                return canvas;
            }
            Canvas menu = Panel("MenuCanvas", SolverType.Head, Vector3.zero);
            Canvas watch = Panel("WatchCanvas", SolverType.LeftController, new Vector3(0f, 0.1f, -15f));
            origin.LeftController.position = new Vector3(-0.3f, 1.1f, 0.2f);
            EngineLoop.RunFrame();

            Assert.Equal(RenderMode.WorldSpace, menu.renderMode);
            Assert.Equal(new Vector2(1920f, 1080f), menu.GetComponent<RectTransform>().sizeDelta);
            Assert.True(Near(new Vector3(15f, 1.6f, 0f), menu.transform.position));
            Assert.True(Near(new Vector3(-0.3f, 1.2f, 0.2f), watch.transform.position));
            origin.LeftController.position = new Vector3(0.5f, 1f, 0f);
            EngineLoop.RunFrame();
            Assert.True(Near(new Vector3(0.5f, 1.1f, 0f), watch.transform.position));

            SceneManager.SetActiveSceneName(Scenes.Lobby);
            EngineLoop.RunFrame();
            Assert.Equal(RenderMode.ScreenSpaceOverlay, menu.renderMode);
            Assert.Null(menu.GetComponent<RENDABEXSolver>());
            Assert.Equal(RenderMode.ScreenSpaceOverlay, watch.renderMode);
        }

        #endregion

        #region Help screen

        [Theory]
        [InlineData("Oculus", "Oculus", "Oculus RightHand Buttons(Clone)")]
        [InlineData("HTC", "ViveRight", "Vive RightHand Buttons(Clone)")]
        [InlineData("WindowsMR", "MixedReality", "MixedReality RightHand Buttons(Clone)")]
        public void HelpScreen_InVR_ShowsTheControllersOfTheMakerOnceOneIsFound(string maker, string picture, string legend)
        {
            XRSettings.LoadDeviceByName("OpenXR");
            SceneManager.SetActiveSceneName(Scenes.Game);
            MainCamera(Vector3.zero);
            RENDABEXHelpScreenLanguage help = Scenes.BuildHelpScreen();
            EngineLoop.RunFrame();
            Assert.NotNull(GameObject.Find("NoControllerText(Clone)"));

            InputDevices.Connect(XRNode.RightHand, maker);
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            var shown = help.GetComponentsInChildren<CSGVRHelpScreenGetController>();
            CSGVRHelpScreenGetController controllers = shown.Last();
            Assert.Contains(controllers.GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == picture);
            Assert.NotNull(controllers.transform.Find("Buttons/" + legend));
            EngineLoop.RunFrame();
            Assert.Same(controllers, help.GetComponentsInChildren<CSGVRHelpScreenGetController>().Last());

            help.CloseThis();
            EngineLoop.RunFrame();
            Assert.True(help == null);
        }

        [Fact]
        public void HelpScreen_OnTheDesktop_ShowsTheKeysWithUIInput_AndClosingRemembersTheChoice()
        {
            SceneManager.SetActiveSceneName(Scenes.Game);
            Scenes.AddInput(new GameObject("RewiredInputManager"));
            EngineLoop.RunFrame();
            RENDABEXHelpScreenLanguage help = Scenes.BuildHelpScreen();
            EngineLoop.RunFrame();
            List<ControllerMapEnabler.RuleSet> ruleSets = ReInput.players.GetPlayer(0).controllers.maps.mapEnabler.ruleSets;
            bool Enabled(string tag) => ruleSets.Find(r => r.tag == tag).enabled;

            Assert.NotNull(GameObject.Find("KeyboardLayout(Clone)"));
            Assert.True(RENDABEXHelpScreenLanguage.isShown);
            Assert.True(Enabled("UI") && !Enabled("GAME"));
            Assert.True(Cursor.visible);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Toggle showOnStart = help.GetComponentInChildren<Toggle>();
            Assert.True(showOnStart.isOn);

            showOnStart.isOn = false;
            help.CloseThis();
            EngineLoop.RunFrame();
            Assert.True(help == null);
            Assert.False(RENDABEXHelpScreenLanguage.isShown);
            Assert.True(Enabled("GAME") && !Enabled("UI"));
            Assert.False(Cursor.visible);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Equal(0, PlayerPrefs.GetInt("HelpOnStart", 1));
            RENDABEXHelpScreenLanguage again = Scenes.BuildHelpScreen();
            EngineLoop.RunFrame();
            Assert.False(again.GetComponentInChildren<Toggle>().isOn);
        }

        #endregion

        #region Vive wand

        [Fact]
        public void ViveWand_IsMadeByTheToolkitOnConnect_AndItsGripHidesThatHandsRay()
        {
            XRSettings.LoadDeviceByName("OpenXR");
            var grip = new MixedRealityInputAction(4, "Grip Press", AxisType.Digital);
            GameObject toolkit = Scenes.Inactive("MixedRealityToolkit");
            toolkit.AddComponent<MixedRealityToolkit>().ControllerMappings.Add(new MixedRealityControllerMapping(typeof(RENDABEXViveWandController), Handedness.Right, new[]
            {
                new MixedRealityInteractionMapping(0, "Trigger Press (Select)", AxisType.Digital, DeviceInputType.Select, new MixedRealityInputAction(1, "Select", AxisType.Digital)),
                new MixedRealityInteractionMapping(1, "Grip Press", AxisType.Digital, DeviceInputType.GripPress, grip),
            }));
            toolkit.SetActive(true);
            GameObject pointer = Scenes.Inactive("RightHandRayPointer");
            var ray = pointer.AddComponent<ShellHandRayPointer>();
            ray.Handedness = Handedness.Right;
            var cursor = Scenes.Child(pointer.transform, "Cursor").AddComponent<BaseCursor>();
            ray.BaseCursor = cursor;
            var line = pointer.AddComponent<MixedRealityLineRenderer>();
            line.WidthMultiplier = 0.5f;
            pointer.AddComponent<RENDABEXDisableLineOnGrip>().Set("gripAction", grip);
            pointer.SetActive(true);
            EngineLoop.RunFrame();

            InputDevice wand = InputDevices.Connect(XRNode.RightHand, "HTC Vive");
            MixedRealityServiceRegistry.TryGetService(out XRSDKDeviceManager devices);
            Assert.IsType<RENDABEXViveWandController>(Assert.Single(devices.ActiveControllers));

            wand.SetFeatureValue(CommonUsages.gripButton, true);
            EngineLoop.RunFrame();
            Assert.Equal(0f, line.WidthMultiplier);
            Assert.False(cursor.IsVisible);
            wand.SetFeatureValue(CommonUsages.gripButton, false);
            EngineLoop.RunFrame();
            Assert.Equal(0.5f, line.WidthMultiplier);
            Assert.True(cursor.IsVisible);
        }

        #endregion
    }
}
