/*
 * Tests the Quarerex edition inside the engine harness by feeding the deeplink handler a link,
 * running frames through EngineLoop and checking the resulting scene. JoinQuarerex sets the link,
 * starts the meeting server with Room and joins as Bob. LoadModels then raises the models-loaded
 * event that spawns the world whose zones the later tests walk into with MoveTo. Input comes from
 * Rewired player 0 and the Input class, each press paired with a release. Private timers are
 * shortened with Set before the frames that read them. The chat test also starts a second client
 * process and reads its log.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using Mirror;
using RENDABEX.I4.Deeplinking;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.PlayerUI;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.UI.Lobby;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The Quarerex edition, chosen by the link the program is opened with: its lobby and intro
    /// video, the world set up once the models are loaded, its avatars, the zones (flight,
    /// gravity, teleports, ambience) and the chat bubbles.
    /// </summary>
    public class QuarerexTests : MeetingTest
    {
        /// <summary>
        /// Tests append further query parameters to it (specialavatar, meetingid, username,
        /// autologin).
        /// </summary>
        private const string Link = "i4meeting://join?edition=quarerex&webservice=127.0.0.1";

        /// <summary>The edition's room, with two visit points.</summary>
        private const string Room = "{ \"meetingId\": \"4WVG\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777,"
            + " \"spawnPoints\": [ { \"id\": 0, \"name\": \"Entrance\", \"position\": { \"x\": 0, \"y\": 0, \"z\": 0 }, \"rotation\": { \"x\": 0, \"y\": 0, \"z\": 0 } },"
            + " { \"id\": 1, \"name\": \"Crater\", \"position\": { \"x\": 40, \"y\": 0, \"z\": 25 }, \"rotation\": { \"x\": 0, \"y\": 180, \"z\": 0 } } ] }";

        /// <summary>
        /// Made anew for each test in the constructor and emptied again in Dispose.
        /// </summary>
        private readonly DeeplinkHandler link;

        public QuarerexTests()
        {
            link = new GameObject("Deeplink").AddComponent<DeeplinkHandler>();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clearing the link and the page URL keeps one test's edition, special avatar or WebGL
            // address from carrying into the next.
            link.Deeplink(null);
            Application.absoluteURL = "";
        }

        #region Helpers

        /// <summary>
        /// Tests set its buttons and axes directly. Each SetButton or SetAxis to an active value is
        /// followed by a reset so that later frames and tests see no held input.
        /// </summary>
        private static Rewired.Player Keys => Rewired.ReInput.players.GetPlayer(0);

        /// <summary>Bob joins the room in the Quarerex edition.</summary>
        private GameObject JoinQuarerex()
        {
            // The link goes in before the server starts and Bob joins.
            link.Deeplink(Link);
            StartMeetingServer(Room);
            JoinAsClient("4WVG", "Bob");
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            return Manager.localPlayer;
        }

        /// <summary>The meeting's radial menu, then the models reported loaded (as the loader does).</summary>
        private static QuarerexGameManager LoadModels()
        {
            GameObject menu = Scenes.Inactive("RadialMenu");
            // Both components are added, and the menu given its name, before the menu object is
            // activated. One frame then runs before the models are reported loaded.
            Scenes.Child(menu.transform, "rendabexMenu").AddComponent<UltimateRadialMenu>().radialMenuName = "rendabexMenu";
            Scenes.Child(menu.transform, "RadialMenuManager").AddComponent<RENDABEXRadialMenuManager>();
            menu.SetActive(true);
            EngineLoop.RunFrame();
            RENDABEXCharacterEvents.LoadModelsDone();
            return QuarerexGameManager.Instance;
        }

        /// <summary>A zone (or other part) of the world the manager spawned.</summary>
        private static GameObject World(string name) => GameObject.Find("QuarerexWorld(Clone)").transform.Find(name).gameObject;

        /// <summary>Puts the player there (as its own teleport does) and runs the frame whose physics step sees it.</summary>
        private static void MoveTo(GameObject player, Vector3 position)
        {
            // The zone assertions made right after MoveTo rely on the trigger callbacks of this
            // one frame.
            player.GetComponent<RENDABEXPlayerController>().TeleportToPosition(position, player.transform.rotation);
            EngineLoop.RunFrame();
        }

        private static void Click()
        {
            // Down and up fall on separate frames, so both a press and a release are seen, and the
            // button is left up.
            Input.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Drops the height, so that arrival checks compare only x and z, wherever the controller
        /// settles vertically.
        /// </summary>
        private static Vector2 Ground(Vector3 v) => new Vector2(v.x, v.z);

        #endregion

        #region Lobby

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Lobby_SetsTheRoomTheAvatarsAndTheDefaults_AndTheSpecialAvatarFollowsTheLink(bool webGL)
        {
            // On WebGL the meeting ID comes from the page URL's meetingid (ROOM7). Otherwise the
            // field is expected to hold 4WVG.
            if (webGL)
            {
                Application.platform = RuntimePlatform.WebGLPlayer;
                Application.absoluteURL = "http://127.0.0.1/quarerex/index.html?meetingid=ROOM7";
            }
            // Non-default values stored first show that the lobby overwrites them: colour 1, 1, 1,
            // gender 0, jump strength 5 and quality 0.
            PlayerPrefs.SetFloat("PlayerColorRed", 0.2f);
            PlayerPrefs.SetInt("CharacterGender", 2);
            PlayerPrefs.SetInt("JumpStrength", 8);
            QualitySettings.SetQualityLevel(3);
            // specialavatar=451 makes the lobby offer the special avatar and show LoginLogout.
            // Later in this test, 450 removes both again.
            link.Deeplink(Link + "&specialavatar=451");
            Scenes.StartClient();
            EngineLoop.RunFor(0.2f);

            var lobby = Object.FindObjectOfType<QuarerexLobbyManager>();
            var panel = Object.FindObjectOfType<RENDABEXLoginPanel>();
            Transform meetingID = panel.transform.Find("MeetingIDInput");
            Assert.Equal(webGL ? "ROOM7" : "4WVG", meetingID.GetComponent<TMP_InputField>().text);
            Assert.Equal(webGL ? "ROOM7" : "4WVG", Client.MeetingID);
            // The ID is filled in for the user, and its field is kept hidden.
            Assert.False(meetingID.gameObject.activeSelf);
            Assert.NotNull(panel.transform.Find("QuarerexIntroVideo(Clone)"));

            Assert.Equal(new[] { 1f, 1f, 1f }, new[] { "Red", "Green", "Blue" }.Select(c => PlayerPrefs.GetFloat("PlayerColor" + c)));
            Assert.Equal(0, PlayerPrefs.GetInt("CharacterGender"));
            Assert.Equal(5, PlayerPrefs.GetInt("JumpStrength"));
            Assert.Equal(0, PlayerPrefs.GetInt("Quality"));
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(4, panel.GetComponent<RENDABEXAvatarSprites>().AvatarSprites.Length);
            Assert.Equal("QuarerexAvatar0", panel.transform.Find("Avatar").GetComponent<Image>().sprite.name);
            // The radial menu's input stays off while in the lobby.
            Assert.False(panel.transform.parent.Find("EventSystem").GetComponent<RENDABEXRadialMenuInputManager>().enabled);

            GameObject loginLogout = panel.transform.Find("LoginLogout").gameObject;
            Assert.True(lobby.isSpecialAvatar);
            Assert.True(loginLogout.activeSelf);

            // The edition's options menu: its pictures, no colours, and the special avatar to choose.
            panel.OpenOptionsUi();
            EngineLoop.RunFrame();
            Transform avatars = Object.FindObjectOfType<RENDABEXManueCanvas>().transform.Find("AvatarPanel");
            Assert.Equal("QuarerexAvatar1", avatars.Find("Models/Model1/Image").GetComponent<Image>().sprite.name);
            Assert.False(avatars.Find("Colors").gameObject.activeSelf);
            GameObject special = avatars.Find("SpecialAvatar").gameObject;
            Assert.True(special.activeSelf);
            // Choosing the special avatar stores gender 3, the index at which the Avatars test
            // finds the special model.
            special.GetComponent<Toggle>().isOn = true;
            Assert.Equal(3, PlayerPrefs.GetInt("CharacterGender"));

            // A later link with another value takes the special avatar away.
            link.Deeplink(Link + "&specialavatar=450");
            EngineLoop.RunFor(0.1f);
            Assert.False(lobby.isSpecialAvatar);
            Assert.False(loginLogout.activeSelf);
        }

        [Fact]
        public void Lobby_WithoutTheSpecialLink_NeverShowsTheSignIn_AndTheVideoPlaysOnTheFirstClick()
        {
            link.Deeplink(Link);
            Scenes.StartClient();
            EngineLoop.RunFrame();
            // Without specialavatar the sign-in is hidden already after the first frame.
            Assert.False(Object.FindObjectOfType<RENDABEXLoginPanel>().transform.Find("LoginLogout").gameObject.activeSelf);
            EngineLoop.RunFor(0.1f);

            var intro = Object.FindObjectOfType<QuarerexVideoPlayer>();
            var video = intro.GetComponentInChildren<VideoPlayer>();
            var image = intro.transform.Find("VideoImage").GetComponent<RawImage>();
            GameObject playSign = intro.transform.Find("PlayVideo").gameObject;
            // The intro waits, neither playing nor shown, until the user clicks.
            Assert.False(video.isPlaying);
            Assert.False(image.enabled);

            // The first click starts the video, shows its image and hides the play sign.
            Click();
            Assert.True(video.isPlaying);
            Assert.True(image.enabled);
            Assert.False(playSign.activeSelf);
        }

        #endregion

        #region World

        [Fact]
        public void World_OnceTheModelsAreLoaded_IsSpawned_TheLightOff_TheFloorHiddenLater_AndAClickClosesTheFocusPanel()
        {
            GameObject player = JoinQuarerex();
            var game = QuarerexGameManager.Instance;
            // The light and floor exist before the models load, so the manager can switch the
            // light off and later hide the floor. FloorHideTimer is shortened to 0.5 s so that
            // this happens within the test.
            var light = new GameObject("Sun");
            light.AddComponent<Light>();
            GameObject floor = GameObject.FindGameObjectWithTag("Floor") ?? new GameObject("Floor") { tag = "Floor" };
            game.Set("StandardLight", light).Set("FloorHideTimer", 0.5f);
            // The far plane is already 3000 on joining. The near plane becomes 0.1 only after the
            // world spawns.
            Assert.Equal(3000f, Camera.main.farClipPlane);
            Assert.Null(GameObject.Find("QuarerexWorld(Clone)"));

            LoadModels();
            Assert.NotNull(GameObject.Find("QuarerexWorld(Clone)"));
            Assert.Equal(0.1f, Camera.main.nearClipPlane);
            Assert.False(light.activeSelf);
            Assert.Equal(RENDABEXRadialElementFunktion.CAMERA_3RD_PERSON_VIEW, RENDABEXRadialMenuManager.Instance.currentMode);
            Assert.True(floor.activeSelf);

            // Within 1 s of loading, the focus panel appears. While it is up, a locked cursor is
            // freed and shown again by the next frame, and a click removes the panel.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("QuarerexFocusLost(Clone)") != null, 1));
            Cursor.lockState = CursorLockMode.Locked;
            EngineLoop.RunFrame();
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
            Click();
            Assert.Null(GameObject.Find("QuarerexFocusLost(Clone)"));

            // Up to 2 s for the shortened floor timer. The extra second lets the player settle,
            // and y must end at 0 to three decimals.
            Assert.True(EngineLoop.RunUntil(() => !floor.activeSelf, 2));
            // The world's own ground holds the player.
            EngineLoop.RunFor(1f);
            Assert.Equal(0f, player.transform.position.y, 3);
        }

        [Fact]
        public void Meeting_TheHudNamesTheEdition_WithoutTheMeetingsTools_MenuAndTutorialTrimmed()
        {
            JoinQuarerex();
            RENDABEXPlayerUI_2_0 hud = null;
            // The HUD may take up to 5 s to appear. One more frame passes before its label is
            // read.
            Assert.True(EngineLoop.RunUntil(() => (hud = Object.FindObjectOfType<RENDABEXPlayerUI_2_0>()) != null, 5));
            EngineLoop.RunFrame();
            Transform label = hud.transform.Find("MeetingID");
            Assert.Equal("QUAREREX", label.GetComponent<TMP_Text>().text);
            Assert.Equal(200f, label.GetComponent<RectTransform>().rect.width);
            Assert.False(hud.transform.Find("Tools").gameObject.activeSelf);
            Assert.False(hud.transform.Find("ToolWindows").gameObject.activeSelf);

            // The menu in the meeting: the colours hidden, no special avatar without the lobby's link.
            Keys.SetButton("MAINMENU", true);
            EngineLoop.RunFrame();
            Keys.SetButton("MAINMENU", false);
            EngineLoop.RunFrame();
            var menu = Object.FindObjectOfType<RENDABEXManueCanvas>();
            Assert.False(menu.transform.Find("AvatarPanel/Colors").gameObject.activeSelf);
            // The lobby link with specialavatar was never given in this test, so the toggle stays
            // hidden.
            Assert.False(menu.transform.Find("AvatarPanel/SpecialAvatar").gameObject.activeSelf);

            // The tutorial it turns on shows no push-to-talk key.
            var tutorial = menu.transform.Find("ExtrasPanel/HowTo/HowToToggle").GetComponent<Toggle>();
            // A Toggle only raises its change event when the value changes, so it is turned off
            // and then on to make sure the tutorial opens.
            tutorial.isOn = false;
            tutorial.isOn = true;
            EngineLoop.RunFrame();
            var howTo = Object.FindObjectOfType<RENDABEXHowToUi_2_0>();
            Assert.False(howTo.transform.Find("Speak").gameObject.activeSelf);
            Assert.True(howTo.transform.Find("Jump").gameObject.activeSelf);
        }

        [Fact]
        public void FallingPlayer_FlyingBelowTheWorld_IsPutBackUprightAtTheStart_WalkingAgain()
        {
            GameObject player = JoinQuarerex();
            LoadModels();
            var controller = player.GetComponent<RENDABEXPlayerController>();
            EngineLoop.RunFrame();
            // In the fly zone the CharacterController is off. The player's 90° yaw and the
            // camera's 90° pitch make flying along the view go straight down.
            MoveTo(player, World("FlyZone").transform.position);
            Assert.False(controller.characterController.enabled);
            player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Camera.main.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

            Vector3? putAt = null;
            Quaternion rotation = default;
            bool walking = false;
            // The first call fixes the reported position through ??=, while rotation and walking
            // keep the values from the latest call.
            Action fell = () =>
            {
                putAt ??= player.transform.position;
                rotation = player.transform.rotation;
                walking = controller.characterController.enabled;
            };
            RENDABEXCharacterEvents.OnFallingInfinite += fell;
            try
            {
                // Flying along the view, which looks straight down.
                Keys.SetAxis("WALK", 1f);
                Assert.True(EngineLoop.RunUntil(() => putAt != null, 10));
            }
            finally
            {
                // Unsubscribing and zeroing WALK in finally leaves no handler or held axis behind
                // if the wait fails.
                RENDABEXCharacterEvents.OnFallingInfinite -= fell;
                Keys.SetAxis("WALK", 0f);
            }
            // After an endless fall the player is back at (0, 1, 0) with the player and camera
            // rotations reset and walking on again.
            Assert.Equal(new Vector3(0f, 1f, 0f), putAt.Value);
            Assert.Equal(Quaternion.identity, rotation);
            Assert.Equal(Quaternion.identity, Camera.main.transform.localRotation);
            Assert.True(walking);
        }

        #endregion

        #region Avatars

        [Fact]
        public void Avatars_WearTheEditionsSkinsAndTheSpecialModel_TheChosenModelShownOnceTheServerSyncsIt()
        {
            GameObject player = JoinQuarerex();
            // Models 0 and 1 carry the edition's skins by material name, and index 3 is the
            // special model's clone.
            GameObject[] models = player.GetComponent<RENDABEXChangeMyCharacter>().CharmodelGet();
            Assert.Equal("Moerph", models[0].GetComponentInChildren<SkinnedMeshRenderer>(true).sharedMaterial.name);
            Assert.Equal("Pyrill", models[1].GetComponentInChildren<SkinnedMeshRenderer>(true).sharedMaterial.name);
            Assert.Equal("SpecialBlond(Clone)", models[3].name);
            Assert.False(player.transform.Find("CharacterModel3").gameObject.activeSelf);
            // Only the first model is shown after joining.
            Assert.Equal(new[] { true, false, false, false }, models.Select(m => m.activeSelf));

            // The change goes through the server's sync, so showing model 3 may take up to 10 s.
            // Afterwards it is the only one active.
            RENDABEXCharacterEvents.ChangeCharModel(3);
            Assert.True(EngineLoop.RunUntil(() => models[3].activeSelf, 10));
            Assert.Equal(new[] { false, false, false, true }, models.Select(m => m.activeSelf));
        }

        #endregion

        #region Zones

        [Fact]
        public void Zones_FlyAlongTheView_LunarAndNormalGravity()
        {
            GameObject player = JoinQuarerex();
            LoadModels();
            var controller = player.GetComponent<RENDABEXPlayerController>();
            var collider = player.GetComponentInChildren<QuarerexCollider>();
            GameObject fly = World("FlyZone"), lunar = World("LunarLandscape"), normal = World("NormalWalk");
            EngineLoop.RunFrame();
            // Each zone is an invisible convex trigger MeshCollider with no BoxCollider. The frame
            // before lets the world set them up.
            Assert.All(new[] { fly, lunar, normal }, z =>
            {
                Assert.Null(z.GetComponent<BoxCollider>());
                Assert.True(z.GetComponent<MeshCollider>().isTrigger && z.GetComponent<MeshCollider>().convex);
                Assert.False(z.GetComponent<MeshRenderer>().enabled);
            });
            Assert.True(controller.characterController.enabled);

            MoveTo(player, fly.transform.position);
            Assert.False(controller.characterController.enabled);
            Assert.True(collider.isFlyMode);
            // Free flight goes where the view looks, turned right with the mouse (+x), at twice the walking speed, and up with JUMP.
            Keys.SetAxis("HORIZONTALVIEW", 90f);
            EngineLoop.RunFrame();
            Keys.SetAxis("HORIZONTALVIEW", 0f);
            Keys.SetAxis("WALK", 1f);
            Vector3 start = player.transform.position;
            float time = Time.time;
            EngineLoop.RunFor(0.5f);
            Keys.SetAxis("WALK", 0f);
            Vector3 moved = player.transform.position - start;
            Assert.InRange(moved.x / (Time.time - time), 1.8f * controller.moveSpeed, 2.2f * controller.moveSpeed);
            // The view is level, so flying forward keeps the height within 0.01.
            Assert.InRange(moved.y, -0.01f, 0.01f);
            // Holding JUMP for 0.2 s in flight must raise the player more than 0.5.
            Keys.SetButton("JUMP", true);
            float height = player.transform.position.y;
            EngineLoop.RunFor(0.2f);
            Keys.SetButton("JUMP", false);
            Assert.True(player.transform.position.y > height + 0.5f);

            // Flying on into the lunar landscape ends the flight there.
            Camera.main.transform.rotation = Quaternion.LookRotation(lunar.transform.position - player.transform.position);
            Keys.SetAxis("WALK", 1f);
            Assert.True(EngineLoop.RunUntil(() => !collider.isFlyMode, 10));
            Keys.SetAxis("WALK", 0f);
            Assert.Equal(10, PlayerPrefs.GetInt("JumpStrength"));
            Assert.Equal(-5f, controller.gravity);
            Assert.True(controller.characterController.enabled);

            // Re-entering the fly zone and then the normal one restores jump strength 5, gravity
            // -19 and walking.
            MoveTo(player, fly.transform.position);
            Assert.True(collider.isFlyMode);
            MoveTo(player, normal.transform.position);
            Assert.Equal(5, PlayerPrefs.GetInt("JumpStrength"));
            Assert.Equal(-19f, controller.gravity);
            Assert.True(controller.characterController.enabled);
            Assert.False(collider.isFlyMode);
        }

        [Fact]
        public void Teleport_AfterTheWait_TakesThePlayerToTheVisitPoint_LeavingBeforeCancelsIt()
        {
            GameObject player = JoinQuarerex();
            // The teleport target comes from the room's visit points, so the test waits until the
            // 4WVG position manager has both of them.
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXSpawnPositionManager>.TryGetManager("4WVG", out var points) && points.GetVisitPoints().Length == 2, 10));
            LoadModels();
            EngineLoop.RunFrame();
            GameObject zone = World("Teleport"), cover = World("TeleportCover");
            var beam = zone.GetComponentInChildren<Animation>();
            // The teleport wait is shortened to 0.5 s. The cover starts hidden.
            zone.GetComponent<QuarerexTeleport>().Set("TimeToTeleport", 0.5f);
            Assert.False(cover.activeSelf);

            // Entering shows the cover and starts the beam. Leaving after 0.2 s, under the 0.5 s
            // wait, hides the cover and stops the beam. A further 0.6 s confirms that no teleport
            // follows.
            MoveTo(player, zone.transform.position);
            Assert.True(cover.activeSelf);
            Assert.True(beam.isPlaying);
            EngineLoop.RunFor(0.2f);
            MoveTo(player, Vector3.zero);
            Assert.False(cover.activeSelf);
            Assert.False(beam.isPlaying);
            EngineLoop.RunFor(0.6f);
            Assert.NotEqual(new Vector2(40f, 25f), Ground(player.transform.position));

            // On the second entry, after 0.3 s the player is still there. Within 2 s they reach
            // the Crater point at (40, 25), facing yaw 180 as Room gives it.
            MoveTo(player, zone.transform.position);
            EngineLoop.RunFor(0.3f);
            Assert.NotEqual(new Vector2(40f, 25f), Ground(player.transform.position));
            Assert.True(EngineLoop.RunUntil(() => Ground(player.transform.position) == new Vector2(40f, 25f), 2));
            Assert.Equal(180f, player.transform.eulerAngles.y, 3);
            // Taken out of the zone: the cover goes.
            EngineLoop.RunFrame();
            Assert.False(cover.activeSelf);
        }

        [Fact]
        public void ZoneAudio_NamedAfterTheZone_FadesInOnEnteringAndOutOnLeaving()
        {
            using var files = new MediaServer();
            // The clip is looked up as BaseURL plus the zone's name, so it is put under
            // audio/Birds.
            files.Put("audio/Birds", Encoding.ASCII.GetBytes("OggS"));

            GameObject player = JoinQuarerex();
            LoadModels();
            GameObject zone = World("Birds");
            // The clips from this test's server, before the zone starts.
            zone.GetComponent<QuarerexAudioPlayer>().Set("BaseURL", files.Url + "audio/").Set("FadeTimer", 0.5f);
            EngineLoop.RunFrame();
            var source = zone.GetComponent<AudioSource>();
            Assert.True(EngineLoop.RunUntil(() => source.clip != null, 10));
            // Counting requests shows that the clip came from this server.
            Assert.NotEqual(0, files.Count("audio/Birds"));
            Assert.True(source.loop);
            // Fully 3D, heard up to 30 units away, looping and silent until the zone is entered.
            Assert.Equal(1f, source.spatialBlend);
            Assert.Equal(30f, source.maxDistance);
            Assert.False(source.isPlaying);

            // Entering starts playback at once. A frame later the volume is partway through the
            // 0.5 s fade, and it reaches 1 within 2 s.
            MoveTo(player, zone.transform.position);
            Assert.True(source.isPlaying);
            EngineLoop.RunFrame();
            Assert.InRange(source.volume, 0.01f, 0.99f);
            Assert.True(EngineLoop.RunUntil(() => source.volume == 1f, 2));

            // Leaving fades out: the clip still plays on the next frame and stops within 2 s at
            // volume 0.
            MoveTo(player, Vector3.zero);
            EngineLoop.RunFrame();
            Assert.True(source.isPlaying);
            Assert.True(EngineLoop.RunUntil(() => !source.isPlaying, 2));
            Assert.Equal(0f, source.volume);
        }

        [Fact]
        public void ZoneAudio_EnteredBeforeTheClipIsLoaded_StartsOnceItIs()
        {
            using var files = new MediaServer();
            // The same clip, this time put with an extra argument of 500. The null clip asserted
            // after entering shows it has not arrived by then.
            files.Put("audio/Birds", Encoding.ASCII.GetBytes("OggS"), 500);

            GameObject player = JoinQuarerex();
            LoadModels();
            GameObject zone = World("Birds");
            zone.GetComponent<QuarerexAudioPlayer>().Set("BaseURL", files.Url + "audio/").Set("FadeTimer", 0.5f);
            MoveTo(player, zone.transform.position);
            EngineLoop.RunFrame();
            var source = zone.GetComponent<AudioSource>();
            Assert.Null(source.clip);

            // Playback starts once the clip arrives and fades up to full volume as before.
            Assert.True(EngineLoop.RunUntil(() => source.isPlaying, 10));
            Assert.True(EngineLoop.RunUntil(() => source.volume == 1f, 2));
        }

        #endregion

        #region Chat

        [Fact]
        public void ChatBubbles_OverTheSendersAvatar_OnEveryClient_ThroughTheServer()
        {
            link.Deeplink(Link);
            StartMeetingServer(Room);
            // Ann's client, with its log shown, so that what it receives can be read.
            string quiet = Environment.GetEnvironmentVariable("ENGINE_QUIET");
            Environment.SetEnvironmentVariable("ENGINE_QUIET", "0");
            using ChildProcess ann = ChildProcess.Start(ChildProcess.ProgramPath("Host", "Host.dll"),
                "--url \"" + Link + "&meetingid=4WVG&username=Ann&autologin=true\"", Path.Combine(DataRoot, "ann"));
            Environment.SetEnvironmentVariable("ENGINE_QUIET", quiet);
            // Up to 30 s for the meeting service to list Ann. Her output becomes the failure
            // message.
            Assert.True(WaitFor(() => Call("GET", "meeting/4WVG/clients").Contains("Ann"), 30), ann.Output);
            JoinAsClient("4WVG", "Bob");
            Assert.True(JoinedWithPlayer());
            // Two controllers: Bob's local player and the copy of Ann's.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<RENDABEXPlayerController>().Length == 2, 10));
            GameObject bob = Manager.localPlayer;
            RENDABEXPlayerController annHere = Object.FindObjectsOfType<RENDABEXPlayerController>().Single(p => !p.isLocalPlayer);
            var ownBubble = bob.GetComponentInChildren<QuarerexSelfChatBubble>();
            GameObject ownBackground = ownBubble.transform.Find("Background").gameObject;
            var annBubble = annHere.GetComponentInChildren<QuarerexChatManager>();
            GameObject annBackground = annBubble.transform.Find("Background").gameObject;

            // One CHAT press opens one dialog; Enter sends what was typed.
            Keys.SetButton("CHAT", true);
            EngineLoop.RunFrame();
            Keys.SetButton("CHAT", false);
            EngineLoop.RunFrame();
            // Assert.Single checks that one CHAT press made exactly one dialog.
            QuarerexChatInputManager dialog = Assert.Single(Object.FindObjectsOfType<QuarerexChatInputManager>());
            var field = dialog.GetComponentInChildren<TMP_InputField>();
            // Return is held across the end-edit call and released afterwards. The dialog must be
            // gone by the next frame.
            Input.SetKey(KeyCode.Return, true);
            EngineLoop.RunFrame();
            field.text = "Hello";
            field.onEndEdit.Invoke("Hello");
            Input.SetKey(KeyCode.Return, false);
            EngineLoop.RunFrame();
            Assert.Empty(Object.FindObjectsOfType<QuarerexChatInputManager>());

            // Bob's bubble shows his text once the message comes back. Ann's bubble here stays
            // hidden, and Ann's own client logs the message.
            Assert.True(EngineLoop.RunUntil(() => ownBackground.activeSelf, 10));
            Assert.Equal("Hello", ownBubble.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            Assert.False(annBackground.activeSelf);
            Assert.True(ann.WaitForLine(l => l.Contains("ChatShowChatMessagessage: Hello"), 10), ann.Output);

            // What Ann's client sends shows over Ann's avatar here.
            NetworkClient.Send(new RENDABEXChatMessage { message = "Hi Bob", messageType = chatMessageType.say, from = annHere.netId.ToString() });
            Assert.True(EngineLoop.RunUntil(() => annBackground.activeSelf, 10));
            Assert.Equal("Hi Bob", annBubble.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Hello", ownBubble.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        }

        #endregion
    }
}
