/*
 * Creates HttpRequest wrappers for URLs. From a WebException it recovers the server's reply as an
 * HttpResponse when that reply is an HTTP one, and returns null for a null exception or any other
 * reply.
 */
using System.Net;

namespace Zendavan.Rets.Client
{
    public class HttpRequestFactory : IHttpRequestFactory
    {
        #region IHttpRequestFactory Members

        public IHttpRequest GetRequest(string url)
        {
            return new HttpRequest(url);
        }

        public IHttpResponse GetResponse(System.Net.WebException ex)
        {
            if (ex == null)
            {
                return null;
            }

            if (ex.Response is HttpWebResponse)
            {
                return new HttpResponse(ex.Response as HttpWebResponse);
            }

            return null;
        }

        #endregion
    }
}
