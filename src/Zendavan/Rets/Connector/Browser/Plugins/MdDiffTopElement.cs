/*
 * Describes one side of a metadata comparison, either a metadata file or a RETS server. It carries
 * a display name, a type label and an IMetadataGetter that will load the metadata. Each
 * constructor fills every field from its source and leaves Md null, and nothing here sets Md
 * later, so MdDiffWrapperNode loads each element through its getter. All state is exposed as
 * read-only properties.
 */
using System.IO;
using Zendavan.Rets.Metadata;
using Zendavan.Rets.Connector;
using MetadataGetter;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
    /// <summary>
    /// A top element for metadata comparison
    /// </summary>
    public class MdDiffTopElement
    {
        #region fields

        private string providerType;
        private MetadataBase md;
        /// <summary>
        /// This holds the FileInfo or the RetsServerInfo as a plain object, and providerType
        /// ("File" or "Server") tells which one it is.
        /// </summary>
        private object provider;
        private IMetadataGetter getter;
        private string name;

        #endregion

        #region properties

        public MetadataBase Md
        {
            get
            {
                return this.md;
            }
        }

        public object Provider
        {
            get
            {
                return this.provider;
            }
        }

        public IMetadataGetter Getter
        {
            get
            {
                return this.getter;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string ProviderType
        {
            get
            {
                return this.providerType;
            }
        }

        #endregion
       
        #region construction

        public MdDiffTopElement(FileInfo file)
        {
            this.providerType = "File";
            this.provider = file;
            this.name = file.Name;
            // The getter reads from the file's full path, while Name keeps only the file name.
            this.getter = new FileMetadataGetter(file.FullName);
            this.md = null;
        }

        public MdDiffTopElement(RetsServerInfo server)
        {
            this.providerType = "Server";
            this.provider = server;
            this.name = server.Name;
            this.getter = MetadataGetter.Get(server, false);
            this.md = null;
        }

        #endregion
    }
}
