/*
 * Describes an asset stored for a meeting: where its file lies in storage (pre-signed path,
 * relative path, checksum), the optional basic-auth credentials, a mode, and its placement as
 * three DefVector3 values. ToJson writes the DataMember properties indented under their attribute
 * names. StgCredentials is the nested object that carries the user and pass.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// A 3D model or file placed in a meeting; the storage path is pre-signed by the service.
    /// </summary>
    [DataContract]
    public partial class Asset
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "meetingId")]
        public string MeetingId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "stgPreSgnPath")]
        public string StgPreSgnPath { get; set; }

        [DataMember(Name = "stgRelPath")]
        public string StgRelPath { get; set; }

        [DataMember(Name = "stgChecksum")]
        public string StgChecksum { get; set; }

        /// <summary>
        /// This is a nested object and not a flat pair of strings; it is null when the JSON has no
        /// "stgCredentials".
        /// </summary>
        [DataMember(Name = "stgCredentials")]
        public StgCredentials StgCredentials { get; set; }

        /// <summary>
        /// 0: the storage needs the basic-auth credentials.
        /// </summary>
        [DataMember(Name = "mode")]
        public int Mode { get; set; }

        /// <summary>
        /// Position, rotation and scale are each three doubles, so the rotation is given as three
        /// values rather than a quaternion.
        /// </summary>
        [DataMember(Name = "position")]
        public DefVector3 Position { get; set; }

        [DataMember(Name = "rotation")]
        public DefVector3 Rotation { get; set; }

        [DataMember(Name = "scale")]
        public DefVector3 Scale { get; set; }

        /// <summary>
        /// The output includes the nested StgCredentials with its "user" and "pass" members, since
        /// both are DataMembers.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public partial class StgCredentials
    {
        [DataMember(Name = "user")]
        public string User { get; set; }

        [DataMember(Name = "pass")]
        public string Pass { get; set; }
    }
}
