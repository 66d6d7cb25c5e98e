/*
 * Brings a task in from a chosen file or, given a task name, copies that task. OK requires a
 * source and a name that is not empty and has no character invalid in a file name. It also
 * requires that Task.FilePath for the name not exist already. The task is then loaded with
 * Task.LoadFrom, renamed and saved, and any failure is shown while the dialog stays open.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Brings a task file into the task folder under a name of the user's choice. Given a task
	/// name, it copies that task of the task folder instead.
	/// </summary>
	public class DialogImportTask : Form
	{
		private Label lblSource;
		private TextBox txtSource;
		private Button btnBrowse;
		private Label lblName;
		private TextBox txtName;
		private Button btnOK;
		private Button btnCancel;

		public DialogImportTask(Form owner) : this(owner, null)
		{
		}

		public DialogImportTask(Form owner, string name)
		{
			InitializeComponent();
			Owner = owner;
			if (name != null)
			{
				// Copy: the source is the named task, and the copy needs a name of its own.
				Text = "Copy Task";
				txtSource.Text = Task.FilePath(name);
				txtSource.ReadOnly = true;
				btnBrowse.Enabled = false;
				// Example: copying Daily proposes Copy of Daily, which OK refuses if a task of
				// that name exists.
				txtName.Text = "Copy of " + name;
			}
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Task files|*.fir|All files|*";
				dlg.FileName = txtSource.Text;
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				txtSource.Text = dlg.FileName;
				// Only an empty name box is filled, so a name typed earlier is kept.
				if (txtName.Text.Trim().Length == 0)
					txtName.Text = Path.GetFileNameWithoutExtension(dlg.FileName);
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			string name = txtName.Text.Trim();
			// Example: a name holding a character that Path.GetInvalidFileNameChars lists, such as
			// a colon on Windows, is refused.
			if (txtSource.Text.Trim().Length == 0 || name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				MessageBox.Show(this, "Please choose the task file and give the task a name that can be a file name.", Text,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Checked before loading, so an existing task is never replaced.
			if (File.Exists(Task.FilePath(name)))
			{
				MessageBox.Show(this, "Task " + name + " already exists. Please choose another name.", Text,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			try
			{
				// The task is loaded and given the new name before Save, instead of being copied
				// as a file as the export does.
				Task task = Task.LoadFrom(txtSource.Text.Trim());
				task.Name = name;
				task.Save();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to bring in the task:\r\n" + ex.Message, Text,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Closing with OK happens only after the save succeeded.
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblSource = new System.Windows.Forms.Label();
			this.txtSource = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblSource
			// 
			this.lblSource.AutoSize = true;
			this.lblSource.Location = new System.Drawing.Point(12, 9);
			this.lblSource.Name = "lblSource";
			this.lblSource.TabIndex = 0;
			this.lblSource.Text = "Task file:";
			// 
			// txtSource
			// 
			this.txtSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtSource.Location = new System.Drawing.Point(12, 27);
			this.txtSource.Name = "txtSource";
			this.txtSource.Size = new System.Drawing.Size(295, 20);
			this.txtSource.TabIndex = 1;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Location = new System.Drawing.Point(313, 25);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Location = new System.Drawing.Point(12, 58);
			this.lblName.Name = "lblName";
			this.lblName.TabIndex = 3;
			this.lblName.Text = "Task name:";
			// 
			// txtName
			// 
			this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtName.Location = new System.Drawing.Point(12, 76);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(376, 20);
			this.txtName.TabIndex = 4;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(232, 112);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(313, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// DialogImportTask
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 147);
			this.Controls.Add(this.lblSource);
			this.Controls.Add(this.txtSource);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogImportTask";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import Task";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
