using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.SearchControls
{
	/// <summary>
	/// Base of the forms that edit one search criterion: the field's name, the operation and,
	/// in each derived form, the value(s) for one type of field. The form edits the criterion it
	/// is given in place (ctrlSearchCriteria gives it a copy) and remembers that the user changed
	/// something until DiscardChange.
	/// </summary>
	public abstract class SearchCriteriaControl : UserControl
	{
		protected Criterion criteria;
		private TaskStep step;
		private bool pendingChange;

		protected System.Windows.Forms.Label lblField;
		protected System.Windows.Forms.TextBox txtFieldName;
		protected System.Windows.Forms.ComboBox cmbOperation;
		private System.Windows.Forms.Label lblOperation;

		protected SearchCriteriaControl()
		{
			InitializeComponent();
			// The operations a form offers follow its type of field, in the order
			// Criterion.AvailableOperations gives; the first one is the default.
			foreach (Operations.Code code in Criterion.AvailableOperations(CriterionType))
				cmbOperation.Items.Add(Operations.Name(code));
		}

		/// <summary>
		/// The type of criterion this form edits; ctrlSearchCriteria picks the form by it.
		/// </summary>
		public abstract CriteriaType CriterionType { get; }

		[DefaultValue(null)]
		public virtual TaskStep Step
		{
			get { return step; }
			set { step = value; }
		}

		/// <summary>
		/// Shows the criterion: its field, its operation when this form offers it (otherwise the
		/// default one) and its value.
		/// </summary>
		[DefaultValue(null)]
		public virtual Criterion Criteria
		{
			get { return criteria; }
			set
			{
				criteria = value;
				if (criteria == null)
				{
					txtFieldName.Text = "";
					return;
				}
				TaskStep s = step ?? criteria.Step;
				if (criteria.Type == CriteriaType.Combo)
					txtFieldName.Text = string.Format("Set of {0} criteria", criteria.SubsCount);
				else
					txtFieldName.Text = criteria.FieldName(s != null && s.Task != null ? s.Task.FieldNameToUse : FieldNameOption.System);
				int index = cmbOperation.Items.IndexOf(Operations.Name(criteria.Operation));
				cmbOperation.SelectedIndex = index < 0 ? 0 : index;
				Value = criteria.Value;
			}
		}

		/// <summary>
		/// The criterion's values; a derived form shows them in its own boxes and stores what the
		/// user enters through the setter.
		/// </summary>
		public virtual string[] Value
		{
			get { return criteria != null && criteria.Value != null ? criteria.Value : new string[0]; }
			protected set
			{
				if (criteria != null)
				{
					criteria.Value = value;
					PendChange();
				}
			}
		}

		/// <summary>
		/// Returns true when the input makes a criterion that can be added or updated.
		/// </summary>
		public virtual bool CriteriaCheck()
		{
			return criteria != null;
		}

		public bool PendingChange
		{
			get { return pendingChange; }
		}

		/// <summary>
		/// Forgets that the input was changed, so nobody is asked to add or update it.
		/// </summary>
		public void DiscardChange()
		{
			pendingChange = false;
		}

		protected void PendChange()
		{
			pendingChange = true;
		}

		public bool IsOperationAvailable(Operations.Code operation)
		{
			return Array.IndexOf(Criterion.AvailableOperations(CriterionType), operation) >= 0;
		}

		public Operations.Code DefaultOperation
		{
			get { return Criterion.AvailableOperations(CriterionType)[0]; }
		}

		private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (criteria != null && cmbOperation.SelectedItem != null)
			{
				criteria.Operation = Operations.Get(cmbOperation.SelectedItem);
				PendChange();
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblField = new System.Windows.Forms.Label();
			this.txtFieldName = new System.Windows.Forms.TextBox();
			this.lblOperation = new System.Windows.Forms.Label();
			this.cmbOperation = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// lblField
			// 
			this.lblField.AutoSize = true;
			this.lblField.Location = new System.Drawing.Point(6, 9);
			this.lblField.Name = "lblField";
			this.lblField.Size = new System.Drawing.Size(29, 13);
			this.lblField.TabIndex = 0;
			this.lblField.Text = "Field";
			// 
			// txtFieldName
			// 
			this.txtFieldName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtFieldName.Location = new System.Drawing.Point(59, 6);
			this.txtFieldName.Name = "txtFieldName";
			this.txtFieldName.ReadOnly = true;
			this.txtFieldName.Size = new System.Drawing.Size(269, 20);
			this.txtFieldName.TabIndex = 1;
			this.txtFieldName.TabStop = false;
			// 
			// lblOperation
			// 
			this.lblOperation.AutoSize = true;
			this.lblOperation.Location = new System.Drawing.Point(6, 35);
			this.lblOperation.Name = "lblOperation";
			this.lblOperation.Size = new System.Drawing.Size(29, 13);
			this.lblOperation.TabIndex = 2;
			this.lblOperation.Text = "Is";
			// 
			// cmbOperation
			// 
			this.cmbOperation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbOperation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOperation.FormattingEnabled = true;
			this.cmbOperation.Location = new System.Drawing.Point(59, 32);
			this.cmbOperation.Name = "cmbOperation";
			this.cmbOperation.Size = new System.Drawing.Size(269, 21);
			this.cmbOperation.TabIndex = 3;
			this.cmbOperation.SelectedIndexChanged += new System.EventHandler(this.cmbOperation_SelectedIndexChanged);
			// 
			// SearchCriteriaControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cmbOperation);
			this.Controls.Add(this.lblOperation);
			this.Controls.Add(this.txtFieldName);
			this.Controls.Add(this.lblField);
			this.Name = "SearchCriteriaControl";
			this.Size = new System.Drawing.Size(334, 262);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
