/*
 * Drives a shown MetadataBrowserForm on the test thread and checks four paths through it: the root
 * nodes of the plug-in scan, a server node loading from the login URL of RetsServerFixture, a
 * comparison of two metadata files written to a temporary folder, and a sorted grid that keeps its
 * order after Back. Selecting a tree node fills the grid, so each test selects a node, waits with
 * PumpUntil where a node fills itself later, and reads the grid through Column. Members the window
 * keeps private, such as btnBack and the comparison node type, are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.Browser;
using Zendavan.Rets.Connector.Browser.Plugins;
using Zendavan.Rets.Metadata;
using Xunit;

namespace RetsConnector.Tests
{
    /// <summary>
    /// The Metadata Browser (job 7) in its window, as Ctrl+M opens it: the plug-in nodes its scan
    /// finds, a server's metadata from the RETS stand-in, a comparison of two metadata files, and the
    /// grid's sort kept through the browser's history.
    /// </summary>
    public class MetadataBrowserTests : IClassFixture<RetsServerFixture>, IDisposable
    {
        readonly RetsServerFixture server;
        readonly MetadataBrowserForm form = new MetadataBrowserForm(null);
        readonly MetadataBrowser browser;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, deleted
        /// with its files in Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));

        public MetadataBrowserTests(RetsServerFixture server)
        {
            this.server = server;
            Directory.CreateDirectory(dir);
            browser = form.Controls.OfType<MetadataBrowser>().Single();
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Application.DoEvents lets the form's queued messages and timers run on this thread
        /// between checks; after 60 seconds the assert fails the test.
        /// </summary>
        static void PumpUntil(Func<bool> done)
        {
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!done()) {
                Assert.True(DateTime.Now < until, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>The grid's values in the column with this header, row by row.</summary>
        List<string> Column(string header)
        {
            MetadataGridView grid = browser.Grid;
            // Single throws when no column, or more than one, has this header text;
            // Convert.ToString turns an empty (null) cell into "".
            int c = grid.Columns.Cast<DataGridViewColumn>().Single(col => col.HeaderText == header).Index;
            return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[c].Value)).ToList();
        }

        string MetadataFile(string name, string replace = null, string with = null)
        {
            string path = Path.Combine(dir, name);
            // The replacement is made in the whole text before it is written, so two files can
            // differ in a single value.
            File.WriteAllText(path, MetadataTests.StandInMetadata(replace, with));
            return path;
        }

        [Fact]
        public void PluginScanPutsServersFilesAndComparisonsAtTheRoot()
        {
            Assert.Equal(new[] { "ServersNode", "MdFilesNode", "MdDiffsNode" },
                browser.Tree.Nodes.Cast<TreeNode>().Select(n => n.GetType().Name));
        }

        [Fact]
        public void ServerNodeLoadsTheStandInsMetadataTree()
        {
            var info = new RetsServerInfo("browser", server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password, "", "", "RETS/1.7.2", "");
            var node = new ServerNode(info, browser);
            browser.Tree.Nodes["SERVERS"].Nodes.Add(node);
            // Selecting the first child starts the load; the wait ends when that child has been
            // replaced by an MdNode, that is, when the metadata tree is in place.
            browser.Tree.SelectedNode = node.Nodes[0];
            PumpUntil(() => node.Nodes[0] is MdNode);

            // SelectNode takes a node's full path, levels joined by colons, and returns true once
            // it has found and selected it; the grid then holds that node's rows.
            Assert.True(browser.SelectNode("SERVERS:browser:Metadata:Resource:Property:Class:RES:Field"));
            Assert.Contains("ListPrice", Column("SystemName"));
            Assert.True(browser.SelectNode("SERVERS:browser:Metadata:Resource:Property:Lookup:Status:LookupType"));
            Assert.Contains("Active", Column("LongValue"));
        }

        [Fact]
        public void ComparisonOfTwoFilesListsTheChangedField()
        {
            string before = MetadataFile("before.xml");
            string after = MetadataFile("after.xml", "<LongName>List Price</LongName>", "<LongName>Asking Price</LongName>");
            var elements = new[] { new MdDiffTopElement(new FileInfo(before)), new MdDiffTopElement(new FileInfo(after)) };
            // The wrapper node type is looked up by name and built through Activator with its
            // name, the two files and the browser.
            Type wrapperType = typeof(MdDiffTopElement).Assembly.GetType("Zendavan.Rets.Connector.Browser.Plugins.MdDiffWrapperNode");
            var wrapper = (TreeNode)Activator.CreateInstance(wrapperType, new object[] { "cmp", elements, browser });
            browser.Tree.Nodes["MD Comparison"].Nodes.Add(wrapper);
            browser.Tree.SelectedNode = wrapper;
            // The wrapper fills itself after being selected; two children mark the end, one of
            // them Overview.
            PumpUntil(() => wrapper.Nodes.Count == 2);

            browser.Tree.SelectedNode = wrapper.Nodes["Overview"];
            // The overview grid names a column after each file, so both versions of a value are
            // read row by row.
            List<string> property = Column("Property"), was = Column("before.xml"), now = Column("after.xml");
            Assert.Contains(Enumerable.Range(0, property.Count), r => property[r] == "LongName" && was[r] == "List Price" && now[r] == "Asking Price");
            // Every overview row lies under ListPrice, so nothing else differs between the files.
            Assert.All(Column("Position"), p => Assert.EndsWith(":ListPrice", p));

            // Under the tree of the comparison, the changed field's two versions fall in different
            // groups (colours), an unchanged field's in the same one.
            Assert.True(browser.SelectNode("MD Comparison:cmp:System:Resource:Property:Class:RES:Field"));
            List<string> names = Column("before.xml");
            Assert.Equal(names, Column("after.xml"));
            // Both columns list the same names in the same order, so one index finds a field's row
            // for both versions.
            DataGridViewRow price = browser.Grid.Rows[names.IndexOf("ListPrice")], city = browser.Grid.Rows[names.IndexOf("City")];
            Assert.NotEqual(price.Cells[0].Style.BackColor, price.Cells[1].Style.BackColor);
            Assert.Equal(city.Cells[0].Style.BackColor, city.Cells[1].Style.BackColor);
        }

        [Fact]
        public void SortedGridKeepsItsOrderWhenHistoryComesBackToIt()
        {
            string file = MetadataFile("sorted.xml");
            var node = new MdNode("sorted.xml", RETSMetadata.From(file).METADATASYSTEM.System, browser) { Tag = file };
            browser.Tree.Nodes["FILES"].Nodes.Add(node);
            browser.Tree.SelectedNode = node;
            const string fields = "FILES:sorted.xml:Resource:Property:Class:RES:Field";
            Assert.True(browser.SelectNode(fields));

            // A click on the SystemName header, as the grid gets it.
            List<string> unsorted = Column("SystemName");
            // The click goes to the grid's protected OnColumnHeaderMouseClick through reflection,
            // with row -1 marking the header, as a user's click arrives.
            int column = browser.Grid.Columns["SystemName"].Index;
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(browser.Grid, new object[] { new DataGridViewCellMouseEventArgs(column, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
            List<string> sorted = Column("SystemName");
            Assert.Equal(unsorted.OrderBy(s => s, StringComparer.CurrentCulture), sorted);
            // The file's own order must differ from the sorted one, or the check above would pass
            // with no sort at all.
            Assert.NotEqual(unsorted, sorted);

            // Moving to the ListPrice child and then clicking the private Back button brings the
            // Field node back through the history.
            Assert.True(browser.SelectNode(fields + ":ListPrice"));
            ((ToolStripButton)typeof(MetadataBrowser).GetField("btnBack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser)).PerformClick();

            Assert.Equal(fields, browser.Tree.SelectedNode.FullPath);
            Assert.Equal(sorted, Column("SystemName"));
            Assert.Equal(SortOrder.Ascending, browser.Grid.Columns[column].HeaderCell.SortGlyphDirection);
        }
    }
}
