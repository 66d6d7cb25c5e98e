/*
 * Shows the table built by MdDiff.CollectChanges in the browser grid as virtual cells and lets the
 * user print it. The two-argument constructor builds the table and adds matching grid columns.
 * Show clears the grid, rebuilds the columns with fill sizing and no sorting, and registers this
 * node as the grid's cell provider, so the grid reads values through VirtualRowsCount and
 * GetCellValue. Print hands the same table to an MdDiffPrinter and shows a print dialog, then a
 * preview. The sorting members of the provider interface do nothing.
 */
using System;
using System.Windows.Forms;
using System.Data;
using CYLATRA;
using System.Drawing.Printing;
using Zendavan.Rets.Client;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
    internal class MdDiffTableNode : BrowserNode, IVirtualCellsProvider
    {
        /// <summary>
        /// Only the two-argument constructor fills this, so Show, Print and the provider members
        /// need a node built that way, or they dereference null.
        /// </summary>
        private DataTable table;

        public MdDiffTableNode(MetadataBrowser browser) : base(browser) { }

        public MdDiffTableNode(MdDiff dif, MetadataBrowser browser)
            : base("Overview", browser)
        {
            table = dif.CollectChanges();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                string name = table.Columns[i].ToString();
                // Show clears and re-adds all columns, so these only last until the node is first
                // shown.
                browser.Grid.Columns.Add(name, name);
            }
        }

        public override string LeftText
        {
            get
            {
                return "Metadata differencies";
            }
        }

        public override void Show()
        {
            MetadataGridView mg = browser.Grid;

            mg.Rows.Clear();
            mg.Columns.Clear();
            mg.RowHeadersVisible = false;

            // An empty diff shows one three-cell message row and returns before the provider and
            // the Print action are set, so no Print action is offered.
            if (table.Rows.Count == 0)
            {
                mg.Show(new string[] { "", "No differencies found", "" });
                return;
            }

            // set up headers
            for (int i = 0; i < table.Columns.Count; i++)
            {
                mg.Columns.Add(table.Columns[i].ToString(), table.Columns[i].ToString());
                mg.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                mg.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            mg.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders; //1st col width
            // This is set after the columns exist, because the grid then asks for VirtualRowsCount
            // rows with one value per column.
            mg.VirtualCellsProvider = this;

            browser.AddAction("Print", MetadataBrowser.Img.Print, "Print the difference table", new MetadataBrowser.ActionMethod(Print));
        }

        public void Print()
        {
            try
            {
                MdDiffPrinter dp = new MdDiffPrinter(table);
                PrintDialog pd = new PrintDialog();
                pd.Document = dp;
                pd.AllowCurrentPage = false;
                pd.AllowSelection = false;
                pd.AllowSomePages = true;
                pd.PrinterSettings.MinimumPage = 1;
                // The default range is page 1 only, and AllowSomePages lets the user widen it.
                pd.PrinterSettings.FromPage = pd.PrinterSettings.ToPage = 1;
                if (pd.ShowDialog() == DialogResult.OK)
                {
                    PrintPreviewDialog pdv = new PrintPreviewDialog();
                    pdv.Document = dp;
                    // The settings picked in the dialog are copied onto the printer document
                    // before the preview renders it.
                    dp.PrinterSettings = pd.PrinterSettings;				
                    pdv.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building, printing or previewing is shown as the full
                // exception text rather than thrown.
                MessageBox.Show(ex.ToString());
            }
        }

        #region IVirtualCellsProvider Members

        public int VirtualRowsCount
        {
            get
            {
                return table.Rows.Count;
            }
        }

        public object GetCellValue(int rowindex, int columnindex, MetadataGridView grid)
        {
            // Every cell is returned as a string, and a DBNull value becomes an empty string.
            return table.Rows[rowindex][columnindex].ToString();
        }

        #endregion

        #region IVirtualCellsProvider Members


        public IMdGridViewSorter Sorter
        {
            get
            {
                // There is no sorter, and the setter ignores any value.
                return null;
            }
            set
            {
            }
        }

        public void SortLines(int columnindex)
        {
        }

        public SortOrder SortDirection(int columnindex)
        {
            // This always reports no order, which matches the NotSortable columns that Show sets.
            return SortOrder.None;
        }

        #endregion
    }
}
