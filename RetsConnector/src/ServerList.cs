/*
 * Lists the machine's RETS server definitions, one row each with the RetsServerInfo in the row's
 * Tag, and lets the user add, edit or delete them. Each handler reads the chosen server through
 * Selected, asks the shared RetsServerInfo.List whether it may change, and ends by rebuilding the
 * rows with FillList. A cancelled dialog or a refused change returns before that rebuild, while a
 * caught exception is reported and the rows are still rebuilt.
 */
namespace Zendavan.Rets.Connector
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using CYLATRA.Utils;
	using Zendavan.Rets.Connector.Browser.Plugins;

	/// <summary>
	/// The machine's RETS server definitions (RetsServerInfo.List): add, edit in ServerSettings and
	/// delete them. Changed settings are offered to the owner's tasks that use the server.
	/// </summary>
	public class ServerList : Form
	{
		private readonly ITaskServerAssigner owner;

		public ServerList(ITaskServerAssigner owner)
		{
			InitializeComponent();
			this.owner = owner;
			FillList();
		}

		private ListView lstServers;
		private Button btnAdd;
		private Button btnEdit;
		private Button btnDelete;
		private Button btnClose;

		void FillList()
		{
			lstServers.Items.Clear();
			foreach (RetsServerInfo server in RetsServerInfo.List)
			{
				ListViewItem item = new ListViewItem(new string[] {
					server.Name, server.Url, server.UserName, server.RetsVersion, server.UserAgent });
				item.Tag = server;
				lstServers.Items.Add(item);
			}
			// Clearing the items leaves no row selected, so this call disables Edit and Delete
			// until a row is picked again.
			lstServers_SelectedIndexChanged(this, EventArgs.Empty);
		}

		RetsServerInfo Selected
		{
			// Null when no row is selected; MultiSelect is off, so at most one row can be.
			get { return lstServers.SelectedItems.Count > 0 ? lstServers.SelectedItems[0].Tag as RetsServerInfo : null; }
		}

		private void lstServers_SelectedIndexChanged(object sender, EventArgs e)
		{
			btnEdit.Enabled = btnDelete.Enabled = Selected != null;
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			try
			{
				if (!RetsServerInfo.List.CanAdd(true)) return;
				ServerSettings dlg = new ServerSettings();
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				RetsServerInfo server = new RetsServerInfo();
				dlg.GetServerInfo(server);
				// The tasks take the settings before the server joins the list, as Register Server does.
				SpreadServerChangesForm.Process(dlg, server, owner);
				RetsServerInfo.List.Add(server);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ExceptionHandler.ExceptionInfo(ex), "Unable to add a server",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			FillList();
		}

		/// <summary>
		/// Also runs on a double click of the list, which can happen with no row selected, hence
		/// the null check.
		/// </summary>
		private void btnEdit_Click(object sender, EventArgs e)
		{
			RetsServerInfo server = Selected;
			if (server == null) return;
			try
			{
				if (!RetsServerInfo.List.CanModify(true)) return;
				ServerSettings dlg = new ServerSettings();
				dlg.SetServerInfo(server);
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				// The dialog's values go into the listed object itself, and the list is saved
				// before the owner's tasks are offered the changes, the reverse of Add.
				dlg.GetServerInfo(server);
				RetsServerInfo.List.Save();
				SpreadServerChangesForm.Process(dlg, server, owner);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ExceptionHandler.ExceptionInfo(ex), "Unable to change a server",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			FillList();
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			RetsServerInfo server = Selected;
			if (server == null) return;
			try
			{
				// The tasks using the server are named before the user confirms, as the Metadata Browser does.
				if (ServerNode.ConfirmRemove(this, server, owner))
					RetsServerInfo.List.Remove(server);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ExceptionHandler.ExceptionInfo(ex), "Unable to delete a server",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			FillList();
		}

		private void InitializeComponent()
		{
			lstServers = new ListView();
			btnAdd = new Button();
			btnEdit = new Button();
			btnDelete = new Button();
			btnClose = new Button();
			SuspendLayout();
			// 
			// lstServers
			// 
			lstServers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lstServers.Columns.Add("Name", 110);
			lstServers.Columns.Add("Login URL", 200);
			lstServers.Columns.Add("User Name", 80);
			lstServers.Columns.Add("RETS Version", 80);
			lstServers.Columns.Add("User Agent", 110);
			lstServers.FullRowSelect = true;
			lstServers.HideSelection = false;
			lstServers.Location = new Point(12, 12);
			lstServers.MultiSelect = false;
			lstServers.Name = "lstServers";
			lstServers.Size = new Size(600, 220);
			lstServers.TabIndex = 0;
			lstServers.View = View.Details;
			lstServers.SelectedIndexChanged += lstServers_SelectedIndexChanged;
			lstServers.DoubleClick += btnEdit_Click;
			// 
			// btnAdd
			// 
			btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnAdd.Location = new Point(12, 242);
			btnAdd.Name = "btnAdd";
			btnAdd.Size = new Size(80, 23);
			btnAdd.TabIndex = 1;
			btnAdd.Text = "&Add...";
			btnAdd.UseVisualStyleBackColor = true;
			btnAdd.Click += btnAdd_Click;
			// 
			// btnEdit
			// 
			btnEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnEdit.Location = new Point(98, 242);
			btnEdit.Name = "btnEdit";
			btnEdit.Size = new Size(80, 23);
			btnEdit.TabIndex = 2;
			btnEdit.Text = "&Edit...";
			btnEdit.UseVisualStyleBackColor = true;
			btnEdit.Click += btnEdit_Click;
			// 
			// btnDelete
			// 
			btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnDelete.Location = new Point(184, 242);
			btnDelete.Name = "btnDelete";
			btnDelete.Size = new Size(80, 23);
			btnDelete.TabIndex = 3;
			btnDelete.Text = "&Delete";
			btnDelete.UseVisualStyleBackColor = true;
			btnDelete.Click += btnDelete_Click;
			// 
			// btnClose
			// 
			btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.Location = new Point(532, 242);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(80, 23);
			btnClose.TabIndex = 4;
			btnClose.Text = "Close";
			btnClose.UseVisualStyleBackColor = true;
			// 
			// ServerList
			// 
			CancelButton = btnClose;
			ClientSize = new Size(624, 277);
			Controls.Add(lstServers);
			Controls.Add(btnAdd);
			Controls.Add(btnEdit);
			Controls.Add(btnDelete);
			Controls.Add(btnClose);
			MinimizeBox = false;
			MinimumSize = new Size(400, 200);
			Name = "ServerList";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "RETS Server List";
			ResumeLayout(false);
		}
	}
}
