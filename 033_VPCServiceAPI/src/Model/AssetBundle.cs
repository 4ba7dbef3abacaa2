using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// One asset bundle per meeting, with a pre-signed path per platform file.
    /// </summary>
    [DataContract]
    public partial class AssetBundle
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "mode")]
        public int Mode { get; set; }

        [DataMember(Name = "stgPreSgnPath")]
        public List<string> StgPreSgnPath { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
