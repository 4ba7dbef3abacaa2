/*
 * Runs a client inside a meeting on the test meeting server and checks the in-meeting features
 * through the HUD, the radial menu, Rewired input and static event calls. Enter starts the server
 * with a meeting's JSON, joins as a client, and waits for the player and the HUD. SecondUser
 * starts further clients as separate host processes joined through a deep link, and the test reads
 * their output. Effects on the server side are checked through the service's HTTP calls (Call,
 * WaitFor), and effects on the client side by polling the engine loop. Each test instance owns a
 * MediaServer for model files, closed in Dispose.
 */
using System;
using System.Linq;
using Host;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Loader;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.PlayerUI;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.UI.AbuseReport;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// In a meeting: the HUD, the tool window (users, visit points, info, chat), teleport, the
    /// laser and info tools and markers, presenter rights, the radial menu, server messages and
    /// the abuse report.
    /// </summary>
    public class MeetingJobTests : MeetingTest
    {
        /// <summary>
        /// Point id 0 is at (5, 0, 3) turned 90 degrees and id 1 is at (-4, 0, 8).
        /// visitPointByNumber(1) is asserted to put the player at the first of them.
        /// </summary>
        private const string Points = "\"spawnPoints\": [ { \"id\": 0, \"name\": \"Entrance\", \"position\": { \"x\": 5, \"y\": 0, \"z\": 3 }, \"rotation\": { \"x\": 0, \"y\": 90, \"z\": 0 } },"
            + " { \"id\": 1, \"name\": \"Stage\", \"position\": { \"x\": -4, \"y\": 0, \"z\": 8 }, \"rotation\": { \"x\": 0, \"y\": 0, \"z\": 0 } } ]";

        /// <summary>
        /// extra is inserted straight after the spawn points, so it must begin with a comma, as ",
        /// \"defaultRole\": \"presenter\"" does.
        /// </summary>
        private static string Meeting(string extra = "") => "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, " + Points + extra + " }";

        /// <summary>The object of that name in the scene with its component T.</summary>
        private static T Find<T>(string name) where T : Component
            => UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault(c => c.gameObject.name == name);

        /// <summary>
        /// Null until the HUD exists; Enter and the restart in the chat test wait on it.
        /// </summary>
        private static RENDABEXPlayerUI_2_0 Hud => UnityEngine.Object.FindObjectOfType<RENDABEXPlayerUI_2_0>();

        private void Enter(string meeting)
        {
            StartMeetingServer(meeting);
            JoinAsClient("DEMO", "Bob");
            // The failure messages carry the server's output, so a failed join shows what the
            // server printed.
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            Assert.True(EngineLoop.RunUntil(() => Hud != null, 5), "No HUD");
            // A short extra run lets the HUD finish setting up before the test uses it.
            EngineLoop.RunFor(0.1f);
        }

        [Fact]
        public void Hud_OnEntering_UsersAndVisitPoints_ZoomSteps_MiniMap_VoiceIcons_ThenLoadModelsDone()
        {
            // OnLoadModelsDone is static; the counter is subscribed before Enter so the early
            // event is not missed, and it is removed in finally.
            int loaded = 0;
            Action onLoaded = () => loaded++;
            RENDABEXCharacterEvents.OnLoadModelsDone += onLoaded;
            try
            {
                Enter(Meeting());
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<RENDABEXToolWindow>());
                // The label is upper-cased before the compare, so the test does not depend on its
                // case.
                Assert.Equal("ID: DEMO", Find<TMPro.TMP_Text>("MeetingID").text.ToUpper());
                // Nothing to load: the models are done 2 s after the start.
                Assert.True(EngineLoop.RunUntil(() => loaded == 1, 5));

                // The users, then the visit points.
                Find<Toggle>("UserToolWindowToggle").isOn = true;
                // The users toggle fills the window with one UserItem per user; the test waits for
                // the local user's row.
                Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UserItem>().Any(u => u.UserNameTMP.text == "Bob"), 5));
                Find<Toggle>("PoiToolWindowToggle").isOn = true;
                EngineLoop.RunFor(0.2f);
                // Opening the visit points tab removes the user rows, and the points are sorted by
                // name so the compare does not depend on order.
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<UserItem>());
                Assert.Equal(new[] { "Entrance", "Stage" }, UnityEngine.Object.FindObjectsOfType<PoiItem>().Select(p => p.POINameTMP.text).OrderBy(n => n));

                // Zoom steps 60 → 50 → 40 from the zoom button; the pictogram follows.
                Camera main = Camera.main;
                Find<Button>("ZoomButton").onClick.Invoke();
                // Each press lowers the field of view by 10 degrees (60 to 50, then 50 to 40). The
                // change takes time, so the test waits until it is within 0.01.
                Assert.True(EngineLoop.RunUntil(() => Mathf.Abs(main.fieldOfView - 50f) < 0.01f, 5));
                Find<Button>("ZoomButton").onClick.Invoke();
                Assert.True(EngineLoop.RunUntil(() => Mathf.Abs(main.fieldOfView - 40f) < 0.01f, 5));
                EngineLoop.RunFor(0.3f);
                // After a further 0.3 s the main camera and the first stacked camera both hold 40.
                // The second-level pictogram is on and the third is off.
                Assert.Equal(40f, main.fieldOfView, 2);
                Assert.Equal(40f, main.GetComponent<RENDABEX.i4MEETING.Player.Common.CSGUICamera>().cameraStack[0].fieldOfView, 2);
                Assert.True(Find<Image>("Level2").enabled);
                Assert.False(Find<Image>("Level3").enabled);

                // The minimap from the HUD, and from the options menu's switch.
                Find<Toggle>("MiniMapToggle").isOn = true;
                // The HUD toggle sets the animator flag and saves 1 in MiniMapEnabled. The world
                // event turns the toggle off again and saves 0.
                Assert.True(Find<Animator>("MiniMap").GetBool("MiniMapOn"));
                Assert.Equal(1, PlayerPrefs.GetInt("MiniMapEnabled"));
                RENDABEXWorldEvents.SetMiniMapState(false);
                Assert.False(Find<Toggle>("MiniMapToggle").isOn);
                Assert.Equal(0, PlayerPrefs.GetInt("MiniMapEnabled"));

                // The voice icons, as the voice handle reports its mode.
                RENDABEXVoiceEvents.ChangeVoiceMode((int)voiceEnum.Mute);
                // Mute shows the off icon only, and Talk shows the on icon with the level.
                Assert.True(Find<Image>("VoiceOff").enabled);
                Assert.False(Find<Image>("VoiceOn").enabled);
                RENDABEXVoiceEvents.ChangeVoiceMode((int)voiceEnum.Talk);
                Assert.True(Find<Image>("VoiceOn").enabled && Find<Image>("VoiceLevel").enabled);
                RENDABEXVoiceEvents.ChangeVoiceMode((int)voiceEnum.Offline);
                // Offline hides the whole icon group, checked through the parent of the on icon.
                Assert.False(Find<Image>("VoiceOn").gameObject.transform.parent.gameObject.activeSelf);
            }
            finally
            {
                RENDABEXCharacterEvents.OnLoadModelsDone -= onLoaded;
            }
        }

        /// <summary>Another user in the meeting, a client of its own whose log the test reads.</summary>
        private ChildProcess SecondUser(string name, string meeting = "DEMO")
        {
            // ENGINE_QUIET is set to 0 only around the start call and then put back, so the test's
            // own setting is unchanged.
            string quiet = Environment.GetEnvironmentVariable("ENGINE_QUIET");
            Environment.SetEnvironmentVariable("ENGINE_QUIET", "0");
            try
            {
                // The second client joins through the same link format the lobby handles, with
                // autologin, and keeps its data in a folder named after its user.
                return ChildProcess.Start(ChildProcess.ProgramPath("Host", "Host.dll"),
                    "--url \"i4meeting://join?meetingid=" + meeting + "&username=" + name + "&webservice=127.0.0.1&autologin=true\"", System.IO.Path.Combine(DataRoot, name));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ENGINE_QUIET", quiet);
            }
        }

        /// <summary>
        /// Each chat row as "name: message", the form the asserts compare against.
        /// </summary>
        private static string[] ChatShown() => UnityEngine.Object.FindObjectsOfType<ChatItem>().Select(c => c.UsernameTMP.text + ": " + c.ChatMessageTMP.text).ToArray();

        private static void OpenChat()
        {
            // Opening the chat tab and running briefly builds the chat rows and the input field.
            Find<Toggle>("ChatToolWindowToggle").isOn = true;
            EngineLoop.RunFor(0.1f);
        }

        /// <summary>Another meeting on the same server, with a spawn point of its own (its chat history is written by the test).</summary>
        private const string First = "{ \"meetingId\": \"FIRST\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777,"
            + " \"spawnPoints\": [ { \"id\": 0, \"name\": \"Hall\", \"position\": { \"x\": -7, \"y\": 0, \"z\": -2 }, \"rotation\": { \"x\": 0, \"y\": 0, \"z\": 0 } } ] }";

        /// <summary>
        /// The texts of every open OK dialog.
        /// </summary>
        private static string[] Dialogs() => UnityEngine.Object.FindObjectsOfType<RENDABEXOkDialog>().Select(d => d.Message.text).ToArray();

        [Fact]
        public void Chat_SentFromTheToolWindow_ReachesTheMeeting_KeptOverARestart_OffHidesIt_CleanchatEmptiesIt_OtherMeetingApart()
        {
            // The server also holds the meeting FIRST (added before DEMO), with Mia in it and a chat history of its own.
            string chats = System.IO.Path.Combine(DataRoot, "server", "Persistent", "chat");
            // The history file for FIRST is written under the server's Persistent/chat folder
            // before the server starts. It holds one entry with time stamp 0.
            System.IO.Directory.CreateDirectory(chats);
            System.IO.File.WriteAllText(System.IO.Path.Combine(chats, "FIRST.chat"), "[ { \"Name\": \"Mia\", \"Message\": \"Only for FIRST\", \"UtcTimeStamp\": 0 } ]");
            // The meeting JSON lists FIRST and then DEMO, separated by a comma; the local client
            // joins DEMO.
            Enter(First + ", " + Meeting());
            using ChildProcess mia = SecondUser("Mia", "FIRST");
            using ChildProcess ann = SecondUser("Ann");
            // The user in FIRST is checked through the service's client list, since that client
            // never appears in this meeting's scene.
            Assert.True(WaitFor(() => Call("GET", "meeting/FIRST/clients").Contains("Mia"), 30), mia.Output);
            // Two Player objects: the local user and the second DEMO user. A third would mean the
            // other meeting's user leaked in.
            Assert.True(EngineLoop.RunUntil(() => GameObject.FindGameObjectsWithTag("Player").Length == 2, 30), ann.Output);
            EngineLoop.RunFor(0.5f);
            // Only this meeting's users, visit points and spawn.
            Assert.Equal(new[] { "Ann", "Bob" }, GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<IPlayer>().PlayerName).OrderBy(n => n));
            Find<Toggle>("UserToolWindowToggle").isOn = true;
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UserItem>().Length == 2, 5));
            Assert.Equal(new[] { "Ann", "Bob" }, UnityEngine.Object.FindObjectsOfType<UserItem>().Select(u => u.UserNameTMP.text).OrderBy(n => n));
            Find<Toggle>("PoiToolWindowToggle").isOn = true;
            EngineLoop.RunFor(0.2f);
            Assert.Equal(new[] { "Entrance", "Stage" }, UnityEngine.Object.FindObjectsOfType<PoiItem>().Select(p => p.POINameTMP.text).OrderBy(n => n));
            Manager.localPlayer.GetComponent<RENDABEXPlayerController>().visitPointByNumber(1);
            // Point 1 is the first spawn point, so the ground position is (5, 3).
            Assert.Equal(new Vector2(5f, 3f), Ground(Manager.localPlayer));

            // The service's message to the other meeting is not shown here.
            Call("POST", "meeting/FIRST/command/sendmessage", "{ \"params\": [\"For FIRST\"] }");
            // Both messages are sent. The test waits for the DEMO one and then half a second more,
            // and only it may be open.
            Call("POST", "meeting/DEMO/command/sendmessage", "{ \"params\": [\"For DEMO\"] }");
            Assert.True(EngineLoop.RunUntil(() => Dialogs().Contains("For DEMO"), 10), Server.Output);
            EngineLoop.RunFor(0.5f);
            Assert.Equal(new[] { "For DEMO" }, Dialogs());
            Click(Find<Button>("OKButton"));

            OpenChat();
            // The only TMP input field in the scene at this point is taken as the chat field.
            var field = UnityEngine.Object.FindObjectOfType<TMPro.TMP_InputField>();
            field.TypeText("Hello all");
            Find<Button>("SendButton").onClick.Invoke();
            // Sending clears the field at once, before the message has come back from the server.
            Assert.Equal("", field.text);
            Assert.True(EngineLoop.RunUntil(() => ChatShown().Contains("Bob: Hello all"), 10), Server.Output);
            // The second message goes through the field's submit instead of the send button.
            field.ActivateInputField();
            field.TypeText("Second");
            field.SubmitText();
            Assert.True(EngineLoop.RunUntil(() => ChatShown().Contains("Bob: Second"), 10));
            // The other user's client has it too; the other meeting's has not.
            Assert.True(ann.WaitForLine(l => l.Contains("Instance_OnReceivedNewTextMessge"), 10), ann.Output);
            Assert.False(mia.WaitForLine(l => l.Contains("Instance_OnReceivedNewTextMessge"), 1), mia.Output);

            // The server keeps the history of the meeting: after a restart it is there again.
            Server.Dispose();
            // Stopping the server disconnects the client. The new server runs on the same data
            // folder, so the saved history is read back from Persistent.
            Assert.True(EngineLoop.RunUntil(() => !Mirror.NetworkClient.isConnected, 15));
            Server = ChildProcess.StartServer(System.IO.Path.Combine(DataRoot, "server"));
            // The server counts as ready once getmeetings lists DEMO.
            Assert.True(WaitFor(() => Call("POST", "meeting/DEMO/command/getmeetings").Contains("DEMO"), 30), Server.Output);
            // FindMirrorServer is called up to ten times, waiting three seconds after each, until
            // a local player exists; an attempt that fails early is simply repeated.
            for (int i = 0; i < 10 && Manager.localPlayer == null; i++)
            {
                Client.FindMirrorServer();
                EngineLoop.RunUntil(() => Manager.localPlayer != null, 3);
            }
            Assert.True(EngineLoop.RunUntil(() => Hud != null, 5), Server.Output);
            EngineLoop.RunFor(0.2f);
            // The chat window shows the history the meeting's chat manager holds when it opens (not the other meeting's).
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXNetworkChat>.TryGetManager("DEMO", out RENDABEXNetworkChat chat) && chat.ChatMessages().Length == 2, 10));
            // The chat window is opened only after the DEMO chat manager holds the two messages.
            OpenChat();
            // Only the two DEMO messages appear, in the order they were sent; the FIRST history
            // entry is not among them.
            Assert.Equal(new[] { "Bob: Hello all", "Bob: Second" }, ChatShown());

            // cleanchat empties it.
            Call("POST", "meeting/DEMO/command/cleanchat", "{ \"params\": [] }");
            // cleanchat sent through the service removes every shown row.
            Assert.True(EngineLoop.RunUntil(() => ChatShown().Length == 0, 10));

            // Chat off: the open chat window closes and its toggle goes.
            field = UnityEngine.Object.FindObjectOfType<TMPro.TMP_InputField>();
            // A message after cleanchat gives exactly one row before chat is switched off.
            field.TypeText("Third");
            Find<Button>("SendButton").onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => ChatShown().Length == 1, 10));
            // chatMode set to disabled through a PUT to the service closes the window and hides
            // its toggle.
            Call("PUT", "meeting/DEMO", "{ \"chatMode\": \"disabled\" }");
            Assert.True(EngineLoop.RunUntil(() => !Find<Toggle>("ChatToolWindowToggle").gameObject.activeSelf, 10));
            Assert.Empty(ChatShown());
        }

        /// <summary>
        /// Only x and z are kept, so the player's height does not affect position compares.
        /// </summary>
        private static Vector2 Ground(GameObject o) => new Vector2(o.transform.position.x, o.transform.position.z);

        /// <summary>The sprite of the call's request mark on the user's row of the users window ("" for none).</summary>
        private static string RequestMark(string user)
        {
            // The users window is opened first, so the rows exist before they are searched.
            Find<Toggle>("UserToolWindowToggle").isOn = true;
            UserItem row = UnityEngine.Object.FindObjectsOfType<UserItem>().FirstOrDefault(u => u.UserNameTMP.text == user);
            Image mark = row?.transform.Find("RequestSymbol").GetComponent<Image>();
            // Gives an empty string for a missing row or a disabled mark, and otherwise the
            // sprite's name (Waiting, Accept or Reject in the teleport test).
            return mark == null || !mark.enabled ? "" : mark.sprite.name;
        }

        [Fact]
        public void Teleport_ToAVisitPoint_ToAUser_BackToSpawn_ThePresentersCall_AskedAcceptedOrRejected()
        {
            // defaultRole gives every joining user the presenter role, so the call-all entry is in
            // the radial menu.
            Enter(Meeting(", \"defaultRole\": \"presenter\""));
            // Collects each connection ID the teleport event reports; the wait below needs one
            // that is not the local player's.
            var known = new System.Collections.Generic.List<int>();
            Action<int> onKnown = c => known.Add(c);
            RENDABEXTeleportEvents.OnNothingStateForTeleport += onKnown;
            try
            {
                using ChildProcess ann = SecondUser("Ann");
                GameObject bob = Manager.localPlayer;
                int bobConnection = bob.GetComponent<IPlayer>().PlayerConnectionID;
                Func<GameObject> other = () => GameObject.FindGameObjectsWithTag("Player").FirstOrDefault(p => p.GetComponent<IPlayer>().PlayerName == "Ann");
                // Waits both for the second user's connection to be reported and for its player
                // object in this scene.
                Assert.True(EngineLoop.RunUntil(() => known.Any(c => c != bobConnection) && other() != null, 30), ann.Output);

                // A visit point, another user's place, then back to the spawn (the first point).
                Find<Toggle>("PoiToolWindowToggle").isOn = true;
                UnityEngine.Object.FindObjectsOfType<PoiItem>().First(p => p.POINameTMP.text == "Stage").button.onClick.Invoke();
                // The move is immediate: the position is checked without running a frame. The
                // visit point tab also closes on the choice.
                Assert.Equal(new Vector2(-4f, 8f), Ground(bob));
                Assert.False(Find<Toggle>("PoiToolWindowToggle").isOn);
                // Ten seconds later it stands on the floor there, also as the server tells the service.
                EngineLoop.RunFor(10f);
                // After ten seconds the player stands at height 0, and the service reports (-4, 0,
                // 8) for that connection.
                Assert.Equal(0f, bob.transform.position.y, 3);
                var position = Newtonsoft.Json.Linq.JObject.Parse(Call("POST", "meeting/DEMO/command/getplayerposition", "{ \"params\": [\"" + bobConnection + "\"] }"))["position"];
                Assert.Equal((-4f, 0f, 8f), ((float)position["x"], (float)position["y"], (float)position["z"]));
                Find<Toggle>("UserToolWindowToggle").isOn = true;
                UnityEngine.Object.FindObjectsOfType<UserItem>().First(u => u.UserNameTMP.text == "Ann").button.onClick.Invoke();
                // A user row moves the local player to that user's ground position.
                Assert.Equal(Ground(other()), Ground(bob));
                // Point 2 and then point 1 ends back at the first point, (5, 3).
                bob.GetComponent<RENDABEXPlayerController>().visitPointByNumber(2);
                bob.GetComponent<RENDABEXPlayerController>().visitPointByNumber(1);
                Assert.Equal(new Vector2(5f, 3f), Ground(bob));

                // The presenter calls everyone: the other user is asked (and shown so).
                Assert.Equal("", RequestMark("Ann"));
                // The call-all entry is pressed by its key. The other user's mark becomes Waiting,
                // while the caller's stays empty.
                UltimateRadialMenu.ReturnComponent("rendabexMenu").PressButton("call_all_players");
                Assert.True(EngineLoop.RunUntil(() => RequestMark("Ann") == "Waiting", 10));
                Assert.Equal("", RequestMark("Bob"));

                // Asked in turn: no, then yes; each answer reaches the server and comes back.
                RENDABEXTeleportEvents.UserWaitForTeleport(bobConnection);
                // Raising the wait event for the local connection opens the question. Cancel is a
                // reject, shown as the Reject mark after the server's round trip.
                Find<Button>("CancelButton").onClick.Invoke();
                Assert.True(EngineLoop.RunUntil(() => RequestMark("Bob") == "Reject", 10));
                RENDABEXTeleportEvents.UserWaitForTeleport(bobConnection);
                // Asked again, OK accepts, and the mark turns to Accept.
                Find<Button>("OKButton").onClick.Invoke();
                Assert.True(EngineLoop.RunUntil(() => RequestMark("Bob") == "Accept", 10));
            }
            finally
            {
                RENDABEXTeleportEvents.OnNothingStateForTeleport -= onKnown;
            }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own file server, closed
        /// in Dispose.
        /// </summary>
        private readonly MediaServer files = new MediaServer();

        public override void Dispose()
        {
            base.Dispose();
            files.Dispose();
        }

        /// <summary>A part of a model the operator adds, a 1 m box at the point, with its metadata.</summary>
        private GameObject ModelPart(string name, Vector3 at, params (string key, string value)[] metadata)
        {
            // Builds a GLB holding one 1 m part at the point, serves it and adds it through
            // AddModel. The part is then found by name among the model's children.
            GameObject model = AddModel(files, "hall.glb", new GlbModel().Part(name, at, Vector3.one, metadata).Bytes);
            return model.GetComponentsInChildren<Transform>().Single(t => t.name == name).gameObject;
        }

        /// <summary>The user stands at the spawn (5, 0, 3) and looks at the point.</summary>
        private static void LookAt(Vector3 point)
        {
            // Point 1 puts the player at (5, 0, 3), then the head turns toward the point. A part
            // at (5, 1.7, 6) is therefore straight ahead along z.
            Manager.localPlayer.GetComponent<RENDABEXPlayerController>().visitPointByNumber(1);
            Manager.localPlayer.GetComponent<RENDABEXPlayerController>().GetHeadTransform().LookAt(point);
        }

        private static void Select()
        {
            // SELECT is held for 0.05 s and released for 0.05 s, so the press and the release fall
            // in different frames.
            Player input = ReInput.players.GetPlayer(0);
            input.SetButton("SELECT", true);
            EngineLoop.RunFor(0.05f);
            input.SetButton("SELECT", false);
            EngineLoop.RunFor(0.05f);
        }

        [Fact]
        public void Tools_LaserAndInfoSwitched_PresentersMarkSentToTheMeeting_InfoWindowListsMetadata_MarkersSpawnedAndParented()
        {
            Enter(Meeting(", \"defaultRole\": \"presenter\""));
            // Waits until the rights manager reports presenter before any mark is made.
            Assert.True(EngineLoop.RunUntil(() => RENDABEXUserRightsManager.Instance.Presenter, 10));
            // The box is 1 m wide and centred at z 6, so its face toward the viewer is at z 5.5.
            // INF_SELECT names the metadata keys the info window lists, in the order given.
            GameObject part = ModelPart("Pump", new Vector3(5f, 1.7f, 6f), ("Maker", "ACME"), ("Weight", "12 kg"), ("INF_SELECT", "Weight;Maker"));
            GameObject model = part.transform.parent.gameObject;
            RENDABEXRadialMenuManager radial = RENDABEXRadialMenuManager.Instance;
            UltimateRadialMenu menu = UltimateRadialMenu.ReturnComponent("rendabexMenu");
            Toggle laser = Find<Toggle>("LaserTool"), info = Find<Toggle>("InfoTool");

            // The laser is the first tool; the HUD and the radial menu switch between the two.
            Assert.True(laser.isOn);
            Assert.Equal(RENDABEXRadialElementFunktion.laserPointer, radial.currentMode);
            // Switching the info toggle changes the radial mode at once and turns the laser toggle
            // off.
            info.isOn = true;
            Assert.Equal(RENDABEXRadialElementFunktion.information, radial.currentMode);
            Assert.False(laser.isOn);
            EngineLoop.RunFor(0.1f);
            // In info mode the Select_Local entry shows as selected in the radial menu.
            Assert.True(menu.UltimateRadialButtonList.Single(b => b.buttonInfo.key == "Select_Local").buttonInfo.Selected);
            menu.PressButton("laser");
            Assert.Equal(RENDABEXRadialElementFunktion.laserPointer, radial.currentMode);
            Assert.True(laser.isOn);
            Assert.False(info.isOn);

            // The laser shows while the select button is held.
            LineRenderer tube = Manager.localPlayer.GetComponent<RENDABEXLineRenderer>().TubeRenderer;
            LookAt(part.transform.position);
            ReInput.players.GetPlayer(0).SetButton("SELECT", true);
            EngineLoop.RunFor(0.05f);
            // The tube is drawn while SELECT is held.
            Assert.True(tube.enabled);
            // It runs from the eyes (the main camera) to the front of the part looked at.
            Assert.True(Vector3.Distance(Camera.main.transform.position, tube.GetPosition(0)) < 0.15f);
            Assert.True(Vector3.Distance(new Vector3(5f, 1.7f, 5.5f), tube.GetPosition(1)) < 0.05f);
            // After release the tube hides, and the laser leaves the meeting's mark list empty.
            Select();
            Assert.False(tube.enabled);
            Assert.True(ManagerService<RENDABEXHighligthStructsManager>.TryGetManager("DEMO", out var marks));
            Assert.Empty(marks.localListe);

            // The info tool: the presenter's mark goes through the server to the meeting's list.
            menu.PressButton("Select_Local");
            // In info mode a select on the part sends the presenter's mark through the server. The
            // part's name then appears in the meeting's list and the part turns yellow.
            LookAt(part.transform.position);
            Select();
            Assert.True(EngineLoop.RunUntil(() => marks.localListe.Contains("Pump"), 10), Server.Output);
            Assert.Equal(Color.yellow, part.GetComponent<Renderer>().material.color);

            // The info window lists the metadata INF_SELECT names, in its order; the title shows a preview.
            Find<Toggle>("InfoToolWindowToggle").isOn = true;
            EngineLoop.RunFor(0.05f);
            // Only Weight and Maker are listed, in INF_SELECT order, although Maker was given
            // first in the part's metadata.
            Assert.Equal(new[] { "Weight=12 kg", "Maker=ACME" }, UnityEngine.Object.FindObjectsOfType<InfoItem>().Select(i => i.InfoTypeTMP.text + "=" + i.InfoValueTMP.text));
            Find<Button>("InformationTitle(Clone)").onClick.Invoke();
            // The title row's button focuses the preview camera on the part.
            Assert.Equal(part, UnityEngine.Object.FindObjectOfType<PreviewCameraManager>().FocusObject);

            // Marking it again takes the mark off for everyone.
            LookAt(part.transform.position);
            Select();
            // A second select on the same part removes it from the list and the yellow colour.
            Assert.True(EngineLoop.RunUntil(() => marks.localListe.Count == 0, 10));
            Assert.NotEqual(Color.yellow, part.GetComponent<Renderer>().material.color);

            // A marker for everyone where the view points; the arrow on the part, moved up to its parent and back.
            RENDABEXRadialEvents.TriggerMarker();
            // The marker is a networked object seen in NetworkClient.spawned. A z of 5.5 shows it
            // sits on the part's front face.
            Assert.True(EngineLoop.RunUntil(() => Mirror.NetworkClient.spawned.Values.Any(i => i.name.StartsWith("Marker")), 10));
            Assert.Equal(5.5f, Mirror.NetworkClient.spawned.Values.First(i => i.name.StartsWith("Marker")).transform.position.z, 2);
            RENDABEXRadialEvents.TriggerPfeilMarker(true);
            // The arrow marker is parented to the part, so the part gains one child.
            Assert.True(EngineLoop.RunUntil(() => part.transform.childCount == 1, 10));
            RENDABEXRadialEvents.MarkerMarkParentEnter(1);
            // Moving up one level puts the arrow under the model root, which then holds the part
            // and the arrow.
            Assert.True(EngineLoop.RunUntil(() => part.transform.childCount == 0 && model.transform.childCount == 2, 10));
            RENDABEXRadialEvents.MarkerMarkParentEnter(-1);
            // -1 moves it back down under the part.
            Assert.True(EngineLoop.RunUntil(() => part.transform.childCount == 1, 10));
            RENDABEXRadialEvents.TriggerPfeilMarker(false);
            // Switching it off removes the arrow, leaving the model with just the part.
            Assert.True(EngineLoop.RunUntil(() => part.transform.childCount == 0 && model.transform.childCount == 1, 10));
        }

        /// <summary>
        /// True while the radial menu has the call-all entry, which the presenter tests see and the
        /// plain user here does not.
        /// </summary>
        private static bool PresenterEntry => UltimateRadialMenu.ReturnComponent("rendabexMenu").UltimateRadialButtonList.Any(b => b.buttonInfo.key == "call_all_players");

        [Fact]
        public void PresenterRights_FromTheServicesRole_HudFlagAndPresenterEntries_AUsersMarkStaysLocal()
        {
            Enter(Meeting(", \"defaultRole\": \"presenter\""));
            GameObject flag = Find<Transform>("PresenterFlag").gameObject;
            // The HUD flag and the call-all entry appear once the role from the meeting takes
            // effect.
            Assert.True(EngineLoop.RunUntil(() => flag.activeSelf && PresenterEntry, 10));
            Assert.True(RENDABEXUserRightsManager.Instance.Presenter);

            // The service makes the user a plain user.
            int connection = Manager.localPlayer.GetComponent<IPlayer>().PlayerConnectionID;
            // The service must list the client before its role can be changed by id.
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Bob"), 10));
            // A PUT with the client's id and currentRole user takes the rights away. Flag and
            // entry go, and the radial menu drops to four entries.
            Call("PUT", "meeting/DEMO", "{ \"clients\": [ { \"id\": " + connection + ", \"currentRole\": \"user\" } ] }");
            Assert.True(EngineLoop.RunUntil(() => !flag.activeSelf && !RENDABEXUserRightsManager.Instance.Presenter, 10), Server.Output);
            Assert.False(PresenterEntry);
            Assert.Equal(4, UltimateRadialMenu.ReturnComponent("rendabexMenu").UltimateRadialButtonList.Count);

            // A user's mark is only the user's own: shown here, not sent to the meeting.
            GameObject part = ModelPart("Valve", new Vector3(5f, 1.7f, 6f), ("Maker", "ACME"));
            // As a plain user, a select in info mode still colours the part yellow on this client.
            UltimateRadialMenu.ReturnComponent("rendabexMenu").PressButton("Select_Local");
            LookAt(part.transform.position);
            Select();
            EngineLoop.RunFor(0.5f);
            Assert.Equal(Color.yellow, part.GetComponent<Renderer>().material.color);
            Assert.True(ManagerService<RENDABEXHighligthStructsManager>.TryGetManager("DEMO", out var marks));
            // The meeting's marked list stays empty after half a second, so the mark was not sent.
            Assert.Empty(marks.markedObjects);
        }

        /// <summary>
        /// Calls the control's pointer-click handler with a new event on the current event system.
        /// Unlike onClick.Invoke, Unity's Button checks active and interactable there, so a
        /// disabled button does nothing.
        /// </summary>
        private static void Click(Selectable control)
            => ((UnityEngine.EventSystems.IPointerClickHandler)control).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));

        private static void Press(string action)
        {
            Player input = ReInput.players.GetPlayer(0);
            input.SetButton(action, true);
            EngineLoop.RunFor(0.05f);
            input.SetButton(action, false);
            EngineLoop.RunFor(0.05f);
        }

        [Fact]
        public void ServerMessage_SentByTheService_ShownInADialog()
        {
            Enter(Meeting());
            Call("POST", "meeting/DEMO/command/sendmessage", "{ \"params\": [\"The meeting ends in 5 minutes\"] }");
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RENDABEXOkDialog>().Any(d => d.Message.text == "The meeting ends in 5 minutes"), 10), Server.Output);
            // OK goes through Click, as a pointer would.
            Click(Find<Button>("OKButton"));
            EngineLoop.RunFor(0.1f);
            // OK closes the dialog, and none is left after a tenth of a second.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<RENDABEXOkDialog>());
        }

        [Fact]
        public void AbuseReport_FromTheMenu_EmailAndTextChecked_WrappedAndDeliveredToTheService()
        {
            Enter(Meeting());
            // The report button sits in the menu, so the menu is opened and run briefly first.
            RENDABEXUiEvents.OpenMenu();
            EngineLoop.RunFor(0.1f);
            Click(Find<Button>("ContentReportButton"));
            EngineLoop.RunFor(0.1f);
            var email = Find<TMPro.TMP_InputField>("EMail");
            var text = Find<TMPro.TMP_InputField>("Report");
            Button send = Find<Button>("SendButton");

            // A bad address or a short text: the report cannot be sent.
            email.TypeText("ann at example.org");
            // An address without @ keeps Send disabled even with a long text, and Click then sends
            // nothing.
            text.TypeText("Someone shouts all the time");
            EngineLoop.RunFor(0.05f);
            Assert.False(send.interactable);
            Click(send);
            email.text = "ann@example.org";
            text.text = "Shouting";
            EngineLoop.RunFor(0.05f);
            // A valid address with a short text also keeps Send off.
            Assert.False(send.interactable);
            text.text = "Someone shouts all the time";
            EngineLoop.RunFor(0.05f);
            // A valid address with the long text enables Send.
            Assert.True(send.interactable);
            // No report has reached the service yet; whitespace is stripped before comparing with
            // an empty JSON array.
            Assert.Equal("[]", Call("GET", "reports").Replace(" ", "").Replace("\n", "").Replace("\r", ""));

            // Sent in pieces with the screenshot; the service joins them into the report.
            Click(send);
            EngineLoop.RunFor(0.05f);
            // Sending closes the report dialog.
            Assert.Null(Find<RENDABEXAbuseReportDialog>("AbuseReport(Clone)"));
            Assert.True(WaitFor(() => Call("GET", "reports?type=AbuseReport").Contains("ann@example.org"), 10), Server.Output);
            // The payload holds the message, the meeting ID and the screenshot in base64.
            var report = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JArray.Parse(Call("GET", "meeting/DEMO/reports"))[0]["payload"];
            Assert.Equal("Someone shouts all the time", (string)report["message"]);
            Assert.Equal("DEMO", ((string)report["meetingId"]).ToUpper());
            byte[] png = Convert.FromBase64String((string)report["screenshot"]);
            // The screenshot is longer than one wrapper piece, so it reached the service in
            // several pieces and was joined. 0x89 is the first byte of the PNG signature.
            Assert.True(png.Length > RENDABEX.i4MEETING.Network.Wrapper.RENDABEXMessageWrapper.PieceLength);
            Assert.Equal(0x89, png[0]);
            // Exactly one OK dialog is open after the report has been delivered.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<RENDABEXOkDialog>());
        }

        [Fact]
        public void RadialMenu_OnTheDesktop_OpensChoosesCloses_LabelsInTheCurrentLanguage()
        {
            // Languages and the visit-points phrase are added before Enter, so the menu is built
            // with them.
            Lean.Localization.LeanLocalization.AddLanguage("English", "en");
            Lean.Localization.LeanLocalization.AddLanguage("German", "de");
            Lean.Localization.LeanLocalization.AddPhrase("INGAME/RADIALMENU/OPENPOILIST", "English", "Points of interest");
            Lean.Localization.LeanLocalization.AddPhrase("INGAME/RADIALMENU/OPENPOILIST", "German", "Besuchspunkte");
            Enter(Meeting());
            UltimateRadialMenu menu = UltimateRadialMenu.ReturnComponent("rendabexMenu");
            // Gives the label a button shows, looked up by its key.
            Func<string, string> label = key => menu.UltimateRadialButtonList.Single(b => b.buttonInfo.key == key).buttonInfo.name;
            Assert.Equal("Points of interest", label("open_poi_list"));
            // An entry with no phrase added here shows Laser Tool.
            Assert.Equal("Laser Tool", label("laser"));

            // Opened with its button, closed with the right mouse button.
            Press("RADIALMENU");
            // The menu's own state and the manager's flag both report it open, and both report it
            // closed after the right mouse button.
            Assert.True(menu.IsEnabled && RENDABEXRadialMenuManager.Instance.RadialMenuIsShown);
            Press("UIRightMouseButton");
            Assert.False(menu.IsEnabled || RENDABEXRadialMenuManager.Instance.RadialMenuIsShown);

            // A choice does its work and closes the menu.
            Press("RADIALMENU");
            menu.PressButton("open_poi_list");
            // A choice runs its action and closes the menu; the visit points window opens with its
            // rows.
            Assert.False(menu.IsEnabled);
            Assert.True(Find<Toggle>("PoiToolWindowToggle").isOn);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<PoiItem>(), p => p.POINameTMP.text == "Stage");

            // Another language: the labels follow.
            Lean.Localization.LeanLocalization.SetCurrentLanguageAll("German");
            // The label follows the new language on the menu already built.
            Assert.Equal("Besuchspunkte", label("open_poi_list"));
        }

        [Fact]
        public void Player_GesturesOnTheKeys_NameTagSetThroughTheServer_FacingTheCamera_ABulletSpawnedForEveryone()
        {
            Enter(Meeting());
            GameObject bob = Manager.localPlayer;
            Animator animator = bob.GetComponent<Animator>();

            // Waving and dancing are triggers; crouching holds while the key is down.
            Press("WAVE");
            // Wave and dance leave their animator flags set after press and release.
            Press("DANCE");
            Assert.True(animator.GetBool("wink") && animator.GetBool("dance"));
            ReInput.players.GetPlayer(0).SetButton("DUCK", true);
            EngineLoop.RunFor(0.05f);
            // Crouch follows the key while it is held and clears when it is released.
            Assert.True(animator.GetBool("Crouch"));
            ReInput.players.GetPlayer(0).SetButton("DUCK", false);
            EngineLoop.RunFor(0.05f);
            Assert.False(animator.GetBool("Crouch"));

            // The name typed into the player's input goes through the server onto its tag.
            GameObject input = bob.transform.Find("NameInputPanel").gameObject;
            // The name input is shown when the player appears.
            Assert.True(input.activeSelf);
            input.GetComponentInChildren<InputField>().TypeText("Bobby");
            input.GetComponentInChildren<Button>().onClick.Invoke();
            Text tag = bob.transform.Find("NameTag/NameTagText").GetComponent<Text>();
            // The tag changes only after the name has gone through the server, so the test waits;
            // the input panel hides afterwards.
            Assert.True(EngineLoop.RunUntil(() => tag.text == "Bobby", 10), Server.Output);
            Assert.False(input.activeSelf);
            Transform tagObject = tag.transform.parent;
            // The camera is put 4 m from the tag along -z. After one frame the tag's forward
            // points along -z toward the camera, within 1 degree.
            Camera.main.transform.position = tagObject.position + new Vector3(0f, 0f, -4f);
            EngineLoop.RunFrame();
            Assert.Equal(0f, Vector3.Angle(tagObject.forward, Vector3.back), 1);

            // A bullet: the server spawns it for everyone and gives it its colour.
            bob.GetComponent<RENDABEXBulletSpawner>().SpawnNewBullet(new Vector3(5f, 1.5f, 4f), Quaternion.identity);
            // Bullets are found by name among the networked objects, skipping null entries.
            Func<Mirror.NetworkIdentity> bullet = () => Mirror.NetworkClient.spawned.Values.FirstOrDefault(i => i != null && i.name.StartsWith("Bullet"));
            Assert.True(EngineLoop.RunUntil(() => bullet() != null, 10), Server.Output);
            Renderer body = bullet().GetComponent<Renderer>();
            // The colour is set by the server, so the test waits until it is no longer white. With
            // the identity rotation the velocity is 20 along z.
            Assert.True(EngineLoop.RunUntil(() => body.material.color != Color.white, 10), Server.Output);
            Assert.Equal(new Vector3(0f, 0f, 20f), bullet().GetComponent<Rigidbody>().velocity);
        }

        [Fact]
        public void OptionsMenu_AVolumeRowPerMixerGroup_SavedAndSetOnTheMixer()
        {
            Enter(Meeting());
            // Waits for the voice manager's tagged object before the audio tab is opened.
            Assert.True(EngineLoop.RunUntil(() => GameObject.FindGameObjectWithTag("RENDABEXVoiceManager") != null, 10));
            RENDABEXUiEvents.OpenMenu();
            EngineLoop.RunFor(0.1f);
            Find<Toggle>("AudioTab").isOn = true;
            EngineLoop.RunFrame();
            RENDABEXVolumeSetterObj[] rows = UnityEngine.Object.FindObjectsOfType<RENDABEXVolumeSetterObj>();
            // Three rows, one per mixer group, with their labels in this order.
            Assert.Equal(new[] { "Master", "Mumble", "Annotations" }, rows.Select(r => r.GetComponentInChildren<TMPro.TMP_Text>().text));

            rows[0].GetComponentInChildren<Slider>().value = 0.1f;
            // A slider at 0.1 is saved as 0.1 under the group's key and set on the mixer as -25.
            Assert.Equal(0.1f, PlayerPrefs.GetFloat("Master_Volume"));
            Assert.True(Scenes.Mixer.GetFloat("Master_Volume", out float level));
            Assert.Equal(-25f, level, 3);
        }

        /// <summary>A loader as the model loaders report: progress, then done.</summary>
        private sealed class Load : IProgressLoad
        {
            public event RENDABEXProgressForObject onProgressForObject;
            public event RENDABEXProgressForObjectDone onProgressForObjectDone;
            /// <summary>
            /// With no subscriber these do nothing; the progress dialog subscribes when a bar is
            /// created.
            /// </summary>
            public void Progress(float p) => onProgressForObject?.Invoke(p);
            public void Done() => onProgressForObjectDone?.Invoke();
        }

        [Fact]
        public void LoadingProgress_ABarPerLoad_HiddenAfterTheLast_ThenLoadModelsDone()
        {
            int loaded = 0;
            Action onLoaded = () => loaded++;
            RENDABEXCharacterEvents.OnLoadModelsDone += onLoaded;
            try
            {
                // The client scene and the meeting are built without any server, so only the
                // progress dialog is exercised.
                Scenes.StartClient();
                Scenes.BuildMeeting();
                EngineLoop.RunFor(0.1f);
                RENDABEXProgressDialog dialog = RENDABEXProgressDialog.Instance;
                Canvas canvas = dialog.GetComponent<Canvas>();
                // The canvas is off while no load runs.
                Assert.False(canvas.enabled);

                var hall = new Load();
                var pump = new Load();
                dialog.createNewProgress(hall, "Hall.fbx");
                dialog.createNewProgress(pump, "Pump.fbx");
                // Each createNewProgress adds a bar named after its file and turns the canvas on.
                Assert.True(canvas.enabled);
                Assert.Equal(new[] { "Hall.fbx", "Pump.fbx" }, dialog.GetComponentsInChildren<LoadingObject>().Select(l => l.LoadingObjectName.text));
                hall.Progress(0.5f);
                EngineLoop.RunFor(0.05f);
                // Progress 0.5 on the first load shows as a fill of 0.5 on the first bar.
                Assert.Equal(0.5f, dialog.GetComponentsInChildren<LoadingObject>()[0].FillImage.fillAmount);

                // No "done" while loads run, however long they take.
                hall.Done();
                // With one load still open, three seconds pass without OnLoadModelsDone and the
                // canvas stays on.
                EngineLoop.RunFor(3f);
                Assert.Equal(0, loaded);
                Assert.True(canvas.enabled);
                pump.Done();
                // The last Done raises the event once, hides the canvas and removes every bar.
                Assert.True(EngineLoop.RunUntil(() => loaded == 1, 5));
                Assert.False(canvas.enabled);
                Assert.Empty(dialog.GetComponentsInChildren<LoadingObject>());
            }
            finally
            {
                // The static event handler comes off even when an assertion fails.
                RENDABEXCharacterEvents.OnLoadModelsDone -= onLoaded;
            }
        }
    }
}
