using System.Runtime.Serialization;

namespace VPC_AuthService_API.Model
{
    /// <summary>
    /// The tokens the auth service gives at sign-in and refresh; the lifetimes are in seconds.
    /// </summary>
    [DataContract]
    public partial class Auth
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "expires_in")]
        public double ExpiresIn { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "refresh_expires_in")]
        public double RefreshExpiresIn { get; set; }
    }
}
