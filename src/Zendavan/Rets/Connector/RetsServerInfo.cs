/*
 * Holds one RETS server connection definition and keeps its passwords encrypted through a DES
 * coder. It reads and writes the definition either as a tab-separated local record or as a
 * carriage-return-separated global record that carries no passwords. The nested InfoList sits
 * behind the static List property: it loads the global records first, merges each one with the
 * closest unused local record, and saves both forms back. Similarity scoring and the IsSameServer
 * checks drive that merge and the FindServer lookups. TestConnection and GetPayloads drive a
 * RetsClient through login and one transaction, either to check a definition or to list its
 * payload names.
 */
using CYLATRA.Utils;
using Zendavan.Rets.Client;
using Zendavan.Rets.Connector.ServerInfo;
using Zendavan.Rets.UserAuth;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
    public class RetsServerInfo : IRetsClientSettings
    {
        /// <summary>
        /// Fallback coder for every instance built without its own coder. It is built from the
        /// current Windows account name plus a constant string and the internal coder kind.
        /// </summary>
        internal static IDEScoder DefCoder = new DEScoder(WindowsIdentity.GetCurrent().Name,
            "<DES_PASSPHRASE>",
            AvailableDesCoders.Internal);

        /// <summary>
        /// Encrypts and decrypts password and uaPassword. The constructors set it before any
        /// property runs, because the Password and user agent setters call it straight away.
        /// </summary>
        private IDEScoder localCoder = null;

        /// <summary>
        /// Stamped into each record this object writes. When a record is read, it is reset to 0
        /// first, so a record with no version field stays below 2 and is treated as old format by
        /// InfoList.Load.
        /// </summary>
        private decimal version = DefaultVersion;

        public static readonly decimal DefaultVersion = 2.2m;

        private string name = "";

        public decimal Version
        {
            get { return version; }
            set { version = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string url = "";

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        private string userName = "";

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        private string password = "";

        /// <summary>
        /// Live user agent object. userAgent and uaPassword are kept as copies of its name and of
        /// its password encrypted with localCoder, and every setter that touches ua refreshes both.
        /// </summary>
        private ClientUserAgent ua = new ClientUserAgent();

        private string oauthScope = "";

        private AuthenticationTypes authType;

        private string userAgent = "";

        private string uaPassword = "";

        /// <summary>
        /// Sent to the client as the protocol version and compared case-insensitively when
        /// definitions are matched.
        /// </summary>
        private string retsVersion = "RETS/1.5";

        private string payload = "";

        private string oauthUrl;

        public bool PreferPost { get; set; } = true;

        public AuthenticationTypes AuthType
        {
            get => authType;
            set => authType = value;
        }

        /// <summary>
        /// The field holds ciphertext. The getter decrypts it on each read and the setter encrypts
        /// on each write, both with this instance's coder.
        /// </summary>
        public string Password
        {
            get { return localCoder.Decrypt(password); }
            set { password = localCoder.Encrypt(value); }
        }

        public string OAuthUrl
        {
            get => oauthUrl;
            set => oauthUrl = value;
        }

        public string OAuthScope
        {
            get => oauthScope;
            set => oauthScope = value;
        }

        public string UserAgent
        {
            get { return ua.Name; }
            // The name goes through ua first, so userAgent stores whatever name ua keeps. The user
            // agent password is encrypted again so that uaPassword stays in step with the rebuilt
            // state.
            set
            {
                ua.Name = value;
                userAgent = ua.Name;
                uaPassword = localCoder.Encrypt(ua.Password);
            }
        }

        public string UserAgentPassword
        {
            get { return localCoder.Decrypt(uaPassword); }
            // The value is stored in ua and also kept encrypted in uaPassword, which is the form
            // the local record writes.
            set
            {
                ua.Password = value;
                uaPassword = localCoder.Encrypt(ua.Password);
            }
        }

        public string UserAgentPasswordHash
        {
            get { return ua.PasswordHash; }
            // The hash comes only from ua. Values that are assigned here are discarded.
            set { }
        }

        public string RetsVersion
        {
            get { return retsVersion; }
            set { retsVersion = value; }
        }

        public string Payload
        {
            get { return payload; }
            // A null value is stored as an empty string, so the payload comparisons and the
            // serialized fields never see null.
            set { payload = value ?? ""; }
        }

        private bool offset = false;

        public bool Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        private bool fullDmql = false;

        public bool FullDmql
        {
            get { return fullDmql; }
            set { fullDmql = value; }
        }

        /// <summary>
        /// Written as field 6 of the local record and read back from it using the invariant
        /// culture.
        /// </summary>
        private decimal queryOffset = 0;

        public decimal QueryTimeOffset
        {
            get { return queryOffset; }
            set { queryOffset = value; }
        }

        private static InfoList theList;

        /// <summary>
        /// Built on the first access and then shared. The first access also runs InitialLoad, which
        /// subscribes to server change events and loads both repositories before the list is
        /// returned.
        /// </summary>
        public static InfoList List
        {
            get
            {
                if (theList != null)
                {
                    return theList;
                }
                theList = new InfoList();
                theList.InitialLoad();
                return theList;
            }
        }

        public RetsServerInfo(IDEScoder coder = null)
        {
            // A null coder falls back to DefCoder. This must happen before any field is decrypted
            // or encrypted.
            localCoder = coder ?? DefCoder;
        }

        public RetsServerInfo(string data, IDEScoder coder, bool global)
            : this(coder)
        {
            // Global records come from the global repository, are separated by carriage returns
            // and hold no passwords. Local records are separated by tabs and include the encrypted
            // passwords.
            if (global)
            {
                SerializeGlobal(data);
            }
            else
            {
                Serialize(data);
            }
        }

        public RetsServerInfo(string name, string url, string user, string pwd, string agent, string uaPwd, string retsVersion, string payload)
            : this(DefCoder)
        {
            Name = name;
            Url = url;
            UserName = user;
            Password = pwd;
            // UserAgent is set before UserAgentPassword. The UserAgent setter encrypts the user
            // agent's existing password, and the next line then replaces it with uaPwd.
            UserAgent = agent;
            UserAgentPassword = uaPwd;
            RetsVersion = retsVersion;
            Offset = false;
            // New definitions start with FullDmql on and Offset off. Instances read from records
            // keep the stored flags instead.
            FullDmql = true;
            Version = DefaultVersion;
                    Payload = payload;
        }

        public RetsServerInfo(string name, string url, IRetsClientSettings client, string retsVersion, string payload)
            : this(DefCoder)
        {
            Name = name;
            Url = url;
            // CopyFrom fills the client-level settings, such as user name and authentication data,
            // from client. Name, Url and the values below are then set explicitly.
            this.CopyFrom(client);
            RetsVersion = retsVersion;
            Offset = false;
            FullDmql = true;
            Version = DefaultVersion;
                    Payload = payload;
        }

        public RetsServerInfo(RetsServerInfo other)
            : this(other.Name, other.Url, other, other.RetsVersion, other.Payload)
        {
            // The passwords were stored with the default coder; stored again with the copy's own.
            localCoder = other.localCoder;
            Password = other.Password;
            UserAgentPassword = other.UserAgentPassword;
        }

        /// <summary>
        /// Returns true only when login succeeds and the GetMetadata request leaves no
        /// ResponseError. logText always receives the request and response trace gathered so far,
        /// even when an exception ends the test early.
        /// </summary>
        public static bool TestConnection(string url, IRetsClientSettings cfg, ClientUserAgent ua, string retsVersion, out string finalMessage, out string logText)
        {
            bool success = false;
            StringBuilder sb = new StringBuilder();
            try
            {
                var client = new RetsClient();
                // The settings form wraps cfg with the user agent password, and its log builder
                // collects the trace. PreferPost is forced off here whatever the definition
                // prefers.
                var settings = new ClientSettingsForm(url, cfg, ua.Password)
                {
                    ClientUserAgent = ua
                };
                client.Settings = settings;
                settings.LogBuilder = sb;
                settings.PreferPost = false;
                client.RetsVersion = retsVersion;
                client.AdditionalHeaders.Add("Accept", "*/*");
                client.LogIn(url);
                sb.Append(ShowCommData(client));

                if(client.LoggedIn)
                {
                    // The user name and password that the settings hold after login are written
                    // back into cfg, so the caller sees the credentials that actually worked.
                    cfg.UserName = client.Settings.UserName;
                    cfg.Password = client.Settings.Password;
                    sb.Append(client.LoginText);
                    sb.Append("\r\n\r\n");

                    // Issue the GetMetadata call
                    RetsRequest getMeta = client.Request("GetMetadata") ??
                    throw new ApplicationException("Server does not support GetMetadata transaction");
                    // Asks for system metadata, id 0, in COMPACT format. This is used purely as a
                    // lightweight call to prove that the session works.
                    getMeta["Type"] = "METADATA-SYSTEM";
                    getMeta["ID"] = "0";
                    getMeta["Format"] = "COMPACT";
                    if(!string.IsNullOrEmpty(client.PayloadName))
                    {
                        getMeta["StandardNames"] = client.PayloadName;
                    }

                    if (getMeta.Run())
                    {
                        sb.Append(ShowCommData(client));
                        sb.Append(getMeta.ResponseDataString);
                    }
                    else
                    {
                        sb.Append(ShowCommData(client));
                        sb.Append(client.ResponseError.ToString());
                    }
                    // Success depends only on ResponseError after the metadata call. The Logout
                    // below is logged but does not change finalMessage.
                    if(client.ResponseError != null)
                    {
                        finalMessage = "Failed: " + client.ResponseError.Message;
                    }
                    else
                    {
                        finalMessage = "Success";
                        success = true;
                    }

                    // Issue a Logout call
                    sb.Append("\r\n\r\n\r\n\r\n");
                    RetsRequest logout = client.Request("Logout");
                    if (logout.Run())
                    {
                        sb.Append(ShowCommData(client));
                        sb.Append(logout.ResponseDataString);
                    }
                    else
                    {
                        sb.Append(ShowCommData(client));
                        sb.Append(client.ResponseError);
                    }
                }
                else
                {
                    // A 401 response replaces the login text in the log with a hint about
                    // credentials.
                    sb.Append(client.HttpStatusCode == 401 ? "Authorization failed. Please check your user name, password, authentication type and other authentication info" : client.LoginText);
                    var httpError = client.HttpStatusCode < 0;
                    // The checks run in order. A negative status code uses the status description
                    // alone. Any other non-200 code becomes an HTTP error. A 200 with RETS status
                    // text becomes a RETS error. Anything else is "Unable to log in." For example,
                    // code 401 gives "Failed: Server returned HTTP error 401: " followed by the
                    // description.
                    finalMessage = "Failed: " + (httpError ? client.HttpStatusDescription : (client.HttpStatusCode != 200 ? "Server returned HTTP error " + client.HttpStatusCode + ": " + client.HttpStatusDescription : (!string.IsNullOrEmpty(client.RetsStatusText)) ? "Server returned RETS error " + client.RetsStatusCode + ": " + client.RetsStatusText : "Unable to log in."));
                }
            }
            catch (Exception ex)
            {
                finalMessage = "Failed: " + ex.Message;
            }
            logText = sb.ToString();
            return success;
        }

        /// <summary>
        /// Appends to results, which may already hold entries. On failure, results gets an
        /// explanation line followed by a detail line and false is returned. On success, only
        /// payload names not already present are added.
        /// </summary>
        internal static bool GetPayloads(string url, string username, string password, ClientUserAgent ua, string retsVersion, List<string> results)
        {
            try
            {
                // CanShowDialog is off so that login problems cannot open a prompt during
                // discovery.
                var settings = new ClientSettingsForm()
                {
                    LoginUrl = url,
                    UserName = username,
                    Password = password,
                    ClientUserAgent = ua,
                    CanShowDialog = false,
                    PreferPost = false
                };
                var client = new RetsClient()
                {
                    Settings = settings,
                    RetsVersion = retsVersion
                };
                client.AdditionalHeaders.Add("Accept", "*/*");
                client.LogIn(url);
                if (!client.LoggedIn)
                {
                    results.Add("Unable to log into the server.");
                    results.Add(client.ResponseError != null ? client.ResponseError.Message : client.LoginText);
                    return false;
                }
                var transaction = client.Transaction("GetPayloadList");
                // A server without a GetPayloadList transaction has no alternate payloads. This
                // counts as success with an emptied result list.
                if (transaction == null)
                {
                    results.Clear();
                    return true;
                }
                if (!client.Run(transaction, ""))
                {
                    results.Add("Server failed to provide alternate payload names.");
                    if (client.ResponseError != null)
                    {
                        results.Add(client.ResponseError.Message);
                    }
                    return false;
                }
                // A RETS status other than 0 is reported as a failure even though the transaction
                // itself ran.
                if (client.RetsStatusCode != 0)
                {
                    results.Add("Server failed to provide alternate payload names.");
                    results.Add(client.RetsStatusText);
                    return false;
                }
                foreach (DataRow row in client.ResponseDataTable.Rows)
                {
                    var payloadName = row["PayloadName"].ToString();
                    if (!results.Contains(payloadName))
                    {
                        results.Add(payloadName);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                results.Add("Unable to discover server's alternate payload names");
                results.Add(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Formats one exchange for the test log: the last URL, the request headers, the HTTP
        /// status line, the response headers and, if present, the error. Headers that are null are
        /// skipped.
        /// </summary>
        private static string ShowCommData(RetsClient client)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("-- REQUEST: --\r\n").Append(client.LastUrl).Append("\r\n\r\n");
            if (client.RequestHeaders != null)
            {
                sb.Append(client.RequestHeaders);
            }
            sb.Append("\r\n");
            sb.Append("-- RESPONSE: --\r\n");
            sb.Append(client.HttpStatusCode.ToString()).Append(" ").Append(client.HttpStatusDescription).Append("\r\n\r\n");
            if (client.ResponseHeaders != null)
            {
                sb.Append(client.ResponseHeaders);
            }
            sb.Append("\r\n");
            if (client.ResponseError != null)
            {
                sb.Append("-- ERROR: --\r\n" + client.ResponseError + "\r\n\r\n");
            }
            return sb.ToString();
        }

        public override string ToString() => name;

        /// <summary>
        /// Returns the tab-separated local record form of this definition.
        /// </summary>
        public string String
        {
            get
            {
                return this.Serialize();
            }
        }

        /// <summary>
        /// Shared list of definitions. Changes to it are persisted through Save, which Add, Remove
        /// and Load call as needed.
        /// </summary>
        public class InfoList : IEnumerable<RetsServerInfo>
        {
            public IRetsServerInfoRepository localRepository = new LocalRetsServerInfoRepository();
            public IRetsServerInfoRepository globalRepository = new GlobalRetsServerInfoRepository();
            public IAppUser appUser = AppUser.Current;
            private readonly List<RetsServerInfo> list = new List<RetsServerInfo>();

            public event EventHandler Reloaded;

            /// <summary>
            /// Writes every definition in local form first. The global form is then saved in a
            /// loop: if the save throws, the failure is traced and the user is asked whether to
            /// retry. The default button is No, so dismissing the question ends the loop.
            /// </summary>
            public void Save()
            {
                var localInfo = new List<string>();
                foreach (var server in list)
                {
                    localInfo.Add(server.Serialize());
                }
                localRepository.Save(localInfo.ToArray());
                bool tryAgain;
                do
                {
                    try
                    {
                        globalRepository.Save(this.SerializeGlobal());
                        tryAgain = false;
                    }
                    catch (Exception e)
                    {
                        Diagnostics.Trace(GetType(), "Unable to call Scheduler to save global server list: {0}", ExceptionHandler.ExceptionInfo(e));
                        tryAgain =
                            MessageBox.Show(
                                "Unable to communicate with the RetsConnectorScheduler service. Your server info may not be persisted correctly.\r\n\r\n(" +
                                e.Message + ")\r\n\r\nDo you want to retry?",
                                    "Error saving the Server Info", MessageBoxButtons.YesNo, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button2) == DialogResult.Yes;
                    }
                }
                while (tryAgain);
            }

            /// <summary>
            /// Looks up a definition by name, ignoring case. Returns null when there is no match.
            /// </summary>
            public RetsServerInfo FindServer(string name) => list.FirstOrDefault(s => s.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));

            /// <summary>
            /// Returns the first definition that is the same server. A later definition replaces it
            /// only if that one's name equals serverName exactly and the current match's does not.
            /// The loop stops once the chosen name matches ignoring case. With withPassword set,
            /// definitions that have no stored password are skipped.
            /// </summary>
            public RetsServerInfo FindServer(string serverName, string url, IRetsClientSettings cfg, string payload, bool withPassword)
            {
                RetsServerInfo match = null;
                foreach (var server in list)
                {
                    if (withPassword && string.IsNullOrEmpty(server.Password))
                    {
                        continue;
                    }
                    if (!server.IsSameServer(url, cfg, payload))
                    {
                        continue;
                    }
                    if (match == null || (server.Name == serverName && match.Name != serverName))
                    {
                        match = server;
                        if (string.Compare(server.Name, serverName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            break;
                        }
                    }
                }
                return match;
            }

            public RetsServerInfo FindServer(RetsServerInfo server) => FindServer(server.Name, server.Url, server, server.Payload, false);

            /// <summary>
            /// Subscribes to server change events before the first load, so that later changes to
            /// the global list trigger Load again.
            /// </summary>
            public void InitialLoad()
            {
                appUser.ServersChanged += GlobalServersChanged;
                try
                {
                    Load();
                }
                catch (System.Configuration.ConfigurationException ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Rets Connector",
                    "Failed to initialize the server list. \r\n" + ex.ToString());
                    throw;
                }
            }

            private void GlobalServersChanged(object sender, EventArgs e)
            {
                Load();
            }

            /// <summary>
            /// Rebuilds the list from scratch. A failure is traced and the list keeps whatever was
            /// loaded up to that point. Reloaded is raised in every case.
            /// </summary>
            public void Load()
            {
                try
                {
                    Diagnostics.Trace(GetType(), "Loading server info list");
                    bool rewriteDisk = false;
                    // Global records are authoritative for the set of servers. The local records
                    // only supply passwords, names and versions through Merge.
                    list.Clear();
                    foreach (string data in globalRepository.Load())
                    {
                        list.Add(new RetsServerInfo(data, globalRepository.Coder, true));
                    }
                    Diagnostics.Trace(GetType(), "Loaded global info for {0} servers", list.Count);
                    // Each local definition is mapped to whether a global definition has already
                    // claimed it, so that each local record is merged at most once.
                    Dictionary<RetsServerInfo, bool> locals = LoadLocals().ToDictionary(x => x, x => false);

                    //Merge each global server with the most similar local setting that is not used yet
                    foreach (var server in list)
                    {
                        // Picks the unused local with the highest similarity score that is at
                        // least OneServer. Because OneServer's flags are the five highest bits, a
                        // numeric value of at least 496 means all five are present. For example,
                        // Url, UserName, UserAgent and OAuth without Payload give 480 plus at most
                        // 15, which falls short. When scores tie, the local that comes last in
                        // load order wins.
                        var orderedByClosest = locals.Where(x => !x.Value).OrderBy(x => server.ServerSimilarity(x.Key)).LastOrDefault(x => server.ServerSimilarity(x.Key) >= Similarity.OneServer).Key;
                        if(orderedByClosest != null)
                        {
                            server.Merge(orderedByClosest);
                            locals[orderedByClosest] = true;
                        }
                    }
                    //Add old-version locals that did not match the global list
                    foreach(var item in locals.Where(x => x.Key.version < 2))
                    {
                        if (!item.Value)
                        {
                            list.Add(item.Key);
                        }
                        rewriteDisk = true;
                    }

                    if (rewriteDisk)
                    {
                        Save();
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics.Trace("Loading RetsServerInfo", ex);
                }
                Reloaded?.Invoke(this, EventArgs.Empty);
            }

            private List<RetsServerInfo> LoadLocals()
            {
                // Each local record is decrypted with the local repository's coder.
                List<RetsServerInfo> lcl = localRepository.Load().Select(s => new RetsServerInfo(s, localRepository.Coder, false)).ToList();
                Diagnostics.Trace(GetType(), "Loaded local info for {0} servers", lcl.Count);
                return lcl;
            }

            private string[] SerializeGlobal()
            {
                var globalInfo = new List<string>();
                foreach (var server in list)
                {
                    // A null source selects write mode, which produces the password-free global
                    // record.
                    globalInfo.Add(server.SerializeGlobal(null));
                }
                return globalInfo.ToArray();
            }

            /// <summary>
            /// Free users may add only while fewer than two servers exist, but may modify while
            /// there are two or fewer.
            /// </summary>
            public bool CanAdd(bool showError) => CanUpdate(list.Count < 2, "add", showError);

            public bool CanModify(bool showError) => CanUpdate(list.Count <= 2, "modify", showError);

            /// <summary>
            /// Paid users are always allowed. Otherwise the upgrade prompt is shown only when the
            /// condition fails and showError is set. The returned value is the condition itself,
            /// whatever the user answers.
            /// </summary>
            private bool CanUpdate(bool condition, string how, bool showError)
            {
                if (appUser.IsAllowed(UserPrivilege.PaidUser))
                {
                    return true;
                }
                if (!condition & showError && (MessageBox.Show("\r\n" +
                    "The free version of RETSConnector does not allow more than two servers defined at any time.\r\n" +
                    "You may need to delete one of the current server definitions to be able to modify or add a new one.\r\n" +
                    "\r\n" +
                    "An upgrade for RETSConnector is available which will handle unlimited number of servers.\r\n" +
                    "Do you want to request such update?\r\n",
                    "Not allowed to " + how + " a server definition", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes))
                {
                    try
                    {
                        appUser.RequestFeatureUpgrade();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(
                            "Unable to show the Upgrade Request form.\r\n"+ExceptionHandler.ExceptionInfo(ex),
                            "Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Hand);
                    }
                }
                return condition;
            }

            public int Count => list.Count;

            public void Add(RetsServerInfo server)
            {
                Add(server, true);
            }

            /// <summary>
            /// Validation runs in this order: the server limit, with no dialog shown, then null, a
            /// blank name and a blank URL. Only after all of them pass is the server added and, if
            /// requested, saved.
            /// </summary>
            public void Add(RetsServerInfo server, bool save)
            {
                if (!CanAdd(false))
                {
                    throw new ServerLimitException("Unable to add another server - server limit has been reached. To use more server, please upgrade your RETSConnector");
                }
                if (server == null)
                {
                    throw new ArgumentNullException(nameof(server));
                }
                if (string.IsNullOrEmpty(server.Name))
                {
                    throw new ArgumentException("Server Name should not be blank", nameof(server));
                }
                if (string.IsNullOrEmpty(server.Url))
                {
                    throw new ArgumentException("Server URL should not be empty", nameof(server));
                }
                list.Add(server);
                if (save)
                {
                    Save();
                }
            }

            /// <summary>
            /// Saves only when the instance was actually in the list.
            /// </summary>
            public bool Remove(RetsServerInfo server)
            {
                bool result = list.Remove(server);
                if (result)
                {
                    Save();
                }
                return result;
            }

            public IEnumerator<RetsServerInfo> GetEnumerator() => list.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
        }

        public bool IsSameServer(RetsServerInfo that)
        {
            return IsSameServer(that.url, that, that.payload);
        }

        /// <summary>
        /// The URL, user name, user agent and payload are compared ignoring case, and the
        /// authentication type must be equal. The OAuth URL and scope are compared only when the
        /// type is OAuth 2.0.
        /// </summary>
        public bool IsSameServer(string serverUrl, IRetsClientSettings cfg, string serverPayload)
        {
            return similar(url, serverUrl)
                && similar(userName, cfg.UserName) && similar(userAgent, cfg.UserAgent)
                && similar(Payload, serverPayload)
                && AuthType == cfg.AuthType &&
                (AuthType != AuthenticationTypes.OAuth2_0 ||
                 similar(OAuthUrl, cfg.OAuthUrl) &&
                 similar(OAuthScope, cfg.OAuthScope));
        }

        /// <summary>
        /// Adds checks on the two passwords and the protocol version. A password that is empty on
        /// either side is treated as matching.
        /// </summary>
        public bool IsSameServer(string serverUrl, IRetsClientSettings cfg, string serverPayload, string password, string uaPassword, string retsVersion)
        {
            return IsSameServer(serverUrl, cfg, serverPayload)
                && sameOrNull(Password, password) && sameOrNull(UserAgentPassword, uaPassword)
                && similar(RetsVersion, retsVersion);
        }

        /// <summary>
        /// Bit flags, one per matching field. The higher bits are the fields that identify a
        /// server, so comparing the combined value numerically weighs identity fields first.
        /// </summary>
        public enum Similarity : uint
        {
            None = 0,
            UAPwd = 1,
            UserPwd = 2,
            Name = 4,
            RetsVersion = 8,
            Payload = 16,
            OAuth = 32,
            UserAgent = 64,
            UserName = 128,
            Url = 256,

            /// <summary>
            /// OneServer is 256+128+64+32+16 = 496, the fields that must agree for two entries to
            /// describe the same server.
            /// </summary>
            OneServer = Url | UserName | OAuth | UserAgent | Payload,
            SameSetting = OneServer | RetsVersion,
            SameDefinition = SameSetting | Name
        }

        public Similarity ServerSimilarity(RetsServerInfo that)
        {
            Similarity sim = Similarity.None;
            if (similar(url, that.url))
            {
                sim |= Similarity.Url;
            }
            if (similar(userName, that.userName))
            {
                sim |= Similarity.UserName;
            }
            if (similar(userAgent, that.userAgent))
            {
                sim |= Similarity.UserAgent;
            }
            // oauth maps a definition without an OAuth URL to null, so two non-OAuth definitions
            // always match here. Otherwise the scopes, with null treated as empty, are compared
            // case-sensitively.
            if (oauth(oauthUrl, oauthScope) == oauth(that.oauthUrl, that.oauthScope))
            {
                sim |= Similarity.OAuth;
            }
            if(similar(payload, that.payload))
            {
                sim |= Similarity.Payload;
            }
            if(similar(retsVersion, that.retsVersion))
            {
                sim |= Similarity.RetsVersion;
            }
            if(similar(name, that.name))
            {
                sim |= Similarity.Name;
            }
            if (sameOrNull(Password, that.password))
            {
                sim |= Similarity.UserPwd;
            }
            if (sameOrNull(UserAgentPassword, that.UserAgentPassword))
            {
                sim |= Similarity.UAPwd;
            }
            return sim;
        }

        private bool similar(string a, string b) => string.Compare(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase) == 0;

        private bool sameOrNull(string a, string b) => string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b) || a == b;

        private string oauth(string url, string scope) => string.IsNullOrEmpty(url) ? null : scope ?? "";

        /// <summary>
        /// Takes the name, stored password and protocol version from the local record. The user
        /// agent name is kept from this global definition but paired with the local user agent
        /// password, which is then encrypted again with this instance's coder.
        /// </summary>
        internal void Merge(RetsServerInfo local)
        {
            Diagnostics.Trace(GetType(), "Merging server definition {0} into {1}", local.Name, name);
            this.name = local.name;
            this.password = local.password;
            this.retsVersion = local.retsVersion;
            ua = new ClientUserAgent(userAgent, local.ua.Password);
            userAgent = ua.Name;
            uaPassword = localCoder.Encrypt(ua.Password);
        }

        protected string Serialize() => Serialize(null);

        /// <summary>
        /// A non-null source reads the tab-separated fields into this instance. A null source
        /// writes a 15-field record. Both directions share the index map below.
        /// </summary>
        protected string Serialize(string source)
        {
            bool loading = source != null;
            string[] serial;
            if (loading)
            {
                serial = source.Split('\t');
                // Reset so that a record too short to contain field 10 leaves version at 0 instead
                // of the default.
                version = default(decimal);
            }
            else
            {
                serial = new string[15];
                version = DefaultVersion; ;
            }

            Serialize(serial, 14, ref authType, loading);
            Serialize(serial, 13, ref oauthScope, loading);
            Serialize(serial, 12, ref oauthUrl, loading);
            Serialize(serial, 11, ref payload, loading);
            Serialize(serial, 10, ref version, loading);
            Serialize(serial, 9, ref uaPassword, loading);
            Serialize(serial, 8, ref userAgent, loading);
            Serialize(serial, 7, ref retsVersion, loading);
            Serialize(serial, 6, ref queryOffset, loading);
            Serialize(serial, 5, ref fullDmql, loading);
            Serialize(serial, 4, ref offset, loading);
            Serialize(serial, 3, ref password, loading);
            Serialize(serial, 2, ref userName, loading);
            Serialize(serial, 1, ref url, loading);
            Serialize(serial, 0, ref name, loading);
            if (loading)
            {
                // The global-to-local agent state is rebuilt from the decrypted password, and
                // uaPassword is then encrypted again. Both are needed to keep ua, userAgent and
                // uaPassword consistent after reading.
                ua = new ClientUserAgent(userAgent, localCoder.Decrypt(uaPassword));
                userAgent = ua.Name;
                uaPassword = localCoder.Encrypt(ua.Password);
                return string.Join("\t", serial);
            }
            return string.Join("\t", serial);
        }

        protected string SerializeGlobal(string source)
        {
            bool loading = source != null;
            string[] serial;
            if (loading)
            {
                // Global records are separated by carriage returns, with the version in field 0
                // and no password fields.
                serial = source.Split('\r');
                version = default(decimal);
            }
            else
            {
                serial = new string[9];
                version = DefaultVersion;
            }

            Serialize(serial, 0, ref version, loading);
            Serialize(serial, 8, ref authType, loading);
            Serialize(serial, 7, ref oauthScope, loading);
            Serialize(serial, 6, ref oauthUrl, loading);
            Serialize(serial, 5, ref payload, loading);
            Serialize(serial, 4, ref userAgent, loading);
            Serialize(serial, 3, ref userName, loading);
            Serialize(serial, 2, ref url, loading);
            Serialize(serial, 1, ref name, loading);
            if (loading)
            {
                // A global record carries no user agent password, so it starts empty until Merge
                // supplies one from a local record.
                ua = new ClientUserAgent(userAgent, "");
                userAgent = ua.Name;
                uaPassword = "";
                return string.Join("\r", serial);
            }
            return string.Join("\r", serial);
        }

        /// <summary>
        /// When reading, a field beyond the end of the record leaves the current value unchanged.
        /// When writing, the slot is always filled, so a null string is written as an empty field
        /// by string.Join.
        /// </summary>
        private static void Serialize(string[] serial, int index, ref string value, bool loading)
        {
            if (loading)
            {
                if (serial.Length > index)
                {
                    value = serial[index];
                }
            }
            else
            {
                serial[index] = value;
            }
        }

        private static void Serialize(string[] serial, int index, ref bool value, bool loading)
        {
            if (loading && serial.Length > index)
            {
                // Only the exact text "Y" reads as true. Any other text, including "y", reads as
                // false.
                value = serial[index] == "Y";
            }
            else if (!loading)
            {
                serial[index] = value ? "Y" : "N";
            }
        }

        private static void Serialize(string[] serial, int index, ref decimal value, bool loading)
        {
            if (loading && serial.Length > index)
            {
                // Uses the invariant culture. Text that cannot be parsed makes TryParse store 0.
                decimal.TryParse(serial[index], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value);
            }
            else if (!loading)
            {
                serial[index] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        private static void Serialize<T>(string[] serial, int index, ref T value, bool loading) where T : struct
        {
            if (loading && serial.Length > index)
            {
                // Text that is not a valid name of the enum makes TryParse store the enum's
                // default value.
                Enum.TryParse(serial[index], out value);
            }
            else if(!loading)
            {
                serial[index] = value.ToString();
            }
        }

        public bool CanShowDialog
        {
            get => true;
            set {}
        }

        /// <summary>
        /// Strips a leading "RETS/", ignoring case, and compares the dot-separated parts
        /// numerically. Parts that are not numbers count as 0. For example, "RETS/1.7.2" against
        /// "1.7" returns 1, and "1.5" against "1.5.0" returns -1, because a shorter version that is
        /// otherwise equal counts as lower.
        /// </summary>
        public static int CompareRetsVersions(string version1, string version2)
        {
            if (version1.ToUpper().StartsWith("RETS/"))
            {
                version1 = version1.Substring(5);
            }
            if (version2.ToUpper().StartsWith("RETS/"))
            {
                version2 = version2.Substring(5);
            }
            string[] v1s = version1.Split('.');
            string[] v2s = version2.Split('.');
            for (int i = 0; i < v1s.Length; ++i)
            {
                if (i >= v2s.Length)
                {
                    return 1;
                }
                int v1;
                int v2;
                int.TryParse(v1s[i], out v1);
                int.TryParse(v2s[i], out v2);
                if (v1 < v2)
                {
                    return -1;
                }
                else if (v1 > v2)
                {
                    return 1;
                }
            }
            return v1s.Length >= v2s.Length ? 0 : -1;
        }

        /// <summary>
        /// Never handles a request error interactively. The caller always receives false.
        /// </summary>
        public bool ShowDialog(IHttpRequest request, System.Net.WebException ex) => false;
    }
}
