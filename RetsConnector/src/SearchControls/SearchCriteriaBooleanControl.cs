/*
 * Edits a criterion on a boolean field: the checked radio button becomes the single value "1" or
 * "0", and a stored value shown on the buttons is not written back.
 */
using System;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.SearchControls
{
	/// <summary>
	/// Criterion on a boolean field: Yes is sent as 1, No as 0.
	/// </summary>
	public class SearchCriteriaBooleanControl : SearchCriteriaControl
	{
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.RadioButton rdYes;
		private System.Windows.Forms.RadioButton rdNo;
		/// <summary>
		/// True while the Value setter sets the buttons, so rdValue_CheckedChanged does not take
		/// that as the user's choice.
		/// </summary>
		private bool showing;

		public SearchCriteriaBooleanControl()
		{
			InitializeComponent();
		}

		public override CriteriaType CriterionType
		{
			get { return CriteriaType.Boolean; }
		}

		public override string[] Value
		{
			protected set
			{
				showing = true;
				// An empty value, or any value but "1" or "0", leaves both buttons unchecked.
				string v = value.Length > 0 ? value[0] : "";
				rdYes.Checked = v == "1";
				rdNo.Checked = v == "0";
				showing = false;
				base.Value = value;
			}
		}

		private void rdValue_CheckedChanged(object sender, EventArgs e)
		{
			// Both buttons raise CheckedChanged on a switch; only the newly checked one writes, so
			// the value is stored once.
			if (!showing && (sender as RadioButton).Checked)
				base.Value = new string[] { rdYes.Checked ? "1" : "0" };
		}

		public override bool CriteriaCheck()
		{
			if (!rdYes.Checked && !rdNo.Checked)
			{
				MessageBox.Show("Please select Yes or No", "Error in Criteria");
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
			this.rdYes = new System.Windows.Forms.RadioButton();
			this.rdNo = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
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
			// rdYes
			// 
			this.rdYes.AutoSize = true;
			this.rdYes.Location = new System.Drawing.Point(59, 59);
			this.rdYes.Name = "rdYes";
			this.rdYes.Size = new System.Drawing.Size(43, 17);
			this.rdYes.TabIndex = 5;
			this.rdYes.Text = "Yes";
			this.rdYes.UseVisualStyleBackColor = true;
			this.rdYes.CheckedChanged += new System.EventHandler(this.rdValue_CheckedChanged);
			// 
			// rdNo
			// 
			this.rdNo.AutoSize = true;
			this.rdNo.Location = new System.Drawing.Point(120, 59);
			this.rdNo.Name = "rdNo";
			this.rdNo.Size = new System.Drawing.Size(39, 17);
			this.rdNo.TabIndex = 6;
			this.rdNo.Text = "No";
			this.rdNo.UseVisualStyleBackColor = true;
			this.rdNo.CheckedChanged += new System.EventHandler(this.rdValue_CheckedChanged);
			// 
			// SearchCriteriaBooleanControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.rdNo);
			this.Controls.Add(this.rdYes);
			this.Controls.Add(this.lblValue);
			this.Name = "SearchCriteriaBooleanControl";
			this.Controls.SetChildIndex(this.txtFieldName, 0);
			this.Controls.SetChildIndex(this.cmbOperation, 0);
			this.Controls.SetChildIndex(this.lblValue, 0);
			this.Controls.SetChildIndex(this.rdYes, 0);
			this.Controls.SetChildIndex(this.rdNo, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
