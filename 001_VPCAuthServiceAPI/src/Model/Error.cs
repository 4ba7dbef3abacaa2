/*
 * Maps the message field of a serialized error body onto Message.
 */
using System.Runtime.Serialization;

namespace VPC_AuthService_API.Model
{
    [DataContract]
    public partial class Error
    {
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
