/*
 * A command sent for one meeting: the meeting id plus a list of string parameters, written
 * indented by ToJson. MeetingCommandResponse declares no members, so it carries no data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    [DataContract]
    public partial class MeetingCommand
    {
        [DataMember(Name = "meetingId")]
        public string MeetingId { get; set; }

        [DataMember(Name = "params")]
        public List<string> Params { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public partial class MeetingCommandResponse
    {
    }
}
