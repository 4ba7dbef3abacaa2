// Stand-in for the meeting service: the websocket end that a dedicated server connects to
// (System.Net.WebSockets). Each websocket message holds the UTF-8 text "Type:payload"; text and
// binary messages are both read, and the service sends binary ones, one message per command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public class MirrorLink
    {
        public int Number;
        public string Remote;
        public DateTime ConnectedAt = DateTime.UtcNow;
        public DateTime LastAlive = DateTime.UtcNow;

        /// <summary>True once the server has sent MirrorConnect.</summary>
        public bool Announced;
        public string ServerId;
        public string MeetingId;
        public string DomainName;
        public int Port;
        public List<string> ReportedMeetings;

        private WebSocket socket;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public string Key
        {
            get { return string.IsNullOrEmpty(ServerId) ? "#" + Number : ServerId; }
        }

        public bool Open
        {
            get { return socket != null && socket.State == WebSocketState.Open; }
        }

        public JObject Describe(IEnumerable<string> hostedMeetings)
        {
            return new JObject
            {
                ["key"] = Key,
                ["number"] = Number,
                ["serverId"] = ServerId,
                ["meetingId"] = MeetingId,
                ["domainName"] = DomainName,
                ["mirrorServerPort"] = Port,
                ["remote"] = Remote,
                ["announced"] = Announced,
                ["connectedAt"] = ConnectedAt.ToString("o"),
                ["lastAlive"] = LastAlive.ToString("o"),
                ["hostedMeetings"] = new JArray(hostedMeetings),
                ["reportedMeetings"] = ReportedMeetings == null ? null : new JArray(ReportedMeetings)
            };
        }

        public async Task SendAsync(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            await sendLock.WaitAsync();
            try
            {
                if (Open)
                {
                    await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, CancellationToken.None);
                    Program.Log("-> " + Key + " " + Program.Shorten(text));
                }
                else
                {
                    Program.Log("-> " + Key + " not sent (socket closed): " + Program.Shorten(text));
                }
            }
            catch (Exception e)
            {
                Program.Error("Sending to " + Key + " failed: " + e.Message);
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>Accepts the websocket and reads messages until the server goes away.</summary>
        public static async Task Serve(HttpListenerContext context, ServiceState state)
        {
            HttpListenerWebSocketContext ws;
            try
            {
                ws = await context.AcceptWebSocketAsync(null);
            }
            catch (Exception e)
            {
                Program.Error("Websocket handshake failed: " + e.Message);
                return;
            }

            var link = new MirrorLink { socket = ws.WebSocket, Remote = context.Request.RemoteEndPoint?.ToString() };
            state.AddLink(link);
            Program.Log("Dedicated server connected: " + link.Key + " from " + link.Remote);

            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            try
            {
                while (link.socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult r = await link.socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        try
                        {
                            await link.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (r.EndOfMessage)
                    {
                        string text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
                        message.SetLength(0);
                        List<Outgoing> replies = state.OnMirrorMessage(link, text);
                        await Outgoing.SendAll(replies);
                    }
                }
            }
            catch (Exception e)
            {
                Program.Log("Dedicated server " + link.Key + " link ended: " + e.Message);
            }
            state.RemoveLink(link);
            Program.Log("Dedicated server disconnected: " + link.Key);
            link.socket.Dispose();
        }
    }

    /// <summary>A text to send to one dedicated server, collected under the state's lock and sent after.</summary>
    public class Outgoing
    {
        public MirrorLink Link;
        public string Text;

        public Outgoing(MirrorLink link, string text)
        {
            Link = link;
            Text = text;
        }

        public static async Task SendAll(List<Outgoing> list)
        {
            if (list == null)
            {
                return;
            }
            foreach (Outgoing o in list)
            {
                await o.Link.SendAsync(o.Text);
            }
        }
    }
}
