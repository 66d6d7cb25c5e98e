/*
 * Builds a browser node that compares several metadata sources. Each getter that has no metadata
 * yet is run on its own background thread. Every getter's Finished event, plus one direct call
 * from the constructor, goes to Getter_Finished. That method moves to the grid's UI thread,
 * rescans all elements and counts getters still preparing or working. When none remain, it creates
 * the MdDiff once and adds the child nodes. Show lists each source with its type and name,
 * followed by either metadata name, version and date or its load status.
 */
using System;
using Zendavan.Rets.Metadata;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Client;
using System.Threading;
using System.Windows.Forms;
using CYLATRA;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
    internal class MdDiffWrapperNode : BrowserNode
    {
        private MdDiff dif;
        private MdDiffTopElement[] elements;

        public MdDiffWrapperNode(MetadataBrowser browser) : base(browser) { }

        public MdDiffWrapperNode(string name, MdDiffTopElement[] elements, MetadataBrowser browser)
            : base(name, browser)
        {
            this.elements = elements;
            for (int i = 0; i < elements.Length; i++)
            {
                IMetadataGetter getter = elements[i].Getter;
                if (elements[i].Md == null && getter != null)
                {
                    getter.Finished += new MetadataGetterFinishedDelegate(Getter_Finished);
                    // Background threads do not keep the process alive if the browser closes while
                    // a load is still running.
                    new Thread(new ThreadStart(getter.Run)) { IsBackground = true }.Start();
                }
            }
            // This direct call covers the case where no getter was started or all had already
            // finished. The dif null check stops a late Finished event from building everything a
            // second time.
            Getter_Finished(null, new EventArgs());
        }

        public void Getter_Finished(IMetadataGetter sender, EventArgs e)
        {
            if (browser.Grid.InvokeRequired)
            {
                // Invoke blocks the worker until the UI handler returns, so all scans run one at a
                // time on the UI thread.
                browser.Grid.Invoke(new MetadataGetterFinishedDelegate(Getter_Finished), new object[] { sender, e });
                return;
            }
            // Once dif is set, later calls do nothing, so the diff and its child nodes are built
            // only once.
            if (this.dif == null) // if not yet loaded all metadatas
            {
                try
                {
                    bool thisIsSelected = browser.Tree.SelectedNode == this;
                    MetadataBase[] mdbs = new MetadataBase[this.elements.Length];
                    string[] names = new string[this.elements.Length];
                    int notloaded = 0;
                    for (int i = 0; i < this.elements.Length; i++)
                    {
                        if (elements[i].Md != null)
                        {
                            mdbs[i] = elements[i].Md;
                        }
                        else if (elements[i].Getter != null)
                        {
                            IMetadataGetter getter = elements[i].Getter;
                            // Only Preparing and Working count as pending. Any other status is
                            // treated as final, whether it finished with metadata or with an
                            // error.
                            if (getter.Status == MetadataGetterStatus.Preparing || getter.Status == MetadataGetterStatus.Working)
                            {
                                notloaded++;
                            }
                            else
                            {
                                // A getter that failed leaves a null entry in mdbs, which is still
                                // passed to MdDiff along with its name.
                                mdbs[i] = getter.Metadata == null ? null : getter.Metadata.RootSystem;
                                names[i] = elements[i].Name;
                                
                                if (thisIsSelected)
                                {
                                    // Row i matches elements[i] because Show writes one row per
                                    // element in order. Cells 2, 3 and 4 are the Metadata, Version
                                    // and Date columns of Show's header.
                                    DataGridViewCellCollection cells = browser.Grid.Rows[i].Cells;
                                    if (getter.Metadata != null)
                                    {
                                        cells[2].Value = getter.Metadata.Name;
                                        cells[3].Value = getter.Metadata.Root.Version;
                                        cells[4].Value = getter.Metadata.Root.DateTime.ToString();
                                    }
                                    else
                                    {
                                        cells[2].Value = getter.Error.Message.Trim();
                                    }
                                }
                            }
                        }
                    }
                    // For example, with three sources where one is still working, notloaded is 1
                    // and nothing is built. The next Finished call rescans all three.
                    if (notloaded == 0)
                    {
                        this.dif = new MdDiff(mdbs, names);
                        if (browser.Tree.SelectedNode == this) this.Show();
                        this.Nodes.Clear();
                        // The MdDiffNode child is added only when the diff has an Md, but the
                        // table node is always added.
                        if (this.dif.Md != null) this.Nodes.Add(new MdDiffNode(dif, browser));
                        this.Nodes.Add(new MdDiffTableNode(dif, browser));
                    }
                }
                catch (Exception ex)
                {
                    // If the exception comes before MdDiff is created, dif stays null and the next
                    // Finished call tries again.
                    MessageBox.Show(CYLATRA.Utils.ExceptionHandler.ExceptionInfo(ex), "Error");
                }
            }
        }

        #region info

        public override string LeftText
        {
            get
            {
                return string.Format("Comparison of {0} metadata", this.elements.Length);
            }
        }

        public int Count
        {
            get
            {
                return this.elements.Length;
            }
        }

        #endregion

        #region method

        /// <summary>
        /// Shows the node
        /// </summary>
        public override void Show()
        {
            string[] header = { "Type", "Source", "Metadata", "Version", "Date" };
            string[][] rows = new string[this.elements.Length][];
            for (int i = 0; i < this.elements.Length; i++)
            {
                MetadataBase metadbase = null;
                // The diff is indexed in the same order as elements, so entry i belongs to source
                // i.
                if (this.dif != null && this.dif[i] != null) 
                    metadbase = this.dif[i].Md;
                IMetadataGetter getter = this.elements[i].Getter;
                if (metadbase != null)
                {
                    rows[i] = new string[] { this.elements[i].ProviderType, this.elements[i].Name, metadbase.Name, metadbase.Root.Version, metadbase.Root.DateTime.ToString() };
                }
                else if (getter != null)
                {
                    // This shows "getting metadata" while Working and the trimmed error message on
                    // Error. Any other status, including Preparing, shows an empty cell.
                    rows[i] = new string[] { this.elements[i].ProviderType, this.elements[i].Name, getter.Status == MetadataGetterStatus.Working ? "getting metadata" : (getter.Status == MetadataGetterStatus.Error ? getter.Error.Message.Trim() : ""), "", "" };
                }
            }
            MetadataGridView mg = this.browser.Grid;
            mg.Show(header, rows);
        }

        #endregion
    }
}
