using System;
using System.IO;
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

        public override void Dispose()
        {
            base.Dispose();
            Server?.Dispose();
            Service?.Dispose();
        }
    }
}
