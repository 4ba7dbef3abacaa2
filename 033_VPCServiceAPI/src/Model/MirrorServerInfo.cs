/*
 * Tells a client where a meeting's game server runs (domain name and port), together with the
 * meeting and server ids and the role of the user asking. It can be built empty, for
 * deserialisers, or with every member at once. ToJson writes it indented.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// Where a meeting's game server runs, and the role the asking user has in the meeting.
    /// </summary>
    [DataContract]
    public partial class MirrorServerInfo
    {
        public MirrorServerInfo()
        {
        }

        public MirrorServerInfo(string meetingId, string serverId, string domainName, int mirrorServerPort, string currentRole)
        {
            MeetingId = meetingId;
            ServerId = serverId;
            DomainName = domainName;
            MirrorServerPort = mirrorServerPort;
            CurrentRole = currentRole;
        }

        [DataMember(Name = "meetingId")]
        public string MeetingId { get; set; }

        [DataMember(Name = "serverId")]
        public string ServerId { get; set; }

        [DataMember(Name = "domainName")]
        public string DomainName { get; set; }

        /// <summary>
        /// The port is an int, separate from DomainName, so the two must be joined to form an
        /// address.
        /// </summary>
        [DataMember(Name = "mirrorServerPort")]
        public int MirrorServerPort { get; set; }

        /// <summary>
        /// The role is a free string; nothing here limits which values it can take.
        /// </summary>
        [DataMember(Name = "currentRole")]
        public string CurrentRole { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
