/*
 * A connected user as a JSON data contract: the ids, the name and role, where the connection comes
 * from, the voice flags and when the user was last seen. One constructor is empty, for
 * deserialisers; the other fills every member. ToJson writes it indented under the DataMember
 * names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// A user connected to a meeting's game server, as the server reports it and the service
    /// configures it (voice permission, role).
    /// </summary>
    [DataContract]
    public partial class MirrorClientInfo
    {
        public MirrorClientInfo()
        {
        }

        /// <summary>
        /// Only lastSeen is optional and defaults to null. Every other member has to be passed.
        /// </summary>
        public MirrorClientInfo(int id, string name, string currentRole, string meetingId, int ip, string host, bool voiceEnabled, bool isTalking, string lastSeen = null)
        {
            Id = id;
            Name = name;
            CurrentRole = currentRole;
            MeetingId = meetingId;
            Ip = ip;
            Host = host;
            VoiceEnabled = voiceEnabled;
            IsTalking = isTalking;
            LastSeen = lastSeen;
        }

        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "currentRole")]
        public string CurrentRole { get; set; }

        [DataMember(Name = "meetingId")]
        public string MeetingId { get; set; }

        /// <summary>
        /// Ip is held as an int while Host is a string, so the two are not the same form of
        /// address.
        /// </summary>
        [DataMember(Name = "ip")]
        public int Ip { get; set; }

        [DataMember(Name = "host")]
        public string Host { get; set; }

        [DataMember(Name = "voiceEnabled")]
        public bool VoiceEnabled { get; set; }

        [DataMember(Name = "isTalking")]
        public bool IsTalking { get; set; }

        /// <summary>
        /// When not given, this stays null, and Json.NET's default settings write it as "lastSeen":
        /// null.
        /// </summary>
        [DataMember(Name = "lastSeen")]
        public string LastSeen { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
