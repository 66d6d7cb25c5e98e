using System;
using System.Windows.Forms;
using CYLATRA.Utils;
using System.Data;

namespace CYLATRA.Utils.Forms
{
    /// <summary>
    /// Read-only grid that never grows taller than its header, rows and a horizontal scroll bar.
    /// </summary>
    public class PanDataGrid : DataGridView
    {
        int bestHeight;
        public PanDataGrid(DataTable table)
        {
            try
            {
                AutoSize = false;//This may not be neccessary, but may be if the height is too small. test shows no remarkable changes.
                SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
                
                AllowUserToAddRows = false;
                AllowUserToDeleteRows = false;
                AllowUserToOrderColumns = true;

                RowHeadersVisible = true; 
                RowHeadersWidth = 12; //To small to get the asterisk of the new line visible.

                DataSource = table;

                ReadOnly = true;
                // The height is taken once from the row count when the grid is built and is not
                // updated if rows change later.
                bestHeight = ColumnHeadersHeight + table.Rows.Count * RowTemplate.Height + new HScrollBar().Height;
                SizeChanged += AdjustHeight; 
            }

            
            catch (Exception x)
            {
                // If setup fails, the exception text is shown in a text box inside the grid.
                var tb = new TextBox();
                Controls.Add(tb);
                tb.Multiline = true;
                tb.Text = x.ToString();
                tb.Height = 200;
                tb.Dock = DockStyle.Top;
            }
        }

        void AdjustHeight(object sender, EventArgs e)
        {
            // The grid may shrink below bestHeight but is pulled back whenever it is made taller.
            if (Height > bestHeight)
            {
                Height = bestHeight;
            }
        }

    }
}
