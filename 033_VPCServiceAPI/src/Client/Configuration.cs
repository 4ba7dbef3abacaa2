namespace VPC_Service_API.Client
{
    /// <summary>
    /// Settings of an API client.
    /// </summary>
    public class Configuration
    {
        public string BasePath { get; set; }
    }
}
