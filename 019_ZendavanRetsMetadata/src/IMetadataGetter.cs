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

    public enum MetadataGetterStatus {
        NotStarted, Working, HaveData, Failed, 
    }

    public delegate void MetadataGetterFinishedDelegate(IMetadataGetter sender, System.EventArgs e);
    public delegate void MetadataGetterProgressDelegate(IMetadataGetter sender, TextEventArgs e);
}
