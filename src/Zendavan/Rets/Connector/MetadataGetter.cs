using System;
using System.Collections.Generic;
using System.Threading;
using Zendavan.Rets.Client;
using Zendavan.Rets.Metadata;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Handles getting the metadata from the server
    /// </summary>
    public class MetadataGetter : IMetadataGetter
    {
        #region data
        /// <summary>
        /// The metadata object, created and populated with data from the 
        /// server
        /// </summary>
        public METADATA Metadata { get; private set; }

        /// <summary>
        /// Caller-owned value; nothing in this class reads or writes it.
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// Error resulting from the client's requesting the metadata
        /// </summary>
        public Exception Error { get; private set; }
        /// <summary>
        /// Return what the metadata getter is doing
        /// </summary>
        public MetadataGetterStatus Status { get; private set; }
        public string Url { get; }
        public string UserName => clientSettings.UserName;
        public string Password
        {
            get => clientSettings.Password;
            // Writing the password changes the shared settings object, which can change what the
            // dictionary key would be for settings that hold it.
            set => clientSettings.Password = value;
        }
        public string RetsVersion { get; }
        public string PayloadName { get; }
        public string UserAgent => clientSettings.UserAgent;
        public string UaPassword => clientSettings.UserAgentPassword;
        public string LastProgressMessage { get; private set; } = "";
        private readonly bool interactive;
        private RetsClient client;
        private Zendavan.Rets.Client.MetadataGetter getter;
        private Thread runnerThread;
        private readonly IRetsClientSettings clientSettings;
        
        /// <summary>
        /// Shared cache of getters keyed by url, user name, RETS version, user agent and payload,
        /// so callers asking for the same server and user reuse one getter and its fetched
        /// metadata.
        /// </summary>
        private static Dictionary<string, MetadataGetter> getters = new Dictionary<string, MetadataGetter>();
        #endregion data

        #region events
        /// <summary>
        /// Progress event (result is in Data property of Result)
        /// </summary>
        public event MetadataGetterProgressDelegate Progress;
        /// <summary>
        /// Finished event (result is in Data property of Result)
        /// </summary>
        public event MetadataGetterFinishedDelegate Finished;
        #endregion events

        #region static methods
        /// <summary>
        /// Retrieve a getter using the specified server and settings
        /// </summary>
        /// <param name="server">The server to use; can be null</param>
        /// <param name="isInteractive">Whether we can use dialogs for user interaction</param>
        /// <returns>The getter</returns>
        public static MetadataGetter Get(RetsServerInfo server, bool isInteractive)
        {
            if (server == null)
            {
                Diagnostics.Trace("Zendavan.Rets.Connector.MetadataGetter", new Exception("No server provided").ToString());
                return null;
            }
            return Get(server.Url, server, server.RetsVersion, server.Payload, isInteractive);
        }

        /// <summary>
        /// Return a getter for the specified url and user.
        /// Keep track of getters so that we can reuse them as appropriate.
        /// </summary>
        /// <param name="url">The server url</param>
        /// <param name="settings">Settings such as user name</param>
        /// <param name="retsVersion">RETS-Version to use</param>
        /// <param name="payloadName">Payload name, for XML only</param>
        /// <param name="interactive">Whether we can show dialogs</param>
        /// <returns>The getter</returns>
        public static MetadataGetter Get(string url, IRetsClientSettings settings, string retsVersion, string payloadName, bool interactive)
        {
            try
            {
                // The settings are read before the lock; a null settings object throws here and is
                // turned into a null return by the catch below.
                string key = Key(url, settings.UserName, retsVersion, settings.UserAgent, payloadName);
                // Lookup and insertion share one lock, so two threads never add the same key.
                lock (getters)
                {
                    if (getters.TryGetValue(key, out MetadataGetter result))
                    {
                        return result;
                    }
                    result = new MetadataGetter(url, settings, retsVersion, payloadName, interactive);
                    // The static handler re-keys the cache entry after each finish, because the
                    // user name or other key parts may have changed during login.
                    result.Finished += getter_Finished;
                    getters[key] = result;
                    return result;
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Trace(typeof(MetadataGetter).FullName,
                    string.Format("Error while getting metadata getter:\r\n{0}", ex));
                return null;
            }
        }

        /// <summary>
        /// Remove the getter from the shared dictionary
        /// </summary>
        /// <param name="getter">The getter to remove</param>
        public static void Remove(MetadataGetter getter)
        {
            // A null getter gives an empty key, which normally matches no entry, so removing null
            // has no effect.
            string key = Key(getter);
            lock (getters)
            if (getters.ContainsKey(key))
            {
                getters.Remove(key);
            }
        }

        /// <summary>
        /// Remove all getters from the shared dictionary
        /// </summary>
        public static void DiscardAll()
        {
            lock (getters) getters.Clear();
        }

        /// <summary>
        /// Return the dictionary key for the specified getter
        /// </summary>
        /// <param name="getter">The getter</param>
        /// <returns>The key</returns>
        public static string Key(MetadataGetter getter)
        {
            return getter != null
                ? Key(getter.Url, getter.UserName, getter.RetsVersion, getter.UserAgent, getter.PayloadName)
                : "";
        }

        /// <summary>
        /// Return the dictionary key formed from the url and username
        /// </summary>
        /// <param name="url">The url</param>
        /// <param name="username">The username</param>
        /// <returns>The key</returns>
        public static string Key(string url, string username, string version, string useragent, string payload)
        {
	        // The parts are joined with CR LF, so "a" + "bc" and "ab" + "c" give different keys,
	        // provided no part itself contains CR LF. A null part becomes empty, so a null value
	        // and an empty string give the same key.
	        return url + "\r\n" + username + "\r\n" + version + "\r\n" + useragent + "\r\n" + payload;
        }

        /// <summary>
        /// If the getter finished, be sure that the dictionary uses our key
        /// </summary>
        /// <param name="sender">The getter that finished</param>
        /// <param name="e">Event parameters</param>
        static void getter_Finished(IMetadataGetter sender, EventArgs e)
        {
            MetadataGetter mg = sender as MetadataGetter;
            string key = Key(mg.Url, mg.UserName, mg.RetsVersion, mg.UserAgent, mg.PayloadName);
            // The getter's key can drift from the key it was stored under when its settings
            // change, for instance after login. In that case the stale entry is dropped and the
            // getter is stored under its current key, unless another getter already holds that
            // key.
            lock (getters)
            if (!getters.ContainsKey(key) || getters[key] != mg)
            {
                // Whether or not this was the result of our setting the password,
                // ensure that the key is correct.  Look for the getter
                // in the dictionary, get the key, and remove it.
                foreach (string k in getters.Keys)
                {
                    if (getters[k] == mg)
                    {
                        getters.Remove(k);
                        // The loop stops right after removing the entry, so the dictionary is not
                        // changed while it is still being enumerated.
                        break;
                    }
                }
                // if there is no such entry, add the getter to our entries.
                if (!getters.ContainsKey(key))
                {
                    getters.Add(key, mg);
                }
            }
        }
        #endregion static methods

        #region construction
        /// <summary>
        /// Create a getter from a server definition
        /// </summary>
        /// <param name="server">The server info</param>
        /// <param name="interactive">Whether getter can use interactive dialogs</param>
        public MetadataGetter(RetsServerInfo server, bool interactive)
            : this(server.Url, server, server.RetsVersion, server.Payload, interactive) { }

        /// <summary>
        /// Create the object
        /// </summary>
        /// <param name="url">The login url</param>
        /// <param name="settings">Settings to use</param>
        /// <param name="retsVersion">RETS-Version</param>
        /// <param name="payloadName">Payload name, for XML only</param>
        /// <param name="interactive">Whether can use UI</param>
        public MetadataGetter(string url, IRetsClientSettings settings, string retsVersion, string payloadName, bool interactive)
        {
            Url = url;
            clientSettings = settings;
            RetsVersion = retsVersion;
            PayloadName = payloadName;
            this.interactive = interactive;
        }
        #endregion construction

        #region IMetadataGetter Members
        /// <summary>
        /// Start getting the metadata
        /// </summary>
        public void BeginRun(bool reRun)
        {
            // Only one runner thread is started at a time. The field is cleared in ReportFinish,
            // so a new run can begin once the previous one has reported its finish.
            if (runnerThread != null)
            {
                return;
            }
            runnerThread = new Thread(new ParameterizedThreadStart(Run))
            {
                IsBackground = true
            };
            runnerThread.Start(reRun);
        }
        protected void Run(object rerun)
        {
            Run((bool)rerun);
        }
        /// <summary>
        /// Called in a thread to contact the server and retrieve metadata
        /// </summary>
        /// <param name="rerun">Whether to refetch the metadata</param>
        protected void Run(bool rerun)
        {
            try
            {
                if (Status == MetadataGetterStatus.Running)
                {
                    return;
                }
                // A finished fetch is reused unless a rerun is asked for; the Finished event is
                // raised again so callers waiting on it still get notified.
                if (Status == MetadataGetterStatus.Finished && !rerun)
                {
                    ReportFinish();
                    return;
                }
                Error = null;
                this.Metadata = null;
                Status = MetadataGetterStatus.Running;

                // The mutex is scoped to the url and user name, so only one client at a time
                // fetches metadata for a given server and user. It is released when this block
                // exits, including when an exception is thrown.
                using (ClientServerMutex mutex = new ClientServerMutex(Url, UserName))
                {
                    string msg = null;
                    // The wait is polled every 5 seconds; the waiting message is reported only
                    // once, not on every poll.
                    while (!mutex.WaitOne(5000))
                    {
                        if (msg == null)
                        {
                            msg = "Waiting for opportunity to get metadata";
                            ReportProgress(msg);
                            client?.Status?.ShowStatus(msg);
                        }
                    }
                    ReportProgress("Creating a RETS client");
                    client = GetClient();
                    ReportProgress("Preparing to get metadata");
                    // Getter_Finished and CleanUp set getter to null, so a fresh inner getter is
                    // built for the new client on the next run.
                    if (getter == null)
                    {
                        getter = new Zendavan.Rets.Client.MetadataGetter(client);
                        getter.Finished += Getter_Finished;
                        getter.Progress += getter_Progress;
                    }

                    ReportProgress("Requesting metadata");
                    if (rerun)
                    {
                        getter.Rerun();
                    }
                    else
                    {
                        getter.Run();
                    }
                }
            }
            catch (Exception ex)
            {
                ReportProgress("Failed: " + ex.Message);
                // ensure we're out of RETS
                CleanUp();
                this.Error = ex;
                Status = MetadataGetterStatus.Failed;
                ReportFinish();
            }
        }
        /// <summary>
        /// Cancel if able
        /// </summary>
        public void Cancel()
        {
            getter?.Cancel();
        }
        /// <summary>
        /// Start getting the metadata
        /// </summary>
        public void Rerun()
        {
            Run(true);
        }
        /// <summary>
        /// Start getting the metadata
        /// </summary>
        public void Run()
        {
            Run(false);
        }
        /// <summary>
        /// Retrieve the metadata and write it to a file.
        /// </summary>
        /// <param name="filename">The file to write</param>
        public void GetFile(string filename)
        {
            // Metadata can be written to a file without calling Run first; a logged-in client is
            // created for that here.
            if (getter == null)
            {
                getter = new Zendavan.Rets.Client.MetadataGetter(GetClient());
                getter.Finished += Getter_Finished;
                getter.Progress += getter_Progress;
            }
            getter.GetFile(filename);
        }
        #endregion IMetadataGetter Members

        #region private methods
        /// <summary>
        /// Try to report what we're doing and how far we've gotten
        /// </summary>
        /// <param name="message">The message to report</param>
        private void ReportProgress(string message)
        {
            LastProgressMessage = message;
            Progress?.Invoke(this, new TextEventArgs(message));
        }
        /// <summary>
        /// Finished: tell what happened and run the "finish" method if there is one.
        /// </summary>
        private void ReportFinish()
        {
            // The last message is re-sent so listeners see the final status text right before the
            // Finished event.
            ReportProgress(LastProgressMessage);
            // Clearing the thread field before raising Finished lets a handler call BeginRun
            // again.
            runnerThread = null;
            Finished?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Handle our Getter progress by reporting it through our own Progress event
        /// </summary>
        /// <param name="sender">The metadata getter</param>
        /// <param name="e">Event parameter</param>
        private void getter_Progress(IMetadataGetter sender, TextEventArgs e)
        {
            ReportProgress(e.Message);
        }
        /// <summary>
        /// Handle "finished" from the internal metadata getter
        /// </summary>
        /// <param name="sender">Who created the event</param>
        /// <param name="e">Event arguments</param>
        private void Getter_Finished(IMetadataGetter sender, EventArgs e)
        {
            Zendavan.Rets.Client.MetadataGetter theGetter = sender as Zendavan.Rets.Client.MetadataGetter;
            this.Error = theGetter.Error;
            this.Metadata = theGetter.Metadata;
            Status = theGetter.Status;
            if (Status == MetadataGetterStatus.Finished && theGetter.Client != null)
            {
                // A password changed during login, for example through a dialog, is copied back to
                // the shared settings. This can change the key, which getter_Finished then
                // corrects.
                Password = theGetter.Client.Settings.Password;
            }
            CleanUp();
            // Message priority is success, then the error text, then a generic "Finished", for
            // example after a cancel.
            LastProgressMessage = Metadata != null ? "Succeeded" :
                            Error != null ? Error.Message :
                            "Finished";
            ReportFinish();
        }
        /// <summary>
        /// Log out, if we're logged in, and remove reference to the client object.
        /// </summary>
        private void CleanUp()
        {
            try
            {
                if (client != null)
                {
                    // Exceptions from logout are swallowed so that cleanup always clears both the
                    // client and the getter.
                    if (client.LoggedIn)
                    {
                        client.LogOut();
                    }
                }
            }
            catch (Exception) { }
            client = null;
            getter = null;
        }
        /// <summary>
        /// Create and login a RetsClient
        /// </summary>
        private RetsClient GetClient()
        {
            RetsClient client = new RetsClient();


            // The RETS-Version header is sent with the login request as well as being set on the
            // client.
            client.AdditionalHeaders.Add("RETS-Version", RetsVersion);
            client.Settings = clientSettings;
            client.RetsVersion = RetsVersion;
            client.PayloadName = PayloadName;
            client.Settings.CanShowDialog = interactive;
            ReportProgress("Logging into the server");
            string status = client.LogIn(this.Url);
            if (client.LoggedIn)
            {
                return client;
            }
            // When the server returns no status text, the message is built from the response error
            // instead.
            throw new RetsMetadataException(
                String.IsNullOrEmpty(status) ?
                    "Cannot log into the server: " + client.ResponseError.Message :
                    status, client.ResponseError);
        }
        #endregion private methods

        public override string ToString()
        {
            if (client == null)
            {
                return "metadata load";
            }
            // The host is shown only while a client exists, that is, during a run, since CleanUp
            // sets the client to null.
            Uri uri = new Uri(client.LoginUrl);
            return uri.Host + " metadata load";
        }
    }
}
