/*
 * An error body that carries only the "message" text.
 */
using System.Runtime.Serialization;

namespace VPC_Service_API.Model
{
    [DataContract]
    public partial class Error
    {
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
