// Stand-in for the meeting service: everything it keeps in memory (users and their sign-in
// sessions, meetings, the connected dedicated servers and what they report, reassembled wrapped
// messages such as abuse reports) and the rules that turn REST calls into commands for the
// dedicated servers. All state is guarded by one lock; texts for the servers are collected under
// it and sent after it is released.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public class ServiceState
    {
        private class Session
        {
            public User User;
            public string Access;
            public DateTime AccessExpiry;
            public string Refresh;
            public DateTime RefreshExpiry;
        }

        private class Waiter
        {
            public Func<MirrorLink, string, string, bool> Match;
            public TaskCompletionSource<string> Done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private class WrappedParts
        {
            public int Count;
            public SortedDictionary<int, string> Parts = new SortedDictionary<int, string>();
            public DateTime Started = DateTime.UtcNow;
        }

        private const int MessageLogSize = 1000;

        public readonly object Gate = new object();
        public readonly Options Options;
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Meeting> Meetings = new Dictionary<string, Meeting>(StringComparer.OrdinalIgnoreCase);
        public JObject Versions = new JObject();

        private readonly List<Session> sessions = new List<Session>();
        private readonly List<MirrorLink> links = new List<MirrorLink>();
        private int nextLinkNumber = 1;
        private readonly List<JObject> reports = new List<JObject>();
        private int nextReportId = 1;
        private readonly List<JObject> messages = new List<JObject>();
        private long nextMessageSeq = 1;
        private readonly Dictionary<string, WrappedParts> wrapped = new Dictionary<string, WrappedParts>();
        private readonly List<Waiter> waiters = new List<Waiter>();

        public ServiceState(Options options)
        {
            Options = options;
            foreach (string platform in new[] { "android", "windowsDesktop", "windowsVR", "iOS" })
            {
                Versions[platform] = new JObject { ["updateUrl"] = "", ["version"] = new JArray() };
            }
        }

        #region configuration

        public void AddUser(User user)
        {
            lock (Gate)
            {
                Users[user.Name] = user;
            }
        }

        /// <summary>Adds a meeting from its configuration (file, command line); replaces one of the same id.</summary>
        public Meeting AddMeeting(JObject config)
        {
            string id = Json.Str(config, "meetingId") ?? Json.Str(config, "id");
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("a meeting needs a meetingId");
            }
            lock (Gate)
            {
                var m = new Meeting(id) { Configured = true };
                m.Apply(config);
                Meetings[id] = m;
                return m;
            }
        }

        /// <summary>Merges per platform: {"windowsDesktop": {"updateUrl": "...", "version": [1,2,3]}, ...}.</summary>
        public void SetVersions(JObject versions)
        {
            lock (Gate)
            {
                foreach (JProperty p in versions.Properties())
                {
                    string name = Versions.Properties().FirstOrDefault(x => x.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase))?.Name ?? p.Name;
                    Versions[name] = p.Value.DeepClone();
                }
            }
        }

        public JObject VersionsCopy()
        {
            lock (Gate)
            {
                return (JObject)Versions.DeepClone();
            }
        }

        #endregion

        #region sign-in

        private static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private JObject IssueTokens(Session s)
        {
            DateTime now = DateTime.UtcNow;
            s.Access = NewToken();
            s.Refresh = NewToken();
            s.AccessExpiry = now.AddSeconds(Options.TokenLifetime);
            s.RefreshExpiry = now.AddSeconds(Options.RefreshLifetime);
            return new JObject
            {
                ["access_token"] = s.Access,
                ["expires_in"] = Options.TokenLifetime,
                ["refresh_expires_in"] = Options.RefreshLifetime,
                ["refresh_token"] = s.Refresh,
                ["token_type"] = "Bearer"
            };
        }

        /// <summary>The Auth JSON, or null when the name or password is wrong.</summary>
        public JObject Login(string username, string password)
        {
            lock (Gate)
            {
                if (username == null || !Users.TryGetValue(username, out User user) || user.Password != password)
                {
                    return null;
                }
                var s = new Session { User = user };
                sessions.Add(s);
                return IssueTokens(s);
            }
        }

        /// <summary>New tokens for a valid refresh token (the old pair stops working), or null.</summary>
        public JObject Refresh(string refreshToken)
        {
            lock (Gate)
            {
                Session s = sessions.FirstOrDefault(x => x.Refresh == refreshToken);
                if (s == null || DateTime.UtcNow > s.RefreshExpiry)
                {
                    return null;
                }
                return IssueTokens(s);
            }
        }

        /// <summary>
        /// Ends the session of the refresh token. A Bearer token, when given, must be that
        /// session's access token (it may have expired). Returns null, or why it was refused.
        /// </summary>
        public string Logout(string refreshToken, string bearer)
        {
            lock (Gate)
            {
                Session s = sessions.FirstOrDefault(x => x.Refresh == refreshToken && DateTime.UtcNow <= x.RefreshExpiry);
                if (s == null)
                {
                    return "Refresh token invalid or expired";
                }
                if (bearer != null && bearer != s.Access)
                {
                    return "Bearer token does not belong to this session";
                }
                sessions.Remove(s);
                return null;
            }
        }

        /// <summary>The user of a valid (known, not expired, not logged out) access token, or null.</summary>
        public User UserForToken(string accessToken)
        {
            lock (Gate)
            {
                Session s = sessions.FirstOrDefault(x => x.Access == accessToken);
                if (s == null || DateTime.UtcNow > s.AccessExpiry)
                {
                    return null;
                }
                return s.User;
            }
        }

        #endregion

        #region meetings (REST side)

        public Meeting FindMeeting(string id)
        {
            lock (Gate)
            {
                return id != null && Meetings.TryGetValue(id, out Meeting m) && m.Configured ? m : null;
            }
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsAssigned(Meeting m, MirrorLink link)
        {
            if (!string.IsNullOrEmpty(m.ServerId))
            {
                return Same(m.ServerId, link.ServerId);
            }
            if (!string.IsNullOrEmpty(link.MeetingId) && Same(link.MeetingId, m.Id))
            {
                return true;
            }
            return m.MirrorServerPort > 0 && link.Port == m.MirrorServerPort;
        }

        /// <summary>The announced dedicated servers that host the meeting now (none while it is stopped).</summary>
        private List<MirrorLink> Hosts(Meeting m)
        {
            if (!m.Configured || !m.Started)
            {
                return new List<MirrorLink>();
            }
            return links.Where(l => l.Announced && l.Open && IsAssigned(m, l)).ToList();
        }

        /// <summary>
        /// What a client's look-up answers: the port of a connected server that hosts the meeting,
        /// or else the meeting's own; server id and domain from the meeting, or else from that
        /// server. Port 0 means no server is known.
        /// </summary>
        public JObject ClientMirrorServerInfo(Meeting m, User user)
        {
            lock (Gate)
            {
                MirrorLink host = Hosts(m).FirstOrDefault();
                int port = host != null && host.Port > 0 ? host.Port : m.MirrorServerPort;
                string serverId = !string.IsNullOrEmpty(m.ServerId) ? m.ServerId : host?.ServerId;
                string domain = !string.IsNullOrEmpty(m.DomainName) ? m.DomainName : host?.DomainName;
                return m.MirrorServerInfo(serverId, domain, port, m.RoleFor(user));
            }
        }

        private JObject ServerSideInfo(Meeting m, MirrorLink link)
        {
            return m.MirrorServerInfo(string.IsNullOrEmpty(m.ServerId) ? link?.ServerId : m.ServerId,
                string.IsNullOrEmpty(m.DomainName) ? link?.DomainName : m.DomainName,
                link != null && link.Port > 0 ? link.Port : m.MirrorServerPort, null);
        }

        /// <summary>addmeeting, configurationchanged and one assetadd per asset.</summary>
        private List<Outgoing> FullSet(Meeting m, MirrorLink link)
        {
            var list = new List<Outgoing>
            {
                new Outgoing(link, "addmeeting:" + Json.Text(ServerSideInfo(m, link))),
                new Outgoing(link, "configurationchanged:" + Json.Text(m.MeetingInfo(null)))
            };
            foreach (JObject a in m.Assets)
            {
                list.Add(new Outgoing(link, "assetadd:" + Json.Text(a)));
            }
            return list;
        }

        /// <summary>
        /// Sends what moves the servers from the state before a change to the state after it:
        /// deletemeeting to servers that no longer host the meeting, the full set to new ones,
        /// and the configuration and asset differences to the others.
        /// </summary>
        private List<Outgoing> Reconcile(Meeting m, List<MirrorLink> before, List<JObject> oldAssets, bool configChanged, JArray clients)
        {
            var output = new List<Outgoing>();
            List<MirrorLink> after = Hosts(m);
            foreach (MirrorLink l in before.Where(l => !after.Contains(l)))
            {
                output.Add(new Outgoing(l, "deletemeeting:" + Json.Text(ServerSideInfo(m, l))));
            }
            foreach (MirrorLink l in after)
            {
                if (!before.Contains(l))
                {
                    output.AddRange(FullSet(m, l));
                    continue;
                }
                if (configChanged)
                {
                    output.Add(new Outgoing(l, "configurationchanged:" + Json.Text(m.MeetingInfo(clients))));
                }
                foreach (JObject old in oldAssets)
                {
                    if (m.FindAsset(Json.Int(old, "id")) == null)
                    {
                        output.Add(new Outgoing(l, "assetremove:" + Json.Text(old)));
                    }
                }
                foreach (JObject a in m.Assets)
                {
                    JObject old = oldAssets.FirstOrDefault(x => Json.Int(x, "id") == Json.Int(a, "id"));
                    if (old == null)
                    {
                        output.Add(new Outgoing(l, "assetadd:" + Json.Text(a)));
                    }
                    else if (!JToken.DeepEquals(old, a))
                    {
                        output.Add(new Outgoing(l, "assetchanged:" + Json.Text(a)));
                    }
                }
            }
            return output;
        }

        private static List<JObject> CopyAssets(Meeting m)
        {
            return m.Assets.Select(a => (JObject)a.DeepClone()).ToList();
        }

        /// <summary>
        /// Creates or updates a meeting from a body in the configuration format (a MeetingInfo
        /// plus the service's own fields). Returns the texts for the dedicated servers.
        /// </summary>
        public List<Outgoing> PutMeeting(string id, JObject body, out Meeting meeting, out bool created)
        {
            lock (Gate)
            {
                created = false;
                if (!Meetings.TryGetValue(id, out meeting))
                {
                    meeting = new Meeting(id);
                    Meetings[id] = meeting;
                }
                if (!meeting.Configured)
                {
                    meeting.Configured = true;
                    created = true;
                }
                List<MirrorLink> before = created ? new List<MirrorLink>() : Hosts(meeting);
                List<JObject> oldAssets = CopyAssets(meeting);
                JArray clients = meeting.Apply(body);
                return Reconcile(meeting, before, oldAssets, true, clients);
            }
        }

        public List<Outgoing> DeleteMeeting(Meeting m)
        {
            lock (Gate)
            {
                List<MirrorLink> before = Hosts(m);
                m.Configured = false;
                if (m.Clients.Count == 0)
                {
                    Meetings.Remove(m.Id);
                }
                return Reconcile(m, before, CopyAssets(m), false, null);
            }
        }

        public List<Outgoing> SetStarted(Meeting m, bool started)
        {
            lock (Gate)
            {
                List<MirrorLink> before = Hosts(m);
                m.Started = started;
                return Reconcile(m, before, CopyAssets(m), false, null);
            }
        }

        public List<Outgoing> PutAsset(Meeting m, JObject asset, out JObject stored)
        {
            lock (Gate)
            {
                List<MirrorLink> before = Hosts(m);
                List<JObject> oldAssets = CopyAssets(m);
                stored = (JObject)m.PutAsset(asset).DeepClone();
                List<Outgoing> output = Reconcile(m, before, oldAssets, false, null);
                // An asset posted again unchanged is still sent, so the server loads it anew.
                if (output.Count == 0)
                {
                    foreach (MirrorLink l in Hosts(m))
                    {
                        output.Add(new Outgoing(l, "assetadd:" + Json.Text(stored)));
                    }
                }
                return output;
            }
        }

        /// <summary>Merges the fields given into a stored asset; null when there is no such asset.</summary>
        public List<Outgoing> ChangeAsset(Meeting m, int assetId, JObject change, out JObject stored)
        {
            lock (Gate)
            {
                stored = null;
                JObject a = m.FindAsset(assetId);
                if (a == null)
                {
                    return null;
                }
                List<MirrorLink> before = Hosts(m);
                List<JObject> oldAssets = CopyAssets(m);
                foreach (JProperty p in change.Properties())
                {
                    if (!p.Name.Equals("id", StringComparison.OrdinalIgnoreCase) && !p.Name.Equals("meetingId", StringComparison.OrdinalIgnoreCase))
                    {
                        Meeting.SetProperty(a, p.Name, p.Value.DeepClone());
                    }
                }
                stored = (JObject)a.DeepClone();
                return Reconcile(m, before, oldAssets, false, null);
            }
        }

        public List<Outgoing> RemoveAsset(Meeting m, int assetId, out JObject removed)
        {
            lock (Gate)
            {
                removed = m.FindAsset(assetId);
                if (removed == null)
                {
                    return null;
                }
                List<MirrorLink> before = Hosts(m);
                List<JObject> oldAssets = CopyAssets(m);
                m.Assets.Remove(removed);
                return Reconcile(m, before, oldAssets, false, null);
            }
        }

        /// <summary>The given text for every server that hosts the meeting now.</summary>
        public List<Outgoing> ToHosts(Meeting m, string text)
        {
            lock (Gate)
            {
                return Hosts(m).Select(l => new Outgoing(l, text)).ToList();
            }
        }

        public string CleanChatText(Meeting m)
        {
            lock (Gate)
            {
                return "cleanchat:" + Json.Text(ServerSideInfo(m, Hosts(m).FirstOrDefault()));
            }
        }

        public MirrorLink FindLink(string key)
        {
            lock (Gate)
            {
                return links.FirstOrDefault(l => l.Open && (Same(l.Key, key) || l.Number.ToString() == key || Same(l.ServerId, key)));
            }
        }

        #endregion

        #region read-back

        public JObject Describe(Meeting m)
        {
            lock (Gate)
            {
                JObject o = m.MeetingInfo(m.ClientList());
                o["configured"] = m.Configured;
                o["started"] = m.Started;
                o["signInRequired"] = m.SignInRequired;
                o["hasPassword"] = !string.IsNullOrEmpty(m.Password);
                o["serverId"] = m.ServerId;
                o["domainName"] = m.DomainName;
                o["mirrorServerPort"] = m.MirrorServerPort;
                o["defaultRole"] = m.DefaultRole;
                o["roles"] = JObject.FromObject(m.Roles);
                o["assets"] = new JArray(m.Assets.Select(a => a.DeepClone()));
                o["hostedBy"] = new JArray(Hosts(m).Select(l => l.Key));
                o["positions"] = new JArray(m.Positions.Values.Select(p => p.DeepClone()));
                return o;
            }
        }

        public JArray DescribeMeetings()
        {
            lock (Gate)
            {
                return new JArray(Meetings.Values.Select(Describe));
            }
        }

        public JArray DescribeLinks()
        {
            lock (Gate)
            {
                return new JArray(links.Select(l => l.Describe(Meetings.Values.Where(m => Hosts(m).Contains(l)).Select(m => m.Id))));
            }
        }

        public JArray Reports(string meetingId, string type)
        {
            lock (Gate)
            {
                return new JArray(reports
                    .Where(r => meetingId == null || Same(Json.Str(r, "meetingId"), meetingId))
                    .Where(r => type == null || Same(Json.Str(r, "type"), type))
                    .Select(r => r.DeepClone()));
            }
        }

        public JArray Messages(string type, long since, int count)
        {
            lock (Gate)
            {
                IEnumerable<JObject> list = messages
                    .Where(x => Json.Int(x, "seq") > since)
                    .Where(x => type == null || Same(Json.Str(x, "type"), type));
                if (count > 0)
                {
                    list = list.Reverse().Take(count).Reverse();
                }
                return new JArray(list.Select(x => x.DeepClone()));
            }
        }

        #endregion

        #region dedicated servers (websocket side)

        public void AddLink(MirrorLink link)
        {
            lock (Gate)
            {
                link.Number = nextLinkNumber++;
                links.Add(link);
            }
        }

        public void RemoveLink(MirrorLink link)
        {
            lock (Gate)
            {
                links.Remove(link);
                foreach (Meeting m in Meetings.Values)
                {
                    foreach (int id in m.Clients.Where(c => c.Value.Link == link).Select(c => c.Key).ToList())
                    {
                        m.Clients.Remove(id);
                    }
                }
            }
        }

        /// <summary>Waits for a server's answer that <paramref name="match"/> accepts (link, type, payload).</summary>
        public async Task<string> SendAndWait(List<Outgoing> sends, Func<MirrorLink, string, string, bool> match)
        {
            var w = new Waiter { Match = match };
            lock (Gate)
            {
                waiters.Add(w);
            }
            await Outgoing.SendAll(sends);
            Task done = await Task.WhenAny(w.Done.Task, Task.Delay(TimeSpan.FromSeconds(Options.ReplyTimeout)));
            lock (Gate)
            {
                waiters.Remove(w);
            }
            return done == w.Done.Task ? w.Done.Task.Result : null;
        }

        private Meeting Runtime(string meetingId)
        {
            if (string.IsNullOrEmpty(meetingId))
            {
                meetingId = "";
            }
            if (!Meetings.TryGetValue(meetingId, out Meeting m))
            {
                m = new Meeting(meetingId);
                Meetings[meetingId] = m;
            }
            return m;
        }

        private void LogMessage(MirrorLink link, string type, string payload)
        {
            messages.Add(new JObject
            {
                ["seq"] = nextMessageSeq++,
                ["time"] = DateTime.UtcNow.ToString("o"),
                ["server"] = link.Key,
                ["type"] = type,
                ["payload"] = payload.Length > 4000 ? payload.Substring(0, 4000) + "...(" + payload.Length + " chars)" : payload
            });
            if (messages.Count > MessageLogSize)
            {
                messages.RemoveAt(0);
            }
        }

        /// <summary>Handles one "Type:payload" text from a dedicated server; returns the answers to send.</summary>
        public List<Outgoing> OnMirrorMessage(MirrorLink link, string text)
        {
            int colon = text.IndexOf(':');
            string type = colon < 0 ? text.Trim() : text.Substring(0, colon);
            string payload = colon < 0 ? "" : text.Substring(colon + 1);
            var output = new List<Outgoing>();

            lock (Gate)
            {
                LogMessage(link, type, payload);
                if (!type.Equals("Alive", StringComparison.OrdinalIgnoreCase))
                {
                    Program.Log("<- " + link.Key + " " + Program.Shorten(text));
                }
                JObject o = Json.ParseObject(payload);
                try
                {
                    switch (type.ToLowerInvariant())
                    {
                        case "mirrorconnect":
                            OnMirrorConnect(link, o, output);
                            break;
                        case "alive":
                            link.LastAlive = DateTime.UtcNow;
                            output.Add(new Outgoing(link, "KeepAlive Reply"));
                            break;
                        case "clientconnect":
                        case "clientchanged":
                            OnClientReport(link, o);
                            break;
                        case "clientdisconnect":
                            OnClientDisconnect(link, o);
                            break;
                        case "assetchanged":
                            OnAssetChanged(o);
                            break;
                        case "playerpositon":
                        case "playerposition":
                            if (o != null)
                            {
                                Runtime(Json.Str(o, "meetingId")).Positions[Json.Int(o, "playerId")] = o;
                            }
                            break;
                        case "meetingsonmirrorserver":
                            link.ReportedMeetings = payload.Trim().TrimStart('[').TrimEnd(']')
                                .Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
                            break;
                        case "wrappedmessage":
                            OnWrapped(link, o);
                            break;
                        case "abusereport":
                            AddReport(link, type, payload);
                            break;
                        default:
                            Program.Log("Message type kept in the log only: " + type);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Program.Error("Cannot handle " + type + " from " + link.Key + ": " + e.Message);
                }

                foreach (Waiter w in waiters.ToList())
                {
                    if (w.Match(link, type, payload))
                    {
                        waiters.Remove(w);
                        w.Done.TrySetResult(payload);
                    }
                }
            }
            return output;
        }

        private void OnMirrorConnect(MirrorLink link, JObject info, List<Outgoing> output)
        {
            link.ServerId = Json.Str(info, "serverId");
            link.MeetingId = Json.Str(info, "meetingId");
            link.DomainName = Json.Str(info, "domainName");
            link.Port = Json.Int(info, "mirrorServerPort");
            link.Announced = true;
            output.Add(new Outgoing(link, "version:" + Options.ServiceVersion));
            foreach (Meeting m in Meetings.Values)
            {
                if (Hosts(m).Contains(link))
                {
                    output.AddRange(FullSet(m, link));
                }
            }
        }

        private void OnClientReport(MirrorLink link, JObject info)
        {
            if (info == null)
            {
                return;
            }
            int id = Json.Int(info, "id");
            Meeting m = Runtime(Json.Str(info, "meetingId"));
            // A connection id lives on one server; a report moves it out of any other meeting.
            foreach (Meeting other in Meetings.Values.Where(x => x != m))
            {
                if (other.Clients.TryGetValue(id, out ClientEntry e) && e.Link == link)
                {
                    other.Clients.Remove(id);
                }
            }
            m.Clients[id] = new ClientEntry { Info = info, Link = link, LastReport = DateTime.UtcNow };
        }

        private void OnClientDisconnect(MirrorLink link, JObject info)
        {
            if (info == null)
            {
                return;
            }
            int id = Json.Int(info, "id");
            if (Meetings.TryGetValue(Json.Str(info, "meetingId") ?? "", out Meeting m) && m.Clients.Remove(id))
            {
                return;
            }
            foreach (Meeting other in Meetings.Values)
            {
                if (other.Clients.TryGetValue(id, out ClientEntry e) && e.Link == link)
                {
                    other.Clients.Remove(id);
                }
            }
        }

        private void OnAssetChanged(JObject asset)
        {
            if (asset == null)
            {
                return;
            }
            Meeting m = Runtime(Json.Str(asset, "meetingId"));
            JObject stored = m.FindAsset(Json.Int(asset, "id"));
            if (stored == null)
            {
                m.PutAsset(asset);
                return;
            }
            foreach (JProperty p in asset.Properties())
            {
                if (!p.Name.Equals("meetingId", StringComparison.OrdinalIgnoreCase))
                {
                    Meeting.SetProperty(stored, p.Name, p.Value.DeepClone());
                }
            }
        }

        /// <summary>
        /// Collects MeetingInfoWrapper fragments {id, part, count, message} by id; when all
        /// "count" distinct parts are there, joins them in part order and keeps the whole text.
        /// </summary>
        private void OnWrapped(MirrorLink link, JObject fragment)
        {
            if (fragment == null)
            {
                return;
            }
            string id = link.Number + "/" + Json.Str(fragment, "id", "");
            if (!wrapped.TryGetValue(id, out WrappedParts parts))
            {
                parts = new WrappedParts();
                wrapped[id] = parts;
            }
            parts.Count = Math.Max(1, Json.Int(fragment, "count", 1));
            parts.Parts[Json.Int(fragment, "part")] = Json.Str(fragment, "message", "");
            if (parts.Parts.Count < parts.Count)
            {
                return;
            }
            wrapped.Remove(id);
            string whole = string.Concat(parts.Parts.Values);
            int colon = whole.IndexOf(':');
            string type = colon < 0 ? "" : whole.Substring(0, colon);
            string payload = colon < 0 ? whole : whole.Substring(colon + 1);
            AddReport(link, type, payload);

            // Fragments of messages that never completed are dropped after ten minutes.
            foreach (string stale in wrapped.Where(w => DateTime.UtcNow - w.Value.Started > TimeSpan.FromMinutes(10)).Select(w => w.Key).ToList())
            {
                wrapped.Remove(stale);
            }
        }

        private void AddReport(MirrorLink link, string type, string payload)
        {
            int id = nextReportId++;
            JObject body = Json.ParseObject(payload);
            if (body != null && Json.Int(body, "id") == 0)
            {
                Meeting.SetProperty(body, "id", id);
            }
            reports.Add(new JObject
            {
                ["id"] = id,
                ["type"] = type,
                ["meetingId"] = Json.Str(body, "meetingId"),
                ["server"] = link.Key,
                ["receivedAt"] = DateTime.UtcNow.ToString("o"),
                ["payload"] = body != null ? (JToken)body : new JValue(payload)
            });
            Program.Log("Report " + id + " kept: " + type + " (" + payload.Length + " chars)");
        }

        #endregion
    }
}
