/*
 * Parses the metadata file kept under stubs/RetsServer/data into the model tree and checks it.
 * Names and lookups are reachable from the root, an unknown class gives null, and a cut-off
 * document throws RetsMetadataException. MdDiff reports a changed LongName as rows that differ
 * between two versions, while two equal parses give no rows. StandInMetadata also feeds the
 * browser and dialog tests.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Zendavan.Rets.Client;
using Zendavan.Rets.Metadata;
using Xunit;

namespace RetsConnector.Tests
{
    public class MetadataTests
    {
        /// <summary>The RETS stand-in's metadata file, as a GetMetadata reply (RETS around METADATA).</summary>
        internal static string StandInMetadata(string replace = null, string with = null)
        {
            // CodeBase is a URI, so it is turned into a local path; from the test assembly's
            // folder the loop climbs parent folders until one holds RetsConnector.sln, and the
            // file is read relative to that folder.
            string dir = Path.GetDirectoryName(new System.Uri(typeof(MetadataTests).Assembly.CodeBase).LocalPath);
            while (!File.Exists(Path.Combine(dir, "RetsConnector.sln"))) dir = Path.GetDirectoryName(dir);
            string xml = File.ReadAllText(Path.Combine(dir, "stubs", "RetsServer", "data", "metadata.xml"));
            // Everything before the first <METADATA> is dropped and a RETS element with ReplyCode
            // 0 is put around the rest, so the text reads as a successful GetMetadata reply.
            xml = xml.Substring(xml.IndexOf("<METADATA>"));
            if (replace != null) xml = xml.Replace(replace, with);
            return "<RETS ReplyCode=\"0\" ReplyText=\"Success\">" + xml + "</RETS>";
        }

        static METADATA Parse(string xml, List<string> errors = null)
        {
            return RETSMetadata.From(new StringReader(xml), errors ?? new List<string>());
        }

        [Fact]
        public void StandardXmlBuildsTheModelTree()
        {
            var errors = new List<string>();
            METADATA md = Parse(StandInMetadata(), errors);
            Assert.Empty(errors);
            Assert.Equal("1.00.00001", md.Version);
            Resource property = md.System.Resource("Property");
            Field price = property.Class("RES").Field("ListPrice");
            Assert.Equal("List Price", price.LongName);
            Assert.Same(md, price.Root);
            Field status = property.Class("RES").Field("Status");
            Lookup lookup = property.Lookup(status.LookupName);
            Assert.NotEmpty(lookup.LookupTypeList);
            Assert.Null(property.Class("NOSUCH"));
        }

        [Fact]
        public void BrokenXmlIsReportedAsRetsMetadataException()
        {
            Assert.Throws<RetsMetadataException>(() => Parse("<RETS><METADATA><METADATA-SYSTEM>"));
        }

        [Fact]
        public void MdDiffListsAChangedFieldBetweenTwoVersions()
        {
            METADATA before = Parse(StandInMetadata());
            METADATA after = Parse(StandInMetadata("<LongName>List Price</LongName>", "<LongName>Asking Price</LongName>"));
            DataTable changes = new MdDiff(new MetadataBase[] { before, after }, new[] { "before", "after" }).CollectChanges();
            // Only rows whose two version columns differ are kept; the asserts then show that all
            // of them lie under ListPrice.
            var rows = changes.Rows.Cast<DataRow>().Where(r => (string)r["before"] != (string)r["after"]).ToList();
            Assert.NotEmpty(rows);
            Assert.All(rows, r => Assert.Contains("ListPrice", (string)r["Position"]));
            Assert.Contains(rows, r => (string)r["Property"] == "LongName" && (string)r["after"] == "Asking Price");
            Assert.Equal(0, new MdDiff(new MetadataBase[] { before, Parse(StandInMetadata()) }, new[] { "a", "b" }).CollectChanges().Rows.Count);
        }
    }
}
