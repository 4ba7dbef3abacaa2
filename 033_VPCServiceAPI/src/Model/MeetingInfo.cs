/*
 * A meeting's settings as one JSON object: its ids and name, asset bundles, spawn points, chat and
 * voice modes, the connected clients and a license count. Nested lists reuse the other model
 * classes, so one deserialise call builds the whole tree. ToJson writes it indented under the
 * DataMember names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// A meeting's configuration as the service sends it to the game server.
    /// </summary>
    [DataContract]
    public partial class MeetingInfo
    {
        /// <summary>
        /// StringEnumConverter with the EnumMember values reads and writes "enabled" and "disabled"
        /// instead of 1 and 2. Because the values start at 1, default(ChatModeEnum), which is 0,
        /// matches neither name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ChatModeEnum
        {
            [EnumMember(Value = "enabled")]
            enabled = 1,

            [EnumMember(Value = "disabled")]
            disabled = 2
        }

        [DataMember(Name = "meetingId")]
        public string MeetingId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "assetBundles")]
        public List<AssetBundle> AssetBundles { get; set; }

        [DataMember(Name = "spawnPoints")]
        public List<SpawnPoint> SpawnPoints { get; set; }

        /// <summary>
        /// Being nullable, a missing "chatMode" stays null instead of taking an enum default.
        /// </summary>
        [DataMember(Name = "chatMode")]
        public ChatModeEnum? ChatMode { get; set; }

        /// <summary>
        /// 0 off, 1 on, 2 push to talk (RENDABEX.i4MEETING.Globals.VoiceMode).
        /// </summary>
        [DataMember(Name = "voiceMode")]
        public int? VoiceMode { get; set; }

        /// <summary>
        /// How spatial the voices are, 0 to 10.
        /// </summary>
        [DataMember(Name = "voiceMode3D")]
        public int VoiceMode3D { get; set; }

        /// <summary>
        /// Each entry is a MirrorClientInfo. The list is null when the JSON has no "clients".
        /// </summary>
        [DataMember(Name = "clients")]
        public List<MirrorClientInfo> Clients { get; set; }

        /// <summary>
        /// A plain int, so a missing value reads as 0.
        /// </summary>
        [DataMember(Name = "licenseCountAttendees")]
        public int LicenseCountAttendees { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
