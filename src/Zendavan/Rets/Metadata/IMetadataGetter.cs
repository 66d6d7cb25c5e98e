/*
 * Exposes a getter's Metadata, Error, Status and last progress text with Run, Cancel, Rerun and
 * GetFile, reporting through Progress and Finished events.
 */
namespace Zendavan.Rets.Metadata {
    public interface IMetadataGetter {
        METADATA Metadata { get; }
        System.Exception Error { get; }
        MetadataGetterStatus Status { get; }
        string LastProgressMessage { get; }
        void Run();
        void Cancel();
        void Rerun();
        void GetFile(string filename);
        event MetadataGetterFinishedDelegate Finished;
        event MetadataGetterProgressDelegate Progress;
    }

    /// <summary>
    /// Only four distinct values exist, so aliases compare equal (Done == HaveData), and a switch
    /// cannot list two aliases of one state as separate cases.
    /// </summary>
    public enum MetadataGetterStatus {
        NotStarted, Working, HaveData, Failed, 
        // The same states under the names the getters and their viewers use.
        Unfinished = NotStarted, Start = NotStarted, NotLoaded = NotStarted, Preparing = NotStarted,
        Running = Working, ThreadRunning = Working, Retrieving = Working,
        Finished = HaveData, Done = HaveData, Loaded = HaveData, Ok = HaveData,
        Error = Failed,
    }

    /// <summary>
    /// The sender is typed as the getter, so a handler can read its Status, Metadata or Error
    /// directly.
    /// </summary>
    public delegate void MetadataGetterFinishedDelegate(IMetadataGetter sender, System.EventArgs e);
    public delegate void MetadataGetterProgressDelegate(IMetadataGetter sender, TextEventArgs e);
}
