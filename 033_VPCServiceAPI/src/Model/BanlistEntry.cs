using System.Runtime.Serialization;

namespace VPC_Service_API.Model
{
    [DataContract]
    public partial class BanlistEntry
    {
    }

    [DataContract]
    public partial class S3TempAccessKey
    {
    }
}
