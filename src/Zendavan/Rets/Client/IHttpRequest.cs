using System.Net;

namespace Zendavan.Rets.Client
{
    /// <summary>
    /// An HTTP request as the clients use it: the members of HttpRequest, so a test or another
    /// transport can stand in for HttpWebRequest.
    /// </summary>
    public interface IHttpRequest
    {
        string Accept { get; set; }

        System.Uri Address { get; }

        long ContentLength { get; set; }

        CookieContainer CookieContainer { get; set; }

        string ContentType { get; set; }

        ICredentials Credentials { get; set; }

        string Expect { get; set; }

        WebHeaderCollection Headers { get; set; }

        System.DateTime IfModifiedSince { get; set; }

        bool KeepAlive { get; set; }

        string Method { get; set; }

        bool PreAuthenticate { get; set; }

        string Referer { get; set; }

        System.Uri RequestUri { get; }

        bool SendChunked { get; set; }

        int Timeout { get; set; }

        string TransferEncoding { get; set; }

        string UserAgent { get; set; }

        System.IO.Stream GetRequestStream();

        IHttpResponse GetResponse();
    }
}
