/*
 * A named place in a meeting with an id, a player id, the meeting id and a position and rotation
 * as DefVector3. Equality covers every member, and the hash covers the scalar members only. ToJson
 * writes the point indented under the DataMember names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// A named place in a meeting: the first is the spawn, all are visit points; a player's
    /// position is reported in the same form.
    /// </summary>
    [DataContract]
    public partial class SpawnPoint
    {
        public SpawnPoint()
        {
        }

        /// <summary>
        /// The vectors are stored as given and are not copied.
        /// </summary>
        public SpawnPoint(int id, int playerId, string name, string meetingId, DefVector3 position, DefVector3 rotation)
        {
            Id = id;
            PlayerId = playerId;
            Name = name;
            MeetingId = meetingId;
            Position = position;
            Rotation = rotation;
        }

        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "playerId")]
        public int PlayerId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "meetingId")]
        public string MeetingId { get; set; }

        [DataMember(Name = "position")]
        public DefVector3 Position { get; set; }

        [DataMember(Name = "rotation")]
        public DefVector3 Rotation { get; set; }

        /// <summary>
        /// Name and MeetingId are compared with the string ==, which is ordinal. Position and
        /// Rotation go through the static object.Equals: two nulls count as equal, one null as
        /// unequal, and otherwise DefVector3's component-wise Equals decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SpawnPoint other && Id == other.Id && PlayerId == other.PlayerId && Name == other.Name
                && MeetingId == other.MeetingId && Equals(Position, other.Position) && Equals(Rotation, other.Rotation);
        }

        /// <summary>
        /// Only the four scalar members form the hash, so points equal under Equals always hash
        /// alike. Points that differ only in position or rotation share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (Id, PlayerId, Name, MeetingId).GetHashCode();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
