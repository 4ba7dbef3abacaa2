using System.Runtime.Serialization;

namespace VPC_AuthService_API.Model
{
    [DataContract]
    public partial class User
    {
    }

    [DataContract]
    public partial class UserGroups
    {
    }

    [DataContract]
    public partial class GroupMembers
    {
    }
}
