/*
 * Edits the task's name, server, field-name option and description, and on Next turns them into a
 * Task. Assigning Task reloads the server list and fills the controls while showing is set, so the
 * change handlers ignore those changes. Saved looks for the task's file on disk. For a saved task,
 * name and server are locked, and description and field-name changes go straight into the task.
 * For an unsaved task, BeforeNext checks the name and server, creates or updates the task, and
 * copies the server's login settings. It also starts a background load of the server's metadata,
 * stored in MdGetter, whenever the server changed or no getter exists yet.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// First page of the New Task wizard: the task's name, the server it runs on (one of the
    /// server list), how field names are shown, and a description. Next creates the task and
    /// starts loading the server's metadata for the next page. On the General tab it shows the
    /// task being edited; a saved task keeps its name and server here (Rename and the server
    /// list change those).
    /// </summary>
    public class ctrlNewTask : ctrlWizardControlBase
    {
        /// <summary>
        /// Sets the order of the combo's items; index 0, Long, is the default for a new task.
        /// </summary>
        private static readonly FieldNameOption[] FieldNameOptions = new FieldNameOption[] {
            FieldNameOption.Long, FieldNameOption.Short, FieldNameOption.Standard, FieldNameOption.System, FieldNameOption.Db };

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.ComboBox cmbServer;
        private System.Windows.Forms.Label lblFieldNames;
        private System.Windows.Forms.ComboBox cmbFieldNames;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Label lblNote;
        /// <summary>
        /// True while the Task setter fills the controls, so the change handlers do not write those
        /// values back into the task.
        /// </summary>
        private bool showing;

        public ctrlNewTask()
        {
            InitializeComponent();
            foreach (FieldNameOption fno in FieldNameOptions)
                cmbFieldNames.Items.Add(fno);
            cmbFieldNames.SelectedIndex = 0;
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
                showing = true;
                // Reloaded on every assignment, so servers added since the page was last shown are
                // listed.
                cmbServer.Items.Clear();
                foreach (RetsServerInfo server in RetsServerInfo.List)
                    cmbServer.Items.Add(server);
                if (task == null)
                {
                    txtName.Text = "";
                    txtDescription.Text = "";
                    cmbFieldNames.SelectedIndex = 0;
                    // A sole registered server is preselected for a new task; with several, the
                    // user must choose one.
                    if (cmbServer.Items.Count == 1)
                        cmbServer.SelectedIndex = 0;
                }
                else
                {
                    txtName.Text = task.Name;
                    txtDescription.Text = task.Description ?? "";
                    cmbFieldNames.SelectedItem = task.FieldNameToUse;
                    RetsServerInfo server = RetsServerInfo.List.FindServer(task.ServerName ?? "");
                    if (server != null)
                        cmbServer.SelectedItem = server;
                    else
                    {
                        // A task whose server is not in the list still shows where it logs in.
                        cmbServer.Items.Add(string.IsNullOrEmpty(task.ServerName) ? task.LoginUrl : task.ServerName);
                        // The fallback entry is a string, not a RetsServerInfo. It only displays,
                        // and for an unsaved task BeforeNext would ask for a server.
                        cmbServer.SelectedIndex = cmbServer.Items.Count - 1;
                    }
                }
                // Name and server are chosen while the task is new.
                txtName.ReadOnly = Saved;
                cmbServer.Enabled = !Saved;
                // Counts combo items, so a task with an unlisted server hides the note even when
                // no server is registered.
                lblNote.Visible = cmbServer.Items.Count == 0;
                showing = false;
            }
        }

        public override bool BeforeNext()
        {
            // A saved task took its edits as they were made, so none of the checks or the server
            // setup run again.
            if (Saved)
                return base.BeforeNext();

            string name = txtName.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show("Please enter a name for the task.", "Task name missing");
                txtName.Select();
                return false;
            }
            // The name becomes the task's file name, so characters the file system rejects and
            // both path separators are refused.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny(new char[] { '\\', '/' }) >= 0)
            {
                MessageBox.Show("The task name is a file name and cannot contain any of \\ / : * ? \" < > |", "Task name");
                txtName.Select();
                return false;
            }
            // Only a name that differs from the task already built is checked. Going Back and then
            // Next with the same name does not trip over the task's own file.
            if ((task == null || task.Name != name) && File.Exists(Task.FilePath(name)))
            {
                MessageBox.Show("Task " + name + " already exists. Please enter another name.", "Task name");
                txtName.Select();
                return false;
            }
            RetsServerInfo server = cmbServer.SelectedItem as RetsServerInfo;
            if (server == null)
            {
                MessageBox.Show("Please select the server the task downloads from. Servers are added in View > Server List.", "Server missing");
                return false;
            }

            if (task == null)
            {
                task = new Task(name, server.Url, server.UserName, server.Password);
                // New tasks keep their files in the results folder (Tools > Settings).
                task.BaseFolder = Environment.CurrentDirectory;
            }
            task.Name = name;
            task.Description = txtDescription.Text;
            task.FieldNameToUse = (FieldNameOption)cmbFieldNames.SelectedItem;
            // Server settings are copied and metadata loading starts only when the server changed
            // or there is no getter yet. Back then Next with the same server keeps the load
            // already running.
            if (task.ServerName != server.Name || MdGetter == null)
            {
                task.ServerName = server.Name;
                task.LoginUrl = server.Url;
                task.UserName = server.UserName;
                task.Password = server.Password;
                task.AuthType = server.AuthType;
                task.OAuthUrl = server.OAuthUrl;
                task.OAuthScope = server.OAuthScope;
                task.RetsVersion = server.RetsVersion;
                task.PayloadName = server.Payload;
                task.ServerSupportsOffset = server.Offset;
                task.ServerQueryTimeOffset = server.QueryTimeOffset;
                task.SetUserAgent(server.UserAgent, server.UserAgentPassword);

                // The next page lists the classes of the server's metadata, which loads meanwhile.
                IMetadataGetter getter = MetadataGetter.Get(server, true);
                MdGetter = getter;
                // A getter that already has metadata or is still working is not started again.
                // Otherwise it runs on a background thread, which keeps the UI responsive and does
                // not hold the process open at exit.
                if (getter != null && getter.Metadata == null && getter.Status != MetadataGetterStatus.Working)
                {
                    Thread t = new Thread(new ThreadStart(getter.Run));
                    t.IsBackground = true;
                    t.Start();
                }
            }
            return base.BeforeNext();
        }

        /// <summary>
        /// A task read from the task folder, as opposed to one the wizard is making.
        /// </summary>
        private bool Saved
        {
            // Checks the file system on every use instead of caching the answer.
            get { return task != null && File.Exists(task.Path); }
        }

        private void txtDescription_TextChanged(object sender, EventArgs e)
        {
            // Edits go straight into a saved task; for a new task BeforeNext copies the text
            // instead.
            if (!showing && Saved)
                task.Description = txtDescription.Text;
        }

        private void cmbFieldNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips a null selection, because the cast would throw when unboxing null.
            if (!showing && Saved && cmbFieldNames.SelectedItem != null)
                task.FieldNameToUse = (FieldNameOption)cmbFieldNames.SelectedItem;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblServer = new System.Windows.Forms.Label();
            this.cmbServer = new System.Windows.Forms.ComboBox();
            this.lblFieldNames = new System.Windows.Forms.Label();
            this.cmbFieldNames = new System.Windows.Forms.ComboBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(8, 12);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(58, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Task name";
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(100, 9);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(196, 20);
            this.txtName.TabIndex = 1;
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(8, 38);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(38, 13);
            this.lblServer.TabIndex = 2;
            this.lblServer.Text = "Server";
            // 
            // cmbServer
            // 
            this.cmbServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbServer.FormattingEnabled = true;
            this.cmbServer.Location = new System.Drawing.Point(100, 35);
            this.cmbServer.Name = "cmbServer";
            this.cmbServer.Size = new System.Drawing.Size(196, 21);
            this.cmbServer.TabIndex = 3;
            // 
            // lblFieldNames
            // 
            this.lblFieldNames.AutoSize = true;
            this.lblFieldNames.Location = new System.Drawing.Point(8, 65);
            this.lblFieldNames.Name = "lblFieldNames";
            this.lblFieldNames.Size = new System.Drawing.Size(86, 13);
            this.lblFieldNames.TabIndex = 4;
            this.lblFieldNames.Text = "Field names";
            // 
            // cmbFieldNames
            // 
            this.cmbFieldNames.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFieldNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFieldNames.FormattingEnabled = true;
            this.cmbFieldNames.Location = new System.Drawing.Point(100, 62);
            this.cmbFieldNames.Name = "cmbFieldNames";
            this.cmbFieldNames.Size = new System.Drawing.Size(196, 21);
            this.cmbFieldNames.TabIndex = 5;
            this.cmbFieldNames.SelectedIndexChanged += new System.EventHandler(this.cmbFieldNames_SelectedIndexChanged);
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(8, 92);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(60, 13);
            this.lblDescription.TabIndex = 6;
            this.lblDescription.Text = "Description";
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Location = new System.Drawing.Point(100, 89);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(196, 120);
            this.txtDescription.TabIndex = 7;
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
            // 
            // lblNote
            // 
            this.lblNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNote.ForeColor = System.Drawing.Color.Red;
            this.lblNote.Location = new System.Drawing.Point(8, 215);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(288, 42);
            this.lblNote.TabIndex = 8;
            this.lblNote.Text = "No server is registered. Add the server to download from in View > Server List first.";
            this.lblNote.Visible = false;
            // 
            // ctrlNewTask
            // 
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.cmbFieldNames);
            this.Controls.Add(this.lblFieldNames);
            this.Controls.Add(this.cmbServer);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.Name = "ctrlNewTask";
            this.Size = new System.Drawing.Size(306, 266);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
