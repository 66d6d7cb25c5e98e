using System;
using System.IO;
using Zendavan.Rets.Metadata;

namespace MetadataGetter
{
    /// <summary>
    /// A MetadataGetter that retrieves metadata from a file
    /// </summary>
    public class FileMetadataGetter : IMetadataGetter
    {
        private readonly string filename;

        public string LastProgressMessage { get; private set; } = "";

        /// <summary>
        /// Construct the file getter
        /// </summary>
        /// <param name="filename">The name of a file containing canned metadata</param>
        public FileMetadataGetter(string filename)
        {
            // The constructor does no I/O; the file is read only when Run is called.
            this.Status = MetadataGetterStatus.Unfinished;
            this.Metadata = null;
            this.Error = null;
            this.filename = filename;
        }
        /// <summary>
        /// Provide the metadata read from the file
        /// </summary>
        public METADATA Metadata { get; private set; }
        /// <summary>
        /// Provide any error resulting from the load
        /// </summary>
        public Exception Error { get; private set; }
        /// <summary>
        /// Provide the status of this operation
        /// </summary>
        public MetadataGetterStatus Status { get; private set; }

        /// <summary>
        /// Read the specified file and parse the metadata
        /// </summary>
        public void Run()
        {
            // The file is read only from the Unfinished state. After success, Run just raises
            // Finished again, and while a run is in progress it does nothing.
            if (this.Status == MetadataGetterStatus.Unfinished)
            {
                try
                {
                    this.ReportProgress("Getting metadata");
                    this.Metadata = RETSMetadata.From(filename);
                    if (this.Metadata == null)
                    {
                        // A null parse result is turned into an exception so it ends up in Error
                        // with Failed status.
                        throw new RetsMetadataException("Unable to process metadata");
                    }
                    this.Finish(MetadataGetterStatus.Finished, "Succeeded");
                }
                catch (Exception ex)
                {
                    this.Error = ex;
                    this.Finish(MetadataGetterStatus.Failed, "Failed: " + ex.Message);
                }
            }
            else if (this.Status != MetadataGetterStatus.Running)
            {
                // Communicate the fact that we're done.
                this.Finished?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Cancel if able
        /// </summary>
        public void Cancel()
        {
            // no effect
        }
        /// <summary>
        /// Same as Run with this type of getter
        /// </summary>
        public void Rerun()
        {
            // Only a failed load is reset for a retry. A successful load is kept, so Rerun does
            // not read the file again and only raises Finished.
            if (this.Status == MetadataGetterStatus.Failed)
            {
                this.Status = MetadataGetterStatus.Unfinished;
            }
            this.Run();
        }
        /// <summary>
        /// Copy the metadata source to a local file
        /// </summary>
        /// <param name="filename">The filename</param>
        public void GetFile(string filename)
        {
            // Copying a file onto itself is skipped. File.Copy does not overwrite, so it throws if
            // the target already exists.
            if (filename != this.filename)
            {
                File.Copy(this.filename, filename);
            }
        }
        /// <summary>
        /// Finished event
        /// </summary>
        public event MetadataGetterFinishedDelegate Finished;
        /// <summary>
        /// Progress event
        /// </summary>
        public event MetadataGetterProgressDelegate Progress;

        /// <summary>
        /// Report a progress message
        /// </summary>
        /// <param name="message">The message</param>
        private void ReportProgress(string message)
        {
            this.LastProgressMessage = message;
            Progress?.Invoke(this, new TextEventArgs(this.LastProgressMessage));
        }

        /// <summary>
        /// Finish the operation and tell the world about it
        /// </summary>
        /// <param name="status">Status of the finished operation</param>
        /// <param name="message">Message about the finished operation</param>
        private void Finish(MetadataGetterStatus status, string message)
        {
            this.Status = status;
            this.ReportProgress(message);
            // Status and the final message are set before Finished is raised, so handlers see the
            // final state.
            Finished?.Invoke(this, EventArgs.Empty);
        }
    }
}
