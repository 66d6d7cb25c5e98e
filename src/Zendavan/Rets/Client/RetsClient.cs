using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using Zendavan.Rets.Metadata;
using Newtonsoft.Json;

namespace Zendavan.Rets.Client {
	public class RetsClient : HttpClient, IRetsClient, IDisposable {
		private const string ErrorSign = "ERROR: \r\n";

		private int _SessionTimeoutSeconds = 0;			// Session timeout in seconds, from RETS server response
		private string _ErrorResponse;

		static RetsClient() {
			// Perform Setup on the DTD folderpath that is used to validate all responses by RetsResponseStream.
			RetsData.SetupDtdFolder();
		}
		public IMetadataProvider MetadataProvider = MetadataCache.Default;

		protected Transaction[] Transactions = Array.Empty<Transaction>();

		private string _payloadName = "";
		private Metadata.METADATA _Metadata = null;

		/// <summary>
		/// If a StandardNames attribute is being used, this state
		/// </summary>
		public string PayloadName {
			get { return _payloadName; }
			set {
				// Changing the payload name drops the cached metadata, because the StandardNames
				// parameter changes what the server returns.
				if (value == _payloadName) 
					return;
				_payloadName = value;
				_Metadata = null;				
			}
		}

		private string _RetsVersion = "RETS/1.5";	// Client's own RETS version

		public RetsClient() {
		}

		internal RetsData Response { get; private set; }

		public IStats Statistics { get { return stats; } set { stats = value; } }

		public string LoginUrl { get; protected set; }                // Url that initiated the login controlLoginUrl

		public IRetsClientSettings Settings { get; set; }

		#region IHttpClient members

		protected override IHttpClientSettings HttpSettings {
			get { return Settings; }
			set {
				if (value != null && !(value is IRetsClientSettings))
					throw new ArgumentException("Settings for RetsClient must implement IRetsSettings");
				Settings = value as IRetsClientSettings;
			}
		}

		#endregion IHttpClient members

		#region Metadata

		/// <summary>
		/// The Metadata for this server. This should get populated after logging in
		/// </summary>
		public METADATA Metadata {
			get {
				// Loaded on first access through MetadataProvider and cached until it is cleared
				// or replaced.
				return _Metadata ?? (_Metadata = MetadataProvider.GetMetadata(this));
			}
			set { _Metadata = value; }
		}

		public void UseMetadata(METADATA metadata) {
			Metadata = metadata;
		}

		/// <summary>
		/// Check to see if the metadata is the same as what the server has. This will not cause the metada to be reloaded.
		/// </summary>
		/// <returns>true if the metadata is the same; false otherwise.</returns>
		public bool CheckMetadata() {
			// With no metadata loaded there is nothing to be stale, so this counts as matching.
			if (_Metadata == null)
				return true;
			try {
				string parms = "Type=METADATA-SYSTEM&ID=0&Format=STANDARD-XML";
				if (!string.IsNullOrEmpty(PayloadName)) {
					parms += "&StandardNames=" + PayloadName;
				}
				Run(Transaction("GetMetadata"), parms);

				// A missing element or attribute throws, and the catch below turns that into
				// false.
				XmlElement oSysNode = Response.Xml.DocumentElement.GetElementsByTagName("METADATA-SYSTEM")[0] as XmlElement;
				XmlAttributeCollection atts = oSysNode.Attributes;
				if (atts["Version"].Value != _Metadata.Version)
					return false;
				if (DateTime.Parse(atts["Date"].Value) != _Metadata.DateTime)
					return false;
				return true;
			} catch (Exception ex) {
				CYLATRA.Utils.Diagnostics.Trace(GetType(), "Unable to check metadata: " + CYLATRA.Utils.ExceptionHandler.Info(ex));
				return false;
			}
		}

		public bool HasMetadata {
			get { return _Metadata != null; }
		}

		public void RefreshMetadata() {
			MetadataProvider.Refresh(this);
			// Cleared after the provider refresh, so the next Metadata access loads again.
			_Metadata = null;
		}
		#endregion Metadata
        public string LoginText { get; protected set; }     // The response to the login url

        public string LoginInfo(string infoName) {
            return RetsData.LoginInfo(infoName, LoginText);
        }

        public string RetsVersion
        {
            get { return _RetsVersion; }
            set { _RetsVersion = value; }
        }

        /// <summary>
        /// Returns the number from the RETS version, i.e. "1.7" if the version is "RETS/1.7".
        /// </summary>
        public string RetsVersionNumber
        {
            // Substring(5) drops the "RETS/" prefix. A version without that prefix is returned
            // unchanged.
            get { return (_RetsVersion.StartsWith("RETS/", StringComparison.InvariantCultureIgnoreCase) ? _RetsVersion.Substring(5) : _RetsVersion); }
        }

        #region Transactions

        public int TransactionCount {
			get { return Transactions.Length; }
		}

		public Transaction Transaction(string name) {
			return Transaction(TransactionIndex(name));
		}
		public Transaction Transaction(int index) {
			// Out-of-range indexes, including -1 from a name that is not found, give null rather
			// than throwing.
			if (index < 0 || index >= Transactions.Length)
				return null;
			return Transactions[index];
		}
		public int TransactionIndex(string name) {
			for (int i = 0; i < Transactions.Length; ++i) {
				Transaction act = Transactions[i];
				// Case-insensitive match, and the first match wins.
				if (act != null && string.Compare(act.NameCaps, name, true) == 0)
					return i;
			}
			return -1;
		}

		public RetsRequest Request(string name) => Request(Transaction(name));
		public RetsRequest Request(int index) => Request(Transaction(index));
		public RetsRequest Request(Transaction action) {
			if (action == null) return null;
			return new RetsRequest(this, action);
		}
        #endregion Transactions

        #region Login and Logout

        /// <summary>
        /// This flag gets set by Login and LogOut and should take session status into account. May be overridden
        /// to force a relogin
        /// </summary>
        virtual public bool LoggedIn { get; private set; }

		#region Response
		public string ErrorResponseText {
			get { return _ErrorResponse; }
		}


		public CookieCollection Cookies {
			get {
				return string.IsNullOrEmpty(LoginUrl) ? null : GetCookies(new Uri(LoginUrl));
			}
		}
		#endregion Response

		#endregion Login and Logout

		#region Execution

		public string Url(string transaction, string queryString) {
			return Url(Transaction(transaction), queryString);
		}
		public static string Url(Transaction transaction, string queryString) {
			if (transaction == null)
				return "";
			string s = transaction.Url;
			if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(queryString))
				s += s.Contains("?") ? "&" : "?";
			return s + queryString;
		}

		protected override void PreRequest() {
			_ErrorResponse = null;
		}

		public bool GetDirect(string url) {
			return PostOrGet(false, url, "");
		}
		public bool PostDirect(string url, string query) {
			return PostOrGet(true, url, query);
		}

		public bool Run(Transaction action, string parameters) {
			if (action == null) throw new ArgumentNullException(nameof(action), "Transaction does not exist");
			// CheckSession runs outside the try, so a failed re-login throws instead of coming
			// back as false with an error Response.
			CheckSession();
			return PostOrGet(Settings.PreferPost, action.Url, parameters);
		}

		public bool Run(Transaction action, byte[] post) {
			if (action == null) throw new ArgumentNullException(nameof(action), "Transaction does not exist");
			CheckSession();
			try {
				Response = new RetsData(PostHttp(action.Url, post), Statistics, DataRead);
				return true;
			} catch (Exception ex) {
				Response = new RetsData(ex, Statistics, DataRead);
				return false;
			} finally {
				ShowStatus("Ready");
			}
		}

		/// <summary>
		/// Non-abstract version of Run that does not require a Transaction
		/// </summary>
		/// <param name="action"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public bool Run(string action, string parameters) {
			return PostOrGet(Settings.PreferPost, Transaction(action), parameters);
		}

		public RetsResponseStream GetResponseStream(Transaction action, string parameters) {
			if (action == null) throw new ArgumentNullException(nameof(action), "Transaction does not exist");
			CheckSession();
			Response = new RetsData(PostOrGetHttp(Settings.PreferPost, action.Url, parameters), Statistics, DataRead);
			return Response.Stream;
		}


		public RetsResponseStream GetResponseStream(string action, string parameters) {
			CheckSession();
			return GetResponseStream(Transaction(action), parameters);
		}


		public bool Post(string transaction, string parameters) {
			return PostOrGet(true, Transaction(transaction), parameters);
		}
		public bool Post(Transaction transaction, string parameters) {
			return PostOrGet(true, transaction, parameters);
		}
		public bool Get(string transaction, string parameters) {
			return PostOrGet(false, Transaction(transaction), parameters);
		}
		public bool Get(Transaction transaction, string parameters) {
			return PostOrGet(false, transaction, parameters);
		}

		private bool PostOrGet(bool UsePost, Transaction transaction, string parameters) {
			if (transaction == null) {
				// An unknown transaction here gives an error Response and false rather than
				// throwing, unlike Run(Transaction, ...).
				Response = new RetsData(new ArgumentException("Transaction does not exist", nameof(transaction)), Statistics, DataRead);
				return false;
			}

			string url = transaction.Url;
			CheckSession();
			return PostOrGet(UsePost, url, parameters);
		}

		private bool PostOrGet(bool usePost, string url, string parameters) {
			try {
				Response = new RetsData(PostOrGetHttp(usePost, url, parameters), Statistics, DataRead);
				return true;
			} catch (Exception ex) {
				Response = new RetsData(ex, Statistics, DataRead);
				return false;
			} finally {
				// The status returns to "Ready" whether the request succeeded or failed.
				ShowStatus("Ready");
			}
		}

		#endregion Execution

		#region HttpClient Overrides

		protected override void ProcessRequestException(Exception ex, IHttpRequest rq, IHttpResponse wrs) {
			// For a WebException the response comes from the exception. If it is 401 and the
			// settings' dialog handles it, base processing is skipped.
			if (ex is WebException wex) {
				wrs = RequestFactory.GetResponse(wex);

				// If the user is unauthorized, give the settings a chance to show a dialog
				if (wrs != null && wrs.StatusCode == System.Net.HttpStatusCode.Unauthorized
					&& Settings.CanShowDialog && Settings.ShowDialog(rq, wex)) {
					CYLATRA.Utils.Diagnostics.Trace("RetsClient", "{0} {1}\r\n{2}", (int)wrs.StatusCode, wrs.StatusDescription, wrs.Headers);
					return;
				}
			}
			if (wrs is null) {
				CYLATRA.Utils.Diagnostics.Trace("RetsClient", "{0}", ex);
				Statistics?.RegisterResponse(wrs);
			} else {
				CYLATRA.Utils.Diagnostics.Trace("RetsClient", "{0} {1}\r\n{2}", (int)wrs.StatusCode, wrs.StatusDescription, wrs.Headers);
				Statistics?.RegisterResponse(wrs);

				// If we know this is a RETS response, attempt to log it and process it
				RetsResponseStream str = new RetsResponseStream(wrs);

				// The error text is the body when it is text; otherwise it is the status line plus
				// headers.
				_ErrorResponse = str.isText ? str.ReadToEnd() : $"{(int)wrs.StatusCode} {wrs.StatusDescription}\r\n{wrs.Headers}";
				Statistics?.RegisterResponseData(null, 0, (int)str.Position);
			}
			base.ProcessRequestException(ex, rq, wrs);
		}

		/// <summary>
		/// This simply passes the IHttpRequest headers to the request and then sets a few RETS-specific ones. Sub-classes can
		/// also override each individual header.
		/// </summary>
		/// <param name="rq"></param>
		protected override void SetHeaders(IHttpRequest rq) {
			base.SetHeaders(rq);
			if (Settings.UserAgent.Length > 0)
				rq.UserAgent = Settings.UserAgent;
			
            // Only set when absent, so a version already on the request is kept.
            if (rq.Headers["RETS-Version"] == null)
				((NameValueCollection)rq.Headers)["RETS-Version"] = _RetsVersion;
            
			// A request ID is generated only when none is set, so an existing ID is kept.
			if (RequestHeaders.Get("RETS-Request-ID") == null) {
				string id = Guid.NewGuid().ToString();
				rq.Headers.Set("RETS-Request-ID", id);
			}

			// Without a user agent password, no RETS-UA-Authorization header is sent.
			if (string.IsNullOrEmpty(Settings.UserAgentPassword))
				return;		// No secret key set

			// Authorization. Supposed to be the same for all requests with the same connection.
			var cookie = GetCookies(rq.Address)?["RETS-Session-ID"];
			// With no RETS-Session-ID cookie, an empty session value goes into the digest.
			string cv = cookie?.Value ?? "";

			// The digest is built from the request ID and version headers on rq, so both must be
			// set before this point.
			string sid = rq.Headers["RETS-Request-ID"];
			string reqByRep = UserAgentAuthentication.Authorization(Settings.UserAgent, Settings.UserAgentPassword, sid, cv, rq.Headers["RETS-Version"]);
			((NameValueCollection)rq.Headers)["RETS-UA-Authorization"] = "Digest " + reqByRep;
		}
		#endregion HttpClient

		#region Public properties
		public event DataReadEventHandler DataRead;
		public DataTable ResponseDataTable {
			get { return Response.Table; }
		}
		public MultipartPart[] ResponseDataMultipart {
			get { return Response.Multipart; }
		}

		public string ResponseDataString {
			get { return Response.String; }
		}

		public XmlDocument ResponseDataXml {
			get { return Response.Xml; }
		}

		public byte[] ResponseDataBytes {
			get { return Response.Bytes; }
		}

		public byte[] ResponseData {
			get { return Response.Bytes; }
		}

		public int RetsStatusCode {
			get { return Response.RetsStatusCode; }
		}

		public string RetsStatusText {
			get { return Response.RetsStatusText; }
		}
		#endregion Public properties

		#region Session Handling

		/// <summary>
		/// This is the version of LogIn that takes an explicit login URL. RETSClient's login URL overrides the Transaction property
		/// in RETSTransaction.
		/// </summary>
		/// <param name="url"></param>
		/// <returns>
		/// Returns: The raw text received in response to the logon attempt
		/// </returns>
		public string LogIn(string url) {
			return LogIn(false, url);
		}

		/// <summary>
		/// Attempt to log on. By default, the code that does it uses an HTTP Get. This breaks with a particular, and quite large,
		/// MLS. Therefor I added another optional parameter to Login that indivates the client should log in using a POST.
		/// </summary>
		/// <param name="usePost"></param>
		/// <param name="url"></param>
		/// <returns></returns>
		virtual public string LogIn(bool usePost, string url) {
			try {
				// Set before the request, so Cookies looks at this URL's cookies even if the login
				// fails.
				LoginUrl = url;
				Uri controlUri = new Uri(url);

				try {
					Response = new RetsData(PostOrGetHttp(usePost, url, ""), Statistics, DataRead);
				} catch (Exception ex) {
					IHttpResponse respond = null;
					// A WebException wrapped as an inner exception is unwrapped too, so the
					// server's error body still gets captured.
					WebException webEx = ex as WebException ?? ex.InnerException as WebException;
					if (webEx != null)
						respond = RequestFactory.GetResponse(webEx);
					if (respond != null) {
						Response = new RetsData(respond, Statistics, DataRead);
						LoginText = "Unable to log in: " + CYLATRA.Utils.ExceptionHandler.ExceptionInfo(ex) + "\r\n\r\nRESPONSE:\r\n" + Response.String;
					} else {
						Response = new RetsData(ex, Statistics, DataRead);
						LoginText = "Unable to log in: " + CYLATRA.Utils.ExceptionHandler.ExceptionInfo(ResponseError ?? ex) + "\r\n";
					}

					// On failure only the Login transaction is kept, so LogIn() can retry with the
					// same URL.
					Transactions = new[] {
						new Transaction("Login", url)
					};
					LoggedIn = false;
					return LoginText;
				}

				// Assume that we are logged in if no exception was thrown. We will log back out if an error occurs
				LoggedIn = true;

				LoginText = Response.String + "\r\n\r\n";
				// A non-zero RETS reply code means the login failed, even when the HTTP request
				// succeeded.
				if (RetsStatusCode != 0) {
					Transactions = new[] {
						new Transaction("Login", url)
					};
					LoggedIn = false;
					LoginText = $"Unable to log in: Rets status code = {RetsStatusCode} {RetsStatusText}\r\n\r\nRESPONSE:\r\n{Response.String}";
					return LoginText;
				}

				// If the response doesn't contain a RETS-RESPONSE element, use the document element
				var loginNode = Response.Xml.DocumentElement["RETS-RESPONSE"] ?? Response.Xml.DocumentElement;
				if (loginNode == null) {
					Transactions = new[] {
						new Transaction("Login", url)
					};
					LoggedIn = false;
					return LoginText = "Unable to log in: Incorrect response format\r\n\r\nRESPONSE:\r\n" + Response.String;
				}

				// The login body is read as key=value lines. Lines without '=' are ignored.
				string[] s = loginNode.InnerText.Split(new char[] { '\n' });
				int n = 0;
				ArrayList transactionBuild = new ArrayList();

				// The server's RETS-Version header decides the key rules below. Without it, the
				// client's own version is used.
				string ver = ResponseHeaders["RETS-Version"];
				if (string.IsNullOrEmpty(ver)) ver = RetsVersion;
				// Reset on each login, so session checking stays off unless this response sends
				// TimeoutSeconds.
				_SessionTimeoutSeconds = 0;
				while (n < s.Length) {
					// Split on the first '=' only, so a URL value that contains '=' stays whole.
					string[] sp = s[n++].Split(new char[] { '=' }, 2);
					if (sp.Length == 2) {
						var sp0 = sp[0].Trim();
						// For RETS/1.8 every key outside the info list is a transaction. For other
						// versions only the listed transaction names are.
						string sp0u = sp0.ToUpper();
						// Known transaction names go here
						bool isTransaction = ver == "RETS/1.8"
						? ",INFO,USER,MEMBERNAME,BROKER,METADATATIMESTAMP,MINMETADATATIMESTAMP,METADATAVERSION,".IndexOf("," + sp0u + ",") < 0
						: ",ACTION,CHANGEPASSWORD,GETOBJECT,LOGIN,LOGINCOMPLETE,LOGOUT,SEARCH,GETMETADATA,UPDATE,POSTOBJECT,".IndexOf("," + sp0u + ",") > -1;

						// Extension transactions: "X-" or the user agent name as prefix
						if (!isTransaction) {
							// Names that are not transactions can still be extensions. An "X-"
							// prefix (the dash at index 1 after 'X'), or a prefix matching
							// Settings.UserAgent ignoring case, counts as a transaction.
							int index = sp0u.IndexOf("-", StringComparison.Ordinal);
							if ((index == 1 && sp0u[0] == 'X') || (index > 0 && string.Compare(sp0u.Substring(0, index), Settings.UserAgent, true) == 0))
								isTransaction = true;
						}

						// Add all of the other things as Transactions
						if (isTransaction) {
							// A relative URL from the server is resolved against the login URL.
							transactionBuild.Add(new Transaction(sp0, new Uri(controlUri, sp[1]).ToString()));
						} else { // More other processing here
							if (sp0u == "TIMEOUTSECONDS") {
								try {
									// The server's TimeoutSeconds is cut by 10 to leave room for
									// network latency, so 300 becomes 290. A value that fails to
									// parse leaves 0, and a value of 10 or less gives 0 or below;
									// either way CheckSession never re-logs in.
									_SessionTimeoutSeconds = int.Parse(sp[1]) - 10; // Allow for 10 seconds of network latency
								} catch (Exception) { }
							} else if (sp0u == "METADATAVERSION" && _Metadata != null && _Metadata.Version != sp[1]) {
								// The current metadata has an older version than the server. Get rid of it
								// so it will be reloaded next time it's required.
								_Metadata = null;
							}
						}
					}
				}

				// Always add the login URL as a Transaction
				if (!transactionBuild.Cast<Transaction>().Any(act => act.NameCaps == "LOGIN"))
					transactionBuild.Add(new Transaction("Login", url));

				Transactions = new Transaction[transactionBuild.Count];
				for (int i = 0; i < transactionBuild.Count; i++)
					Transactions[i] = transactionBuild[i] as Transaction;

				return Response.String;
			} catch (Exception ex) {
				Transactions = new[] {
					new Transaction("Login", url)
				};
				Response = new RetsData(ex, Statistics, DataRead);
				LoggedIn = false;
				return LoginText = "Unable to log in: " + CYLATRA.Utils.ExceptionHandler.ExceptionInfo(ex) + "\r\n\r\nRESPONSE:\r\n" + Response.String;
			}
		}

		/// <summary>
		/// Attempt to log in via Login using the URL from the transaction named "LOGIN," which is
		/// initialized by Login
		/// </summary>
		public string LogIn() {
			Transaction controlLoginTransaction = Transaction("LOGIN");
			if (controlLoginTransaction == null)
				return LoginText = ErrorSign + "Login URL not known";
			return LogIn(controlLoginTransaction.Url);
		}




		/// <summary>
		/// Log out of the current RETS session
		/// </summary>
		/// <returns>
		/// Returns: A byte[] containing the (binary) response to the logout attempt
		/// </returns>
		virtual public byte[] LogOut() {
			byte[] LogoutResults;
			Transaction T = Transaction("LOGOUT");
			// With no LOGOUT transaction, nothing is sent, but the client is still marked logged
			// out.
			if (T == null)
				LogoutResults = new byte[0];
			else {
				if (Run(T, ""))
					LogoutResults = ResponseDataBytes;
				else
					LogoutResults = new byte[0];
			}
			LoggedIn = false;
			return LogoutResults;
		}
		#endregion Session Handling

		private bool ReLogIn() {
			// LogIn() returns text, so success is read from LoggedIn.
			LogIn();
			return LoggedIn;
		}

		private void CheckSession() {
			if (_SessionTimeoutSeconds <= 0)
				return;

			// With a timeout of 290, a request made more than 290 seconds after LastConnected
			// triggers a re-login first. A failed re-login throws RetsClientException to the
			// caller.
			if ((DateTime.Now - LastConnected).TotalSeconds > _SessionTimeoutSeconds) {
				// We need to reconnect

				if (!ReLogIn())
					// Still not connected
					throw new RetsClientException("Session expired; unable to log back in:\r\n" + LoginText);
			}
		}
		#region Dispose

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing) {
			if (!disposing)
				return;

			// Logs out only when a session is active, so disposing never sends a request
			// otherwise.
			if (LoggedIn)
				LogOut();
		}

		#endregion Dispose
	}
	public class RetsClientException : Exception, IRetsException {
		public RetsClientException() : base() { }
		public RetsClientException(string errorMessage) : base(errorMessage) { }
		public RetsClientException(string errorMessage, Exception ex) : base(errorMessage, ex) { }
	}
}
