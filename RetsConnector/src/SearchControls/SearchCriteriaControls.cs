/*
 * Windows Forms editors for one search criterion each, on date/time, lookup and numeric fields,
 * all derived from SearchCriteriaControl and told apart by CriterionType. Each control keeps its
 * widgets and the inherited Value string array in step. The Value setter pushes strings into the
 * widgets, and event handlers or CriteriaCheck write the widget state back into Value. Date/time
 * controls store the tokens TODAY or NOW, or a picker value formatted by StringFormat. The lookup
 * control stores the codes of the selected list rows, and the number control stores one, two or
 * many lines depending on the operation. CriteriaCheck shows a message box and returns false when
 * the entry cannot be used, and the date and number controls offer to swap a reversed Between
 * range.
 */
using Zendavan.Rets.Client;
using Zendavan.Rets.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector.SearchControls
{
	#region SearchCriteriaDateTimeControl

	public class SearchCriteriaDateTimeControl : SearchCriteriaControl
	{
		private System.Windows.Forms.Label lblValue1;
		private System.Windows.Forms.Label lblValue2;
		/// <summary>
		/// Protected so the Date and Time subclasses can replace its CustomFormat after
		/// construction.
		/// </summary>
		protected System.Windows.Forms.DateTimePicker pickDate1;
		/// <summary>
		/// Items are TODAY, NOW and Selected time, in that order; SetValue and GetValue depend on
		/// these indexes being 0, 1 and 2.
		/// </summary>
		protected System.Windows.Forms.ComboBox cmbSelection1;
		protected System.Windows.Forms.DateTimePicker pickDate2;
		protected System.Windows.Forms.ComboBox cmbSelection2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SearchCriteriaDateTimeControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.DATETIME; }
		}

		/// <summary>
		/// Format used to turn a picked date into the string sent on; "s" gives the sortable
		/// pattern yyyy-MM-ddTHH:mm:ss. Subclasses override it to send only a date or only a time.
		/// </summary>
		protected virtual string StringFormat { get { return "s"; } }

		private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (Operations.Get(cmbOperation.SelectedItem))
			{
				case Operations.Code.Equals:
				case Operations.Code.Greater_Than:
				case Operations.Code.Greater_Than_Or_Equals:
				case Operations.Code.Less_Than:
				case Operations.Code.Less_Than_Or_Equals:
					lblValue1.Text = "Value";
					// Reloads the first slot from the current Value so a change of operator keeps
					// what was already entered.
					SetValue(Value[0], cmbSelection1, pickDate1);
					lblValue2.Hide();
					cmbSelection2.Hide();
					pickDate2.Hide();
					break;
				case Operations.Code.Between:
					lblValue1.Text = "Minimum";
					// When switching to Between with only one stored value, that value also seeds
					// the second slot, so Value {"TODAY"} shows TODAY in both selectors.
					SetValue(Value.Length > 1 ? Value[1] : Value[0], cmbSelection2, pickDate2);
					lblValue2.Show();
					cmbSelection2.Show();
					pickDate2.Show();
					break;
			}
			// Must run after the Show/Hide calls above, because StoreValue decides between one and
			// two values from cmbSelection2.Visible.
			StoreValue();
		}

		/// <summary>
		/// Maps a stored string to a selector index and picker date: TODAY gives index 0, NOW gives
		/// 1, anything else gives 2. For index 2 the picker takes the parsed date, or stays at
		/// today when parsing fails.
		/// </summary>
		private void SetValue(string Value, ComboBox Selector, DateTimePicker picker)
		{
			switch (Value)
			{
				case "TODAY":
					Selector.SelectedIndex = 0;
					picker.Value = DateTime.Today;
					break;

				case "NOW":
					Selector.SelectedIndex = 1;
					picker.Value = DateTime.Now;
					break;

				default:
					Selector.SelectedIndex = 2;
					picker.Value = DateTime.Today;

					DateTime dt;
					if (DateTime.TryParse(Value, out dt))
						picker.Value = dt;
					break;
			}
		}

		/// <summary>
		/// Определяет, какие значения передаются на провайдер
		/// </summary>
		private string GetValue(ComboBox Selector, DateTimePicker picker)
		{
			// Inverse of SetValue: indexes 0 and 1 give back the fixed tokens, and any other index
			// formats the picker with StringFormat.
			switch (Selector.SelectedIndex)
			{
				case 0: return "TODAY";
				case 1: return "NOW";
				default: return picker.Value.ToString(StringFormat);
			}
		}

		private void StoreValue()
		{
			// A visible second selector means Between is active, so Value holds a pair; otherwise
			// it holds the first value alone.
			if (cmbSelection2.Visible)
				Value = new string[] { GetValue(cmbSelection1, pickDate1), GetValue(cmbSelection2, pickDate2) };
			else
				Value = new string[] { GetValue(cmbSelection1, pickDate1) };
		}

		private void pickValue_Validated(object sender, System.EventArgs e)
		{
			StoreValue();
		}

		public override string[] Value
		{
			protected set
			{
				// An empty array resets both slots to today as an explicit date, and a single
				// value is copied into both slots. The incoming array is still what reaches
				// base.Value.
				if (value.Length == 0)
				{
					SetValue(DateTime.Today.ToString(StringFormat), cmbSelection1, pickDate1);
					SetValue(DateTime.Today.ToString(StringFormat), cmbSelection2, pickDate2);
				}
				else if (value.Length == 1)
				{
					SetValue(value[0], cmbSelection1, pickDate1);
					SetValue(value[0], cmbSelection2, pickDate2);
				}
				else
				{
					SetValue(value[0], cmbSelection1, pickDate1);
					SetValue(value[1], cmbSelection2, pickDate2);
				}
				base.Value = value;
			}
		}

		public override bool CriteriaCheck()
		{
			// Only compares the pickers when both sides are Selected time; TODAY and NOW are left
			// as tokens and never checked against each other.
			if (Operations.Get(cmbOperation.SelectedItem) == Operations.Code.Between
					&& cmbSelection1.SelectedIndex == 2
					&& cmbSelection2.SelectedIndex == 2
					&& pickDate1.Value > pickDate2.Value)
				if (MessageBox.Show("First value must not be greater than the second. Do you want to switch the values?",
					"Error in Criteria", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
				{
					DateTime date = pickDate1.Value;
					pickDate1.Value = pickDate2.Value;
					pickDate2.Value = date;
					// Pushes the swapped dates into Value; declining the swap rejects the
					// criterion.
					StoreValue();
				}
				else
					return false;

			return base.CriteriaCheck();
		}

		private void cmbSelection1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The picker is editable only for Selected time, because for TODAY and NOW its date is
			// ignored by GetValue.
			pickDate1.Enabled = cmbSelection1.SelectedIndex == 2;
			StoreValue();
		}

		private void cmbSelection2_SelectedIndexChanged(object sender, EventArgs e)
		{
			pickDate2.Enabled = cmbSelection2.SelectedIndex == 2;
			StoreValue();
		}

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblValue1 = new System.Windows.Forms.Label();
			this.lblValue2 = new System.Windows.Forms.Label();
			this.pickDate1 = new System.Windows.Forms.DateTimePicker();
			this.cmbSelection1 = new System.Windows.Forms.ComboBox();
			this.pickDate2 = new System.Windows.Forms.DateTimePicker();
			this.cmbSelection2 = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cmbOperation
			// 
			this.cmbOperation.SelectedIndexChanged += new System.EventHandler(this.cmbOperation_SelectedIndexChanged);
			// 
			// lblValue1
			// 
			this.lblValue1.AutoSize = true;
			this.lblValue1.Location = new System.Drawing.Point(6, 61);
			this.lblValue1.Name = "lblValue1";
			this.lblValue1.Size = new System.Drawing.Size(34, 13);
			this.lblValue1.TabIndex = 6;
			this.lblValue1.Text = "Value";
			// 
			// lblValue2
			// 
			this.lblValue2.AutoSize = true;
			this.lblValue2.Location = new System.Drawing.Point(6, 123);
			this.lblValue2.Name = "lblValue2";
			this.lblValue2.Size = new System.Drawing.Size(51, 13);
			this.lblValue2.TabIndex = 5;
			this.lblValue2.Text = "Maximum";
			// 
			// pickDate1
			// 
			this.pickDate1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pickDate1.CustomFormat = "MM/dd/yy, hh:mm tt";
			this.pickDate1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.pickDate1.Location = new System.Drawing.Point(59, 85);
			this.pickDate1.Name = "pickDate1";
			this.pickDate1.Size = new System.Drawing.Size(269, 20);
			this.pickDate1.TabIndex = 7;
			this.pickDate1.Validated += new System.EventHandler(this.pickValue_Validated);
			// 
			// cmbSelection1
			// 
			this.cmbSelection1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbSelection1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSelection1.FormattingEnabled = true;
			this.cmbSelection1.Items.AddRange(new object[] {
            "TODAY",
            "NOW",
            "Selected time"});
			this.cmbSelection1.Location = new System.Drawing.Point(59, 58);
			this.cmbSelection1.Name = "cmbSelection1";
			this.cmbSelection1.Size = new System.Drawing.Size(269, 21);
			this.cmbSelection1.TabIndex = 8;
			this.cmbSelection1.SelectedIndexChanged += new System.EventHandler(this.cmbSelection1_SelectedIndexChanged);
			// 
			// pickDate2
			// 
			this.pickDate2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pickDate2.CustomFormat = "MM/dd/yy, hh:mm tt";
			this.pickDate2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.pickDate2.Location = new System.Drawing.Point(59, 147);
			this.pickDate2.Name = "pickDate2";
			this.pickDate2.Size = new System.Drawing.Size(269, 20);
			this.pickDate2.TabIndex = 7;
			this.pickDate2.Validated += new System.EventHandler(this.pickValue_Validated);
			// 
			// cmbSelection2
			// 
			this.cmbSelection2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbSelection2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSelection2.FormattingEnabled = true;
			this.cmbSelection2.Items.AddRange(new object[] {
            "TODAY",
            "NOW",
            "Selected time"});
			this.cmbSelection2.Location = new System.Drawing.Point(59, 120);
			this.cmbSelection2.Name = "cmbSelection2";
			this.cmbSelection2.Size = new System.Drawing.Size(269, 21);
			this.cmbSelection2.TabIndex = 8;
			this.cmbSelection2.SelectedIndexChanged += new System.EventHandler(this.cmbSelection2_SelectedIndexChanged);
			// 
			// SearchCriteriaDateTimeControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cmbSelection2);
			this.Controls.Add(this.cmbSelection1);
			this.Controls.Add(this.pickDate2);
			this.Controls.Add(this.pickDate1);
			this.Controls.Add(this.lblValue1);
			this.Controls.Add(this.lblValue2);
			this.Name = "SearchCriteriaDateTimeControl";
			this.Controls.SetChildIndex(this.txtFieldName, 0);
			this.Controls.SetChildIndex(this.cmbOperation, 0);
			this.Controls.SetChildIndex(this.lblValue2, 0);
			this.Controls.SetChildIndex(this.lblValue1, 0);
			this.Controls.SetChildIndex(this.pickDate1, 0);
			this.Controls.SetChildIndex(this.pickDate2, 0);
			this.Controls.SetChildIndex(this.cmbSelection1, 0);
			this.Controls.SetChildIndex(this.cmbSelection2, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}

	#endregion

	#region SearchCriteriaDateControl

	/// <summary>
	/// Date-only variant that sends values as yyyy-MM-dd. Only the first picker's display format is
	/// changed here; the second keeps the base format.
	/// </summary>
	public class SearchCriteriaDateControl : SearchCriteriaDateTimeControl
	{
		public SearchCriteriaDateControl()
			:base()
		{
			pickDate1.CustomFormat = "MM/dd/yy";
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.DATE; }
		}

		protected override string StringFormat => "yyyy-MM-dd";
	}

	#endregion

	#region SearchCriteriaTimeControl

	/// <summary>
	/// Time-only variant whose StringFormat "T" is the culture's long time pattern.
	/// </summary>
	public class SearchCriteriaTimeControl : SearchCriteriaDateTimeControl
	{
		public SearchCriteriaTimeControl()
			:base()
		{
			pickDate1.CustomFormat = "hh:mm tt";
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.TIME; }
		}

		protected override string StringFormat => "T";
	}

	#endregion

	#region SearchCriteriaLookupControl

	public class SearchCriteriaLookupControl : SearchCriteriaControl
	{
		private System.Windows.Forms.ListView lstValues;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SearchCriteriaLookupControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.LOOKUP; }
		}

		/// <summary>
		/// Refills the list from the field's lookup entries and installs a sorter matched to the
		/// field's data type. The list is filled before base.Criteria is assigned, so any Value
		/// applied afterwards can match against the loaded items.
		/// </summary>
		public override Criterion Criteria
		{
			set
			{
				lstValues.Items.Clear();
				if (value != null)
				{
					Lookup lkp = value.Field.Lookup;
					lstValues.ListViewItemSorter = new ListViewSorter(value.Field.DataType);
					lstValues.Sorting = SortOrder.Ascending;

					if (lkp != null && lkp.LookupTypeList != null)
					{
						foreach (LookupType lkpt in lkp.LookupTypeList)
							lstValues.Items.Add(new LookupTypeView(lkpt));

						// A width of -2 makes each column size itself to fit its header and
						// contents.
						foreach (ColumnHeader hdr in lstValues.Columns)
							hdr.Width = -2;

						lstValues.Sort();
					}
				}
				base.Criteria = value;
			}
		}

		public override string[] Value
		{
			protected set
			{
				// Selects every list row whose code appears in the incoming array and stores those
				// codes in list order. Codes absent from the list are dropped: with rows A, B and
				// C, the input {"C","X","A"} selects A and C and stores {"A","C"}.
				StringBuilder sb = new StringBuilder();

				for (int i = 0; i < lstValues.Items.Count; i++)
				{
					LookupTypeView ltv = (LookupTypeView)lstValues.Items[i];

					string setFound = null;
					foreach (string s in value)
						if (s == ltv.Value)
						{
							setFound = s;
							break;
						}

					if (setFound != null)
					{
						ltv.Selected = true;
						sb.Append(",").Append(ltv.Value);
					}
					else
						ltv.Selected = false;
				}

				if (sb.Length > 0)
					base.Value = sb.ToString().Substring(1).Split(',');
				else
					base.Value = new string[0];
			}
		}

		public override bool CriteriaCheck()
		{
			// The message distinguishes a field whose lookup has no values at all from a user who
			// selected nothing.
			if (lstValues.SelectedItems.Count == 0)
			{
				// Remote server has no lookup data, and we are unable to build meaningful search criteria
				MessageBox.Show(lstValues.Items.Count == 0
					? "Server does not provide any values for this lookp. The field cannot be used in search criteria."
					: "Please select at least one value", "Error in Criteria");
				DiscardChange();
				return false;
			}


			string[] setFound = new string[lstValues.SelectedItems.Count];
			for (int i = 0; i < setFound.Length; i++)
			{
				setFound[i] = ((LookupTypeView)lstValues.SelectedItems[i]).Value;
			}

			// Writes the selected codes through the Value setter, which re-selects the same rows
			// and stores them in list order.
			Value = setFound;
			return base.CriteriaCheck();
		}

		#region Event handlers

		private void lstValues_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Selection changes are only marked as pending here; CriteriaCheck turns them into
			// Value.
			PendChange();
		}

		#endregion

		#region LookupTypeView class

		/// <summary>
		/// List row for one lookup entry. The Code column shows Name, the Value column shows
		/// LongValue, and Value returns the code used to match and store selections.
		/// </summary>
		private class LookupTypeView : ListViewItem
		{
			public LookupType lkp;

			public LookupTypeView(LookupType lkp)
			{
				this.lkp = lkp;
				Text = lkp.Name;
				SubItems.Add(lkp.LongValue);
			}

			public override string ToString()
			{
				return lkp.ToString();
			}

			public string Value
			{
				get { return lkp.Value; }
			}
		}

		#endregion

		#region ListViewSorter class

		private class ListViewSorter : CYLATRA.Utils.ListViewSorter
		{
			/// <summary>
			/// Category used to compare the Code column: 'I' integer, 'F' decimal, 'D' date or
			/// time, 'S' plain string.
			/// </summary>
			char valueDataType;

			public ListViewSorter(string dataType)
			{
				switch (dataType.ToLower())
				{
					case "boolean":
					case "tiny":
					case "long":
					case "small":
					case "int":
						valueDataType = 'I';
						break;

					case "decimal":
						valueDataType = 'F';
						break;

					case "time":
					case "date":
					case "datetime":
						valueDataType = 'D';
						break;

					default:
						valueDataType = 'S';
						break;
				}
			}

			public override int Compare(object x, object y)
			{
				LookupTypeView ltv1 = x as LookupTypeView;
				LookupTypeView ltv2 = y as LookupTypeView;

				if (ltv1 == null && ltv2 == null)
					return string.Compare(ltv1.ToString(), ltv2.ToString());

				// Items that are not lookup rows sort after the lookup rows.
				if (ltv1 == null)
					return 1;

				if (ltv2 == null)
					return -1;

				// On the Code column the stored values are compared by type, so integers "9" and
				// "10" order as 9 then 10, not by their text. When either value fails to parse, or
				// the type is 'S', the comparison falls back to the entries' string forms.
				if (SortedColumn == 0)
				{
					switch (valueDataType)
					{
						case 'F':
							float f1 = 0f, f2 = 0f;
							if (float.TryParse(ltv1.Value, out f1) && float.TryParse(ltv2.Value, out f2))
								return f1 < f2 ? -1 : f1 > f2 ? 1 : 0;
							break;

						case 'D':
							DateTime d1, d2;
							if (DateTime.TryParse(ltv1.Value, out d1) && DateTime.TryParse(ltv2.Value, out d2))
								return d1 < d2 ? -1 : d1 > d2 ? 1 : 0;
							break;

						case 'I':
							long l1 = 0, l2 = 0;
							if (long.TryParse(ltv1.Value, out l1) && long.TryParse(ltv2.Value, out l2))
								return l1 < l2 ? -1 : l1 > l2 ? 1 : 0;
							break;
					}

					return string.Compare(ltv1.ToString(), ltv2.ToString());
				}
				else
					return string.Compare(ltv1.SubItems[SortedColumn].Text, ltv2.SubItems[SortedColumn].Text);
			}
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstValues = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(6, 59);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(39, 13);
			label3.TabIndex = 4;
			label3.Text = "Values";
			// 
			// lstValues
			// 
			this.lstValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lstValues.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lstValues.FullRowSelect = true;
			this.lstValues.HideSelection = false;
			this.lstValues.Location = new System.Drawing.Point(59, 59);
			this.lstValues.Name = "lstValues";
			this.lstValues.Size = new System.Drawing.Size(269, 197);
			this.lstValues.Sorting = SortOrder.Ascending;
			this.lstValues.TabIndex = 5;
			this.lstValues.UseCompatibleStateImageBehavior = false;
			this.lstValues.View = System.Windows.Forms.View.Details;
			this.lstValues.SelectedIndexChanged += new System.EventHandler(this.lstValues_SelectedIndexChanged);
            this.lstValues.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(lstValues_ColumnClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Code";
			this.columnHeader1.Width = 37;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			this.columnHeader2.Width = 228;
			// 
			// SearchCriteriaLookupControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lstValues);
			this.Controls.Add(label3);
			this.Name = "SearchCriteriaLookupControl";
			this.Controls.SetChildIndex(this.txtFieldName, 0);
			this.Controls.SetChildIndex(this.cmbOperation, 0);
            this.Controls.SetChildIndex(label3, 0);
            this.Controls.SetChildIndex(this.lstValues, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        #region Column Click Sorting
        /// <summary>
        /// Action: Column click. 
        /// Sorts the list by the clicked column.
        /// </summary>
        private void lstValues_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Reuses the sorter installed by the Criteria setter, changing only the sort column
            // before re-sorting.
            ListViewSorter Sorter = lstValues.ListViewItemSorter as ListViewSorter;
            Sorter.SortedColumn = e.Column;
            lstValues.Sort();
        }

        #endregion
    }

	#endregion

	#region SearchCriteriaLookupMultiControl

	/// <summary>
	/// Identical to the lookup control except for the criterion type it reports.
	/// </summary>
	public class SearchCriteriaLookupMultiControl : SearchCriteriaLookupControl
	{
		public SearchCriteriaLookupMultiControl()
			: base()
		{
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.LOOKUP_MULTI; }
		}
	}

	#endregion

	#region SearchCriteriaNumberControl

	public class SearchCriteriaNumberControl : SearchCriteriaControl
	{
		private System.Windows.Forms.Label lblValue1;
		private System.Windows.Forms.TextBox txtValue1;
		private System.Windows.Forms.TextBox txtValue2;
		private System.Windows.Forms.Label lblValue2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SearchCriteriaNumberControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.NUMBER; }
		}

		private void SearchCriteriaNumberControl_Load(object sender, EventArgs e)
		{
		}

		private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Carries the first stored value, or an empty string, into the reconfigured text box.
			string value = Value.Length > 0 ? Value[0] : "";
			switch (Operations.Get(cmbOperation.SelectedItem))
			{
				case Operations.Code.Equals:
				case Operations.Code.Greater_Than:
				case Operations.Code.Greater_Than_Or_Equals:
				case Operations.Code.Less_Than:
				case Operations.Code.Less_Than_Or_Equals:
					lblValue1.Text = "Value";
					txtValue1.Multiline = false;
					txtValue1.Text = value;
					lblValue2.Hide();
					txtValue2.Hide();
					break;
				case Operations.Code.Between:
					lblValue1.Text = "Minimum";
					txtValue1.Multiline = false; txtValue1.Text = value;
					lblValue2.Show();
					txtValue2.Show();
					break;
				// In switches to one value per line and leaves the existing text untouched.
				case Operations.Code.In:
					lblValue1.Text = "Values";
					txtValue1.Multiline = true;
					lblValue2.Hide();
					txtValue2.Hide();
					break;
			}
		}

		/// <summary>
		/// Handles Validated for both text boxes. In multiline mode every line becomes a value;
		/// otherwise one or two values are stored, depending on whether the second box is visible.
		/// </summary>
		private void txtValue1_Validated(object sender, System.EventArgs e)
		{
			if (txtValue1.Multiline)
				Value = txtValue1.Lines;
			else
				if (txtValue2.Visible)
					Value = new string[] { txtValue1.Text, txtValue2.Text };
				else
					Value = new string[] { txtValue1.Text };
		}

		public override string[] Value
		{
			protected set
			{
				// Extra array entries are ignored in single-line mode, and an empty array leaves
				// the text boxes unchanged.
				if (txtValue1.Multiline)
					txtValue1.Lines = value;
				else
				{
					if (value.Length > 0)
						txtValue1.Text = value[0];
					if (value.Length > 1)
						txtValue2.Text = value[1];
				}
				base.Value = value;
			}
		}

		public override bool CriteriaCheck()
		{
			// An empty second box is rejected too, but only the first-box failure calls
			// DiscardChange.
			if (txtValue1.Text.Length == 0)
			{
				MessageBox.Show("Value must not be empty", "Error in Criteria");
				txtValue1.Select();
				DiscardChange();
				return false;
			}


			if (txtValue2.Visible && txtValue2.Text.Length == 0)
			{
				MessageBox.Show("Value must not be empty", "Error in Criteria");
				txtValue2.Select();
				return false;
			}

			// Validate individual fields
			CancelEventArgs e = new CancelEventArgs();
			if (txtValue1.Visible)
			{
				txtValue1_Validating(null, e);

				if (e.Cancel)
					return false;
			}

			if (txtValue2.Visible)
			{
				txtValue2_Validating(null, e);

				if (e.Cancel)
					return false;
			}

			// Check for valid range, Operations.Between requires value1 < value2
			float v1, v2;
			// Values are compared as floats whatever the field type; the check is skipped when
			// either box does not parse.
			if (Criteria.Operation == Operations.Code.Between
				&& float.TryParse(txtValue1.Text, out v1)
				&& float.TryParse(txtValue2.Text, out v2)
				&& v1 > v2)
				if (MessageBox.Show("First value must not be greater than the second. Do you want to switch the values?",
					"Error in Criteria", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
				{
					Value[0] = txtValue2.Text;
					Value[1] = txtValue1.Text;
					txtValue1.Text = Value[0];
					txtValue2.Text = Value[1];
				}
				else
					return false;

			// Returns true directly once every check has passed.
			return true;
		}

		private void txtValue1_Validating(object sender, CancelEventArgs e)
		{
			// Trims the text and collapses blank lines, then checks every remaining line and
			// writes back the cleaned text. For example "  5\r\n\r\n\r\n7 " becomes "5\r\n\r\n7"
			// after one pass of the loop and "5\r\n7" after the next.
			if (txtValue1.Parent.Visible)
			{
				txtValue1.Text = txtValue1.Text.Trim();
				while (txtValue1.Text.IndexOf("\r\n\r\n") > 0)
					txtValue1.Text = txtValue1.Text.Replace("\r\n\r\n", "\r\n");
				if (txtValue1.TextLength > 0)
				{
					string s = "";
					foreach (string line in txtValue1.Lines)
					{
						string val = line.Trim();
						if (val != "")
						{
							s += val + "\r\n";
							if (!ValidateNumber(val))
							{
								MessageBox.Show(string.Format("The value must be a {0}.\r\n '{1}' is not formatted correctly.\r\n{2}"
									, criteria.Field.DataType.ToUpper(), line.Length == 0 ? "{empty}" : line
									, txtValue1.Multiline ? "Specify one number per line\r\n" : "")
									, "Format error", MessageBoxButtons.OK, MessageBoxIcon.Error);
								e.Cancel = true;
								DiscardChange();
								txtValue1.Focus();
								return;
							}
						}
					}

					s = s.Trim();
					if (s == "")
					{
						MessageBox.Show("Value must not be empty", "Criteria error");
						e.Cancel = true;
						DiscardChange();
						txtValue1.Focus();
						return;
					}
					txtValue1.Text = s;
				}
			}
		}

		/// <summary>
		/// Checks a string against the field's data type: TINY and unknown types use the short
		/// range, SMALL and INT int, LONG long, DECIMAL float. "40000" passes INT but fails TINY,
		/// since short tops out at 32767. Any exception, such as one from a missing data type,
		/// yields false.
		/// </summary>
		private bool ValidateNumber(string line)
		{
			try
			{
				switch (criteria.Field.DataType.ToUpper())
				{
					case "TINY":
						short b;
						return short.TryParse(line, out b);
					case "SMALL":
					case "INT":
						int i;
						return int.TryParse(line, out i);
					case "LONG":
						long l;
						return long.TryParse(line, out l);
					case "DECIMAL":
						float f;
						return float.TryParse(line, out f);
					default:
						short bb;
						return short.TryParse(line, out bb);
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void txtValue2_Validating(object sender, CancelEventArgs e)
		{
			// An empty second box is left to CriteriaCheck. Its text is not trimmed here, and this
			// path does not call DiscardChange.
			if (txtValue2.TextLength > 0 && !ValidateNumber(txtValue2.Text))
			{
				MessageBox.Show(string.Format("The value must be a {0}. {1} is not formatted correctly.", criteria.Field.DataType.ToUpper(), txtValue2.Text), "Format error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
				txtValue2.Focus();
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblValue1 = new System.Windows.Forms.Label();
			this.txtValue1 = new System.Windows.Forms.TextBox();
			this.txtValue2 = new System.Windows.Forms.TextBox();
			this.lblValue2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmbOperation
			// 
			this.cmbOperation.SelectedIndexChanged += new System.EventHandler(this.cmbOperation_SelectedIndexChanged);
			// 
			// lblValue1
			// 
			this.lblValue1.AutoSize = true;
			this.lblValue1.Location = new System.Drawing.Point(6, 65);
			this.lblValue1.Name = "lblValue1";
			this.lblValue1.Size = new System.Drawing.Size(34, 13);
			this.lblValue1.TabIndex = 3;
			this.lblValue1.Text = "Value";
			// 
			// txtValue1
			// 
			this.txtValue1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtValue1.Location = new System.Drawing.Point(59, 62);
			this.txtValue1.Name = "txtValue1";
			this.txtValue1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtValue1.Size = new System.Drawing.Size(269, 20);
			this.txtValue1.TabIndex = 4;
			this.txtValue1.Validated += new System.EventHandler(this.txtValue1_Validated);
			// 
			// txtValue2
			// 
			this.txtValue2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtValue2.Location = new System.Drawing.Point(59, 88);
			this.txtValue2.Name = "txtValue2";
			this.txtValue2.Size = new System.Drawing.Size(269, 20);
			this.txtValue2.TabIndex = 4;
			this.txtValue2.Validated += new System.EventHandler(this.txtValue1_Validated);
			// 
			// lblValue2
			// 
			this.lblValue2.AutoSize = true;
			this.lblValue2.Location = new System.Drawing.Point(6, 91);
			this.lblValue2.Name = "lblValue2";
			this.lblValue2.Size = new System.Drawing.Size(51, 13);
			this.lblValue2.TabIndex = 3;
			this.lblValue2.Text = "Maximum";
			// 
			// SearchCriteriaNumberControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblValue1);
			this.Controls.Add(this.txtValue1);
			this.Controls.Add(this.txtValue2);
			this.Controls.Add(this.lblValue2);
			this.Name = "SearchCriteriaNumberControl";
			this.Load += new System.EventHandler(this.SearchCriteriaNumberControl_Load);
			this.Controls.SetChildIndex(this.lblField, 0);
			this.Controls.SetChildIndex(this.lblValue2, 0);
			this.Controls.SetChildIndex(this.txtValue2, 0);
			this.Controls.SetChildIndex(this.txtValue1, 0);
			this.Controls.SetChildIndex(this.lblValue1, 0);
			this.Controls.SetChildIndex(this.txtFieldName, 0);
			this.Controls.SetChildIndex(this.cmbOperation, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}

	#endregion
}
