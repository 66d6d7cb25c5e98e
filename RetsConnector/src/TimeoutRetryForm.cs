/*
 * Asks whether a timed-out request is tried again: ShowDialog fills the message and proposes a
 * timeout, and Timeout reads the chosen seconds after Retry closes the dialog with OK.
 */
using System;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Asks whether a request that timed out is tried again, and with which timeout.
	/// </summary>
	public class TimeoutRetryForm : Form
	{
		private Label lblMessage;
		private Label lblTimeout;
		private NumericUpDown numTimeout;
		private Button btnRetry;
		private Button btnCancel;

		public TimeoutRetryForm()
		{
			InitializeComponent();
		}

		/// <summary> The timeout, in seconds, for the next attempt </summary>
		public int Timeout
		{
			get { return (int)numTimeout.Value; }
		}

		/// <summary>
		/// Shows the request that timed out and offers its timeout doubled; OK means retry.
		/// </summary>
		public DialogResult ShowDialog(RequestTimedOutEventArgs e)
		{
			lblMessage.Text = string.Format("The request {0} timed out after {1} seconds ({2} earlier timeouts). Do you want to try it again?",
				e.RequestName, e.Timeout, e.PreviousTimeoutsCount);
			// Doubles the last timeout, kept within the spinner's 1 to 86400 seconds: 30 gives 60,
			// and 50000 gives 86400.
			numTimeout.Value = Math.Min(numTimeout.Maximum, Math.Max(numTimeout.Minimum, 2 * e.Timeout));
			return ShowDialog();
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.numTimeout = new System.Windows.Forms.NumericUpDown();
			this.btnRetry = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numTimeout)).BeginInit();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(12, 9);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(336, 45);
			this.lblMessage.TabIndex = 0;
			// 
			// lblTimeout
			// 
			this.lblTimeout.AutoSize = true;
			this.lblTimeout.Location = new System.Drawing.Point(12, 64);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.TabIndex = 1;
			this.lblTimeout.Text = "Timeout (seconds):";
			// 
			// numTimeout
			// 
			this.numTimeout.Location = new System.Drawing.Point(130, 62);
			this.numTimeout.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
			this.numTimeout.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numTimeout.Name = "numTimeout";
			this.numTimeout.Size = new System.Drawing.Size(80, 20);
			this.numTimeout.TabIndex = 2;
			this.numTimeout.Value = new decimal(new int[] { 60, 0, 0, 0 });
			// 
			// btnRetry
			// 
			this.btnRetry.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnRetry.Location = new System.Drawing.Point(192, 98);
			this.btnRetry.Name = "btnRetry";
			this.btnRetry.Size = new System.Drawing.Size(75, 23);
			this.btnRetry.TabIndex = 3;
			this.btnRetry.Text = "Retry";
			this.btnRetry.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(273, 98);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// TimeoutRetryForm
			// 
			this.AcceptButton = this.btnRetry;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 133);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.lblTimeout);
			this.Controls.Add(this.numTimeout);
			this.Controls.Add(this.btnRetry);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TimeoutRetryForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Request timed out";
			((System.ComponentModel.ISupportInitialize)(this.numTimeout)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
