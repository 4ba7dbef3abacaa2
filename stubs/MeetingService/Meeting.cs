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
            if (J.Has(o, "name")) Name = J.Str(o, "name", Id);
            if (J.Has(o, "password")) Password = J.Str(o, "password");
            if (J.Has(o, "started")) Started = J.Bool(o, "started", true);
            if (J.Has(o, "signInRequired")) SignInRequired = J.Bool(o, "signInRequired");
            if (J.Has(o, "serverId")) ServerId = J.Str(o, "serverId");
            if (J.Has(o, "domainName")) DomainName = J.Str(o, "domainName");
            if (J.Has(o, "mirrorServerPort")) MirrorServerPort = J.Int(o, "mirrorServerPort");
            if (J.Has(o, "defaultRole")) DefaultRole = J.Str(o, "defaultRole", "user");
            if (J.Has(o, "licenseCountAttendees")) LicenseCountAttendees = J.Int(o, "licenseCountAttendees");
            if (J.Has(o, "chatMode")) ChatMode = J.Str(o, "chatMode");
            if (J.Has(o, "voiceMode")) VoiceMode = J.Get(o, "voiceMode") == null ? (int?)null : J.Int(o, "voiceMode");
            if (J.Has(o, "voiceMode3D")) VoiceMode3D = Math.Clamp(J.Int(o, "voiceMode3D"), 0, 10);
            if (J.Has(o, "assetBundles")) AssetBundles = J.Arr(o, "assetBundles") ?? new JArray();
            if (J.Has(o, "spawnPoints")) SpawnPoints = J.Arr(o, "spawnPoints") ?? new JArray();
            if (J.Obj(o, "roles") is JObject roles)
            {
                Roles.Clear();
                foreach (JProperty p in roles.Properties())
                {
                    Roles[p.Name] = p.Value.ToString();
                }
            }
            if (J.Has(o, "assets"))
            {
                Assets = new List<JObject>();
                foreach (JToken t in J.Arr(o, "assets") ?? new JArray())
                {
                    if (t is JObject a)
                    {
                        PutAsset(a);
                    }
                }
            }

            JArray merged = null;
            if (J.Arr(o, "clients") is JArray clients)
            {
                merged = new JArray();
                foreach (JToken t in clients)
                {
                    if (t is JObject c && J.Get(c, "id") != null)
                    {
                        int id = J.Int(c, "id");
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
            if (J.Get(a, "id") == null)
            {
                id = Assets.Count == 0 ? 1 : Assets.Max(x => J.Int(x, "id")) + 1;
            }
            else
            {
                id = J.Int(a, "id");
            }
            SetProperty(a, "id", id);
            SetProperty(a, "meetingId", Id);
            int index = Assets.FindIndex(x => J.Int(x, "id") == id);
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
            return Assets.FirstOrDefault(x => J.Int(x, "id") == id);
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
            foreach (ClientEntry c in Clients.Values.OrderBy(c => J.Int(c.Info, "id")))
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
