// Stand-in for the meeting service: its REST endpoints. The auth service (sign-in, refresh,
// sign-out) on the auth port, and the meeting service (meeting look-up, status, versions, and the
// operator calls that command the dedicated servers) on the service port. The list of paths is
// in Program.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public class RestApi
    {
        private readonly ServiceState state;

        public RestApi(ServiceState state)
        {
            this.state = state;
        }

        private static string[] Segments(string path, string optionalPrefix, string apiPrefix)
        {
            if (path.StartsWith(optionalPrefix + "/", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(optionalPrefix.Length);
            }
            if (!path.StartsWith(apiPrefix, StringComparison.OrdinalIgnoreCase)
                || (path.Length > apiPrefix.Length && path[apiPrefix.Length] != '/'))
            {
                return null;
            }
            return path.Substring(apiPrefix.Length).Split('/', StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
        }

        #region auth port

        /// <summary>The auth service's error body, read by the client as AuthExceptionJson.</summary>
        private static JObject AuthError(string message)
        {
            return new JObject { ["_type"] = "AuthException", ["exception"] = Json.Message(message) };
        }

        public async Task HandleAuth(HttpListenerContext context)
        {
            Request r = await Request.Read(context);
            string[] s = Segments(r.Path, "/authService", "/api/v1/auth");
            if (s == null || s.Length != 1)
            {
                await Http.Send(context, 404, AuthError("No such path: " + r.Path));
                return;
            }
            if (r.Method != "POST")
            {
                await Http.Send(context, 405, AuthError("Use POST"));
                return;
            }
            switch (s[0].ToLowerInvariant())
            {
                case "login":
                {
                    if (r.Form("client") != state.Options.Client)
                    {
                        await Http.Send(context, 400, AuthError("Invalid client: " + r.Form("client")));
                        return;
                    }
                    JObject auth = state.Login(r.Form("username"), r.Form("password"));
                    if (auth == null)
                    {
                        await Http.Send(context, 401, AuthError("Invalid user credentials"));
                        return;
                    }
                    Program.Log("Signed in: " + r.Form("username"));
                    await Http.Send(context, 200, auth);
                    return;
                }
                case "refreshtoken":
                {
                    if (r.Form("realm") != state.Options.Client)
                    {
                        await Http.Send(context, 400, AuthError("Invalid realm: " + r.Form("realm")));
                        return;
                    }
                    JObject auth = state.Refresh(r.Form("token"));
                    if (auth == null)
                    {
                        await Http.Send(context, 400, AuthError("Refresh token invalid or expired"));
                        return;
                    }
                    await Http.Send(context, 200, auth);
                    return;
                }
                case "logout":
                {
                    string refused = state.Logout(r.Form("refresh_token"), r.Bearer);
                    if (refused != null)
                    {
                        await Http.Send(context, 400, AuthError(refused));
                        return;
                    }
                    await Http.Send(context, 200, new JObject());
                    return;
                }
                default:
                    await Http.Send(context, 404, AuthError("No such path: " + r.Path));
                    return;
            }
        }

        #endregion

        #region service port

        public async Task HandleService(HttpListenerContext context)
        {
            Request r = await Request.Read(context);
            string[] s = Segments(r.Path, "/service", "/api/v1/vpc/svc");
            if (s == null || s.Length == 0)
            {
                await Http.Send(context, 404, Json.Message("No such path: " + r.Path));
                return;
            }
            string first = s[0].ToLowerInvariant();
            string m = r.Method;

            if (s.Length == 1 && first == "status" && m == "GET")
            {
                await Http.Send(context, 200, Json.Message("VPC Service is running - Version " + state.Options.ServiceVersion));
            }
            else if (s.Length == 1 && first == "versions" && m == "GET")
            {
                await Http.Send(context, 200, state.VersionsCopy());
            }
            else if (s.Length == 1 && first == "versions" && (m == "PUT" || m == "POST"))
            {
                JObject body = r.JsonBody();
                if (body == null)
                {
                    await Http.Send(context, 400, Json.Message("Body must be a JSON object"));
                    return;
                }
                state.SetVersions(body);
                await Http.Send(context, 200, state.VersionsCopy());
            }
            else if (s.Length == 1 && first == "meetings" && m == "GET")
            {
                await Http.Send(context, 200, state.DescribeMeetings());
            }
            else if (s.Length == 1 && first == "meetings" && m == "POST")
            {
                JObject body = r.JsonBody();
                string id = Json.Str(body, "meetingId") ?? Json.Str(body, "id");
                if (string.IsNullOrWhiteSpace(id))
                {
                    await Http.Send(context, 400, Json.Message("Body must be a JSON object with a meetingId"));
                    return;
                }
                await PutMeeting(context, id, body);
            }
            else if (s.Length == 1 && first == "servers" && m == "GET")
            {
                await Http.Send(context, 200, state.DescribeLinks());
            }
            else if (s.Length == 1 && first == "reports" && m == "GET")
            {
                await Http.Send(context, 200, state.Reports(null, r.Query["type"]));
            }
            else if (s.Length == 1 && first == "messages" && m == "GET")
            {
                long.TryParse(r.Query["since"], out long since);
                int.TryParse(r.Query["count"], out int count);
                await Http.Send(context, 200, state.Messages(r.Query["type"], since, count));
            }
            else if (s.Length == 3 && first == "servers")
            {
                await ServerCall(r, s[1], s[2].ToLowerInvariant());
            }
            else if (s.Length >= 2 && first == "meeting")
            {
                await MeetingCall(r, s);
            }
            else
            {
                await Http.Send(context, 404, Json.Message("No such path or method: " + m + " " + r.Path));
            }
        }

        private async Task PutMeeting(HttpListenerContext context, string id, JObject body)
        {
            if (body == null)
            {
                await Http.Send(context, 400, Json.Message("Body must be a JSON object"));
                return;
            }
            List<Outgoing> sends = state.PutMeeting(id, body, out Meeting meeting, out bool created);
            await Outgoing.SendAll(sends);
            await Http.Send(context, created ? 201 : 200, state.Describe(meeting));
        }

        private async Task ServerCall(Request r, string key, string what)
        {
            MirrorLink link = state.FindLink(key);
            if (link == null)
            {
                await Http.Send(r.Context, 404, Json.Message("No dedicated server connected as " + key));
                return;
            }
            if (what == "meetings" && r.Method == "GET")
            {
                string reply = await state.SendAndWait(new List<Outgoing> { new Outgoing(link, "getmeetings:") },
                    (l, type, payload) => l == link && type.Equals("MeetingsOnMirrorServer", StringComparison.OrdinalIgnoreCase));
                if (reply == null)
                {
                    await Http.Send(r.Context, 504, Json.Message("No answer from the dedicated server"));
                    return;
                }
                await Http.Send(r.Context, 200, new JArray(reply.Trim().TrimStart('[').TrimEnd(']')
                    .Split(',').Select(x => x.Trim()).Where(x => x.Length > 0)));
            }
            else if (what == "send" && r.Method == "POST")
            {
                // Passes a raw "Type:payload" text on; with ?wrap=N it goes as wrappedmessage fragments of N characters.
                string text = r.Body ?? "";
                var sends = new List<Outgoing>();
                if (int.TryParse(r.Query["wrap"], out int size) && size > 0)
                {
                    string id = Guid.NewGuid().ToString("N");
                    int count = Math.Max(1, (text.Length + size - 1) / size);
                    for (int i = 0; i < count; i++)
                    {
                        var fragment = new JObject
                        {
                            ["id"] = id,
                            ["part"] = i,
                            ["count"] = count,
                            ["message"] = text.Substring(i * size, Math.Min(size, text.Length - i * size))
                        };
                        sends.Add(new Outgoing(link, "wrappedmessage:" + Json.Text(fragment)));
                    }
                }
                else
                {
                    sends.Add(new Outgoing(link, text));
                }
                await Outgoing.SendAll(sends);
                await Http.Send(r.Context, 200, new JObject { ["server"] = link.Key, ["sent"] = sends.Count });
            }
            else
            {
                await Http.Send(r.Context, 404, Json.Message("No such path or method: " + r.Method + " " + r.Path));
            }
        }

        private async Task MeetingCall(Request r, string[] s)
        {
            HttpListenerContext context = r.Context;
            string id = s[1];
            string what = s.Length > 2 ? s[2].ToLowerInvariant() : "";
            string method = r.Method;

            if (what == "" && (method == "PUT" || method == "POST"))
            {
                await PutMeeting(context, id, r.JsonBody());
                return;
            }

            Meeting meeting = state.FindMeeting(id);
            if (meeting == null)
            {
                await Http.Send(context, 404, Json.Message("Meeting doesn't exist"));
                return;
            }

            if (what == "mirrorserverinfo" && (method == "GET" || method == "POST"))
            {
                await MirrorServerInfo(r, meeting);
            }
            else if (what == "" && method == "GET")
            {
                await Http.Send(context, 200, state.Describe(meeting));
            }
            else if (what == "" && method == "DELETE")
            {
                await Outgoing.SendAll(state.DeleteMeeting(meeting));
                await Http.Send(context, 200, Json.Message("Meeting " + meeting.Id + " deleted"));
            }
            else if (what == "status" && method == "GET")
            {
                bool active;
                lock (state.Gate)
                {
                    active = meeting.Started;
                }
                await Http.Send(context, active ? 200 : 503, Json.Message(active ? "Meeting is started" : "Meeting isn't started"));
            }
            else if ((what == "start" || what == "stop") && method == "POST")
            {
                await Outgoing.SendAll(state.SetStarted(meeting, what == "start"));
                await Http.Send(context, 200, state.Describe(meeting));
            }
            else if (s.Length == 3 && what == "clients" && method == "GET")
            {
                JArray clients;
                lock (state.Gate)
                {
                    clients = meeting.ClientList();
                }
                await Http.Send(context, 200, clients);
            }
            else if (s.Length == 3 && what == "positions" && method == "GET")
            {
                JArray positions;
                lock (state.Gate)
                {
                    positions = new JArray(meeting.Positions.Values.Select(p => p.DeepClone()));
                }
                await Http.Send(context, 200, positions);
            }
            else if (s.Length == 3 && what == "reports" && method == "GET")
            {
                await Http.Send(context, 200, state.Reports(meeting.Id, r.Query["type"]));
            }
            else if (s.Length == 3 && what == "assets" && method == "GET")
            {
                JArray assets;
                lock (state.Gate)
                {
                    assets = new JArray(meeting.Assets.Select(a => a.DeepClone()));
                }
                await Http.Send(context, 200, assets);
            }
            else if (what == "asset")
            {
                await AssetCall(r, meeting, s);
            }
            else if (what == "command" && method == "POST" && s.Length <= 4)
            {
                await Command(r, meeting, s.Length == 4 ? s[3] : null);
            }
            else
            {
                await Http.Send(context, 404, Json.Message("No such path or method: " + method + " " + r.Path));
            }
        }

        /// <summary>
        /// The client's look-up. 404 unknown meeting, 401 bad token or sign-in needed, 503 not
        /// started, 401 password needed (GET), 403 wrong password (POST form field "password",
        /// the SHA-512/Base64 hash), else 200 MirrorServerInfo.
        /// </summary>
        private async Task MirrorServerInfo(Request r, Meeting meeting)
        {
            HttpListenerContext context = r.Context;
            User user = null;
            if (r.Bearer != null)
            {
                user = state.UserForToken(r.Bearer);
                if (user == null)
                {
                    await Http.Send(context, 401, Json.Message("Token invalid or expired"));
                    return;
                }
            }
            JObject info;
            lock (state.Gate)
            {
                if (meeting.SignInRequired && user == null)
                {
                    info = Json.Message("Sign-in required");
                }
                else if (!meeting.Started)
                {
                    info = null;
                }
                else
                {
                    info = state.ClientMirrorServerInfo(meeting, user);
                }
            }
            if (info != null && Json.Has(info, "message"))
            {
                await Http.Send(context, 401, info);
                return;
            }
            if (info == null || Json.Int(info, "mirrorServerPort") <= 0)
            {
                await Http.Send(context, 503, Json.Message("Meeting isn't started"));
                return;
            }
            if (r.Method == "GET" && !meeting.CheckPasswordHash(null))
            {
                await Http.Send(context, 401, Json.Message("Password required"));
                return;
            }
            if (r.Method == "POST" && !meeting.CheckPasswordHash(r.Form("password")))
            {
                await Http.Send(context, 403, Json.Message("Wrong password"));
                return;
            }
            Program.Log("Meeting " + meeting.Id + " looked up by " + (user?.Name ?? "a guest") + ": port " + Json.Int(info, "mirrorServerPort"));
            await Http.Send(context, 200, info);
        }

        private async Task AssetCall(Request r, Meeting meeting, string[] s)
        {
            HttpListenerContext context = r.Context;
            if (s.Length == 3 && r.Method == "POST")
            {
                JObject body = r.JsonBody();
                if (body == null)
                {
                    await Http.Send(context, 400, Json.Message("Body must be an Asset JSON object"));
                    return;
                }
                await Outgoing.SendAll(state.PutAsset(meeting, body, out JObject stored));
                await Http.Send(context, 200, stored);
                return;
            }
            if (s.Length != 4 || !int.TryParse(s[3], out int assetId))
            {
                await Http.Send(context, 404, Json.Message("No such path or method: " + r.Method + " " + r.Path));
                return;
            }
            if (r.Method == "GET")
            {
                JObject a;
                lock (state.Gate)
                {
                    a = (JObject)meeting.FindAsset(assetId)?.DeepClone();
                }
                await Http.Send(context, a == null ? 404 : 200, a ?? Json.Message("Asset doesn't exist"));
            }
            else if (r.Method == "PUT" || r.Method == "PATCH")
            {
                JObject body = r.JsonBody();
                if (body == null)
                {
                    await Http.Send(context, 400, Json.Message("Body must be a JSON object"));
                    return;
                }
                List<Outgoing> sends = state.ChangeAsset(meeting, assetId, body, out JObject stored);
                if (sends == null)
                {
                    await Http.Send(context, 404, Json.Message("Asset doesn't exist"));
                    return;
                }
                await Outgoing.SendAll(sends);
                await Http.Send(context, 200, stored);
            }
            else if (r.Method == "DELETE")
            {
                List<Outgoing> sends = state.RemoveAsset(meeting, assetId, out JObject removed);
                if (sends == null)
                {
                    await Http.Send(context, 404, Json.Message("Asset doesn't exist"));
                    return;
                }
                await Outgoing.SendAll(sends);
                await Http.Send(context, 200, removed);
            }
            else
            {
                await Http.Send(context, 405, Json.Message("Method not allowed"));
            }
        }

        /// <summary>
        /// A meeting command: the name from the path, or else the first of "params". Body: a
        /// MeetingCommand {meetingId, params} (optional).
        /// </summary>
        private async Task Command(Request r, Meeting meeting, string name)
        {
            HttpListenerContext context = r.Context;
            JObject body = r.JsonBody() ?? new JObject();
            List<string> args = Json.StrList(body, "params");
            if (name == null)
            {
                if (args.Count == 0)
                {
                    await Http.Send(context, 400, Json.Message("No command: give it in the path or as the first of params"));
                    return;
                }
                name = args[0];
                args.RemoveAt(0);
            }
            name = name.ToLowerInvariant();

            string text;
            Func<MirrorLink, string, string, bool> answer = null;
            int playerId = 0;
            switch (name)
            {
                case "sendmessage":
                    if (args.Count == 0)
                    {
                        await Http.Send(context, 400, Json.Message("sendmessage needs the text as params[0]"));
                        return;
                    }
                    text = "sendmessage:" + Json.Text(new JObject { ["meetingId"] = meeting.Id, ["params"] = new JArray(args) });
                    break;
                case "kickplayer":
                case "getplayerposition":
                    if (args.Count == 0 || !int.TryParse(args[0], out playerId))
                    {
                        await Http.Send(context, 400, Json.Message(name + " needs the player (connection) id as params[0]"));
                        return;
                    }
                    text = name + ":" + Json.Text(new JObject { ["PlayerID"] = playerId });
                    if (name == "getplayerposition")
                    {
                        answer = (l, type, payload) => (type.Equals("PlayerPositon", StringComparison.OrdinalIgnoreCase) || type.Equals("PlayerPosition", StringComparison.OrdinalIgnoreCase))
                            && Json.Int(Json.ParseObject(payload), "playerId", -1) == playerId;
                    }
                    break;
                case "cleanchat":
                    text = state.CleanChatText(meeting);
                    break;
                case "version":
                    text = "version:" + (args.Count > 0 ? args[0] : state.Options.ServiceVersion);
                    break;
                case "mirrorexit":
                    text = "mirrorexit:";
                    break;
                case "getmeetings":
                    text = "getmeetings:";
                    answer = (l, type, payload) => type.Equals("MeetingsOnMirrorServer", StringComparison.OrdinalIgnoreCase);
                    break;
                default:
                    await Http.Send(context, 400, Json.Message("Unknown command: " + name));
                    return;
            }

            List<Outgoing> sends = state.ToHosts(meeting, text);
            if (sends.Count == 0)
            {
                await Http.Send(context, 409, Json.Message("No dedicated server hosts meeting " + meeting.Id + " now"));
                return;
            }
            if (answer != null)
            {
                var hosts = sends.Select(x => x.Link).ToList();
                string reply = await state.SendAndWait(sends, (l, type, payload) => hosts.Contains(l) && answer(l, type, payload));
                if (reply == null)
                {
                    await Http.Send(context, 504, Json.Message("No answer from the dedicated server"));
                    return;
                }
                if (name == "getmeetings")
                {
                    await Http.Send(context, 200, new JArray(reply.Trim().TrimStart('[').TrimEnd(']')
                        .Split(',').Select(x => x.Trim()).Where(x => x.Length > 0)));
                }
                else
                {
                    await Http.Send(context, 200, Json.ParseObject(reply));
                }
                return;
            }
            await Outgoing.SendAll(sends);
            await Http.Send(context, 200, new JObject
            {
                ["meetingId"] = meeting.Id,
                ["command"] = name,
                ["sentTo"] = new JArray(sends.Select(x => x.Link.Key))
            });
        }

        #endregion
    }
}
