/*
 * A user control that pairs a text box with a browse button for choosing a file path. Clicking the
 * button opens a file dialog seeded from the current text, and an OK result is written back
 * through FileName. Typed text (on validation) and FileName assignments are both turned into an
 * absolute path with Path.GetFullPath, and both raise the control's own Validated event, so
 * listeners see a change from either source.
 */
namespace CYLATRA.Utils
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    public class FileSelector : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// May be null; ShowDialog then builds a temporary SaveFileDialog, InitialDirectory reads
        /// as an empty string, and writes to InitialDirectory are ignored.
        /// </summary>
        private System.Windows.Forms.FileDialog fileDialog;
        public System.Windows.Forms.Button button;
        public System.Windows.Forms.TextBox textbox;
        private System.ComponentModel.IContainer components;

        public FileSelector()
        {
            this.InitializeComponent();
        }

        private void button_Click(object sender, System.EventArgs e)
        {
            this.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CYLATRA.Utils.FileSelector));
            this.button = new System.Windows.Forms.Button();
            this.textbox = new System.Windows.Forms.TextBox();
            base.SuspendLayout();
            this.button.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right;
            this.button.Image = (System.Drawing.Image) resources.GetObject("button.Image");
            this.button.Location = new System.Drawing.Point(0xa2, 0);
            this.button.Name = "button";
            this.button.Size = new System.Drawing.Size(0x15, 20);
            this.button.TabIndex = 0;
            this.button.Text = "...";
            this.button.UseVisualStyleBackColor = true;
            this.button.Click += new System.EventHandler(this.button_Click);
            this.textbox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            this.textbox.Location = new System.Drawing.Point(0, 0);
            this.textbox.Name = "textbox";
            this.textbox.Size = new System.Drawing.Size(0xa3, 20);
            this.textbox.TabIndex = 1;
            this.textbox.Validated += new System.EventHandler(this.textbox_Validated);
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.Controls.Add(this.textbox);
            base.Controls.Add(this.button);
            base.Name = "FileSelector";
            base.Size = new System.Drawing.Size(0xb7, 20);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void textbox_Validated(object sender, System.EventArgs e)
        {
            // Empty text is left as is and raises no Validated event.
            if (this.textbox.Text.Length > 0)
            {
                try
                {
                    // If GetFullPath throws, for instance on a malformed path, the message is
                    // shown, focus returns to the text box, and Validated is not raised.
                    this.textbox.Text = Path.GetFullPath(this.textbox.Text);
                    this.OnValidated(e);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.textbox.Focus();
                }
            }
        }

        public System.Windows.Forms.FileDialog FileDialog
        {
            get { return this.fileDialog; }
            set { this.fileDialog = value; }
        }

        public string FileName
        {
            get { return this.textbox.Text; }
            set
            {
                // Only a real change acts, so assigning the current value raises no event; null or
                // empty clears the text instead of resolving it.
                if (this.textbox.Text != value)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.textbox.Text = "";
                    }
                    else {
                        this.textbox.Text = Path.GetFullPath(value);
                    }
                    this.OnValidated(new EventArgs());
                }
            }
        }

        public string InitialDirectory {
            get
            {
                return (this.fileDialog != null) ? this.fileDialog.InitialDirectory : "";
            }
            set
            {
                if (this.fileDialog != null)
                {
                    this.fileDialog.InitialDirectory = value;
                }
            }
        }

        public DialogResult ShowDialog()
        {
            return this.ShowDialog(this.fileDialog, this.textbox.Text);
        }

        public DialogResult ShowDialog(FileDialog fd)
        {
            return this.ShowDialog(fd, this.textbox.Text);
        }

        public DialogResult ShowDialog(string fileName)
        {
            return this.ShowDialog(this.fileDialog, fileName);
        }

        public DialogResult ShowDialog(FileDialog fd, string fileName)
        {
            if (fd == null)
            {
                // The fallback dialog turns off existence checks, so any name can be chosen,
                // including a new file.
                fd = new SaveFileDialog {
                    CheckPathExists = false,
                    CheckFileExists = false,
                    AddExtension = true
                };
            }
            if (!string.IsNullOrEmpty(fileName))
            {
                // The dialog opens in the folder of the given name.
                fd.InitialDirectory = Path.GetDirectoryName(fileName);
                fd.FileName = fileName;
            }
            DialogResult ok = DialogResult.Retry;
            // Retry starts the loop. If showing the dialog throws InvalidOperationException while
            // a name is preset, the name is cleared and the dialog is shown again. With no name
            // set, the exception is rethrown.
            while (ok == DialogResult.Retry)
            {
                try
                {
                    ok = fd.ShowDialog();
                }
                catch (InvalidOperationException)
                {
                    if (fd.FileName.Length == 0)
                    {
                        throw;
                    }
                    fd.FileName = "";
                }
            }
            // The chosen name goes through the FileName setter, which normalizes it and raises
            // Validated.
            if ((ok == DialogResult.OK) && (this.textbox.Text != fd.FileName))
            {
                this.FileName = fd.FileName;
            }
            return ok;
        }

    }
}
