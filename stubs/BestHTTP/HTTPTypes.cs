// Stand-in for BestHTTP (an HTTP client library): the two types the game's error callbacks carry.
// The game's URestApi does the HTTP itself with .NET's HttpClient.
namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Finished,
        Error
    }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string DataAsText { get; internal set; }
    }
}
