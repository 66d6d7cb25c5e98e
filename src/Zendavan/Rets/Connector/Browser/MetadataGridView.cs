using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Browser
{
	/// <summary>
	/// Customized DataGridView with support for virual mode
	/// </summary>
	public class MetadataGridView :  DataGridView
	{
		/// <summary>
		/// Non-null only while the grid runs in virtual mode; assigning it switches the mode.
		/// </summary>
		private IVirtualCellsProvider virtualCellsprovider;
		private IContainer components;

		public MetadataGridView()
		{
			InitializeComponent();
		}
		
		public IVirtualCellsProvider VirtualCellsProvider
		{
			get { return virtualCellsprovider; }
			set
			{
				virtualCellsprovider = value;

				if (value != null)
				{
					// Rows from an earlier Show call are dropped before switching, since cell
					// values now come from the provider.
					Rows.Clear();
					VirtualMode = true;

					// Sizing row headers to all rows would ask for every virtual row; sizing to
					// displayed headers asks only for visible ones.
					if (RowHeadersWidthSizeMode == DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders)
						RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;

					// With a count of zero no row is added, so no cell values are requested.
					if (value.VirtualRowsCount > 0)
						Rows.Add(value.VirtualRowsCount); // on virtual mode the Add count really isnt 
															// used, but must be >0 so that the CellValueNeeded
															// event will be raised by .net for a speific 
															// cell
					Invalidate();
				}
				else
					VirtualMode = false;
			}
		}

		/// <summary>
		/// Sets the grid columns and rows contents .
		/// </summary>
		/// <param name="columns">column headers</param>
		/// <param name="lines">each line contents</param>
		public void Show(string[] columns,params object[][] lines)
		{
			Rows.Clear();
			Columns.Clear();

			// Show leaves the provider and VirtualMode as they are; only the row header sizing is
			// reset.
			RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			RowHeadersVisible = true;

			foreach(string col in columns)
				Columns.Add(col,col);
						
			// Throws when columns is empty, because index -1 is taken.
			Columns[Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			
			foreach(object[] line in lines)
				Rows.Add(line);
			
		}

		/// <summary>
		/// Set the grid to a single column view, one row per item .
		/// </summary>
		/// <param name="lines"></param>
		public void Show(params string[] lines)
		{
			Rows.Clear();
			Columns.Clear();

			Columns.Add("text","");
			Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			RowHeadersVisible = false;
			foreach(string line in lines)
				Rows.Add(new object[] {line});
		}

		

		private void MetadataGridView_CellValueNeeded(object sender, System.Windows.Forms.DataGridViewCellValueEventArgs e)
		{
			try
			{
				// An error from the provider is shown as the cell text instead of escaping from
				// the paint path.
				if (virtualCellsprovider == null)
					e.Value = null;
				else
					e.Value = virtualCellsprovider.GetCellValue(e.RowIndex,e.ColumnIndex,this);
			}
			catch(Exception err)
			{
				e.Value = err.Message;
			}
		}

		/// <summary>
		/// Event dispatched when the user does a double click on the grid.
		/// GridDoubleClick.Sender is the grid object
		/// GridDoubleClick.Args is a MetadataGridViewCellEventArgs instance. 
		/// </summary>
		public event EventHandler<MetadataGridViewCellEventArgs> GridDoubleClick;

		/// <summary>
		/// Sorts the grid when the user clicks on a column header
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SortLines(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Only columns set to programmatic sort mode are sorted here; with the default
			// automatic mode the grid handles the click itself.
			if (Columns[e.ColumnIndex].SortMode != DataGridViewColumnSortMode.Programmatic)
				return;

			// Assumes a provider is set whenever a column uses programmatic sorting.
			virtualCellsprovider.SortLines(e.ColumnIndex);

			// Every header glyph is refreshed, so a column sorted earlier loses its arrow when
			// another column becomes the sort key.
			for(int i=0;i<Columns.Count;i++)
			{
				Columns[i].HeaderCell.SortGlyphDirection = virtualCellsprovider.SortDirection(i);
			}
			ClearSelection();
			this.Invalidate();
		}

		/// <summary>
		/// Captures the double click event in order to raise the GridDoubleClick Event 
		/// instead.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MetadataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (GridDoubleClick != null)
				GridDoubleClick(
					this,
					new MetadataGridViewCellEventArgs(this,e)
					);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
			((ISupportInitialize)this).BeginInit();
			this.SuspendLayout();

			this.AllowUserToAddRows = false;
			this.AllowUserToDeleteRows = false;
			this.CausesValidation = false;
			this.EditMode = DataGridViewEditMode.EditProgrammatically;

			rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			rowHeaderStyle.BackColor = SystemColors.Control;
			rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			rowHeaderStyle.ForeColor = SystemColors.WindowText;
			rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
			rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			rowHeaderStyle.WrapMode = DataGridViewTriState.False;

			this.RowHeadersDefaultCellStyle = rowHeaderStyle;
			this.RowHeadersWidth = 150;
			this.ShowEditingIcon = false;
			this.Size = new Size(545, 396);

			this.CellDoubleClick += new DataGridViewCellEventHandler(this.MetadataGridView_CellDoubleClick);
			this.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.SortLines);
			this.CellValueNeeded += new DataGridViewCellValueEventHandler(this.MetadataGridView_CellValueNeeded);

			((ISupportInitialize)this).EndInit();
			this.ResumeLayout(false);
		}
		
	}

	public class MetadataGridViewCellEventArgs : DataGridViewCellEventArgs
	{
		private string columnHeader;
		private string rowHeader;
		private string cellText;

		public string ColumnHeader  {get {return columnHeader;} }
		public string RowHeader  {get {return rowHeader;} }
		public string CellText {get {return cellText;} }

		public MetadataGridViewCellEventArgs(MetadataGridView grid,DataGridViewCellEventArgs args) : base (args.ColumnIndex,args.RowIndex)
		{
			// Header clicks give index -1 and stale indexes can pass the column count, so both map
			// to an empty string instead of throwing.
			columnHeader = (ColumnIndex<0) ? "" : 
				(ColumnIndex >= grid.Columns.Count) ? "" : 
				(grid.Columns[ColumnIndex].HeaderCell.Value == null ? "" : grid.Columns[ColumnIndex].HeaderCell.Value.ToString());
			rowHeader = (RowIndex<0) ? "" : 
				(RowIndex >= grid.Rows.Count) ? "" : 
				(grid.Rows[RowIndex].HeaderCell.Value == null ? "" : grid.Rows[RowIndex].HeaderCell.Value.ToString());

			if (ColumnIndex >= 0 && ColumnIndex < grid.Columns.Count && 
				RowIndex >= 0 && RowIndex < grid.Rows.Count)
			{
				// In virtual mode reading Value raises CellValueNeeded, so this text comes from
				// the provider.
				object o = grid.Rows[RowIndex].Cells[ColumnIndex].Value;
				cellText = o != null ? o.ToString() : "";
			}
			else
				cellText = "";

			
		}
	}

	
}
