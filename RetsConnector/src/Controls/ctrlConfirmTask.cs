/*
 * Shows a read-only text summary of the wizard's task and decides whether the task is saved. Each
 * assignment to Task rebuilds the summary from the task's searches, media selections, log,
 * notification, schedule and download settings. BeforeNext runs the task's final check and asks
 * the user to confirm when it finds problems. It then saves the task and only after that lets the
 * base class advance, so a refusal or a failed save keeps the wizard on this page.
 */
using System;
using System.Text;
using System.Windows.Forms;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Last page of the New Task wizard: a summary of the task as set up, with the query each
    /// search sends. Done saves the task into the task folder, after the user has seen any
    /// problems the task's final check finds.
    /// </summary>
    public class ctrlConfirmTask : ctrlWizardControlBase
    {
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TextBox txtSummary;

        public ctrlConfirmTask()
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
                // The summary is rebuilt on every assignment, so it shows the task as the earlier
                // pages left it; a null task leaves the box empty.
                txtSummary.Text = task == null ? "" : Summary(task);
            }
        }

        public override bool BeforeNext()
        {
            // Without a task there is nothing to check or save, so the wizard stays here.
            if (task == null)
                return false;
            ProblemStringBuilder problems = task.FinalCheck(new ProblemStringBuilder());
            // Severity None means the check found nothing and no question is asked; any other
            // level shows the problems with the task name and needs Yes to go on.
            if (problems.Severity != ProblemStringBuilder.SeverityLevel.None
                && MessageBox.Show(string.Format("{0}\r\n\r\nDo you want to save the task '{1}' anyway?", problems, task.Name),
                    "Task setup", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return false;
            }
            // A failed save is reported through ExceptionHandler and returns false, so
            // base.BeforeNext runs only after Save has returned.
            try
            {
                task.Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ExceptionHandler.ExceptionInfo(ex), "Unable to save task");
                return false;
            }
            return base.BeforeNext();
        }

        private static string Summary(Task task)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Task: {0}\r\n", task.Name);
            sb.AppendFormat("Server: {0} ({1}), user {2}\r\n", task.ServerName, task.LoginUrl, task.UserName);
            foreach (TaskStep step in task)
            {
                sb.AppendFormat("\r\nSearch {0}: {1} {2}\r\n", step.Name, step.MetadataResourceName, step.MetadataClassName);
                // Queries are always written with system field names, whichever name option the
                // task uses for its field lists below.
                sb.AppendFormat("  Query: {0}\r\n", step.QueriesString(null, FieldNameOption.System));
                if (!step.LoadData)
                    sb.Append("  Data: not downloaded\r\n");
                else
                {
                    sb.AppendFormat("  Fields: {0}\r\n", step.LoadAllFields ? "all" : TaskStep.MakeString(step.Fields, task.FieldNameToUse));
                    sb.AppendFormat("  Data file: {0} ({1})\r\n", step.DataFileName, step.OutFormat);
                }
                foreach (MediaSelection media in step.Media)
                {
                    // Media selections with an empty MediaIndexes are left out of the summary.
                    if (media.MediaIndexes.Length > 0)
                        sb.AppendFormat("  Media: {0} {1} to {2}\r\n", media.MetadataObjectName, media.MediaIndexes,
                            media.Storage == MediaSelection.StorageType.File ? media.LocationsFilename : media.MediaFileNamesForGui(task.FieldNameToUse));
                }
            }
            sb.AppendFormat("\r\nLog file: {0}\r\n", task.UseLogFile ? task.LogFileName : "none");
            // Any one of the four e-mail flags turns this line on; the program-launch line below
            // works the same way.
            if (task.UseEmailSuccess || task.UseEmailFailure || task.UseEmailMetadata || task.UseEmailMetadataSuccess)
                sb.Append("E-mail notification: on\r\n");
            if (task.UseLaunchOnSuccess || task.UseLaunchOnFailure || task.UseLaunchOnMetadata || task.UseLaunchMetadataSuccess)
                sb.Append("Program launch: on\r\n");
            // Only the first schedule entry is listed, and only for an enabled task; a disabled
            // task with entries reads "no".
            if (task.Enabled && task.Schedule.Count > 0)
                sb.AppendFormat("Scheduled: {0} from {1:g}\r\n", task.Schedule[0].Frequency, task.Schedule[0].Time);
            else
                sb.Append("Scheduled: no\r\n");
            sb.AppendFormat("Download: {0}\r\n", !task.Incremental ? "all records" : "records modified since the last run");
            return sb.ToString();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblInfo = new System.Windows.Forms.Label();
            this.txtSummary = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.Location = new System.Drawing.Point(8, 6);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(314, 30);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "The task is set up as follows. Done saves it; Back lets you change it.";
            // 
            // txtSummary
            // 
            this.txtSummary.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSummary.Location = new System.Drawing.Point(8, 39);
            this.txtSummary.Multiline = true;
            this.txtSummary.Name = "txtSummary";
            this.txtSummary.ReadOnly = true;
            this.txtSummary.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSummary.Size = new System.Drawing.Size(314, 216);
            this.txtSummary.TabIndex = 1;
            this.txtSummary.WordWrap = false;
            // 
            // ctrlConfirmTask
            // 
            this.Controls.Add(this.txtSummary);
            this.Controls.Add(this.lblInfo);
            this.Name = "ctrlConfirmTask";
            this.Size = new System.Drawing.Size(330, 261);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
