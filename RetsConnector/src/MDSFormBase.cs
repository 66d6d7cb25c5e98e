using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Base of the dialogs that put one kind of metadata problem of a search to the user
    /// (InteractiveMetadataProblemSolver): OK keeps the search with the corrections made in the
    /// dialog, "Remove Search" drops the search (No), Cancel stops applying the metadata.
    /// A derived dialog checks its corrections before it calls btnOK_Click.
    /// </summary>
    public class MDSFormBase : Form
    {
        private TaskStep step;

        protected Label lblInfo;
        protected Button btnOK;
        protected Button btnRemove;
        protected Button btnCancel;
        protected HelpProvider helper;

        public MDSFormBase()
        {
            InitializeComponent();
            helper.HelpNamespace = Program.HelpFileLocation;
        }

        [DefaultValue(null)]
        public virtual TaskStep Step
        {
            get { return step; }
            set { step = value; }
        }

        /// <summary>
        /// The explanation shown at the top of the dialog.
        /// </summary>
        public string Info
        {
            get { return lblInfo.Text; }
            set { lblInfo.Text = value; }
        }

        protected void btnOK_Click()
        {
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.btnOK = new Button();
            this.btnRemove = new Button();
            this.btnCancel = new Button();
            this.helper = new HelpProvider();
            this.SuspendLayout();
            // The size comes first, so the anchored controls keep their places when the dialogs
            // grow.
            this.ClientSize = new Size(571, 390);
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(546, 60);
            this.lblInfo.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new Point(402, 357);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnRemove.DialogResult = DialogResult.No;
            this.btnRemove.Location = new Point(12, 357);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(100, 23);
            this.btnRemove.TabIndex = 12;
            this.btnRemove.Text = "Remove Search";
            this.btnRemove.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(483, 357);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // MDSFormBase
            // 
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblInfo);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MDSFormBase";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Metadata changed";
            this.ResumeLayout(false);
        }
    }
}
