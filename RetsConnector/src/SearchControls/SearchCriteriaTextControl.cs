using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.SearchControls
{
	/// <summary>
	/// Criterion on a character field: one text, or one text a line for the operations that take
	/// a list (is any of, contains any of, is like any of).
	/// </summary>
	public class SearchCriteriaTextControl : SearchCriteriaControl
	{
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.TextBox txtValue;
		private bool showing;

		public SearchCriteriaTextControl()
		{
			InitializeComponent();
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.Text; }
		}

		private bool IsList
		{
			get
			{
				switch (Operations.Get(cmbOperation.SelectedItem ?? ""))
				{
					case Operations.Code.ISANY:
					case Operations.Code.ANY:
					case Operations.Code.LIKE:
						return true;
					default:
						return false;
				}
			}
		}

		private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
		{
			showing = true;
			txtValue.Multiline = IsList;
			txtValue.Height = IsList ? 150 : 20;
			lblValue.Text = IsList ? "Values (one a line)" : "Value";
			showing = false;
			StoreValue();
		}

		public override string[] Value
		{
			protected set
			{
				showing = true;
				if (txtValue.Multiline)
					txtValue.Lines = value;
				else
					txtValue.Text = value.Length > 0 ? value[0] : "";
				showing = false;
				base.Value = value;
			}
		}

		/// <summary>
		/// A list keeps its non-blank lines, each trimmed; a single value is trimmed.
		/// </summary>
		private void StoreValue()
		{
			if (!txtValue.Multiline)
			{
				base.Value = new string[] { txtValue.Text.Trim() };
				return;
			}
			List<string> values = new List<string>();
			foreach (string line in txtValue.Lines)
				if (line.Trim().Length > 0)
					values.Add(line.Trim());
			base.Value = values.ToArray();
		}

		private void txtValue_TextChanged(object sender, EventArgs e)
		{
			if (!showing && criteria != null)
				StoreValue();
		}

		/// <summary>
		/// "Equals to" an empty text searches for empty fields; every other operation needs a
		/// text.
		/// </summary>
		public override bool CriteriaCheck()
		{
			if (criteria != null && criteria.Operation != Operations.Code.EQ
				&& (Value.Length == 0 || Value[0].Length == 0))
			{
				MessageBox.Show("Value must not be empty", "Error in Criteria");
				txtValue.Select();
				return false;
			}
			return base.CriteriaCheck();
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblValue = new System.Windows.Forms.Label();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cmbOperation
			// 
			this.cmbOperation.SelectedIndexChanged += new System.EventHandler(this.cmbOperation_SelectedIndexChanged);
			// 
			// lblValue
			// 
			this.lblValue.Location = new System.Drawing.Point(6, 61);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(52, 40);
			this.lblValue.TabIndex = 4;
			this.lblValue.Text = "Value";
			// 
			// txtValue
			// 
			this.txtValue.AcceptsReturn = true;
			this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtValue.Location = new System.Drawing.Point(59, 58);
			this.txtValue.Name = "txtValue";
			this.txtValue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtValue.Size = new System.Drawing.Size(269, 20);
			this.txtValue.TabIndex = 5;
			this.txtValue.TextChanged += new System.EventHandler(this.txtValue_TextChanged);
			// 
			// SearchCriteriaTextControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.lblValue);
			this.Name = "SearchCriteriaTextControl";
			this.Controls.SetChildIndex(this.txtFieldName, 0);
			this.Controls.SetChildIndex(this.cmbOperation, 0);
			this.Controls.SetChildIndex(this.lblValue, 0);
			this.Controls.SetChildIndex(this.txtValue, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
