using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Host;
using Mirror;
using Newtonsoft.Json.Linq;
using RENDABEX.i4MEETING.MeetingInfo;
using RENDABEX.i4MEETING.Network.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A meeting as users run it: the meeting service and the dedicated server as child processes
    /// on this machine, and this test as a client.
    /// </summary>
    public abstract class MeetingTest : EngineTest
    {
        private static readonly HttpClient http = new HttpClient();
        protected ChildProcess Service;
        protected ChildProcess Server;

        protected static PrireToInfoClient Client => Scenes.NetworkManagerObject.GetComponent<PrireToInfoClient>();

        protected static RENDABEXNetworkManager Manager => RENDABEXNetworkManager.RENDABEXSingelton;

        /// <summary>Starts the service with the meetings given (JSON objects of its config file) and the server.</summary>
        protected void StartMeetingServer(string meetingsJson, string serverArguments = "", string serviceArguments = "")
        {
            string config = Path.Combine(DataRoot, "meetings.json");
            Directory.CreateDirectory(DataRoot);
            File.WriteAllText(config, "{ \"meetings\": [" + meetingsJson + "] }");
            Service = ChildProcess.StartService(Path.Combine(DataRoot, "service"), "--quiet --config \"" + config + "\" " + serviceArguments);
            Server = ChildProcess.StartServer(Path.Combine(DataRoot, "server"), serverArguments);
            Assert.True(WaitFor(() => Call("GET", "servers").Contains("S1"), 30), "The server did not connect to the service:\n" + Server.Output);
            // A command answered after the meetings, their configuration and assets that the
            // service sends on connecting: the server has them all.
            foreach (JToken meeting in JArray.Parse("[" + meetingsJson + "]"))
            {
                string id = (string)meeting["meetingId"];
                Assert.True(WaitFor(() => Call("POST", "meeting/" + id + "/command/getmeetings").Contains(id), 10), Server.Output);
            }
        }

        /// <summary>Calls the meeting service's REST interface and gives the body.</summary>
        protected static string Call(string method, string path, string json = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), "http://127.0.0.1:8084/api/v1/vpc/svc/" + path);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            using HttpResponseMessage response = http.Send(request);
            return response.Content.ReadAsStringAsync().Result;
        }

        protected static bool WaitFor(Func<bool> done, float seconds)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (done())
                {
                    return true;
                }
                System.Threading.Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>The lobby, then the meeting look-up and the join, as the user's Connect does.</summary>
        protected void JoinAsClient(string meetingID, string name)
        {
            RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Nothing;
            PlayerPrefs.SetString("VPCServiceURL", "127.0.0.1");
            Scenes.StartClient();
            EngineLoop.RunFor(0.1f);
            Client.MeetingIDChanged(meetingID);
            Client.UsernameChanged(name);
            Client.FindMirrorServer();
        }

        protected bool JoinedWithPlayer() => EngineLoop.RunUntil(() => Manager != null && Manager.localPlayer != null, 20);

        protected const string DemoMeeting = "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }";

        /// <summary>The meeting DEMO (the service's JSON object of it) on the dedicated server, with this test as a client in it.</summary>
        protected void JoinMeeting(string meetingJson = DemoMeeting)
        {
            StartMeetingServer(meetingJson);
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
        }

        /// <summary>An asset of a meeting as the operator adds it at the service: the file's address, checksum and pose.</summary>
        protected static string AssetJson(int id, string name, string url, string checksum, string position, string rotation = "0,0,0", string scale = "1,1,1")
        {
            string V(string xyz)
            {
                string[] v = xyz.Split(',');
                return "{ \"x\": " + v[0] + ", \"y\": " + v[1] + ", \"z\": " + v[2] + " }";
            }
            return "{ \"id\": " + id + ", \"name\": \"" + name + "\", \"stgPreSgnPath\": \"" + url + "\", \"stgRelPath\": \"models/" + name
                + "\", \"stgChecksum\": \"" + checksum + "\", \"mode\": 2, \"position\": " + V(position) + ", \"rotation\": " + V(rotation) + ", \"scale\": " + V(scale) + " }";
        }

        /// <summary>
        /// Serves the model file and adds it to the meeting DEMO as the operator does; gives the model
        /// once this client has loaded it (the importer's root, below the loader the server spawned).
        /// </summary>
        private protected GameObject AddModel(MediaServer files, string name, byte[] file, string position = "0,0,0", int id = 1)
        {
            Call("POST", "meeting/DEMO/asset", AssetJson(id, name, files.Put("models/" + name, file), "1", position));
            RENDABEX.i4MEETING.Network.Loader.RENDABEXNetworkLoadModel loader = null;
            Assert.True(EngineLoop.RunUntil(() => (loader = UnityEngine.Object.FindObjectsOfType<RENDABEX.i4MEETING.Network.Loader.RENDABEXNetworkLoadModel>()
                .FirstOrDefault(l => l.name == name && l.transform.childCount > 0)) != null, 20), "The model did not load:\n" + Server.Output);
            return loader.transform.GetChild(0).gameObject;
        }

        public override void Dispose()
        {
            base.Dispose();
            Server?.Dispose();
            Service?.Dispose();
        }
    }
}
