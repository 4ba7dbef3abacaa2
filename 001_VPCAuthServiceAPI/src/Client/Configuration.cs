namespace VPC_AuthService_API.Client
{
    /// <summary>
    /// Settings of an API client.
    /// </summary>
    public class Configuration
    {
        public string BasePath { get; set; }
    }
}
