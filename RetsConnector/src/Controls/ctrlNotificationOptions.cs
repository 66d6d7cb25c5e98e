/*
 * A user control that copies a task's eight notification switches and eight matching texts into
 * paired check boxes and text boxes, and writes every edit straight back to the task. The Task
 * setter loads the controls under the showing flag, then EnableBoxes enables each text box to
 * match its check box. InitializeRow builds each pair and wires both controls to Changed. Changed
 * runs for every tick or keystroke: it refreshes the enabling and then, unless loading is in
 * progress or there is no task, copies all sixteen control values back to the task.
 */
using System;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Wizard page and Notification tab: after each run the task can e-mail its log and start a
    /// program, separately for a successful run, a failed run, a run failed on changed metadata
    /// and a successful run on changed metadata. The mail server and the mail texts are set for
    /// all tasks in EmailSettings.xml (Tools > Settings > E-mail Configuration).
    /// </summary>
    public class ctrlNotificationOptions : ctrlWizardControlBase
    {
        private System.Windows.Forms.GroupBox grpEmail;
        private System.Windows.Forms.CheckBox chkEmailSuccess;
        private System.Windows.Forms.TextBox txtEmailSuccess;
        private System.Windows.Forms.CheckBox chkEmailFailure;
        private System.Windows.Forms.TextBox txtEmailFailure;
        private System.Windows.Forms.CheckBox chkEmailMetadata;
        private System.Windows.Forms.TextBox txtEmailMetadata;
        private System.Windows.Forms.CheckBox chkEmailMetadataSuccess;
        private System.Windows.Forms.TextBox txtEmailMetadataSuccess;
        private System.Windows.Forms.GroupBox grpLaunch;
        private System.Windows.Forms.CheckBox chkLaunchOnSuccess;
        private System.Windows.Forms.TextBox txtLaunchOnSuccess;
        private System.Windows.Forms.CheckBox chkLaunchOnFailure;
        private System.Windows.Forms.TextBox txtLaunchOnFailure;
        private System.Windows.Forms.CheckBox chkLaunchOnMetadata;
        private System.Windows.Forms.TextBox txtLaunchOnMetadata;
        private System.Windows.Forms.CheckBox chkLaunchMetadataSuccess;
        private System.Windows.Forms.TextBox txtLaunchMetadataSuccess;
        private System.Windows.Forms.Label lblNote;
        /// <summary>
        /// True only while the Task setter fills the controls. Each assignment there raises
        /// CheckedChanged or TextChanged, and without this flag Changed would write stale control
        /// values back. For example, ticking chkEmailSuccess first would copy txtEmailSuccess's old
        /// text over task.EmailSuccess before the next line reads it.
        /// </summary>
        private bool showing;

        public ctrlNotificationOptions()
        {
            InitializeComponent();
        }

        public override Task Task
        {
            get
            {
                return base.Task;
            }
            set
            {
                base.Task = value;
                // With a null task the controls keep what they showed before, and only the
                // enabling below is refreshed.
                if (task != null)
                {
                    showing = true;
                    chkEmailSuccess.Checked = task.UseEmailSuccess;
                    txtEmailSuccess.Text = task.EmailSuccess;
                    chkEmailFailure.Checked = task.UseEmailFailure;
                    txtEmailFailure.Text = task.EmailFailure;
                    chkEmailMetadata.Checked = task.UseEmailMetadata;
                    txtEmailMetadata.Text = task.EmailMetadata;
                    chkEmailMetadataSuccess.Checked = task.UseEmailMetadataSuccess;
                    txtEmailMetadataSuccess.Text = task.EmailMetadataSuccess;
                    chkLaunchOnSuccess.Checked = task.UseLaunchOnSuccess;
                    txtLaunchOnSuccess.Text = task.LaunchOnSuccess;
                    chkLaunchOnFailure.Checked = task.UseLaunchOnFailure;
                    txtLaunchOnFailure.Text = task.LaunchOnFailure;
                    chkLaunchOnMetadata.Checked = task.UseLaunchOnMetadata;
                    txtLaunchOnMetadata.Text = task.LaunchOnMetadata;
                    chkLaunchMetadataSuccess.Checked = task.UseLaunchMetadataSuccess;
                    txtLaunchMetadataSuccess.Text = task.LaunchMetadataSuccess;
                    // Cleared only after all sixteen values are in place, so Changed writes
                    // nothing until the controls match the task.
                    showing = false;
                }
                // Still needed after loading, because CheckedChanged is not raised when a box
                // already had the loaded value, and the null-task path raises no events at all.
                EnableBoxes();
            }
        }

        /// <summary>
        /// A text box is editable while its check box is ticked.
        /// </summary>
        private void EnableBoxes()
        {
            // A disabled text box keeps its text, and Changed still copies that text to the task,
            // so unticking a row does not clear its address or command line.
            txtEmailSuccess.Enabled = chkEmailSuccess.Checked;
            txtEmailFailure.Enabled = chkEmailFailure.Checked;
            txtEmailMetadata.Enabled = chkEmailMetadata.Checked;
            txtEmailMetadataSuccess.Enabled = chkEmailMetadataSuccess.Checked;
            txtLaunchOnSuccess.Enabled = chkLaunchOnSuccess.Checked;
            txtLaunchOnFailure.Enabled = chkLaunchOnFailure.Checked;
            txtLaunchOnMetadata.Enabled = chkLaunchOnMetadata.Checked;
            txtLaunchMetadataSuccess.Enabled = chkLaunchMetadataSuccess.Checked;
        }

        /// <summary>
        /// Every change goes to the task at once; the task marks itself changed only for values
        /// that differ.
        /// </summary>
        private void Changed(object sender, EventArgs e)
        {
            // Runs before the guard, so the text boxes follow their check boxes even during
            // loading or when no task is set.
            EnableBoxes();
            if (showing || task == null)
                return;
            // One handler serves all sixteen controls, so it rewrites every property whatever
            // control raised the event. Each keystroke in any text box therefore sends all sixteen
            // values to the task.
            task.UseEmailSuccess = chkEmailSuccess.Checked;
            task.EmailSuccess = txtEmailSuccess.Text;
            task.UseEmailFailure = chkEmailFailure.Checked;
            task.EmailFailure = txtEmailFailure.Text;
            task.UseEmailMetadata = chkEmailMetadata.Checked;
            task.EmailMetadata = txtEmailMetadata.Text;
            task.UseEmailMetadataSuccess = chkEmailMetadataSuccess.Checked;
            task.EmailMetadataSuccess = txtEmailMetadataSuccess.Text;
            task.UseLaunchOnSuccess = chkLaunchOnSuccess.Checked;
            task.LaunchOnSuccess = txtLaunchOnSuccess.Text;
            task.UseLaunchOnFailure = chkLaunchOnFailure.Checked;
            task.LaunchOnFailure = txtLaunchOnFailure.Text;
            task.UseLaunchOnMetadata = chkLaunchOnMetadata.Checked;
            task.LaunchOnMetadata = txtLaunchOnMetadata.Text;
            task.UseLaunchMetadataSuccess = chkLaunchMetadataSuccess.Checked;
            task.LaunchMetadataSuccess = txtLaunchMetadataSuccess.Text;
        }

        #region Component Designer generated code
        /// <summary>
        /// Lays out one check box and its text box in a group.
        /// </summary>
        private void InitializeRow(GroupBox group, CheckBox chk, TextBox txt, string name, string text, int top, int tabIndex)
        {
            chk.AutoSize = true;
            // Rows are placed by their top: the callers pass 17, 42, 67 and 92, so rows are 25
            // pixels apart. The check box sits 2 pixels lower than its text box.
            chk.Location = new System.Drawing.Point(8, top + 2);
            // Names are the prefix plus the row name, for example "chkEmailSuccess" and
            // "txtEmailSuccess", matching the field names.
            chk.Name = "chk" + name;
            chk.Size = new System.Drawing.Size(140, 17);
            // Each row takes two tab stops, check box then text box. Callers pass 0, 2, 4 and 6,
            // so the row at top 42 gets 2 and 3.
            chk.TabIndex = tabIndex;
            chk.Text = text;
            chk.UseVisualStyleBackColor = true;
            chk.CheckedChanged += new System.EventHandler(this.Changed);
            // Anchored left and right, so the text box widens with its group, which is anchored
            // the same way.
            txt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            txt.Location = new System.Drawing.Point(150, top);
            txt.Name = "txt" + name;
            txt.Size = new System.Drawing.Size(163, 20);
            txt.TabIndex = tabIndex + 1;
            // Both controls of a row go to the same handler as every other row, so any edit
            // re-syncs the whole task.
            txt.TextChanged += new System.EventHandler(this.Changed);
            group.Controls.Add(chk);
            group.Controls.Add(txt);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpEmail = new System.Windows.Forms.GroupBox();
            this.chkEmailSuccess = new System.Windows.Forms.CheckBox();
            this.txtEmailSuccess = new System.Windows.Forms.TextBox();
            this.chkEmailFailure = new System.Windows.Forms.CheckBox();
            this.txtEmailFailure = new System.Windows.Forms.TextBox();
            this.chkEmailMetadata = new System.Windows.Forms.CheckBox();
            this.txtEmailMetadata = new System.Windows.Forms.TextBox();
            this.chkEmailMetadataSuccess = new System.Windows.Forms.CheckBox();
            this.txtEmailMetadataSuccess = new System.Windows.Forms.TextBox();
            this.grpLaunch = new System.Windows.Forms.GroupBox();
            this.chkLaunchOnSuccess = new System.Windows.Forms.CheckBox();
            this.txtLaunchOnSuccess = new System.Windows.Forms.TextBox();
            this.chkLaunchOnFailure = new System.Windows.Forms.CheckBox();
            this.txtLaunchOnFailure = new System.Windows.Forms.TextBox();
            this.chkLaunchOnMetadata = new System.Windows.Forms.CheckBox();
            this.txtLaunchOnMetadata = new System.Windows.Forms.TextBox();
            this.chkLaunchMetadataSuccess = new System.Windows.Forms.CheckBox();
            this.txtLaunchMetadataSuccess = new System.Windows.Forms.TextBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.grpEmail.SuspendLayout();
            this.grpLaunch.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpEmail
            // 
            this.grpEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpEmail.Location = new System.Drawing.Point(3, 3);
            this.grpEmail.Name = "grpEmail";
            this.grpEmail.Size = new System.Drawing.Size(321, 118);
            this.grpEmail.TabIndex = 0;
            this.grpEmail.TabStop = false;
            this.grpEmail.Text = "E-mail the log to";
            this.InitializeRow(this.grpEmail, this.chkEmailSuccess, this.txtEmailSuccess, "EmailSuccess", "On success", 17, 0);
            this.InitializeRow(this.grpEmail, this.chkEmailFailure, this.txtEmailFailure, "EmailFailure", "On failure", 42, 2);
            this.InitializeRow(this.grpEmail, this.chkEmailMetadata, this.txtEmailMetadata, "EmailMetadata", "On metadata failure", 67, 4);
            this.InitializeRow(this.grpEmail, this.chkEmailMetadataSuccess, this.txtEmailMetadataSuccess, "EmailMetadataSuccess", "On metadata change", 92, 6);
            // 
            // grpLaunch
            // 
            this.grpLaunch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpLaunch.Location = new System.Drawing.Point(3, 124);
            this.grpLaunch.Name = "grpLaunch";
            this.grpLaunch.Size = new System.Drawing.Size(321, 118);
            this.grpLaunch.TabIndex = 1;
            this.grpLaunch.TabStop = false;
            this.grpLaunch.Text = "Run the program (command line)";
            this.InitializeRow(this.grpLaunch, this.chkLaunchOnSuccess, this.txtLaunchOnSuccess, "LaunchOnSuccess", "On success", 17, 0);
            this.InitializeRow(this.grpLaunch, this.chkLaunchOnFailure, this.txtLaunchOnFailure, "LaunchOnFailure", "On failure", 42, 2);
            this.InitializeRow(this.grpLaunch, this.chkLaunchOnMetadata, this.txtLaunchOnMetadata, "LaunchOnMetadata", "On metadata failure", 67, 4);
            this.InitializeRow(this.grpLaunch, this.chkLaunchMetadataSuccess, this.txtLaunchMetadataSuccess, "LaunchMetadataSuccess", "On metadata change", 92, 6);
            // 
            // lblNote
            // 
            this.lblNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNote.Location = new System.Drawing.Point(6, 245);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(315, 22);
            this.lblNote.TabIndex = 2;
            this.lblNote.Text = "Mail server and texts: Tools > Settings > E-mail Configuration";
            // 
            // ctrlNotificationOptions
            // 
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.grpLaunch);
            this.Controls.Add(this.grpEmail);
            this.Name = "ctrlNotificationOptions";
            this.Size = new System.Drawing.Size(327, 269);
            this.grpEmail.ResumeLayout(false);
            this.grpEmail.PerformLayout();
            this.grpLaunch.ResumeLayout(false);
            this.grpLaunch.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
