/*
 * Wraps an HttpWebRequest behind the IHttpRequest interface, so callers can set request options
 * and read the reply without using System.Net request types directly. Each property reads or
 * writes the matching property of the wrapped request. GetResponse wraps the raw reply in an
 * HttpResponse. A static constructor widens the process-wide TLS settings once, before the first
 * instance is created.
 */
using System.Net;

namespace Zendavan.Rets.Client
{
    public class HttpRequest : IHttpRequest
    {
        readonly HttpWebRequest worker;

        /// <summary>
        /// The OR adds SystemDefault to the protocols already enabled instead of replacing them.
        /// ServicePointManager is process-wide, so this reaches every request the process makes.
        /// </summary>
        static HttpRequest()
        {
            // We are going to use the OS settings for the version of TLS/SSL
            ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.SystemDefault;
        }

        public HttpRequest(string url)
        {
            // WebRequest.Create picks the request type from the URL scheme, so a URL that is not
            // http or https makes this cast throw.
            this.worker = (HttpWebRequest)WebRequest.Create(url);
        }

        #region IHttpRequest Members

        public string Accept { get => worker.Accept; set => worker.Accept = value; }

        public System.Uri Address { get => worker.Address; }

        public long ContentLength { get => worker.ContentLength; set => worker.ContentLength = value; }

        public CookieContainer CookieContainer { get => worker.CookieContainer; set => worker.CookieContainer = value; }

        public string ContentType { get => worker.ContentType; set => worker.ContentType = value; }

        public ICredentials Credentials { get => worker.Credentials; set => worker.Credentials = value; }

        public string Expect { get => worker.Expect; set => worker.Expect = value; }

        public WebHeaderCollection Headers { get => worker.Headers; set => worker.Headers = value; }

        public System.DateTime IfModifiedSince { get => worker.IfModifiedSince; set => worker.IfModifiedSince = value; }

        public bool KeepAlive { get => worker.KeepAlive; set => worker.KeepAlive = value; }

        public string Method { get => worker.Method; set => worker.Method = value; }

        public bool PreAuthenticate { get => worker.PreAuthenticate; set => worker.PreAuthenticate = value; }

        public string Referer { get => worker.Referer; set => worker.Referer = value; }

        public System.Uri RequestUri { get => worker.RequestUri; }
        public bool SendChunked { get => worker.SendChunked; set => worker.SendChunked = value; }

        public int Timeout { get => worker.Timeout; set => worker.Timeout = value; }

        public string TransferEncoding { get => worker.TransferEncoding; set => worker.TransferEncoding = value; }

        public string UserAgent { get => worker.UserAgent; set => worker.UserAgent = value; }
        #endregion

        #region IHttpRequest Members


        /// <summary>
        /// Headers, ContentLength and the other options must be set before this call, because
        /// HttpWebRequest rejects changes once the request has started.
        /// </summary>
        public System.IO.Stream GetRequestStream()
        {
            return worker.GetRequestStream();
        }

        public IHttpResponse GetResponse()
        {
            // A non-success HTTP status surfaces here as a WebException;
            // HttpRequestFactory.GetResponse can turn that exception back into a response.
            return new HttpResponse( worker.GetResponse() );
        }

        #endregion
    }
}
