/*
 * A three-component vector of doubles as a JSON data contract. Two instances with equal components
 * count as equal, which SpawnPoint relies on when it compares positions and rotations.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    [DataContract]
    public partial class DefVector3
    {
        public DefVector3()
        {
        }

        public DefVector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        [DataMember(Name = "x")]
        public double X { get; set; }

        [DataMember(Name = "y")]
        public double Y { get; set; }

        [DataMember(Name = "z")]
        public double Z { get; set; }

        /// <summary>
        /// The components are compared exactly with ==, so 0.1 + 0.2 and 0.3 differ. Null or
        /// another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DefVector3 other && X == other.X && Y == other.Y && Z == other.Z;
        }

        /// <summary>
        /// The hash comes from the same three components that Equals compares, so equal vectors
        /// hash alike, as dictionaries and sets require.
        /// </summary>
        public override int GetHashCode()
        {
            return (X, Y, Z).GetHashCode();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
