/*
 * A dialog that shows the current application user's contact details in a multiline box and, on
 * OK, writes the edited text into AppUser.Current.UserInfo.Code. If the details are then not
 * acceptable, the previous text is put back and the dialog stays open. Cancel closes it without
 * writing anything.
 */
using System;
using System.Windows.Forms;
using Zendavan.Rets.UserAuth;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Edits the user's contact details kept with the application user (AppUser.UserInfo). OK
	/// closes the form only once the details are acceptable.
	/// </summary>
	public class UserInfoForm : Form
	{
		private Label lblInfo;
		private TextBox txtDetails;
		private Button btnOK;
		private Button btnCancel;

		public UserInfoForm()
		{
			InitializeComponent();
			txtDetails.Text = AppUser.Current.UserInfo.Code;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			UserInfo info = AppUser.Current.UserInfo;
			string previous = info.Code;
			// The new text is stored before the check because IsAcceptable is read from the stored
			// details, not from the box.
			info.Code = txtDetails.Text;
			if (!info.IsAcceptable)
			{
				// Details that are not acceptable are not kept in place of the previous ones.
				info.Code = previous;
				MessageBox.Show(this, "Please enter your contact details.", "Personal Info",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtDetails.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.txtDetails = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(12, 9);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(396, 30);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "Your contact details (name, company, e-mail, phone):";
			// 
			// txtDetails
			// 
			this.txtDetails.AcceptsReturn = true;
			this.txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtDetails.Location = new System.Drawing.Point(12, 42);
			this.txtDetails.Multiline = true;
			this.txtDetails.Name = "txtDetails";
			this.txtDetails.Size = new System.Drawing.Size(396, 110);
			this.txtDetails.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(252, 162);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(333, 162);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// UserInfoForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(420, 197);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.txtDetails);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserInfoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "RETS Connector - Personal Info";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
