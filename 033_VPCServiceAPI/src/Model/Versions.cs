/*
 * Lists the newest client build for each of four platforms. Each Version holds an update URL and a
 * version number given as a list of ints.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VPC_Service_API.Model
{
    /// <summary>
    /// The newest client build per platform.
    /// </summary>
    [DataContract]
    public partial class Versions
    {
        [DataMember(Name = "android")]
        public Version Android { get; set; }

        [DataMember(Name = "windowsDesktop")]
        public Version WindowsDesktop { get; set; }

        [DataMember(Name = "windowsVR")]
        public Version WindowsVR { get; set; }

        [DataMember(Name = "iOS")]
        public Version IOS { get; set; }
    }

    [DataContract]
    public partial class Version
    {
        [DataMember(Name = "updateUrl")]
        public string UpdateUrl { get; set; }

        /// <summary>
        /// The JSON member "version" maps to _Version because a C# member may not share its
        /// enclosing class's name, Version.
        /// </summary>
        [DataMember(Name = "version")]
        public List<int> _Version { get; set; }
    }
}
