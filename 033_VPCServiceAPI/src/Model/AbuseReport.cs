/*
 * Holds an abuse report as a JSON data contract: the sender, the meeting, the message, a
 * screenshot and a timestamp. ToJson writes it indented with Json.NET. Because the class is a
 * DataContract, Json.NET writes only the DataMember properties, under the names the attributes
 * give, such as "meetingId".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    [DataContract]
    public partial class AbuseReport
    {
        /// <summary>
        /// The constructor takes every member, so a report is built complete in one step.
        /// </summary>
        public AbuseReport(int id, string sender, string meetingId, string message, string screenshot, long timestamp)
        {
            Id = id;
            Sender = sender;
            MeetingId = meetingId;
            Message = message;
            Screenshot = screenshot;
            Timestamp = timestamp;
        }

        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "sender")]
        public string Sender { get; set; }

        [DataMember(Name = "meetingId")]
        public string MeetingId { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        /// <summary>
        /// A PNG, Base64.
        /// </summary>
        [DataMember(Name = "screenshot")]
        public string Screenshot { get; set; }

        [DataMember(Name = "timestamp")]
        public long Timestamp { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
