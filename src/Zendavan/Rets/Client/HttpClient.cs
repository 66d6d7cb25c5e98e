/*
 * Sends RETS HTTP GET and POST requests through a pluggable request factory and keeps one
 * credential cache, cookie jar and header set across calls. PostOrGetHttp(bool,...) and PostHttp
 * build each request and apply authentication with SetCredentials. They then pass it to the
 * private PostOrGetHttp, which maps the extra headers onto the request, sends it, and records the
 * response headers and cookies. Failures go through ProcessRequestException, which stores the
 * exception for HttpStatusCode and HttpStatusDescription before rethrowing. OAuth2 tokens are
 * fetched once per endpoint, scope and client, and reused until they expire.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Web;
using System.Collections.Generic;
using System.Collections.Specialized;
using CYLATRA;
using CYLATRA.Utils;
using Zendavan.Rets;
using Zendavan.Rets.Metadata;
using Newtonsoft.Json.Linq;

namespace Zendavan.Rets.Client
{
	public class HttpClient
	{
		/// <summary>
		/// Shared by every request: SetCredentials registers entries keyed by scheme, host and
		/// port, and PostOrGetHttp attaches the cache to each request.
		/// </summary>
		private readonly CredentialCache Credentials = new CredentialCache();
		/// <summary>
		/// One cookie jar for all requests, so session cookies set at login travel with later
		/// calls.
		/// </summary>
		private readonly CookieContainer cookies = new CookieContainer();
		private string _Url;
		private Exception _ResponseError;
		/// <summary>
		/// Seconds; PostOrGetHttp multiplies by 1000, so the default 60 becomes a 60000 ms request
		/// timeout.
		/// </summary>
		private int timeout = 60;

		protected struct Credential
		{
			public string cred;
			public DateTime expire;
		};

		protected virtual IHttpClientSettings HttpSettings { get; set; }

		/// <summary>
		/// Token cache keyed by the OAuth URL plus the full form body, so a change of scope, client
		/// id or secret fetches a new token.
		/// </summary>
		protected Dictionary<string, Credential> oidcCredentials = new Dictionary<string, Credential>();

		public IHttpRequestFactory RequestFactory { get; set; } = new HttpRequestFactory();

		/// <summary>
		/// Extra headers that SetHeaders copies onto every request.
		/// </summary>
		protected NameValueCollection addHeaders = new NameValueCollection();

		public NameValueCollection AdditionalHeaders
		{
			get
			{
				return addHeaders;
			}
			set
			{
				// Copies the given collection, so later edits to the caller's instance do not
				// reach this client.
				addHeaders = new NameValueCollection(value);
			}
		}

		public WebHeaderCollection RequestHeaders { get; private set; } = new WebHeaderCollection();

		protected IStats stats = null;

		/// <summary>
		/// Set after a response arrives, or from the failed response in ProcessRequestException.
		/// </summary>
		protected WebHeaderCollection wrsHeaders;
		public WebHeaderCollection ResponseHeaders
		{
			get
			{
				return wrsHeaders;
			}
		}
		public int Timeout
		{
			get
			{
				return timeout;
			}
			set
			{
				timeout = value;
			}
		}

		protected DateTime LastConnected { get; private set; } = DateTime.MinValue;


		public string LastUrl
		{
			get
			{
				return _Url;
			}
		}

		public Exception ResponseError
		{
			get
			{
				return _ResponseError;
			}
			protected set
			{
				_ResponseError = value;
			}
		}

		protected CookieCollection GetCookies( Uri address )
		{
			return cookies.GetCookies( address );
		}

		protected virtual void SetCredentials(IHttpRequest request, IHttpClientSettings cfg)
		{
			var url = new Uri( request.RequestUri.GetLeftPart( UriPartial.Authority ) );
			switch (cfg.AuthType)
			{
				case AuthenticationTypes.Standard:
					// The same user name and password are registered for both Digest and Basic, so
					// the server's challenge decides which scheme is used.
					NetworkCredential net = new NetworkCredential( cfg.UserName, cfg.Password );
					SetCredentials( Credentials, url, "Digest", net );
					SetCredentials( Credentials, url, "Basic", net );
					break;

				case AuthenticationTypes.OAuth2:
					IHttpRequest getCred = null;
					// The token request repeats only when the settings can show a dialog for the
					// WebException and that dialog returns true; success or a declined dialog ends
					// the loop.
					while (true)
					{
						try
						{
							string tok;
							string cfgStr =
								  "scope=" + HttpUtility.UrlEncode(cfg.OAuthScope)
								+ "&client_secret=" + HttpUtility.UrlEncode(cfg.Password)
								+ "&grant_type=client_credentials"
								+ "&client_id=" + HttpUtility.UrlEncode(cfg.UserName);

							// credKey carries the scope and secret through cfgStr; credName
							// appears only in trace messages, which log the token length rather
							// than the token.
							string credKey = cfg.OAuthUrl + " ? " + cfgStr,
								credName = cfg.UserName + "@" + cfg.OAuthUrl + "?" + cfg.OAuthScope;
							// A cached token is reused while its expiry is at or after the current
							// local time.
							if (this.oidcCredentials.TryGetValue(credKey, out var token) && token.expire >= DateTime.Now)
							{
								tok = token.cred;
								Diagnostics.Trace("HttpClient", $"Found auth token [{tok.Length}] for {credName}");
							}
							else
							{
								var data = Encoding.ASCII.GetBytes(cfgStr);
								getCred = RequestFactory.GetRequest(cfg.OAuthUrl);
								getCred.Method = "POST";
								getCred.ContentType = "application/x-www-form-urlencoded";
								getCred.GetRequestStream().Write( data, 0, data.Length );

								stats?.RegisterRequest( getCred );
								Diagnostics.Trace("HttpClient", "{0} {1}\r\n{2}", getCred.Method, getCred.Address, getCred.Headers);
								var response = getCred.GetResponse();
								Diagnostics.Trace("HttpClient", "{0} {1}\r\n{2}", (int)response.StatusCode, response.StatusDescription, response.Headers);
								stats?.RegisterResponse( response );
								var json = JObject.Load(new Newtonsoft.Json.JsonTextReader(new StreamReader(response.GetResponseStream())));
								// Joins token_type and access_token with a space, e.g. "Bearer
								// abc".
								tok = json.Value<string>("token_type") + " " + json.Value<string>("access_token");
								Diagnostics.Trace("HttpClient", $"Loaded auth token [{tok.Length}] for {credName}");
								// expires_in is read as seconds: a value of 3600 marks the token
								// stale one hour from now.
								var expt = DateTime.Now + TimeSpan.FromSeconds(json.Value<double>("expires_in"));
								this.oidcCredentials[credKey] = new Credential() { cred = tok, expire = expt };
							}
							// Stored in addHeaders, so SetHeaders copies it as the Authorization
							// header onto this and later requests.
							this.addHeaders.Set("Authorization", tok);
						}
						catch (WebException we)
						{
							if (cfg.CanShowDialog && cfg.ShowDialog(getCred, we))
							{
								continue;
							}
						}
						break;
					}
					break;
			}
		}

		/// <summary>
		/// Works on the Credentials field. Removing before adding lets a repeated call replace the
		/// credential stored for the same URL and scheme. Any ArgumentException from Add is
		/// swallowed, and the pair is retried once when the message says the item was already
		/// added.
		/// </summary>
		private void SetCredentials(object Crenentials, Uri url, string AuthenticationType, NetworkCredential credent ) 
		{
			try 
			{ 
				Credentials.Remove(url, AuthenticationType);
				Credentials.Add(url, AuthenticationType, credent);
			} 
			catch (ArgumentException ae) 
			{ 
				if (ae.Message.StartsWith("Item has already been added."))
				{
					try 
					{ 
						Credentials.Remove(url, AuthenticationType);
						Credentials.Add(url, AuthenticationType, credent);
					} 
					catch ( Exception )
					{
					}
				}
			} 
		}

		/// <summary>
		/// Headers that cannot go through the general header collection are pulled out of the copy
		/// with ExtractRqHeader and set through typed request properties; whatever remains is
		/// assigned as the request's headers.
		/// </summary>
		protected virtual void SetHeaders( IHttpRequest rq )
		{
			// Rebuilt from addHeaders on every call, so the removals below never change addHeaders
			// itself.
			RequestHeaders = new WebHeaderCollection { addHeaders };

			string accept			= ExtractRqHeader( "Accept" );
			string connection		= ExtractRqHeader( "Connection" );
			string conlength		= ExtractRqHeader( "Content-Length" );
			string contype			= ExtractRqHeader( "Content-Type" );
			string expect			= ExtractRqHeader( "Expect" );
			string date				= ExtractRqHeader( "Date" );
			string host				= ExtractRqHeader( "Host" );
			string modified			= ExtractRqHeader( "If-Modified-Since" );
			string range			= ExtractRqHeader( "Range" );
			string referer			= ExtractRqHeader( "Referer" );
			string transferencoding	= ExtractRqHeader( "Transfer-Encoding" );
			string useragent		= ExtractRqHeader( "User-Agent" );

			rq.Headers = RequestHeaders;

			if (accept != null)
			{
				rq.Accept = accept;
			}
			if (rq.Accept == null)
			{
				rq.Accept = "*/*";
			}
			rq.KeepAlive = true;
			// Connection, Content-Length, Date and Host throw ArgumentException and Range throws
			// NotImplementedException, all before anything is sent.
			if (connection != null)
			{
				throw new ArgumentException("Cannot redefine request header", "Connection");
			}
			if (conlength != null)
			{
				throw new ArgumentException("Cannot redefine request header", "Content-Length");
			}
			if (contype != null)
			{
				rq.ContentType = contype;
			}
			if (expect != null)
			{
				rq.Expect = expect;
			}
			if (date != null)
			{
				throw new ArgumentException("Cannot redefine request header", "Date");
			}
			if (host != null)
			{
				throw new ArgumentException("Cannot redefine request header", "Host");
			}
			if (modified != null)
			{
				// Parsed with DateTime.Parse under the current culture; an unparsable value throws
				// FormatException.
				rq.IfModifiedSince = DateTime.Parse(modified);
			}
			if (range != null)
			{
				throw new NotImplementedException("Range request header is not implemented");
			}
			if (referer != null)
			{
				rq.Referer = referer;
			}
			if (transferencoding != null)
			{
				rq.SendChunked = true;
				// Any Transfer-Encoding turns on chunked sending; a value other than "chunked", in
				// any letter case, is also set as the encoding.
				if (String.Compare(transferencoding, "Chunked", true) != 0)
				{
					rq.TransferEncoding = transferencoding;
				}
			}
			if (useragent != null)
			{
				rq.UserAgent = useragent;
			}
		}
		/// <summary>
		/// Returns the header value and removes it from RequestHeaders; when the header is absent,
		/// returns null and changes nothing.
		/// </summary>
		private string ExtractRqHeader(string name)
		{
			string value = RequestHeaders[name];
			if (value != null)
			{
				RequestHeaders.Remove(name);
			}
			return value;
		}

		/// <summary>
		/// wrs is assigned as soon as GetResponse returns, so a caller that catches a later
		/// exception can still read that response's headers.
		/// </summary>
		private IHttpResponse PostOrGetHttp(IHttpRequest rq, byte[] paramBytes, ref IHttpResponse wrs)
		{
			SetHeaders(rq);

			rq.PreAuthenticate = true;
			rq.Credentials = Credentials;
			rq.CookieContainer = cookies;
			rq.Timeout = this.timeout * 1000;

			// A null body means no stream is opened; an empty array still sets Content-Length to 0
			// and opens and closes the stream.
			if (paramBytes != null)
			{
				stats?.RegisterRequestData( paramBytes, 0, paramBytes.Length );
				rq.ContentLength = paramBytes.Length;
				Stream NewStream = rq.GetRequestStream();
				if (paramBytes.Length != 0)
				{
					NewStream.Write(paramBytes, 0, paramBytes.Length);
				}
				NewStream.Close();
			}

			Diagnostics.Trace("HttpClient", "{0} {1}\r\n{2}", rq.Method, rq.Address, rq.Headers);

			stats?.RegisterRequest( rq );
			// Override point that runs just before the request is sent.
			PreRequest();
			wrs = rq.GetResponse();
			LastConnected = DateTime.Now;
			stats?.RegisterResponse( wrs );
			Diagnostics.Trace("HttpClient", "{0} {1}\r\n{2}", (int)wrs.StatusCode, wrs.StatusDescription, wrs.Headers);

			RequestHeaders = rq.Headers;

			// Cookies scoped to exactly the requested path are expired and re-added with path "/".
			// For example, a cookie that /rets/login sets for /rets/login is then also sent to
			// /rets/search.
			foreach( Cookie cookie in cookies.GetCookies( rq.Address ) )
			{
				if( cookie.Path == rq.Address.AbsolutePath && cookie.Path != "/" )
				{
					Cookie replace = new Cookie( cookie.Name, cookie.Value, "/", cookie.Domain );
					cookie.Expired = true;
					cookies.Add( replace );
				}
			}
			wrsHeaders = wrs.Headers;
			return wrs;
		}

		protected virtual void PreRequest()
		{
		}

		/// <summary>
		/// A query longer than 1000 characters is always posted, even when UsePost is false, e.g. a
		/// 1500-character query.
		/// </summary>
		protected IHttpResponse PostOrGetHttp(bool UsePost, string url, string querystring)
		{
			if (querystring.Length > 1000)
			{
				UsePost = true;
			}
			IHttpResponse wrs;
			// The loop repeats only if ProcessRequestException returns instead of throwing; the
			// base version always rethrows, so by default the first failure leaves the method.
			while (true)
			{
				IHttpRequest rq = null;
				IHttpResponse wrs2 = null;
				try
				{
					_ResponseError = null;
					if (UsePost == true)
					{
						this._Url = url;
						// Encoding.Default uses the platform's default code page to turn the query
						// into body bytes.
						byte[] paramBytes = System.Text.Encoding.Default.GetBytes(querystring);
						ShowStatus("Posting " + this._Url + " with " + querystring);
						rq = RequestFactory.GetRequest(_Url);
						SetCredentials(rq, HttpSettings);
						rq.Method = "POST";
						// This Content-Type stays in addHeaders, so later requests from this
						// client also carry it.
						addHeaders["Content-Type"] = "application/x-www-form-urlencoded";
						wrs = PostOrGetHttp(rq, paramBytes, ref wrs2);
					}
					else
					{
						//Build url
						if (querystring.Length != 0)
						{
							if (url.IndexOf("?", StringComparison.Ordinal) > 0)
							{
								this._Url = url + '&' + querystring;
							}
							else
							{
								this._Url = url + '?' + querystring;
							}
						}
						else
						{
							_Url = url;
						}
						ShowStatus("Getting " + this._Url);
						rq = RequestFactory.GetRequest(_Url);
						SetCredentials(rq, HttpSettings);
						rq.Method = "GET";
						wrs = PostOrGetHttp(rq, null, ref wrs2);
					}
				}
				catch (Exception ex)
				{
					// rq and wrs2 are passed so the handler can keep the headers of whatever was
					// sent or received before the failure.
					ProcessRequestException(ex, rq, wrs2);
					continue;
				}
				break;
			}
			return wrs;
		}


		/// <summary>
		/// Posts a raw body with whatever Content-Type addHeaders holds; body must not be null,
		/// because its length is read for the status message.
		/// </summary>
		protected IHttpResponse PostHttp(string url, byte[] body)
		{
			IHttpResponse wrs;
			while (true)
			{
				IHttpRequest rq = null;
				IHttpResponse wrs2 = null;
				try
				{
					this._Url = url;
					_ResponseError = null;
					ShowStatus(string.Format("Posting {0} bytes to {1}", body.Length, url));
					rq = RequestFactory.GetRequest(url);
					SetCredentials(rq, HttpSettings);
					rq.Method = "POST";
					wrs = PostOrGetHttp(rq, body, ref wrs2);
				}
				catch (Exception ex)
				{
					ProcessRequestException(ex, rq, wrs2);
					continue;
				}
				break;
			}
			return wrs;
		}


		/// <summary>
		/// Stores the exception for HttpStatusCode and HttpStatusDescription, then rethrows it; an
		/// override that returns instead makes the calling loop send the request again.
		/// </summary>
		protected virtual void ProcessRequestException(Exception ex, IHttpRequest rq, IHttpResponse wrs)
		{
			if (rq != null)
			{
				RequestHeaders = rq.Headers;
			}
			if (wrs != null)
			{
				wrsHeaders = wrs.Headers;
			}
			_ResponseError = ex;
			throw ex;
		}


		/// <summary>
		/// 200 while no error is stored; otherwise the status of the response the factory recovers
		/// from the error, or -1 when it recovers none. Errors that are not WebExceptions reach the
		/// factory as null.
		/// </summary>
		public int HttpStatusCode
		{
			get
			{
				if (ResponseError == null)
				{
					return 200;
				}
				else
				{
					IHttpResponse resp = RequestFactory.GetResponse(ResponseError as WebException);
					if (resp == null)
					{
						return -1;
					}
					else
					{
						return (int)resp.StatusCode;
					}
				}
			}
		}
		/// <summary>
		/// "OK" without an error; otherwise the server's status text, falling back to the exception
		/// message when no response can be recovered.
		/// </summary>
		public string HttpStatusDescription
		{
			get
			{
				if (ResponseError == null)
				{
					return "OK";
				}
				else
				{
					IHttpResponse resp = RequestFactory.GetResponse(ResponseError as WebException);
					if (resp != null)
					{
						return resp.StatusDescription;
					}
					else
					{
						return ResponseError.Message;
					}
				}
			}
		}


		public IStatusView Status { get; set; }


		/// <summary>
		/// Does nothing when no Status view is attached.
		/// </summary>
		protected void ShowStatus(string message)
		{
			if (Status != null)
			{
				Status.ShowStatus(message);
			}
		}
	}
}
