using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Offers the server's settings to the tasks that use it: the tasks assigned to it by name or
	/// logging in with its (former) URL, user name, user agent and payload, and whose settings differ
	/// from the server's. The checked tasks take the server's settings through the assigner.
	/// </summary>
	public class SpreadServerChangesForm : Form
	{
		readonly RetsServerInfo server;
		readonly ITaskServerAssigner assigner;
		readonly List<Task> tasks = new List<Task>();

		private Label lblComment;
		private CheckedListBox lstTasks;
		private Button btnOK;
		private Button btnCancel;

		/// <summary>
		/// The tasks that use the server under its present login details.
		/// </summary>
		public SpreadServerChangesForm(RetsServerInfo server, ITaskServerAssigner assigner)
			: this(server, assigner, server.Url, server.UserName, server.UserAgent, server.Payload)
		{
		}

		SpreadServerChangesForm(RetsServerInfo server, ITaskServerAssigner assigner, string url, string userName, string userAgent, string payload)
		{
			InitializeComponent();
			this.server = server;
			this.assigner = assigner;
			foreach (Task task in assigner.Tasks(server, url, userName, userAgent, payload))
			{
				if (!UsesSettingsOf(task, server))
				{
					tasks.Add(task);
					lstTasks.Items.Add(task.Name, true);
				}
			}
			lblComment.Text = tasks.Count > 0
				? "The following tasks use the server " + server.Name + ". Check the tasks that should take over the server's settings."
				: "No task needs the settings of the server " + server.Name + ".";
		}

		/// <summary>
		/// After the server settings dialog was accepted with changes, offers them to the tasks
		/// that used the server as it was before the dialog (dlg's Old* values).
		/// </summary>
		public static void Process(ServerSettings dlg, RetsServerInfo server, ITaskServerAssigner assigner)
		{
			if (!dlg.Changed || assigner == null)
				return;
			// Cached metadata fetched with an older password is dropped.
			assigner.HandleCache(server);
			using (var form = new SpreadServerChangesForm(server, assigner, dlg.OldUrl, dlg.OldUserName, dlg.OldUserAgent, dlg.OldPayload))
			{
				if (form.tasks.Count > 0)
					form.ShowDialog(assigner as IWin32Window);
			}
		}

		static bool UsesSettingsOf(Task task, RetsServerInfo server)
		{
			return Same(task.ServerName, server.Name) && Same(task.LoginUrl, server.Url)
				&& Same(task.UserName, server.UserName) && Same(task.Password, server.Password)
				&& Same(task.RetsVersion, server.RetsVersion) && Same(task.PayloadName, server.Payload)
				&& task.ServerSupportsOffset == server.Offset
				&& Same(task.UserAgent, server.UserAgent) && Same(task.UserAgentPassword, server.UserAgentPassword);
		}

		static bool Same(string a, string b)
		{
			return (a ?? "") == (b ?? "");
		}

		void btnOK_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				foreach (int index in lstTasks.CheckedIndices)
				{
					assigner.Assign(tasks[index], server);
				}
				assigner.HandleCache(server);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ExceptionHandler.ExceptionInfo(ex), "Unable to update the tasks",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Cursor = Cursors.Default;
		}

		private void InitializeComponent()
		{
			this.lblComment = new Label();
			this.lstTasks = new CheckedListBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// lblComment
			// 
			this.lblComment.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblComment.Location = new Point(12, 9);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new Size(368, 45);
			this.lblComment.TabIndex = 0;
			this.lblComment.UseMnemonic = false;
			// 
			// lstTasks
			// 
			this.lstTasks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lstTasks.CheckOnClick = true;
			this.lstTasks.IntegralHeight = false;
			this.lstTasks.Location = new Point(12, 57);
			this.lstTasks.Name = "lstTasks";
			this.lstTasks.Size = new Size(368, 160);
			this.lstTasks.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(224, 227);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(305, 227);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// SpreadServerChangesForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(392, 262);
			this.Controls.Add(this.lblComment);
			this.Controls.Add(this.lstTasks);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(300, 200);
			this.Name = "SpreadServerChangesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Update the tasks using the server";
			this.ResumeLayout(false);
		}
	}
}
