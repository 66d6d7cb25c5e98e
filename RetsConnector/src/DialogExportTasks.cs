/*
 * Lists the base names of the *.fir files in Task.WorkingFolder and copies the checked ones,
 * through Task.FilePath, into a folder the user picks, creating that folder if needed. Export asks
 * before replacing a file of the same name and counts only the copies made. It reports the count
 * and closes with OK. Any exception stops the loop and leaves the dialog open.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Copies the chosen task files of the task folder into another folder, from which
	/// DialogImportTask can bring them in again.
	/// </summary>
	public class DialogExportTasks : Form
	{
		private Label lblTasks;
		private CheckedListBox lstTasks;
		private Label lblFolder;
		private TextBox txtFolder;
		private Button btnBrowse;
		private Button btnExport;
		private Button btnCancel;

		public DialogExportTasks()
		{
			InitializeComponent();
			foreach (string file in Directory.GetFiles(Task.WorkingFolder, "*.fir"))
			{
				lstTasks.Items.Add(Path.GetFileNameWithoutExtension(file));
			}
			// Set after the items are added, which sorts them by name.
			lstTasks.Sorted = true;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.SelectedPath = txtFolder.Text;
				if (dlg.ShowDialog(this) == DialogResult.OK) txtFolder.Text = dlg.SelectedPath;
			}
		}

		private void btnExport_Click(object sender, EventArgs e)
		{
			string folder = txtFolder.Text.Trim();
			// A blank folder after trimming, or no checked task, shows a warning and copies
			// nothing.
			if (lstTasks.CheckedItems.Count == 0 || folder.Length == 0)
			{
				MessageBox.Show(this, "Please check the tasks to export and choose the folder to export them to.", "Export Tasks",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			int exported = 0;
			try
			{
				Directory.CreateDirectory(folder);
				foreach (string name in lstTasks.CheckedItems)
				{
					string target = Path.Combine(folder, name + ".fir");
					// Declining skips only this task, which is not counted.
					if (File.Exists(target) && MessageBox.Show(this, "The folder already holds task " + name + ". Do you want to replace it?",
						"Export Tasks", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
						continue;
					// Overwrite is allowed because the file is absent or the user agreed.
					File.Copy(Task.FilePath(name), target, true);
					exported++;
				}
			}
			catch (Exception ex)
			{
				// Copies made before the failure stay in the folder, and no count is shown.
				MessageBox.Show(this, "Unable to export the tasks:\r\n" + ex.Message, "Export Tasks",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			MessageBox.Show(this, exported + " task(s) exported to " + folder, "Export Tasks",
				MessageBoxButtons.OK, MessageBoxIcon.Information);
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblTasks = new System.Windows.Forms.Label();
			this.lstTasks = new System.Windows.Forms.CheckedListBox();
			this.lblFolder = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnExport = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTasks
			// 
			this.lblTasks.AutoSize = true;
			this.lblTasks.Location = new System.Drawing.Point(12, 9);
			this.lblTasks.Name = "lblTasks";
			this.lblTasks.TabIndex = 0;
			this.lblTasks.Text = "Tasks to export:";
			// 
			// lstTasks
			// 
			this.lstTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lstTasks.CheckOnClick = true;
			this.lstTasks.Location = new System.Drawing.Point(12, 27);
			this.lstTasks.Name = "lstTasks";
			this.lstTasks.Size = new System.Drawing.Size(376, 184);
			this.lstTasks.TabIndex = 1;
			// 
			// lblFolder
			// 
			this.lblFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblFolder.AutoSize = true;
			this.lblFolder.Location = new System.Drawing.Point(12, 222);
			this.lblFolder.Name = "lblFolder";
			this.lblFolder.TabIndex = 2;
			this.lblFolder.Text = "Export to folder:";
			// 
			// txtFolder
			// 
			this.txtFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtFolder.Location = new System.Drawing.Point(12, 240);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(295, 20);
			this.txtFolder.TabIndex = 3;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Location = new System.Drawing.Point(313, 238);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 4;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnExport
			// 
			this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExport.Location = new System.Drawing.Point(232, 274);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(75, 23);
			this.btnExport.TabIndex = 5;
			this.btnExport.Text = "Export";
			this.btnExport.UseVisualStyleBackColor = true;
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(313, 274);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// DialogExportTasks
			// 
			this.AcceptButton = this.btnExport;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 309);
			this.Controls.Add(this.lblTasks);
			this.Controls.Add(this.lstTasks);
			this.Controls.Add(this.lblFolder);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "DialogExportTasks";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export Tasks";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
