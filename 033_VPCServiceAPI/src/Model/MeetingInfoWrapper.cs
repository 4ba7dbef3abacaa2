using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// One piece of a message too long to send at once: the pieces of one message share an id
    /// and are joined by their part number (0 to count - 1).
    /// </summary>
    [DataContract]
    public partial class MeetingInfoWrapper
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "part")]
        public int Part { get; set; }

        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
