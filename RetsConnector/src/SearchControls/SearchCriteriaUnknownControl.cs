using System.Windows.Forms;

namespace Zendavan.Rets.Connector.SearchControls
{
	/// <summary>
	/// Shows a criterion that cannot be edited: one on a field of a type no other form handles,
	/// or any criterion while the class's metadata is not loaded. Such a criterion is never
	/// accepted from this form.
	/// </summary>
	public class SearchCriteriaUnknownControl : SearchCriteriaControl
	{
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.TextBox txtValue;

		public SearchCriteriaUnknownControl()
		{
			InitializeComponent();
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.Unknown; }
		}

		/// <summary>
		/// The criterion's own operation and values are shown as they are.
		/// </summary>
		public override Criterion Criteria
		{
			set
			{
				if (value != null)
				{
					cmbOperation.Items.Clear();
					cmbOperation.Items.Add(Operations.Name(value.Operation));
				}
				base.Criteria = value;
				txtValue.Text = value != null ? value.ValueString() : "";
			}
		}

		public override bool CriteriaCheck()
		{
			MessageBox.Show("The type of this field is not known, so it cannot be used in search criteria.", "Error in Criteria");
			return false;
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
			this.cmbOperation.Enabled = false;
			// 
			// lblValue
			// 
			this.lblValue.AutoSize = true;
			this.lblValue.Location = new System.Drawing.Point(6, 61);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(34, 13);
			this.lblValue.TabIndex = 4;
			this.lblValue.Text = "Value";
			// 
			// txtValue
			// 
			this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtValue.Location = new System.Drawing.Point(59, 58);
			this.txtValue.Name = "txtValue";
			this.txtValue.ReadOnly = true;
			this.txtValue.Size = new System.Drawing.Size(269, 20);
			this.txtValue.TabIndex = 5;
			// 
			// SearchCriteriaUnknownControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.lblValue);
			this.Name = "SearchCriteriaUnknownControl";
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
