/*
 * These tests run the client with an XR device loaded by name and hand devices connected per XR
 * node under a maker's name. EnterInVR starts the server, loads OpenXR, connects both hands, joins
 * as Bob, waits for the HUD and teleports the rig to the world's origin. Every meeting test
 * therefore begins from the same pose. Input is driven by setting values on the InputActions of
 * each hand's controller layout and stepping frames with EngineLoop. Where a check follows
 * SetValue without a frame, the reaction has to happen as the value changes. Static radial-menu
 * state is reset when each test is built, and Dispose unloads the headset afterwards. What other
 * users see is asked from the server through the service.
 */
using System;
using System.Linq;
using beldenia.XR_Input;
using beldenia.XR_MediaAnnotations.UI;
using Host;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;
using Microsoft.MixedReality.Toolkit.XRSDK.OpenXR;
using Mirror;
using Newtonsoft.Json.Linq;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.PlayerUI;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.VR.Base;
using RENDABEX.i4MEETING.VR.Common;
using RENDABEX.i4MEETING.VR.Interaction;
using ReInput = Rewired.ReInput;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// VR as the program runs it when it starts with a headset: the lobby's and the meeting's VR
    /// objects, the controllers' models and input, teleport onto the floor, the radial menu on a
    /// hand, world-space canvases with the help screen, the Vive wand, and a marker set from the
    /// hand panel with the pointer, which also clicks an annotation panel's button.
    /// </summary>
    public class VRTests : MeetingTest
    {
        /// <summary>
        /// The meeting has two spawn points. EnterInVR expects the rig to start at the first one,
        /// (5, 0, 3), and the radial menu test expects two visit points.
        /// </summary>
        private const string Demo = "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, \"spawnPoints\": ["
            + " { \"id\": 0, \"name\": \"Entrance\", \"position\": { \"x\": 5, \"y\": 0, \"z\": 3 }, \"rotation\": { \"x\": 0, \"y\": 90, \"z\": 0 } },"
            + " { \"id\": 1, \"name\": \"Stage\", \"position\": { \"x\": -4, \"y\": 0, \"z\": 8 }, \"rotation\": { \"x\": 0, \"y\": 0, \"z\": 0 } } ] }";

        /// <summary>
        /// The radial menu's input fields are static and outlive a test. Each test starts with them
        /// reset to false, zero and null.
        /// </summary>
        public VRTests()
        {
            CSGVRInteraction_RadialMenu.leftRight = false;
            CSGVRInteraction_RadialMenu.Input = Vector2.zero;
            CSGVRInteraction_RadialMenu.selectPressed = null;
        }

        public override void Dispose()
        {
            // Loading "None" after the base disposal means the next test, including the desktop
            // case of the start theory, begins without a headset.
            base.Dispose();
            XRSettings.LoadDeviceByName("None");
        }

        #region Helpers

        /// <summary>
        /// Positions pass through float maths, so they count as equal within 1e-3 world units.
        /// </summary>
        private static bool Near(Vector3 expected, Vector3 actual) => Vector3.Distance(expected, actual) < 1e-3f;

        /// <summary>
        /// Each hand's controller manager holds the layout whose actions the tests set.
        /// </summary>
        private static RENDABEXControllerLayout Layout(Transform hand) => hand.GetComponent<RENDABEXControllerManager>().layout;

        /// <summary>
        /// A hand's controller model is its first direct child that carries a controller animation.
        /// The result is null when the hand has none, as after a disconnect.
        /// </summary>
        private static Transform Model(Transform hand) => hand.Cast<Transform>().FirstOrDefault(t => t.GetComponent<RENDABEXControllerAnimation>() != null);

        /// <summary>The meeting, entered with the headset on and the makers' controllers in the hands.</summary>
        private CSGXROrigin EnterInVR(string left, string right)
        {
            // The server starts first, so the join below has a meeting to enter.
            StartMeetingServer(Demo);
            // The headset is loaded before the hands connect and before the join, so the meeting
            // is entered already in VR. The maker names decide which models and layouts the hands
            // get.
            XRSettings.LoadDeviceByName("OpenXR");
            InputDevices.Connect(XRNode.LeftHand, left);
            InputDevices.Connect(XRNode.RightHand, right);
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            // The VR HUD comes after the player, so frames run until it exists. Another 0.1 lets
            // the rig settle before its position is read.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<RENDABEXPlayerUI_2_0>() != null, 5), "No HUD");
            EngineLoop.RunFor(0.1f);
            // The player carries the rig and the camera from the spawn; the user steps to the world's origin.
            Assert.True(Near(new Vector3(5f, 0f, 3f), CSGXROrigin.instance.transform.position));
            Assert.Same(Manager.localPlayer.transform, Camera.main.transform.parent);
            // A teleport to the origin with no turn gives every test the same start. Later
            // positions, such as the teleport to (3, 0, 4), then read as world coordinates.
            Manager.localPlayer.GetComponent<RENDABEXPlayerController>().TeleportToPosition(Vector3.zero, Quaternion.identity);
            return CSGXROrigin.instance;
        }

        /// <summary>Where the server, which shows the local player to the other users, has it: on the ground and its turn (asked through the service).</summary>
        private static (Vector2, float) SeenByOthers()
        {
            // The server answers with a position and Euler angles for the player with this
            // connection id.
            var seen = JObject.Parse(Call("POST", "meeting/DEMO/command/getplayerposition", "{ \"params\": [\"" + Manager.localPlayer.GetComponent<IPlayer>().PlayerConnectionID + "\"] }"));
            // Only x and z of the position and the turn about y are kept. For example, a rig at
            // (3, 0, 4) turned by 30 degrees gives ((3, 4), 30).
            return (new Vector2((float)seen["position"]["x"], (float)seen["position"]["z"]), (float)seen["rotation"]["y"]);
        }

        /// <summary>A button bound to both the layout's press action and its value action: pressed and let go.</summary>
        private static void Press(InputActionReference click, InputActionReference value)
        {
            // Both actions go to 1 and back to 0 with no frame in between. A press therefore only
            // counts if it is handled as the values change. One frame runs afterwards.
            click.action.SetValue(1f);
            value.action.SetValue(1f);
            click.action.SetValue(0f);
            value.action.SetValue(0f);
            EngineLoop.RunFrame();
        }

        /// <summary>The right hand's pointer, aimed at a canvas, reaches its raycaster; the trigger, pressed and let go, clicks the control.</summary>
        private static void PointAndPress(CSGXROrigin origin, GraphicRaycaster raycaster, GameObject control)
        {
            // The stand-in's raycaster is told what lies under the pointer on the canvas.
            raycaster.hitObjects.Add(control);
            // One frame lets the right hand's world-space input take this canvas's raycaster as
            // its target. That is checked before the trigger is used.
            EngineLoop.RunFrame();
            Assert.Same(raycaster, origin.RightController.GetComponentInChildren<WorldSpaceInput>().TargetRaycaster);
            // The trigger is held for one frame and released in the next, so both the press and
            // the release are handled and the click reaches the control.
            InputAction trigger = Layout(origin.RightController).Trigger.action;
            trigger.SetValue(1f);
            EngineLoop.RunFrame();
            trigger.SetValue(0f);
            EngineLoop.RunFrame();
        }

        #endregion

        #region Start in VR

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Start_WithAHeadset_TheLobbyShowsTheVRCanvas_TheDesktopInputGoes_TheHeadsetTakesTheCamera(bool headset)
        {
            // The theory runs once with OpenXR loaded and once with no device.
            if (headset)
            {
                XRSettings.LoadDeviceByName("OpenXR");
            }
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            EngineLoop.RunFor(0.1f);

            GameObject vrCanvas = GameObject.Find("VRCanvas(Clone)");
            // Each check flips with the headset. The VR canvas exists only in VR, while Rewired's
            // input and the event hub remain only without it.
            Assert.Equal(headset, vrCanvas != null);
            Assert.Equal(!headset, ReInput.isReady);
            // The event hub of builds without VR removes itself in VR.
            Assert.Equal(!headset, Object.FindObjectOfType<EventManager>() != null);
            if (!headset)
            {
                // Without a headset no platform manager exists, and there is nothing in VR left to
                // check.
                Assert.Null(Object.FindObjectOfType<RENDABEXPlatformManager>());
                return;
            }
            // In VR the lobby canvas is world-space and drawn for the UI raycast camera. It is
            // placed 1.5 units in front of the main camera. That camera hangs under the rig's
            // Camera Offset and follows its tracked pose driver.
            var canvas = vrCanvas.GetComponent<Canvas>();
            Assert.Equal(RenderMode.WorldSpace, canvas.renderMode);
            Assert.Same(GameObject.Find("UIRaycastCamera").GetComponent<Camera>(), canvas.worldCamera);
            Assert.Equal("Camera Offset", Camera.main.transform.parent.name);
            Assert.True(Camera.main.GetComponent<TrackedPoseDriver>().enabled);
            Assert.True(Near(Camera.main.transform.position + Camera.main.transform.forward * 1.5f, vrCanvas.transform.position));
        }

        #endregion

        #region The rig and the hands

        [Fact]
        public void Rig_ModelsOfTheConnectedMakers_TheStickTeleportsOntoTheFloorOnly_AndTurns30Degrees()
        {
            // Oculus hands get the Oculus Touch models. The left model's first child sits 0.05
            // back along z.
            CSGXROrigin origin = EnterInVR("Oculus", "Oculus");
            Assert.Equal("OculusTouchLeft(Clone)", Model(origin.LeftController).name);
            Assert.Equal("OculusTouchRight(Clone)", Model(origin.RightController).name);
            Assert.Equal(new Vector3(0f, 0f, -0.05f), Model(origin.LeftController).GetChild(0).localPosition);

            var interactor = origin.RightController.GetComponentInChildren<XRRayInteractor>();
            var line = interactor.GetComponent<LineRenderer>();
            // This is the fader's image. Its alpha rising above zero below shows that a teleport
            // took place.
            Image backScreen = origin.GetComponentInChildren<RENDABEXCameraFader>().GetComponentInChildren<Image>();
            InputAction stick = Layout(origin.RightController).PrimaryAxisValue.action;
            // The same stick motion is tried with a ray ending past the floor's edge first, then
            // with one ending on the floor.
            foreach (bool onFloor in new[] { false, true })
            {
                // Pushing the stick forward by 0.9 bends the ray into a projectile curve as soon
                // as the value is set.
                stick.SetValue(new Vector2(0f, 0.9f));
                Assert.Equal(XRRayInteractor.LineType.ProjectileCurve, interactor.lineType);
                // The ray's line visual draws the curve (the stand-in draws nothing): it ends just
                // above the meeting's floor, or past its edge.
                Vector3 end = new Vector3(3f, 0.2f, onFloor ? 4f : 140f);
                // The line has three points from the hand to the end. The middle one sits at half
                // the end's z, for example 2 for an end at z 4.
                line.positionCount = 3;
                line.SetPositions(new[] { Vector3.zero, new Vector3(1.5f, 1f, end.z / 2f), end });
                EngineLoop.RunFrame();
                // The teleport spot follows the line's last point. The line's far end turns green
                // only when that point is over the floor.
                Assert.Equal(end, origin.transform.Find("TeleportSpot(Clone)").position);
                Assert.Equal(onFloor ? Color.green : Color.white, line.colorGradient.Evaluate(1f));

                // Letting go straightens the ray. When the end was on the floor, the rig moves to
                // it at ground level, so (3, 0.2, 4) becomes (3, 0, 4). Past the edge the rig
                // stays at the origin.
                stick.SetValue(Vector2.zero);
                Assert.Equal(XRRayInteractor.LineType.StraightLine, interactor.lineType);
                Assert.True(Near(onFloor ? new Vector3(3f, 0f, 4f) : Vector3.zero, origin.transform.position));
                // The fade shows one frame later, and only after a teleport.
                EngineLoop.RunFrame();
                Assert.Equal(onFloor, backScreen.color.a > 0f);
            }

            // The left stick turns the rig. Pushed right, nothing happens yet; on release the rig
            // turns by 30 degrees.
            InputAction turn = Layout(origin.LeftController).PrimaryAxisValue.action;
            turn.SetValue(new Vector2(0.9f, 0f));
            Assert.Equal(0f, origin.transform.eulerAngles.y, 3);
            turn.SetValue(Vector2.zero);
            Assert.Equal(30f, origin.transform.eulerAngles.y, 3);
            // The others see the user where the rig went.
            Assert.True(EngineLoop.RunUntil(() => SeenByOthers().Equals((new Vector2(3f, 4f), 30f)), 10));

            // Any disconnect takes both models; the next connect brings each hand's maker's.
            InputDevices.Disconnect(InputDevices.GetDeviceAtXRNode(XRNode.RightHand));
            // One frame lets the rig react to the loss of the right hand.
            EngineLoop.RunFrame();
            Assert.Null(Model(origin.LeftController));
            Assert.Null(Model(origin.RightController));
            // Connecting an HTC right hand brings back the Oculus left model next to the HTC Vive
            // right one. The right hand's layout changes to the HTC Vive Right layout.
            InputDevices.Connect(XRNode.RightHand, "HTC");
            Assert.Equal("OculusTouchLeft(Clone)", Model(origin.LeftController).name);
            Assert.Equal("HTCViveRight(Clone)", Model(origin.RightController).name);
            Assert.Equal("HTC Vive Right", Layout(origin.RightController).Name);
        }

        [Fact]
        public void Rig_AMakerWithoutItsOwnLayouts_EachHandTakesALayoutForThatHand()
        {
            // Pico hands get the Oculus Touch models. The right hand's layout is one whose device
            // type is the right hand.
            CSGXROrigin origin = EnterInVR("Pico", "Pico");
            Assert.Equal("OculusTouchLeft(Clone)", Model(origin.LeftController).name);
            Assert.Equal("OculusTouchRight(Clone)", Model(origin.RightController).name);
            Assert.Equal(XRNode.RightHand, Layout(origin.RightController).deviceType);
        }

        [Fact]
        public void Hands_GripOpensTheRadialMenuThere_StickAndTriggerChooseTheVisitPoints_TheTriggerAimsTheLaser_BTalks()
        {
            CSGXROrigin origin = EnterInVR("Oculus", "Oculus");
            RENDABEXControllerLayout right = Layout(origin.RightController);
            RENDABEXRadialMenuManager radial = RENDABEXRadialMenuManager.Instance;
            // The menu's parent canvas is the object placed at the hand.
            Transform menuCanvas = radial.RadialMenu.transform.parent;
            // The right hand is put at a known place, so the canvas's offset can be measured from
            // it.
            origin.RightController.position = new Vector3(0.3f, 1.2f, 0.4f);
            // Both spawn points must reach the visit point manager before the menu's visit point
            // entry is opened.
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXSpawnPositionManager>.TryGetManager("DEMO", out var points) && points.GetVisitPoints().Length == 2, 10));

            // The grip opens the menu at once. After a frame, its canvas is world-space, tilted 60
            // degrees about the hand's x axis, and held at (0, 0.1, 0.05) from the hand, about
            // 0.112 away.
            right.GripValue.action.SetValue(1f);
            Assert.True(radial.RadialMenuIsActiv);
            EngineLoop.RunFrame();
            Assert.Equal(RenderMode.WorldSpace, menuCanvas.GetComponent<Canvas>().renderMode);
            Assert.Equal(origin.RightController.rotation * Quaternion.Euler(60f, 0f, 0f), menuCanvas.rotation);
            Assert.Equal(new Vector3(0f, 0.1f, 0.05f).magnitude, Vector3.Distance(origin.RightController.position, menuCanvas.position), 4);

            // Down on the stick is the third entry, the visit points; the trigger chooses it.
            right.PrimaryAxisValue.action.SetValue(new Vector2(0f, -1f));
            EngineLoop.RunFrame();
            // The index counts from zero, so 2 is the third entry.
            Assert.Equal(2, radial.RadialMenu.CurrentButtonIndex);
            // The trigger, held for a frame, chooses the entry. Each of the two spawn points then
            // shows as one PoiItem.
            right.Trigger.action.SetValue(1f);
            EngineLoop.RunFrame();
            right.Trigger.action.SetValue(0f);
            right.PrimaryAxisValue.action.SetValue(Vector2.zero);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<PoiItem>().Length == 2, 2));
            // Releasing the grip closes the menu only after some time, so 0.6 is run before the
            // check.
            right.GripValue.action.SetValue(0f);
            EngineLoop.RunFor(0.6f);
            Assert.False(radial.RadialMenuIsActiv);

            // The trigger held points the laser from the hand's ray to what it meets.
            var wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // A default cube is one unit deep, so its near face lies at z 4.5. With the trigger at
            // 0.95, the laser's second point lands there, straight ahead of the hand at (0.3,
            // 1.2).
            wall.transform.position = new Vector3(0.3f, 1.2f, 5f);
            right.TriggerValue.action.SetValue(0.95f);
            EngineLoop.RunFor(0.1f);
            LineRenderer laser = Manager.localPlayer.GetComponent<RENDABEXLineRenderer>().TubeRenderer;
            Assert.True(laser.enabled);
            Assert.True(Near(new Vector3(0.3f, 1.2f, 4.5f), laser.GetPosition(1)));
            right.TriggerValue.action.SetValue(0f);

            // The push-to-talk event is static, so the handler is removed in finally and never
            // counts presses in other tests. One B press must raise it exactly once.
            int talks = 0;
            Action onTalk = () => talks++;
            RENDABEXVoiceEvents.OnPlayerPushToTalkInVR += onTalk;
            try
            {
                Press(right.BButton, right.BButtonValue);
                Assert.Equal(1, talks);
            }
            finally
            {
                RENDABEXVoiceEvents.OnPlayerPushToTalkInVR -= onTalk;
            }
        }

        #endregion

        #region World-space canvases and the help screen

        [Fact]
        public void Canvases_WorldSpace_TheMenuFromXBeforeTheHead_HelpShowsTheControllersOnceFound_AFieldShowsTheKeyboardHint()
        {
            CSGXROrigin origin = EnterInVR("Oculus", "Oculus");
            // In VR the HUD is world-space, the VR event system is the current one, and the radial
            // menu's input object does not exist.
            Assert.Equal(RenderMode.WorldSpace, Object.FindObjectOfType<RENDABEXPlayerUI_2_0>().GetComponent<Canvas>().renderMode);
            Assert.Equal("VREventSystem", EventSystem.current.name);
            Assert.Null(GameObject.Find("RadialMenuInput"));

            RENDABEXControllerLayout left = Layout(origin.LeftController);
            // The left X button opens the menu 1.5 in front of the head, placed the same way as
            // the lobby's VR canvas.
            Press(left.XButton, left.XButtonValue);
            EngineLoop.RunFrame();
            RENDABEXManueCanvas menu = Object.FindObjectOfType<RENDABEXManueCanvas>();
            Assert.Equal(RenderMode.WorldSpace, menu.GetComponent<Canvas>().renderMode);
            Transform head = Camera.main.transform;
            Assert.True(Near(head.position + head.forward * 1.5f, menu.transform.position));

            // Selecting a text field shows the keyboard hint after that field only.
            var fields = menu.GetComponentsInChildren<TMPro.TMP_InputField>(true);
            // Selecting the first field adds exactly one hint. It sits as the sibling right after
            // that field's parent.
            EventSystem.current.SetSelectedGameObject(fields[0].gameObject);
            Transform hint = Assert.Single(menu.GetComponentsInChildren<Transform>(true), t => t.name == "KeyboardHint(Clone)");
            Assert.Equal(fields[0].transform.parent.GetSiblingIndex() + 1, hint.GetSiblingIndex());

            // With no controller the help screen says so, and shows the maker's once one connects.
            InputDevices.Disconnect(InputDevices.GetDeviceAtXRNode(XRNode.LeftHand));
            // With both hands gone, the help button is clicked through its onClick.
            InputDevices.Disconnect(InputDevices.GetDeviceAtXRNode(XRNode.RightHand));
            menu.transform.Find("Buttons/HelpButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrame();
            RENDABEXHelpScreenLanguage help = Object.FindObjectOfType<RENDABEXHelpScreenLanguage>();
            Assert.Equal(RenderMode.WorldSpace, help.GetComponent<Canvas>().renderMode);
            // While no controller is found, the no-controller text shows. Once the right hand
            // connects, the last controller view carries the Oculus sprite and the right-hand
            // button layout.
            Assert.NotNull(GameObject.Find("NoControllerText(Clone)"));
            InputDevices.Connect(XRNode.RightHand, "Oculus");
            EngineLoop.RunFor(0.1f);
            CSGVRHelpScreenGetController shown = help.GetComponentsInChildren<CSGVRHelpScreenGetController>().Last();
            Assert.Contains(shown.GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == "Oculus");
            Assert.NotNull(shown.transform.Find("Buttons/Oculus RightHand Buttons(Clone)"));

            // Closing destroys the help screen, which Unity's overloaded equality then reports as
            // null. The next X press shuts the menu.
            help.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrame();
            Assert.True(help == null);
            Press(left.XButton, left.XButtonValue);
            EngineLoop.RunFrame();
            Assert.False(RENDABEXManueCanvas.MenuIsShown);
        }

        [Fact]
        public void Help_WhileNoControllerIsFound_ItShowsOneNoControllerLayout()
        {
            // No controller connects here while the help screen runs for 0.5. However many frames
            // pass, exactly one controller view must exist.
            CSGXROrigin origin = EnterInVR("Oculus", "Oculus");
            RENDABEXControllerLayout left = Layout(origin.LeftController);
            Press(left.XButton, left.XButtonValue);
            EngineLoop.RunFrame();
            InputDevices.Disconnect(InputDevices.GetDeviceAtXRNode(XRNode.LeftHand));
            InputDevices.Disconnect(InputDevices.GetDeviceAtXRNode(XRNode.RightHand));
            Object.FindObjectOfType<RENDABEXManueCanvas>().transform.Find("Buttons/HelpButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFor(0.5f);
            Assert.Single(Object.FindObjectOfType<RENDABEXHelpScreenLanguage>().GetComponentsInChildren<CSGVRHelpScreenGetController>());
        }

        #endregion

        #region Vive wand

        [Fact]
        public void ViveWand_TheToolkitMakesOneForEachHand_ItsGripHidesThatHandsRayAndCursor()
        {
            // With HTC hands, the toolkit's device manager holds two active Vive wand controllers.
            EnterInVR("HTC", "HTC");
            Assert.True(MixedRealityServiceRegistry.TryGetService(out XRSDKDeviceManager devices));
            Assert.Equal(2, devices.ActiveControllers.Count(c => c is RENDABEXViveWandController));
            var line = GameObject.Find("RightHandRayPointer").GetComponent<MixedRealityLineRenderer>();
            var cursor = line.GetComponentInChildren<BaseCursor>();
            // The left ray is kept so the test can show that a grip on one wand leaves the other
            // wand's ray as it was.
            var otherLine = GameObject.Find("LeftHandRayPointer").GetComponent<MixedRealityLineRenderer>();

            InputDevice wand = InputDevices.GetDeviceAtXRNode(XRNode.RightHand);
            // The grip is set on the device itself. After a frame the right ray's width drops from
            // 0.5 to 0 and its cursor hides. Releasing the grip restores both.
            wand.SetFeatureValue(CommonUsages.gripButton, true);
            EngineLoop.RunFrame();
            Assert.Equal(0f, line.WidthMultiplier);
            Assert.False(cursor.IsVisible);
            Assert.Equal(0.5f, otherLine.WidthMultiplier);
            wand.SetFeatureValue(CommonUsages.gripButton, false);
            EngineLoop.RunFrame();
            Assert.Equal(0.5f, line.WidthMultiplier);
            Assert.True(cursor.IsVisible);
        }

        #endregion

        #region Marker and pointer

        [Fact]
        public void Marker_TheHandPanelsButtonClickedWithThePointer_SetsAMarkerWhereTheUserLooks_AnotherUserGetsIt()
        {
            CSGXROrigin origin = EnterInVR("Oculus", "Oculus");
            // The headset, 1.6 m above the floor, looks at a spot on it.
            Vector3 spot = new Vector3(0.5f, 0f, 2f);
            // With the head 1.6 above the floor and looking at (0.5, 0, 2), that spot is where the
            // marker must land.
            Camera.main.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            Camera.main.transform.LookAt(spot);

            // The panel follows the left hand, held out to the left; the right hand points at it from in front.
            origin.LeftController.position = new Vector3(-1.5f, 1f, 0.3f);
            origin.RightController.position = new Vector3(-1.5f, 1.1f, 0f);
            EngineLoop.RunFrame();
            Transform panel = GameObject.Find("VRToolsCanvas").transform;
            Assert.True(Near(new Vector3(-1.5f, 1.1f, 0.35f), panel.position));
            PointAndPress(origin, panel.GetComponent<GraphicRaycaster>(), panel.Find("MarkerButton").gameObject);
            // The marker is found by name among the client's spawned network objects, skipping
            // destroyed entries.
            NetworkIdentity Marker() => NetworkClient.spawned.Values.FirstOrDefault(i => i != null && i.name.StartsWith("Marker"));
            Assert.True(EngineLoop.RunUntil(() => Marker() != null, 10), Server.Output);
            Vector3 marked = Marker().transform.position;
            // The marker lies on the spot the head looks at, and its VR model is scaled by 100 on
            // each axis.
            Assert.True(Near(spot, marked));
            Assert.Equal(new Vector3(100f, 100f, 100f), GameObject.Find("VRMarker(Clone)").transform.localScale);

            // Bob leaves; Ann, joining the meeting, gets the marker from the server.
            RENDABEXControllerLayout left = Layout(origin.LeftController);
            // X opens the menu, and its logout button ends the session. The client must be
            // disconnected and back in the lobby.
            Press(left.XButton, left.XButtonValue);
            Object.FindObjectOfType<RENDABEXManueCanvas>().transform.Find("Buttons/LogoutButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => !NetworkClient.isConnected && GameObject.Find("LobbyCanvas") != null, 10));
            // The same client comes back under the name Ann. The marker she sees can only come
            // from the server.
            Client.UsernameChanged("Ann");
            Client.FindMirrorServer();
            Assert.True(EngineLoop.RunUntil(() => Manager.localPlayer != null && Manager.localPlayer.GetComponent<IPlayer>().PlayerName == "Ann", 20), Server.Output);
            Assert.True(EngineLoop.RunUntil(() => Marker() != null, 10));
            // Ann's copy of the marker sits where Bob placed his.
            Assert.True(Near(marked, Marker().transform.position));

            // Bob's player let go of the trigger's laser: Ann's shows, and nothing fails.
            var errors = new System.Collections.Generic.List<string>();
            // Errors and exceptions from Unity's log are collected while Ann uses the trigger's
            // laser. The log event is global, so the handler is removed in finally.
            Action<string, string, LogType> onLog = (message, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message); };
            Application.logMessageReceived += onLog;
            try
            {
                RENDABEXControllerLayout right = Layout(CSGXROrigin.instance.RightController);
                right.TriggerValue.action.SetValue(0.95f);
                EngineLoop.RunFor(0.1f);
                right.TriggerValue.action.SetValue(0f);
                Assert.True(Manager.localPlayer.GetComponent<RENDABEXLineRenderer>().TubeRenderer.enabled);
                Assert.Empty(errors);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }

        [Fact]
        public void Pointer_AimedAtAnAnnotationPanelsNextButton_TheTriggerShowsTheNextPicture()
        {
            using var media = new MediaServer();
            // The two pictures differ in width, 40 and 50, so the shown texture's width tells
            // which one is up.
            string a = media.Put("a.png", AnnotationTests.Png(40, 30)), b = media.Put("b.png", AnnotationTests.Png(50, 30));
            CSGXROrigin origin = EnterInVR("Oculus", "Oculus");
            // A flat Screen part 5 units ahead carries an image annotation listing both URLs
            // joined by ';'. Adding the model builds the image panel from it.
            var file = new GlbModel().Part("Screen", new Vector3(0f, 0f, 5f), AnnotationPanelTests.Flat, AnnotationPanelTests.Annotation("RENDABEX_Image", "Server", a + ";" + b));
            var image = AddModel(media, "hall.glb", file.Bytes).GetComponentInChildren<RENDABEX_Image>();
            RawImage shown = image.GetComponentInChildren<RawImage>();
            // The first picture must load before the page is turned.
            Assert.True(EngineLoop.RunUntil(() => shown.texture != null && shown.texture.width == 40, 5));

            // The right hand, half a metre above the panel lying on its part, points down at it.
            origin.RightController.SetPositionAndRotation(image.Canvas.transform.position + Vector3.up * 0.5f, Quaternion.Euler(90f, 0f, 0f));
            PointAndPress(origin, image.Canvas.GetComponent<GraphicRaycaster>(), AnnotationPanelTests.PageButton(image, "Next").gameObject);
            // After the click the panel shows the second picture, which is 50 wide.
            Assert.Equal(50, shown.texture.width);
        }

        #endregion
    }
}
