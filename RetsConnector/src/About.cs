/*
 * Fills a fixed-size dialog with the product version and the current user's machine ID,
 * registration state and privilege names. OK both accepts and cancels it.
 */
using System;
using System.Windows.Forms;
using Zendavan.Rets.UserAuth;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Shows the program's version and this machine's registration.
	/// </summary>
	public class About : Form
	{
		private Label lblProduct;
		private Label lblDetails;
		private Button btnOK;

		public About()
		{
			InitializeComponent();
			AppUser user = AppUser.Current;
			// With no privileges this joins to an empty string, which is shown as "free version".
			string features = string.Join(", ", user.PrivilegeNames);
			lblProduct.Text = "RETS Connector " + Zendavan.Rets.Connector.ProductVersion.InstallerVersion;
			lblDetails.Text = "Machine ID: " + user.MachineId + "\r\n" +
				(user.IsConfigured ? "Registered" : "Not registered") + "\r\n" +
				"Features: " + (features.Length > 0 ? features : "free version");
		}

		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblDetails = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProduct.Location = new System.Drawing.Point(12, 12);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(376, 24);
			this.lblProduct.TabIndex = 0;
			// 
			// lblDetails
			// 
			this.lblDetails.Location = new System.Drawing.Point(12, 45);
			this.lblDetails.Name = "lblDetails";
			this.lblDetails.Size = new System.Drawing.Size(376, 60);
			this.lblDetails.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(313, 112);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// About
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(400, 147);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblDetails);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About RETS Connector";
			this.ResumeLayout(false);
		}
	}
}
