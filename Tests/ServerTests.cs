/*
 * Each test starts a meeting server from a JSON meeting description, then drives it two ways:
 * through the meeting service with Call (a method, a path and an optional JSON body, answered with
 * text) and through a client joined in this process. WaitFor polls the service until a condition
 * holds. EngineLoop.RunUntil instead runs the client's frames until a condition holds. The client
 * must appear in the service's client list before a test addresses it by its connection id.
 * Commands sent to the service reach the server later, so every effect is waited for and not read
 * at once.
 */
using System.IO;
using System.Linq;
using Mirror;
using Newtonsoft.Json.Linq;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.Globals;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The dedicated server: its start, the meeting service's commands, a client joining and
    /// the ways a client is sent away.
    /// </summary>
    public class ServerTests : MeetingTest
    {
        /// <summary>
        /// The smallest meeting the tests use: meeting DEMO on server S1, whose Mirror server
        /// listens on port 7777. Tests that need spawn points, limits or modes write their own
        /// description.
        /// </summary>
        private const string Demo = "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }";

        [Fact]
        public void DedicatedServer_StartsFromItsOptions_AndReportsToTheService()
        {
            // The server writes its log to the path given on its command line, so the test can
            // read that file back.
            string log = Path.Combine(DataRoot, "server-log.txt");
            StartMeetingServer(Demo, "-logFile \"" + log + "\" -logLevel 3");

            // The service lists each registered server as JSON. One entry must name both the
            // server id and the port from the options, which shows that the server reported them.
            JArray servers = JArray.Parse(Call("GET", "servers"));
            Assert.Contains(servers, s => s.ToString().Contains("S1") && s.ToString().Contains("7777"));
            // The log line may appear after the service already lists the server, so the file is
            // polled instead of read once.
            Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("Start MirrorServer"), 10));
        }

        [Fact]
        public void ServiceCommands_AddAndDeleteMeetings_ListThem()
        {
            StartMeetingServer(Demo);
            // A command sent to one meeting lists every meeting on the server. Right after the
            // start, that is only DEMO.
            Assert.Equal(new[] { "DEMO" }, JArray.Parse(Call("POST", "meeting/DEMO/command/getmeetings")).Select(t => (string)t));

            // The service hands the new meeting to the server later, so the listing is polled
            // until SECOND appears.
            Call("POST", "meetings", "{ \"meetingId\": \"SECOND\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }");
            Assert.True(WaitFor(() => Call("POST", "meeting/DEMO/command/getmeetings").Contains("SECOND"), 10));

            // Deletion also goes through the service, so the test waits until SECOND is gone from
            // the listing.
            Call("DELETE", "meeting/SECOND");
            Assert.True(WaitFor(() => !Call("POST", "meeting/DEMO/command/getmeetings").Contains("SECOND"), 10));
        }

        [Fact]
        public void Join_EndToEnd_PlayerAtTheSpawnPoint_ConfigurationApplied_ReportedToTheService()
        {
            // Two spawn points, chat disabled, voice mode 2, and a service version on the command
            // line. Each of these is checked on the client after the join.
            StartMeetingServer("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, \"chatMode\": \"disabled\", \"voiceMode\": 2,"
                + " \"spawnPoints\": [ { \"id\": 0, \"name\": \"Entrance\", \"position\": { \"x\": 5, \"y\": 0, \"z\": 3 }, \"rotation\": { \"x\": 0, \"y\": 90, \"z\": 0 } },"
                + " { \"id\": 1, \"name\": \"Stage\", \"position\": { \"x\": -4, \"y\": 0, \"z\": 8 }, \"rotation\": { \"x\": 0, \"y\": 0, \"z\": 0 } } ] }",
                "", "--service-version 4.2.1");

            // The client joins as "demo" while the meeting is "DEMO". The join still succeeds
            // below, so the id is matched without regard to case somewhere along the way.
            JoinAsClient("demo", "Bob");
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            // It stands at the spawn point.
            Assert.Equal(new Vector3(5f, 0f, 3f), Manager.localPlayer.transform.position);

            // The managers are looked up by meeting id and may arrive after the player, so frames
            // run until each one holds its configured value. Voice mode 2 from the JSON must come
            // out as Push2Talk.
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXSpawnPositionManager>.TryGetManager("DEMO", out var points) && points.GetVisitPoints().Length == 2, 10));
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXNetworkChat>.TryGetManager("DEMO", out var chat) && !chat.IsChatEnabled, 10));
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXNetworkVoiceManager>.TryGetManager("DEMO", out var voice) && voice.MeetingVoiceMode == VoiceMode.Push2Talk, 10));
            Assert.True(EngineLoop.RunUntil(() => VersionManager.Instance != null && VersionManager.Instance.VPCServiceVersion == "4.2.1", 10));

            // The service learns of the client through the server, so its client list is polled.
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Bob"), 10));
        }

        [Fact]
        public void Join_OverTheAttendeeLimit_IsRefusedWithReason8()
        {
            // licenseCountAttendees 1 lets in one attendee. Ann takes that place as a separate
            // Host process started from a join URL, so she is a different client from the one in
            // this process.
            StartMeetingServer("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, \"licenseCountAttendees\": 1 }");
            using ChildProcess first = ChildProcess.Start(ChildProcess.ProgramPath("Host", "Host.dll"),
                "--url \"i4meeting://join?meetingid=DEMO&username=Ann&webservice=127.0.0.1&autologin=true\"", Path.Combine(DataRoot, "first"));
            // Bob joins only after the service counts Ann. Otherwise the order of the two joins
            // would decide who gets refused.
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Ann"), 30), first.Output);

            JoinAsClient("DEMO", "Bob");
            // The refusal must first be recorded as Refused. Then the connection must drop, and
            // the service must never list Bob.
            Assert.True(EngineLoop.RunUntil(() => RENDABEXNetworkError.ShortNetworkError == RENDABEXShortNetworkError.Refused, 20));
            Assert.True(EngineLoop.RunUntil(() => !NetworkClient.isConnected, 5));
            Assert.DoesNotContain("Bob", Call("GET", "meeting/DEMO/clients"));
        }

        [Fact]
        public void Meeting_DeletedAndAddedAgain_GetsItsVisitPoints()
        {
            // The description is kept in a variable because the same text is posted again after
            // the meeting is deleted.
            string meeting = "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777,"
                + " \"spawnPoints\": [ { \"id\": 0, \"name\": \"Entrance\", \"position\": { \"x\": 5, \"y\": 0, \"z\": 3 }, \"rotation\": { \"x\": 0, \"y\": 90, \"z\": 0 } } ] }";
            StartMeetingServer(meeting);
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer());
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXSpawnPositionManager>.TryGetManager("DEMO", out var points) && points.GetVisitPoints().Length == 1, 10));
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Bob"), 10));

            // Deleting the meeting disconnects its client. The test waits for that, so the rejoin
            // starts from a closed connection.
            Call("DELETE", "meeting/DEMO");
            Assert.True(EngineLoop.RunUntil(() => !NetworkClient.isConnected, 15));
            // Once the server lists DEMO again, the client searches for the Mirror server again.
            // It must get a new player and the one visit point, which shows the re-added meeting
            // was configured from the posted description.
            Call("POST", "meetings", meeting);
            Assert.True(WaitFor(() => Call("POST", "meeting/DEMO/command/getmeetings").Contains("DEMO"), 10));
            Client.FindMirrorServer();
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            Assert.True(EngineLoop.RunUntil(() => ManagerService<RENDABEXSpawnPositionManager>.TryGetManager("DEMO", out var points) && points.GetVisitPoints().Length == 1, 10));
        }

        [Fact]
        public void Configuration_ListingAClientNoLongerConnected_AppliesTheOthers()
        {
            StartMeetingServer(Demo);
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer());
            // The service addresses clients by this connection id.
            int connection = Manager.localPlayer.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>().PlayerConnectionID;
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Bob"), 10));

            // The first entry uses an id 100 above Bob's, which matches no client, since Bob is
            // the only one. The update must still make Bob presenter.
            Call("PUT", "meeting/DEMO", "{ \"clients\": [ { \"id\": " + (connection + 100) + ", \"currentRole\": \"user\" }, { \"id\": " + connection + ", \"currentRole\": \"presenter\" } ] }");
            Assert.True(EngineLoop.RunUntil(() => Manager.localPlayer.GetComponent<RENDABEX.i4MEETING.Network.Player.RENDABEXUserModeSync>().IsPresenter, 10), Server.Output);
        }

        [Theory]
        [InlineData("kick", RENDABEXShortNetworkError.Kicked)]
        [InlineData("delete", RENDABEXShortNetworkError.MeetingShutdown)]
        [InlineData("server gone", RENDABEXShortNetworkError.ConnectionClosed)]
        public void Disconnect_LeavesItsReason(string how, RENDABEXShortNetworkError reason)
        {
            StartMeetingServer(Demo);
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer());
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Bob"), 10));

            int connection = Manager.localPlayer.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>().PlayerConnectionID;
            // The three ways to end the connection are: the kick command with Bob's connection id
            // as its only parameter, deleting the meeting, or the server itself going away. Each
            // must leave its own short error.
            switch (how)
            {
                case "kick":
                    Call("POST", "meeting/DEMO/command/kickplayer", "{ \"params\": [\"" + connection + "\"] }");
                    break;
                case "delete":
                    Call("DELETE", "meeting/DEMO");
                    break;
                default:
                    // Here no reason is sent by the server. The client sees only its connection
                    // end.
                    Server.Dispose();
                    break;
            }
            Assert.True(EngineLoop.RunUntil(() => !NetworkClient.isConnected, 15));
            // The reason is read only after the connection is down, so it is the one left when the
            // close is complete.
            Assert.Equal(reason, RENDABEXNetworkError.ShortNetworkError);
            // The close ends without a websocket error.
            EngineLoop.RunFor(2);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<RENDABEX.I4.UI.Dialogs.RENDABEXOkDialog>(), d => d.Message.text.StartsWith("WebSocket"));
        }
    }
}
