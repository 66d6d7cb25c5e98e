namespace Zendavan.Rets.Connector.SearchControls
{
	/// <summary>
	/// A set of criteria: only how its members combine can be chosen (all of them, at least one,
	/// none); the members are edited one by one in the criteria summary.
	/// </summary>
	public class SearchCriteriaAndOrControl : SearchCriteriaControl
	{
		private System.Windows.Forms.Label lblNote;

		public SearchCriteriaAndOrControl()
		{
			InitializeComponent();
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.Combo; }
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblNote = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblNote
			// 
			this.lblNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblNote.Location = new System.Drawing.Point(6, 65);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new System.Drawing.Size(322, 60);
			this.lblNote.TabIndex = 4;
			this.lblNote.Text = "Select a criterion of the set in the summary below to change it.";
			// 
			// SearchCriteriaAndOrControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblNote);
			this.Name = "SearchCriteriaAndOrControl";
			this.Controls.SetChildIndex(this.txtFieldName, 0);
			this.Controls.SetChildIndex(this.cmbOperation, 0);
			this.Controls.SetChildIndex(this.lblNote, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
