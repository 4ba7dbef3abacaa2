// Stand-in for the meeting service: one meeting as the service keeps it (its configuration from
// the command line, the JSON file or the REST calls, and what the dedicated server reports about
// it), and the JSON shapes built from it (MeetingInfo, MirrorServerInfo).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public class ClientEntry
    {
        public JObject Info;
        public MirrorLink Link;
        public DateTime LastReport;
    }

    public class Meeting
    {
        /// <summary>False for a meeting that only a dedicated server has mentioned.</summary>
        public bool Configured;
        public string Id;
        public string Name;
        public string Password;
        public bool Started = true;
        public bool SignInRequired;
        public string ServerId;
        public string DomainName;
        public int MirrorServerPort;
        public string DefaultRole = "user";
        public Dictionary<string, string> Roles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public int LicenseCountAttendees = 10;
        public string ChatMode = "enabled";
        public int? VoiceMode = 1;
        public int VoiceMode3D;
        public JArray AssetBundles = new JArray();
        public JArray SpawnPoints = new JArray();
        public List<JObject> Assets = new List<JObject>();

        public Dictionary<int, ClientEntry> Clients = new Dictionary<int, ClientEntry>();
        public Dictionary<int, JObject> Positions = new Dictionary<int, JObject>();

        public Meeting(string id)
        {
            Id = id;
            Name = id;
        }

        /// <summary>
        /// Takes every known field present in <paramref name="o"/> (names without regard to case).
        /// Returns the entries of "clients" it merged into the reported clients, or null.
        /// </summary>
        public JArray Apply(JObject o)
        {
            if (Json.Has(o, "name")) Name = Json.Str(o, "name", Id);
            if (Json.Has(o, "password")) Password = Json.Str(o, "password");
            if (Json.Has(o, "started")) Started = Json.Bool(o, "started", true);
            if (Json.Has(o, "signInRequired")) SignInRequired = Json.Bool(o, "signInRequired");
            if (Json.Has(o, "serverId")) ServerId = Json.Str(o, "serverId");
            if (Json.Has(o, "domainName")) DomainName = Json.Str(o, "domainName");
            if (Json.Has(o, "mirrorServerPort")) MirrorServerPort = Json.Int(o, "mirrorServerPort");
            if (Json.Has(o, "defaultRole")) DefaultRole = Json.Str(o, "defaultRole", "user");
            if (Json.Has(o, "licenseCountAttendees")) LicenseCountAttendees = Json.Int(o, "licenseCountAttendees");
            if (Json.Has(o, "chatMode")) ChatMode = Json.Str(o, "chatMode");
            if (Json.Has(o, "voiceMode")) VoiceMode = Json.Get(o, "voiceMode") == null ? (int?)null : Json.Int(o, "voiceMode");
            if (Json.Has(o, "voiceMode3D")) VoiceMode3D = Math.Clamp(Json.Int(o, "voiceMode3D"), 0, 10);
            if (Json.Has(o, "assetBundles")) AssetBundles = Json.Arr(o, "assetBundles") ?? new JArray();
            if (Json.Has(o, "spawnPoints")) SpawnPoints = Json.Arr(o, "spawnPoints") ?? new JArray();
            if (Json.Obj(o, "roles") is JObject roles)
            {
                Roles.Clear();
                foreach (JProperty p in roles.Properties())
                {
                    Roles[p.Name] = p.Value.ToString();
                }
            }
            if (Json.Has(o, "assets"))
            {
                Assets = new List<JObject>();
                foreach (JToken t in Json.Arr(o, "assets") ?? new JArray())
                {
                    if (t is JObject a)
                    {
                        PutAsset(a);
                    }
                }
            }

            JArray merged = null;
            if (Json.Arr(o, "clients") is JArray clients)
            {
                merged = new JArray();
                foreach (JToken t in clients)
                {
                    if (t is JObject c && Json.Get(c, "id") != null)
                    {
                        int id = Json.Int(c, "id");
                        if (!Clients.TryGetValue(id, out ClientEntry entry))
                        {
                            // A client the server has not reported: pass it on, keep nothing.
                            var copy = (JObject)c.DeepClone();
                            copy["meetingId"] = Id;
                            merged.Add(copy);
                            continue;
                        }
                        foreach (JProperty p in c.Properties())
                        {
                            if (!p.Name.Equals("id", StringComparison.OrdinalIgnoreCase))
                            {
                                SetProperty(entry.Info, p.Name, p.Value.DeepClone());
                            }
                        }
                        merged.Add(entry.Info.DeepClone());
                    }
                }
            }
            return merged;
        }

        /// <summary>Adds or replaces an asset; gives it the next free id when it has none.</summary>
        public JObject PutAsset(JObject asset)
        {
            var a = (JObject)asset.DeepClone();
            int id;
            if (Json.Get(a, "id") == null)
            {
                id = Assets.Count == 0 ? 1 : Assets.Max(x => Json.Int(x, "id")) + 1;
            }
            else
            {
                id = Json.Int(a, "id");
            }
            SetProperty(a, "id", id);
            SetProperty(a, "meetingId", Id);
            int index = Assets.FindIndex(x => Json.Int(x, "id") == id);
            if (index >= 0)
            {
                Assets[index] = a;
            }
            else
            {
                Assets.Add(a);
            }
            return a;
        }

        public JObject FindAsset(int id)
        {
            return Assets.FirstOrDefault(x => Json.Int(x, "id") == id);
        }

        /// <summary>Sets a property, replacing one whose name differs only in case.</summary>
        public static void SetProperty(JObject o, string name, JToken value)
        {
            JProperty existing = o.Properties().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                existing.Value = value;
            }
            else
            {
                o[name] = value;
            }
        }

        public bool CheckPasswordHash(string hash)
        {
            if (string.IsNullOrEmpty(Password))
            {
                return true;
            }
            return !string.IsNullOrEmpty(hash) && hash == PasswordHash(Password);
        }

        /// <summary>SHA-512 of the UTF-8 text, Base64: what the client posts as "password".</summary>
        public static string PasswordHash(string password)
        {
            return Convert.ToBase64String(SHA512.HashData(Encoding.UTF8.GetBytes(password)));
        }

        public string RoleFor(User user)
        {
            if (user != null)
            {
                if (Roles.TryGetValue(user.Name, out string role))
                {
                    return role;
                }
                foreach (string group in user.Groups)
                {
                    if (Roles.TryGetValue(group, out role))
                    {
                        return role;
                    }
                }
            }
            return DefaultRole;
        }

        /// <summary>MirrorServerInfo {meetingId, serverId, domainName, mirrorServerPort, currentRole}.</summary>
        public JObject MirrorServerInfo(string serverId, string domainName, int port, string role)
        {
            return new JObject
            {
                ["meetingId"] = Id,
                ["serverId"] = serverId,
                ["domainName"] = domainName,
                ["mirrorServerPort"] = port,
                ["currentRole"] = role
            };
        }

        /// <summary>The MeetingInfo the dedicated server reads (configurationchanged). No password.</summary>
        public JObject MeetingInfo(JArray clients)
        {
            var o = new JObject
            {
                ["meetingId"] = Id,
                ["name"] = Name,
                ["assetBundles"] = AssetBundles.DeepClone(),
                ["spawnPoints"] = SpawnPoints.DeepClone()
            };
            if (ChatMode != null)
            {
                o["chatMode"] = ChatMode;
            }
            if (VoiceMode != null)
            {
                o["voiceMode"] = VoiceMode.Value;
            }
            o["voiceMode3D"] = VoiceMode3D;
            if (clients != null)
            {
                o["clients"] = clients;
            }
            o["licenseCountAttendees"] = LicenseCountAttendees;
            return o;
        }

        public JArray ClientList()
        {
            var a = new JArray();
            foreach (ClientEntry c in Clients.Values.OrderBy(c => Json.Int(c.Info, "id")))
            {
                a.Add(c.Info.DeepClone());
            }
            return a;
        }
    }

    public class User
    {
        public string Name;
        public string Password;
        public List<string> Groups = new List<string>();
    }
}
