using System.IO;
using System.Net;

namespace Zendavan.Rets.Client
{
    /// <summary>
    /// An HTTP response as the clients read it: the members of HttpResponse.
    /// </summary>
    public interface IHttpResponse
    {
        string ContentEncoding { get; }

        string ContentType { get; }

        WebHeaderCollection Headers { get; }

        HttpStatusCode StatusCode { get; }

        string StatusDescription { get; }

        void Close();

        Stream GetResponseStream();
    }
}
