/*
 * Wraps a WebResponse as an HttpWebResponse and exposes its encoding, content type, headers,
 * status and body stream through IHttpResponse by forwarding each call. Disposing this wrapper
 * disposes the wrapped response.
 */
using System.IO;
using System.Net;

namespace Zendavan.Rets.Client
{
    public class HttpResponse : IHttpResponse, System.IDisposable
    {
        readonly HttpWebResponse worker;

        public HttpResponse(WebResponse response)
        {
            // The cast throws InvalidCastException for any non-HTTP response; a null response is
            // accepted here, and later member calls then throw NullReferenceException.
            worker = (HttpWebResponse) response;
        }

        public string ContentEncoding
        {
            get { return worker.ContentEncoding; }
        }

        public string ContentType
        {
            get { return worker.ContentType; }
        }

        public WebHeaderCollection Headers
        {
            get { return worker.Headers; }
        }

        public HttpStatusCode StatusCode
        {
            get { return worker.StatusCode; }
        }

        public string StatusDescription
        {
            get { return worker.StatusDescription; }
        }

        public void Close() {
            worker.Close();
        }

        public Stream GetResponseStream()
        {
            return worker.GetResponseStream();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The wrapped response is disposed only when disposing is true, as when called from
            // Dispose().
            if (disposing)
            {
                ((System.IDisposable) worker).Dispose();
            }
        }
        #endregion
    }
}
