/*
 * Fetches RETS metadata for a client through a MetadataCache and reports progress and completion
 * through events. Run, Rerun and GetFile all lead into the protected Run. That method checks
 * CanRun against the status field, logs in if needed, asks the cache for metadata, and in its
 * finally block sets status to Done or Error and raises Finished. The getter makes itself the
 * client's status view, so an error message the client reports is kept and becomes Error when no
 * metadata comes back. Cancel and Wait act on the thread recorded while Run works, and the
 * client's byte counts are throttled into progress messages.
 */
using System;
using System.IO;
using System.Threading;

using CYLATRA;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Client
{
    public class MetadataGetter : IMetadataGetter, IStatusView
    {
        public event MetadataGetterFinishedDelegate Finished;
        public event MetadataGetterProgressDelegate Progress;
        public event EventHandler LoggedIn;

        protected MetadataCache cache;
        protected RetsClient client;
        protected METADATA? metadata;
        protected Exception? exception;
        protected MetadataGetterStatus status;
        /// <summary>
        /// Set only while Run is executing, and cleared in its finally block; Cancel aborts this
        /// thread and Wait joins it.
        /// </summary>
        protected Thread? thread;

        /// <summary>
        /// Caller-owned value; nothing in this class reads it.
        /// </summary>
        private object? data;
        /// <summary>
        /// Filled by ShowErrorStatus while the client works, then read after the cache call to
        /// explain a null result.
        /// </summary>
        private string lastError = "";
        private string lastProgressMessage = "";
        private DateTime lastDataReadShown = DateTime.MinValue;
        /// <summary>
        /// 500 ms minimum gap between DataRead progress messages.
        /// </summary>
        private readonly TimeSpan showDataReadInterval = new TimeSpan(0, 0, 0, 0, 500);

        public MetadataGetter(RetsClient client, MetadataCache cache)
        {
            this.cache = cache;

            this.client = client;
            this.metadata = null;
            this.exception = null;
            this.thread = null;

            // Subscribing in the constructor means byte counts are reported for any client
            // traffic, not only traffic during Run.
            this.client.DataRead += new DataReadEventHandler(this.Client_DataRead);
        }

        public MetadataGetter(RetsClient client)
            : this(client, MetadataCache.Default)
        {

        }

        /// <summary>
        /// This does all the work for this object and runs in another thread.
        /// if copyTo has a non-empty value, a metadata file will be created rather than loading a new metadata
        /// </summary>
        /// <param name="rerun"></param>
        /// <param name="copyTo">path to file, not an html dump</param>
        protected virtual void Run(bool rerun, string? copyTo)
        {
            try
            {
                // A refused run returns at once, without changing status and without raising
                // Finished.
                if (!this.CanRun(rerun, !string.IsNullOrEmpty(copyTo)))
                {
                    return;
                }

                // Recording the thread lets Cancel abort it and Wait join it from another thread.
                this.thread = System.Threading.Thread.CurrentThread;
                this.status = MetadataGetterStatus.ThreadRunning;

                //clear anything before running
                this.metadata = null;
                this.exception = null;

                // Routes the client's status messages into ShowStatus, ShowErrorStatus and
                // ShowWarningStatus on this object.
                this.client.Status = this;
                if (!this.client.LoggedIn)
                {
                    this.ShowStatus("Logging into he server");
                    this.client.LogIn();
                    // LoggedIn fires only when this run performed the login itself.
                    this.LoggedIn?.Invoke(this, EventArgs.Empty);
                }

                // rerun picks LoadMetadata, otherwise GetMetadata; copyTo is passed to either one
                // unchanged.
                this.metadata = rerun ? this.cache.LoadMetadata(this.client, copyTo) : this.cache.GetMetadata(this.client, copyTo);
                // A null result with a reported error becomes an exception carrying that text.
                // Without one, the finally block supplies "Failed to create metadata".
                if (this.metadata == null && !String.IsNullOrEmpty(this.lastError))
                {
                    this.exception = new Exception(this.lastError);
                }
            }
            catch (ThreadAbortException ex)
            {
                // Cancel aborts this thread; wrapping the abort exception lets Error tell a cancel
                // apart from a failure.
                this.exception = new RetsClientException("Metadata retrieval aborted by user", ex);
            }
            catch (Exception ex)
            {
                this.exception = new RetsClientException("Unable to get metadata", ex);
            }
            finally
            {
                if (this.metadata != null)
                {
                    this.status = MetadataGetterStatus.Done;
                }
                else
                {
                    if (this.exception == null)
                    {
                        this.exception = new Exception("Failed to create metadata");
                    }
                    this.status = MetadataGetterStatus.Error;
                }

                // The thread is cleared only if it is still this one.
                if (this.thread == System.Threading.Thread.CurrentThread)
                {
                    this.thread = null;
                }

                //alert that we are done
                if (this.Finished != null)
                {
                    // Raised on the thread that ran Run, after status, metadata and exception are
                    // final, so handlers can read them.
                    this.Finished(this, new EventArgs());
                }
            }
        }

        public virtual void GetFile(string filename)
        {
            // Once Run is reached, Run itself sets the final status and raises Finished.
            bool ran = false;
            try
            {
                // forCopy skips the Done check, so a file can be written even after a completed
                // run.
                if (!this.CanRun(false, true))
                {
                    return;
                }

                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                ran = true;
                this.Run(false, filename);
            }
            catch (Exception ex)
            {
                this.exception = ex;
                // A failure before Run, such as File.Delete throwing, needs the Error status and
                // the Finished event set here.
                if (!ran)
                {
                    this.status = MetadataGetterStatus.Error;
                    if (this.Finished != null)
                    {
                        this.Finished(this, new EventArgs());
                    }
                }
            }
        }

        public bool CanRun(bool rerun)
        {
            return this.CanRun(rerun, false);
        }

        /// <summary>
        /// Returns false while a run is in progress, and true for a copy. Otherwise it allows only
        /// the first run or an explicit rerun. Example: after Done, CanRun(false) is false and
        /// CanRun(true) is true.
        /// </summary>
        public bool CanRun(bool rerun, bool forCopy)
        {
            //were already running, don't run again
            if (this.status == MetadataGetterStatus.ThreadRunning)
            {
                return false;
            }

            //skip the next checks, this is for copyTo
            if (forCopy)
            {
                return true;
            }

            //if we are done, only run again if sent rerun flag
            return this.status == MetadataGetterStatus.Start || rerun;

        }

        public void Run()
        {
            this.Run(false, null);
        }

        public void Rerun()
        {
            this.Run(true, null);
        }

        public void Cancel()
        {
            // Does nothing when no run is in progress; thread is set only while Run works.
            this.thread?.Abort();
        }

        /// <summary>
        /// Blocks up to seconds × 1000 ms; the largest ushort, 65535, gives 65,535,000 ms, which
        /// fits in an int. With no recorded thread it returns the current status at once. On
        /// timeout the status is still ThreadRunning.
        /// </summary>
        public MetadataGetterStatus Wait(ushort seconds)
        {
            if (this.thread != null) this.thread.Join(1000 * seconds);
            return this.status;
        }

        public METADATA? Metadata
        {
            get { return this.metadata; }
        }

        public Exception? Error
        {
            get { return this.exception; }
        }

        public string LastProgressMessage
        {
            get { return this.lastProgressMessage; }
        }

        public MetadataGetterStatus Status
        {
            get { return this.status; }
        }

        public RetsClient Client
        {
            get { return this.client; }
        }

        public object? Data
        {
            set { this.data = value; }
            get { return this.data; }
        }

        public void ShowStatus(string message)
        {
            this.lastProgressMessage = message;
            if (this.Progress != null)
            {
                this.Progress(this, new TextEventArgs(message));
            }
        }

        /// <summary>
        /// The display text gets an "Error: " prefix, but lastError keeps the raw message for the
        /// exception Run builds.
        /// </summary>
        public void ShowErrorStatus(string message)
        {
            this.ShowStatus("Error: " + message);
            this.lastError = message;
        }

        /// <summary>
        /// Warnings are shown like plain status and are not stored as errors.
        /// </summary>
        public void ShowWarningStatus(string message)
        {
            this.ShowStatus(message);
        }

        /// <summary>
        /// lastDataReadShown starts at MinValue, so the first event always shows. Later events
        /// within 500 ms of the last shown one are dropped.
        /// </summary>
        private void Client_DataRead(object sender, DataReadEventargs e)
        {
            if (DateTime.Now - this.lastDataReadShown <= this.showDataReadInterval)
            {
                return;
            }
            // Before login it shows raw bytes; after login it shows whole kB by integer division,
            // for example 1,536,000 bytes gives 1500kB.
            this.ShowStatus(this.client.LoggedIn
                ? string.Format("Loading data: {0}kB", e.BytesRead / 1024)
                : string.Format("Logging in: {0}B", e.BytesRead));
            this.lastDataReadShown = DateTime.Now;
        }
    }
}
