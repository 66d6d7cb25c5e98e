using System.Net;

namespace Zendavan.Rets.Client
{
    /// <summary>
    /// Makes the requests a client sends and reads the response carried by a failed one: the
    /// members of HttpRequestFactory.
    /// </summary>
    public interface IHttpRequestFactory
    {
        IHttpRequest GetRequest(string url);

        IHttpResponse GetResponse(WebException ex);
    }
}
