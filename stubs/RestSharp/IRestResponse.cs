// Stand-in for the RestSharp HTTP client library: the response type that the generated service
// clients name in their ExceptionFactory delegates. The project sends its requests with the
// engine's web requests, so nothing builds or reads such a response.
namespace RestSharp
{
    public interface IRestResponse
    {
    }
}
