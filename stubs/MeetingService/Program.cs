// Stand-in for the meeting REST/websocket service that the program's client and dedicated server
// talk to. It listens on 127.0.0.1 only, keeps what it is told in memory and answers from that.
//
// Auth port (default 8083); each path also answers with the prefix /authService:
//   POST /api/v1/auth/login          form client, username, password -> Auth
//                                    {access_token, expires_in, refresh_token, refresh_expires_in}
//                                    401 wrong name or password; 400 wrong client
//   POST /api/v1/auth/refreshtoken   form realm, token (the refresh token) -> a new Auth
//   POST /api/v1/auth/logout         form refresh_token, header Bearer -> 200 {} (tokens end)
//   Errors: {"_type": "AuthException", "exception": {"message": "..."}}
//
// Service port (default 8084); each path also answers with the prefix /service:
//   GET  /api/v1/vpc/svc/status                        200 {"message": "... - Version <v>"}
//   GET  /api/v1/vpc/svc/versions                      Versions; PUT/POST merges per platform
//   GET|POST /api/v1/vpc/svc/meeting/<id>/mirrorserverinfo  the client's look-up -> MirrorServerInfo
//        (Bearer optional; 404 "Meeting doesn't exist", 401 bad token / "Sign-in required",
//        503 "Meeting isn't started", 401 "Password required" on GET, 403 "Wrong password" on
//        POST with form field password = Base64(SHA-512(UTF-8 password)))
//   GET  /api/v1/vpc/svc/meetings                      all meetings (MeetingInfo + service fields)
//   POST /api/v1/vpc/svc/meetings                      create/update from a meeting object
//   GET|PUT|DELETE /api/v1/vpc/svc/meeting/<id>        read / create-or-update / delete
//        (update -> configurationchanged, and the start/stop/asset/host differences)
//   GET  /api/v1/vpc/svc/meeting/<id>/status           200 started, 503 not
//   POST /api/v1/vpc/svc/meeting/<id>/start|stop       addmeeting+configuration+assets / deletemeeting
//   GET  /api/v1/vpc/svc/meeting/<id>/clients|positions|assets|reports
//   POST /api/v1/vpc/svc/meeting/<id>/asset            Asset (id given or next free) -> assetadd
//   GET|PUT|DELETE /api/v1/vpc/svc/meeting/<id>/asset/<assetId>   -> assetchanged / assetremove
//   POST /api/v1/vpc/svc/meeting/<id>/command[/<name>] MeetingCommand {params}; names: sendmessage,
//        kickplayer, getplayerposition (waits for the answer), cleanchat, version, mirrorexit,
//        getmeetings (waits); without <name> the first of params is the name
//   GET  /api/v1/vpc/svc/servers                       connected dedicated servers
//   GET  /api/v1/vpc/svc/servers/<key>/meetings        getmeetings, waits for the answer
//   POST /api/v1/vpc/svc/servers/<key>/send[?wrap=N]   body "Type:payload" sent as is (or as
//        wrappedmessage fragments {id, part, count, message} of N characters)
//   GET  /api/v1/vpc/svc/reports[?type=]               reassembled wrapped messages (abuse reports)
//   GET  /api/v1/vpc/svc/messages[?type=&since=&count=]   log of what the servers sent
//
// Websocket port (default 7778), any path: the dedicated server connects as a client and sends
// "Type:payload" texts (MirrorConnect, Alive, ClientConnect, ClientChanged, ClientDisconnect,
// assetChanged, WrappedMessage, MeetingsOnMirrorServer, PlayerPositon); the service answers Alive
// with "KeepAlive Reply" and, on MirrorConnect, sends version and, for each started meeting the
// server hosts, addmeeting, configurationchanged and assetadd per asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public class Options
    {
        public int AuthPort = 8083;
        public int ServicePort = 8084;
        public int WebSocketPort = 7778;
        public string ServiceVersion = "1.0.0";
        public string Client = "RENDABEX";
        public int TokenLifetime = 300;
        public int RefreshLifetime = 1800;
        public int ReplyTimeout = 5;
        public bool Quiet;
    }

    public static class Program
    {
        private const string Usage = @"MeetingService - stand-in for the meeting REST/websocket service (127.0.0.1 only).

Usage: dotnet run --project stubs/MeetingService -- [options]

Options:
  --config FILE              JSON file with settings, users, meetings and versions (below);
                             the other options override its settings and add to its lists
  --auth-port N              auth REST port (default 8083)
  --service-port N           service REST port (default 8084)
  --ws-port N                websocket port the dedicated server connects to (default 7778)
  --service-version V        version reported by /status and sent to servers (default 1.0.0)
  --client NAME              client/realm accepted at login and refresh (default RENDABEX)
  --token-lifetime S         access token lifetime in seconds (default 300)
  --refresh-lifetime S       refresh token lifetime in seconds (default 1800)
  --reply-timeout S          how long a REST call waits for a server's answer (default 5)
  --user NAME:PASSWORD[:GROUP,GROUP]     add a user (repeatable)
  --meeting ID | KEY=VALUE,...           add a meeting (repeatable). Keys: id, name, password,
                             port, server, domain, license, started, signin, role,
                             roles (user:role|group:role), chat, voice, voice3d
  --app-version PLATFORM=URL@1.2.3       client version offered by /versions
                             (PLATFORM: android, windowsDesktop, windowsVR, iOS)
  --quiet                    log only errors and the ready line
  --help                     this text

JSON file:
  {
    ""serviceVersion"": ""1.0.0"", ""client"": ""RENDABEX"",
    ""authPort"": 8083, ""servicePort"": 8084, ""wsPort"": 7778,
    ""tokenLifetime"": 300, ""refreshLifetime"": 1800,
    ""users"": [ { ""username"": ""alice"", ""password"": ""secret"", ""groups"": [""staff""] } ],
    ""meetings"": [ {
        ""meetingId"": ""DEMO"", ""name"": ""Demo"", ""password"": ""pw"", ""started"": true,
        ""signInRequired"": false, ""serverId"": ""S1"", ""domainName"": ""127.0.0.1"",
        ""mirrorServerPort"": 7777, ""defaultRole"": ""user"", ""roles"": { ""alice"": ""presenter"" },
        ""licenseCountAttendees"": 10, ""chatMode"": ""enabled"", ""voiceMode"": 1, ""voiceMode3D"": 5,
        ""assetBundles"": [], ""spawnPoints"": [], ""assets"": [] } ],
    ""versions"": { ""windowsDesktop"": { ""updateUrl"": ""http://127.0.0.1/setup.exe"", ""version"": [1, 2, 3] } }
  }
  Meeting defaults: started true, no password, no sign-in needed, role ""user"", 10 attendees,
  chat enabled, voice mode 1, voice 3D 0. A dedicated server hosts a meeting when its -serverID
  equals the meeting's serverId, or (no serverId) when its meeting id or port equals the meeting's.

Endpoints (auth port: /api/v1/auth/..., service port: /api/v1/vpc/svc/...; the prefixes
/authService and /service are also accepted):
  auth:    POST login | refreshtoken | logout
  client:  GET status | versions; GET/POST meeting/<id>/mirrorserverinfo
  operator: GET meetings | servers | reports | messages; POST meetings; PUT versions;
           GET/PUT/DELETE meeting/<id>; GET meeting/<id>/status|clients|positions|assets|reports;
           POST meeting/<id>/start|stop; POST meeting/<id>/asset; GET/PUT/DELETE meeting/<id>/asset/<n>;
           POST meeting/<id>/command/<sendmessage|kickplayer|getplayerposition|cleanchat|version|mirrorexit|getmeetings>
             with body {""params"": [...]};
           GET servers/<key>/meetings; POST servers/<key>/send[?wrap=N] (raw ""Type:payload"")
Prints ""MeetingService ready: ..."" once all ports listen.
";

        private static Options options = new Options();

        public static void Log(string line)
        {
            if (!options.Quiet)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
            }
        }

        public static void Error(string line)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " ERROR " + line);
        }

        public static string Shorten(string text)
        {
            return text.Length > 300 ? text.Substring(0, 300) + "...(" + text.Length + " chars)" : text;
        }

        public static int Main(string[] args)
        {
            if (args.Contains("--help") || args.Contains("-h"))
            {
                Console.Write(Usage);
                return 0;
            }

            var users = new List<User>();
            var meetings = new List<JObject>();
            var versions = new JObject();
            try
            {
                int configAt = Array.IndexOf(args, "--config");
                if (configAt >= 0)
                {
                    if (configAt + 1 >= args.Length)
                    {
                        throw new ArgumentException("--config needs a file");
                    }
                    LoadFile(args[configAt + 1], users, meetings, versions);
                }
                ParseArgs(args, users, meetings, versions);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("MeetingService: " + e.Message);
                Console.Error.WriteLine("Try --help.");
                return 2;
            }

            var state = new ServiceState(options);
            foreach (User u in users)
            {
                state.AddUser(u);
            }
            foreach (JObject m in meetings)
            {
                state.AddMeeting(m);
            }
            state.SetVersions(versions);

            var api = new RestApi(state);
            var listeners = new List<HttpListener>();
            try
            {
                listeners.Add(Http.Listen(options.AuthPort, api.HandleAuth));
                listeners.Add(Http.Listen(options.ServicePort, api.HandleService));
                listeners.Add(Http.Listen(options.WebSocketPort, async context =>
                {
                    if (context.Request.IsWebSocketRequest)
                    {
                        await MirrorLink.Serve(context, state);
                    }
                    else
                    {
                        await Http.Send(context, 400, Json.Message("This port takes websocket connections from the dedicated server"));
                    }
                }));
            }
            catch (Exception e)
            {
                Error("Cannot listen: " + e.Message);
                foreach (HttpListener l in listeners)
                {
                    l.Close();
                }
                return 1;
            }

            using (var done = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    done.Set();
                };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();

                Console.WriteLine("MeetingService ready: auth http://127.0.0.1:" + options.AuthPort + "/ service http://127.0.0.1:" + options.ServicePort
                    + "/ websocket ws://127.0.0.1:" + options.WebSocketPort + "/ (" + users.Count + " users, " + meetings.Count + " meetings)");
                Console.Out.Flush();
                done.Wait();
            }
            foreach (HttpListener l in listeners)
            {
                l.Close();
            }
            return 0;
        }

        private static void LoadFile(string path, List<User> users, List<JObject> meetings, JObject versions)
        {
            JObject o = Json.ParseObject(File.ReadAllText(path));
            if (o == null)
            {
                throw new ArgumentException(path + " is not a JSON object");
            }
            if (Json.Has(o, "authPort")) options.AuthPort = Json.Int(o, "authPort");
            if (Json.Has(o, "servicePort")) options.ServicePort = Json.Int(o, "servicePort");
            if (Json.Has(o, "wsPort")) options.WebSocketPort = Json.Int(o, "wsPort");
            if (Json.Has(o, "serviceVersion")) options.ServiceVersion = Json.Str(o, "serviceVersion");
            if (Json.Has(o, "client")) options.Client = Json.Str(o, "client");
            if (Json.Has(o, "tokenLifetime")) options.TokenLifetime = Json.Int(o, "tokenLifetime");
            if (Json.Has(o, "refreshLifetime")) options.RefreshLifetime = Json.Int(o, "refreshLifetime");
            if (Json.Has(o, "replyTimeout")) options.ReplyTimeout = Json.Int(o, "replyTimeout");
            foreach (JToken t in Json.Arr(o, "users") ?? new JArray())
            {
                if (t is JObject u)
                {
                    users.Add(new User
                    {
                        Name = Json.Str(u, "username") ?? Json.Str(u, "name"),
                        Password = Json.Str(u, "password", ""),
                        Groups = Json.StrList(u, "groups")
                    });
                }
            }
            foreach (JToken t in Json.Arr(o, "meetings") ?? new JArray())
            {
                if (t is JObject m)
                {
                    meetings.Add(m);
                }
            }
            if (Json.Obj(o, "versions") is JObject v)
            {
                versions.Merge(v);
            }
        }

        private static int IntArg(string[] args, ref int i)
        {
            string value = NextArg(args, ref i);
            if (!int.TryParse(value, out int n))
            {
                throw new ArgumentException(args[i - 1] + " needs a number, not " + value);
            }
            return n;
        }

        private static string NextArg(string[] args, ref int i)
        {
            if (i + 1 >= args.Length)
            {
                throw new ArgumentException(args[i] + " needs a value");
            }
            i++;
            return args[i];
        }

        private static void ParseArgs(string[] args, List<User> users, List<JObject> meetings, JObject versions)
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--config":
                        i++;
                        break;
                    case "--auth-port":
                        options.AuthPort = IntArg(args, ref i);
                        break;
                    case "--service-port":
                        options.ServicePort = IntArg(args, ref i);
                        break;
                    case "--ws-port":
                        options.WebSocketPort = IntArg(args, ref i);
                        break;
                    case "--service-version":
                        options.ServiceVersion = NextArg(args, ref i);
                        break;
                    case "--client":
                        options.Client = NextArg(args, ref i);
                        break;
                    case "--token-lifetime":
                        options.TokenLifetime = IntArg(args, ref i);
                        break;
                    case "--refresh-lifetime":
                        options.RefreshLifetime = IntArg(args, ref i);
                        break;
                    case "--reply-timeout":
                        options.ReplyTimeout = IntArg(args, ref i);
                        break;
                    case "--quiet":
                        options.Quiet = true;
                        break;
                    case "--user":
                    {
                        string[] p = NextArg(args, ref i).Split(':', 3);
                        if (p.Length < 2 || p[0].Length == 0)
                        {
                            throw new ArgumentException("--user needs NAME:PASSWORD[:GROUP,GROUP]");
                        }
                        users.Add(new User
                        {
                            Name = p[0],
                            Password = p[1],
                            Groups = p.Length > 2 ? p[2].Split(',', StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>()
                        });
                        break;
                    }
                    case "--meeting":
                        meetings.Add(MeetingArg(NextArg(args, ref i)));
                        break;
                    case "--app-version":
                    {
                        string spec = NextArg(args, ref i);
                        int eq = spec.IndexOf('=');
                        int at = spec.LastIndexOf('@');
                        if (eq <= 0 || at < eq)
                        {
                            throw new ArgumentException("--app-version needs PLATFORM=URL@1.2.3");
                        }
                        var numbers = new JArray(spec.Substring(at + 1).Split('.').Select(x => int.TryParse(x, out int n) ? n : 0));
                        versions[spec.Substring(0, eq)] = new JObject { ["updateUrl"] = spec.Substring(eq + 1, at - eq - 1), ["version"] = numbers };
                        break;
                    }
                    default:
                        throw new ArgumentException("unknown option " + args[i]);
                }
            }
        }

        /// <summary>"ABC" or "id=ABC,port=7777,password=pw,..." as a meeting object.</summary>
        private static JObject MeetingArg(string spec)
        {
            var o = new JObject();
            if (!spec.Contains('='))
            {
                o["meetingId"] = spec;
                return o;
            }
            foreach (string pair in spec.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0)
                {
                    throw new ArgumentException("--meeting: " + pair + " is not KEY=VALUE");
                }
                string key = pair.Substring(0, eq).Trim();
                string value = pair.Substring(eq + 1);
                switch (key.ToLowerInvariant())
                {
                    case "id":
                    case "meetingid":
                        o["meetingId"] = value;
                        break;
                    case "port":
                    case "mirrorserverport":
                        o["mirrorServerPort"] = int.Parse(value);
                        break;
                    case "server":
                    case "serverid":
                        o["serverId"] = value;
                        break;
                    case "domain":
                    case "domainname":
                        o["domainName"] = value;
                        break;
                    case "license":
                    case "licensecountattendees":
                        o["licenseCountAttendees"] = int.Parse(value);
                        break;
                    case "started":
                        o["started"] = Json.ParseBool(value, true);
                        break;
                    case "signin":
                    case "signinrequired":
                        o["signInRequired"] = Json.ParseBool(value, false);
                        break;
                    case "role":
                    case "defaultrole":
                        o["defaultRole"] = value;
                        break;
                    case "roles":
                        var roles = new JObject();
                        foreach (string r in value.Split('|', StringSplitOptions.RemoveEmptyEntries))
                        {
                            string[] p = r.Split(':', 2);
                            roles[p[0]] = p.Length > 1 ? p[1] : "";
                        }
                        o["roles"] = roles;
                        break;
                    case "chat":
                    case "chatmode":
                        o["chatMode"] = value;
                        break;
                    case "voice":
                    case "voicemode":
                        o["voiceMode"] = int.Parse(value);
                        break;
                    case "voice3d":
                    case "voicemode3d":
                        o["voiceMode3D"] = int.Parse(value);
                        break;
                    case "name":
                    case "password":
                        o[key.ToLowerInvariant()] = value;
                        break;
                    default:
                        throw new ArgumentException("--meeting: unknown key " + key);
                }
            }
            if (Json.Get(o, "meetingId") == null)
            {
                throw new ArgumentException("--meeting needs id=...");
            }
            return o;
        }
    }
}
