using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Resources;

namespace CYLATRA.Utils
{
	/// <summary>
	/// User control combining a text box and a button that selects a file name
	/// through a FileDialog.
	/// </summary>
	public class FileSelector : UserControl
	{
		private FileDialog		fileDialog;
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.Button button;
		public  System.Windows.Forms.TextBox textbox;

		/// <summary>
		/// Initializes a new user control with no associated FileDialog
		/// </summary>
		public FileSelector()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Associated the FileDialog the control will use to 
		/// select the file name
		/// </summary>
		public FileDialog FileDialog {
			get {
				return (fileDialog);
			}
			set {
				fileDialog = value;
			}
		}

		/// <summary>
		/// Retrieves the file name selected by the user
		/// </summary>
		public string FileName {
			get {
				return (textbox.Text);
			}
			set {
				// Assigning the current text again does nothing and raises no Validated event. A
				// non-empty value is stored as a full path, so Path.GetFullPath can throw here for
				// an invalid path.
				if (textbox.Text != value) {
					if (string.IsNullOrEmpty (value))
						textbox.Text = "";
					else
						textbox.Text = Path.GetFullPath (value);
					// Raises Validated so listeners see names set from code as well as names typed
					// and validated in the text box.
					OnValidated (new EventArgs());
				}
			}
		}

		/// <summary>
		/// Retrieves the initial directory from the FileDialog
		/// </summary>
		public string InitialDirectory {
			get {
				if (fileDialog != null)
					return (fileDialog.InitialDirectory);
				else
					return ("");
			}
			set {
				if (fileDialog != null)
					fileDialog.InitialDirectory = value;
			}
		}
		/// <summary>
		/// Displays the associated FileDialog in 'Save' mode
		/// </summary>
		/// <returns>Dialog result Ok is file name was provided</returns>
		public DialogResult ShowDialog() {
			return (ShowDialog (fileDialog, textbox.Text));
		}

		/// <summary>
		/// Displays the specified FileDialog in 'Save' mode
		/// </summary>
		/// <param name="fd">FileDialog to use for dialog window</param>
		/// <returns>Dialog result Ok is file name was provided</returns>
		public DialogResult ShowDialog(FileDialog fd) {
			return (ShowDialog (fd, textbox.Text));
		}

		/// <summary>
		/// Displays the associated FileDialog, setting it to the specified file
		/// </summary>
		/// <param name="fileName">File name to initialize the dialog with</param>
		/// <returns>Dialog result Ok is file name was provided</returns>
		public DialogResult ShowDialog (string fileName) {
			return (ShowDialog (fileDialog, fileName));
		}

		/// <summary>
		/// Displays a fileopen dialog window to allow the user
		/// to select a file to save and return it
		/// </summary>
		/// <param name="fd">FileDialog to use for dialog window</param>
		/// <param name="fileName">File name to initialize the dialog with</param>
		public DialogResult ShowDialog(FileDialog fd, string fileName) {
			// With no dialog given or associated, a SaveFileDialog is created for this call only.
			// It does not require the file or its directory to exist.
			if (fd == null) {
				fd = new SaveFileDialog();
				fd.CheckPathExists = false;
				fd.CheckFileExists = false;
				fd.AddExtension = true;
			}

			if (!string.IsNullOrEmpty(fileName)) {
				fd.InitialDirectory = Path.GetDirectoryName (fileName);
				fd.FileName = fileName;
			}

			DialogResult result = DialogResult.Retry;

			// If showing fails with InvalidOperationException while a name is preset, the name is
			// cleared and the dialog is shown again. If the name is already empty, the exception
			// propagates, so the retry happens once per failure.
			while (result == DialogResult.Retry) try {
				result = fd.ShowDialog();
			} catch (InvalidOperationException) {
				if (fd.FileName.Length == 0)
						throw;
				fd.FileName = "";
			}
			//
			// To cause the textbox to updated if someone changed it
			//
			if (result == DialogResult.OK && textbox.Text != fd.FileName)
				FileName = fd.FileName;
			return (result);
		}

		private void button_Click(object sender, EventArgs e) {
			ShowDialog();
		}

		private void textbox_Validated(object sender, EventArgs e) {
			// Empty text is left as is and raises no Validated event from here. Errors that
			// ExceptionHandler accepts are shown, and focus goes back to the text box; any other
			// error propagates.
			if (textbox.Text.Length > 0) try {
				textbox.Text = Path.GetFullPath (textbox.Text);
				OnValidated (e);
			} catch (Exception xcptn) {
				if (!ExceptionHandler.HandleException (xcptn))
					throw;
				MessageBox.Show (xcptn.Message);
				textbox.Focus();
			}
		}





		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileSelector));
			this.button = new System.Windows.Forms.Button();
			this.textbox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// button
			// 
			this.button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.button.Image = ((System.Drawing.Image)(resources.GetObject("button.Image")));
			this.button.Location = new System.Drawing.Point(162, 0);
			this.button.Name = "button";
			this.button.Size = new System.Drawing.Size(21, 20);
			this.button.TabIndex = 0;
			this.button.Text = "...";
			this.button.UseVisualStyleBackColor = true;
			this.button.Click += new System.EventHandler(this.button_Click);
			// 
			// textbox
			// 
			this.textbox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textbox.Location = new System.Drawing.Point(0, 0);
			this.textbox.Name = "textbox";
			this.textbox.Size = new System.Drawing.Size(163, 20);
			this.textbox.TabIndex = 1;
			this.textbox.Validated += new System.EventHandler(this.textbox_Validated);
			// 
			// FileSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textbox);
			this.Controls.Add(this.button);
			this.Name = "FileSelector";
			this.Size = new System.Drawing.Size(183, 20);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
