/*
 * These classes are tree nodes for a RETS metadata browser. ServersNode is the root and lists
 * every configured server. Each ServerNode holds a MetadataGetterNode placeholder, which starts a
 * metadata retrieval when it is shown and replaces itself with an MdNode once metadata arrives.
 * Every node hooks the browser's AfterNodeSelect event in its constructor and adds action buttons
 * based on the type of the selected node. Getter callbacks can arrive off the UI thread, so they
 * are re-posted through BeginInvoke before they touch controls. Adding, editing, importing and
 * removing servers go through RetsServerInfo.List.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using System.IO;
using System.Diagnostics;
using Zendavan.Rets.Connector.Browser;
using Zendavan.Rets.Client;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Metadata;

using IMetadataGetter = Zendavan.Rets.Metadata.IMetadataGetter;

namespace Zendavan.Rets.Connector.Browser.Plugins {
	/// <summary>
	/// A placeholder node that shows retrieval progress or failure for one server's metadata. Once
	/// the getter delivers metadata, it swaps itself out for an MdNode.
	/// </summary>
	public class MetadataGetterNode : BrowserNode {

		IMetadataGetter getter;
		RetsServerInfo server;
		/// <summary>
		/// Set by Cancel and cleared by RefreshMetadata. While it is true, Status reports Failed
		/// and Show displays the canceled message.
		/// </summary>
		bool cancelled;
		Thread thread;

		/// <summary>
		/// The AfterNodeSelect handler works on e.Node, not on this instance, so this empty-text
		/// node only serves to register the handler for all MetadataGetterNodes.
		/// </summary>
		public MetadataGetterNode (MetadataBrowser browser) : base ("", browser) {

			browser.AfterNodeSelect += new TreeViewEventHandler (browser_AfterNodeSelect);
		}

		/// <summary>
		/// Obtains the getter for this server and subscribes to its Finished and Progress events.
		/// The FormClosing hook unsubscribes them when the window closes.
		/// </summary>
		void GetGetter () {
			getter = MetadataGetter.Get (server, true);
			browser.FindForm ().FormClosing += new FormClosingEventHandler (MetadataGetterNode_FormClosing);
			getter.Finished += new Zendavan.Rets.Metadata.MetadataGetterFinishedDelegate (getter_Finished);
			getter.Progress += new Zendavan.Rets.Metadata.MetadataGetterProgressDelegate(getter_Progress);
		}

		void browser_AfterNodeSelect (object sender, TreeViewEventArgs e) {
			if (e.Node is MetadataGetterNode) {
				MetadataGetterNode node = e.Node as MetadataGetterNode;
				// Working and NotLoaded offer Stop, while Loaded and Failed offer Refresh. A
				// cancelled node reports Failed, so it gets the Refresh action.
				switch (node.Status) {
					case MetadataGetterStatus.Working:
					case MetadataGetterStatus.NotLoaded:
						browser.AddAction ("CanceldDownload", MetadataBrowser.Img.Delete, "Stop loading metadata", new MetadataBrowser.ActionMethod (node.Cancel));
						break;
					case MetadataGetterStatus.Loaded:
					case MetadataGetterStatus.Failed:
						browser.AddAction ("RefreshMetadata", MetadataBrowser.Img.RefreshMetadata, "Refresh metadata", new MetadataBrowser.ActionMethod (node.RefreshMetadata));
						break;
				}
			}
		}

		/// <summary>
		/// The getter is not created here. The first Show of the selected node, or RefreshMetadata,
		/// creates it through GetGetter.
		/// </summary>
		public MetadataGetterNode (RetsServerInfo server, MetadataBrowser browser) : base ("Metadata", browser) {
			this.server = server;
		}

		public override string LeftText {
			get {
				// Summary text exists only after a successful load. Metadata is null before that
				// point.
				if (Status == MetadataGetterStatus.Loaded) {
					METADATASYSTEM s = Metadata.METADATASYSTEM;
					return string.Format ("{0}\r\nDate: {1}\r\nVersion: {2}", s.Name, s.Date, s.Version);
				}
				else
					return "";
			}
		}

		/// <summary>
		/// Reuses an existing getter if one is present and runs it with true, where Show runs it
		/// with false. The Refresh action is swapped for Cancel before the run starts.
		/// </summary>
		public void RefreshMetadata () {
			cancelled = false;
			if (getter == null)
				GetGetter ();
			browser.RemoveAction ("RefreshMetadata");
			browser.AddAction ("CanceldDownload", MetadataBrowser.Img.Delete, "Stop loading metadata", new MetadataBrowser.ActionMethod (Cancel));
			((MetadataGetter) getter).BeginRun (true);
			browser.Grid.Show (new string[] { "", "", "Trying to get metadata", "", "",
												"Please wait while the metadata is delivered from the server or found in the cache", 
												getter.LastProgressMessage, "", 
												"You may hit the Cancel button to stop the metadata retrieval", "", "" });
		}

		/// <summary>
		/// Unsubscribes before cancelling so that no late Progress or Finished callback reaches
		/// this node. Nulling the getter makes the next refresh call GetGetter again.
		/// </summary>
		public void Cancel () {
			if (getter != null) {
				getter.Finished -= new Zendavan.Rets.Metadata.MetadataGetterFinishedDelegate (getter_Finished);
				getter.Progress -= new Zendavan.Rets.Metadata.MetadataGetterProgressDelegate (getter_Progress);
				getter.Cancel ();
				getter = null;
			}
			cancelled = true;
			browser.RemoveAction ("CanceldDownload");
			browser.AddAction ("RefreshMetadata", MetadataBrowser.Img.RefreshMetadata, "Refresh metadata", new MetadataBrowser.ActionMethod (RefreshMetadata));
			Show ();
		}

		/// <summary>
		/// Does nothing unless this node is selected. Otherwise it handles three cases in order:
		/// cancelled, no getter yet (start one), or render by getter status.
		/// </summary>
		public override void Show () {
			if (!IsSelected)
				return;
			if (cancelled)
				browser.Grid.Show (new string[] { "", "", "Metadata not available", "", "",
												  "Metadata retrieval canceled by the user.", "", "", 
												  "You may hit the Retry button to reload the metadata.", "", "" });
			else if (getter == null) {
				// Selecting a fresh placeholder is enough to start a retrieval.
				GetGetter ();
				((MetadataGetter) getter).BeginRun (false);
				browser.Grid.Show (new String[] {
					"", "",
					"Trying to get metadata", "", "",
					"Please wait while the metadata is delivered from the server or found in the cache", 
					getter.LastProgressMessage, "", 
					"You may hit the Cancel button to stop the metadata retrieval", 
					"", ""
				});
			}
			else
				switch (getter.Status) {
					case MetadataGetterStatus.Working:
						browser.Grid.Show (new String[] {
													"", "",
													"Trying to get metadata", "", "",
													"Please wait while the metadata is delivered from the server or found in the cache", 
													getter.LastProgressMessage, "", 
													"You may hit the Cancel button to stop the metadata retrieval", 
													"", ""
												}
						);
						break;
					// A failed retrieval shows the getter's error message. The node stays in place
					// so the user can refresh.
					case MetadataGetterStatus.Failed:
						browser.Grid.Show (new String[] {
														"", "", 
														"Metadata unavailable", "", "",
														"Failed to get the metadata",
														getter.Error.Message, "", "",
														"You may try to refresh the metadata if you think the problem may have been temporary",
														"", ""
						});
						return;
					// A getter that is already loaded is turned straight into an MdNode.
					case MetadataGetterStatus.Loaded:
						ChangeToMetadata ();
						break;
				}
		}

		/// <summary>
		/// Drops the update if the browser or its form is gone or closing. Off the UI thread, it
		/// re-posts itself through BeginInvoke so that Show runs on the UI thread and redraws with
		/// LastProgressMessage. Exceptions here are swallowed.
		/// </summary>
		void getter_Progress (IMetadataGetter sender, TextEventArgs e) {
			try {
				if (browser.IsDisposed || browser.Disposing)
					return;
				if (browser.FindForm ().IsDisposed || browser.FindForm ().Disposing)
					return;
				if (browser.InvokeRequired)
					browser.BeginInvoke (new MetadataGetterProgressDelegate (getter_Progress), sender, e);
				else
					Show ();
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Uses the same marshalling as getter_Progress, but any exception is shown to the user in
		/// a message box instead of being ignored.
		/// </summary>
		void getter_Finished (IMetadataGetter sender, EventArgs e) {
			try {
				if (browser.IsDisposed)
					return;
				else if (browser.InvokeRequired)
					browser.BeginInvoke (new MetadataGetterFinishedDelegate (getter_Finished), sender, e);
				else
					ChangeToMetadata ();
			}
			catch (Exception ex) {
				MessageBox.Show (ex.ToString ());
			}
		}

		/// <summary>
		/// When metadata exists, this node is replaced by an MdNode at the same position. Index,
		/// selection state and parent are read before Remove, because a removed TreeNode no longer
		/// has a parent.
		/// </summary>
		void ChangeToMetadata () {
			if (getter.Metadata != null) {
				int index = Index;
				bool selected = IsSelected;
				TreeNode parent = Parent;
				// A null parent means the node is already detached from the tree, so nothing is
				// replaced.
				if (parent != null) {
					getter.Progress -= new MetadataGetterProgressDelegate (getter_Progress);
					getter.Finished -= new MetadataGetterFinishedDelegate (getter_Finished);
					Remove ();
					TreeNode n = new MdNode ("Metadata", getter.Metadata.METADATASYSTEM.System, browser);
					parent.Nodes.Insert (index, n);
					if (selected)
						n.TreeView.SelectedNode = n;
				}
			}
			else {
				// No metadata was delivered. This walks up from the tree control to confirm it
				// still sits inside the browser, then redraws the current node and offers Refresh
				// if this node is selected.
				Control p = TreeView.Parent;
				while (p != null && p != browser)
					p = p.Parent;
				if (p != null) {
					browser.ShowCurrentNode ();
					if (browser.Tree.SelectedNode == this)
						browser.AddAction ("RefreshMetadata", MetadataBrowser.Img.RefreshMetadata, "Refresh metadata", new MetadataBrowser.ActionMethod (RefreshMetadata));
				}
			}
		}

		/// <summary>
		/// Detaches this node's handlers from the getter when the window closes.
		/// </summary>
		void MetadataGetterNode_FormClosing (object sender, FormClosingEventArgs e) {
			if (getter != null) {
				getter.Progress -= new Zendavan.Rets.Metadata.MetadataGetterProgressDelegate (getter_Progress);
				getter.Finished -= new Zendavan.Rets.Metadata.MetadataGetterFinishedDelegate (getter_Finished);
			}
		}

		/// <summary>
		/// Cancellation takes precedence over the getter's own status. Without a getter, the status
		/// is NotLoaded.
		/// </summary>
		public MetadataGetterStatus Status {
			get {
				if (!cancelled)
					return getter == null ? MetadataGetterStatus.NotLoaded : getter.Status;
				else
					return MetadataGetterStatus.Failed;
			}
		}

		public METADATA Metadata {
			get {
				return getter != null ? getter.Metadata : null;
			}
		}

		/// <summary>
		/// Prefixes the parent node's name when the node is attached, for example "ServerA
		/// MetadataGetter".
		/// </summary>
		public override string ToString () {
			if (Parent == null)
				return "MetadataGetter";
			else
				return Parent.Name + " MetadataGetter";
		}
	}

	/// <summary>
	/// The tree node for one configured server. ServersNode.Show reads its public server field.
	/// </summary>
	public class ServerNode : BrowserNode {
		public RetsServerInfo server;

		/// <summary>
		/// Like the MetadataGetterNode constructor with only a browser, this one only registers a
		/// handler that reacts to the selected node.
		/// </summary>
		public ServerNode (MetadataBrowser browser) : base (browser) {
			browser.AfterNodeSelect += new TreeViewEventHandler (browser_AfterNodeSelect);
		}

		/// <summary>
		/// The action methods act on browser.Tree.SelectedNode rather than on this. Metadata
		/// actions appear only for an MdNode whose direct parent is a ServerNode.
		/// </summary>
		void browser_AfterNodeSelect (object sender, TreeViewEventArgs e) {
			if (e.Node is ServerNode) {
				browser.AddAction ("EditServer", MetadataBrowser.Img.Edit, "Edit server descriptions", new MetadataBrowser.ActionMethod (EditServer));
				browser.AddAction ("RemoveServer", MetadataBrowser.Img.Delete, "Remove server", new MetadataBrowser.ActionMethod (RemoveServer));
				browser.AddAction ("TestServer", MetadataBrowser.Img.TestServer, "Test server communication", new MetadataBrowser.ActionMethod (TestServer));
				browser.AddAction ("ExportServer", MetadataBrowser.Img.Export, "Export server descriptions", new MetadataBrowser.ActionMethod (ExportServer));
			}
			else if (e.Node is MdNode && e.Node.Parent is ServerNode) {
				browser.AddAction ("LoadMetadata", MetadataBrowser.Img.RefreshMetadata, "Refresh metadata from the server", new MetadataBrowser.ActionMethod (RefreshMetadata));
				browser.AddAction ("SaveMetadata", MetadataBrowser.Img.SaveMetadata, "Save metadata to a local file", new MetadataBrowser.ActionMethod (SaveMetadata));
			}
		}

		/// <summary>
		/// The first child is a MetadataGetterNode placeholder. ClickedPath inspects it to tell
		/// whether metadata has already loaded.
		/// </summary>
		public ServerNode (RetsServerInfo server, MetadataBrowser browser) : base (server.Name, browser) {
			this.server = server;
			Nodes.Add (new MetadataGetterNode (server, browser));
		}

		public override string MdTitle (TreeNode node) {
			return "Server: " + Text;
		}

		/// <summary>
		/// If the first child of the selected server has already become an MdNode, the path goes
		/// one level deeper, to Resource.
		/// </summary>
		public override string ClickedPath (MetadataGridView sender, MetadataGridViewCellEventArgs e) {
			if (browser.Tree.SelectedNode.Nodes[0] is MdNode)
				return browser.CreatePath (2, "Metadata", "Resource");
			else
				return browser.CreatePath (2, "Metadata");
		}

		/// <summary>
		/// The server info is edited in place, saved and passed to SpreadServerChangesForm. The
		/// node is then rebuilt, so a new metadata placeholder uses the new settings. The rebuilt
		/// node is appended at the end of its parent's children.
		/// </summary>
		void EditServer () {
			if (RetsServerInfo.List.CanModify (true)) {
				ServerNode sn = browser.Tree.SelectedNode as ServerNode;
				TreeNode before = sn.Parent;
				ServerSettings dlg = new ServerSettings ();
				RetsServerInfo info = sn.server;
				dlg.SetServerInfo (info);
				if (dlg.ShowDialog () == DialogResult.OK) {
					dlg.GetServerInfo (info);
					RetsServerInfo.List.Save ();
					var ts = (browser.FindForm () as ITaskServerAssignerProvider).TaskServerAssigner;
					SpreadServerChangesForm.Process (dlg, info, ts);
					sn.Remove ();
					sn = new ServerNode (info, browser);
					before.Nodes.Add (sn);
					browser.Tree.SelectedNode = sn;
				}
			}
		}

		/// <summary>
		/// The tree node is removed only if the list reports a successful removal.
		/// </summary>
		void RemoveServer () {
			RetsServerInfo selected = (browser.Tree.SelectedNode as ServerNode).server;
			ITaskServerAssigner servers = (browser.FindForm () as ITaskServerAssignerProvider).TaskServerAssigner;
			if (ConfirmRemove (null, selected, servers))
				if (RetsServerInfo.List.Remove (selected))
					browser.Tree.SelectedNode.Remove ();
		}

		/// <summary>
		/// Asks the user whether the server definition is to be deleted (Server List asks the same).
		/// </summary>
		public static bool ConfirmRemove (IWin32Window owner, RetsServerInfo selected, ITaskServerAssigner servers) {
			// With no task assigner, the dialog asks only the final question.
			StringBuilder message = new StringBuilder ();
			MessageBoxIcon icon = MessageBoxIcon.Question;
			if (servers != null) {
				// Collects the names of tasks that match this server's URL, user name, user agent
				// and payload. If there are any, the dialog uses the exclamation icon.
				foreach (string n in servers.TaskNames (selected, selected.Url, selected.UserName, selected.UserAgent, selected.Payload))
					message.AppendLine (n);
				if (message.Length > 0) {
					message.Insert (0, "Following tasks use this server. If you delete the server definition, these tasks may not be able to run anymore.\r\n\r\n");
					icon = MessageBoxIcon.Exclamation;
				}
				else
					message.AppendLine ("It is safe to delete this server definition since there are no tasks using it.");
				// Two blank lines separate the task information from the question.
				message.AppendLine ();
				message.AppendLine ();
			}
			message.AppendLine ("Are you sure to delete the selected definition?");
			return MessageBox.Show (owner, message.ToString (), "Delete a RETS Server definition", MessageBoxButtons.YesNo, icon) == DialogResult.Yes;
		}

		/// <summary>
		/// Remembers the user name and password before testing the connection and restores them
		/// afterwards if they differ. If either differed, the list is saved.
		/// </summary>
		void TestServer () {
			try {
				RetsServerInfo dtr = (browser.Tree.SelectedNode as ServerNode).server;
				string formatted;
				string log;
				string oldUserName = dtr.UserName;
				string oldPassword = dtr.Password;
				RetsServerInfo.TestConnection (dtr.Url, dtr, new ClientUserAgent (dtr.UserAgent, dtr.UserAgentPassword), dtr.RetsVersion,
						out formatted, out log
				);
				bool changed = false;
				if (dtr.Password != oldPassword) {
					changed = true;
					dtr.Password = oldPassword;
				}
				if (dtr.UserName != oldUserName) {
					changed = true;
					dtr.UserName = oldUserName;
					// After a user name change, the node's children are replaced with a single
					// blank node.
					browser.Tree.SelectedNode.Nodes.Clear ();
					browser.Tree.SelectedNode.Nodes.Add ("");
				}
				if (changed)
					RetsServerInfo.List.Save ();
				RichTextForm.ShowDialog (log.ToString (), "Connection Check on " + dtr.Name, formatted);
			}
			catch (Exception x) {
				MessageBox.Show (x.ToString ());
			}
		}

		/// <summary>
		/// Writes only the selected server's String form as one line of text.
		/// </summary>
		void ExportServer () {
			SaveFileDialog dlg = new SaveFileDialog ();
			dlg.Filter = "Text Files|*.txt|All Files|*.*";
			if (dlg.ShowDialog () == DialogResult.OK) {
				using (StreamWriter sw = File.CreateText (dlg.FileName))
					sw.WriteLine ((browser.Tree.SelectedNode as ServerNode).server.String);
			}
		}

		/// <summary>
		/// A selected placeholder is refreshed in place. A selected MdNode is replaced by a new
		/// placeholder at the same index, which is refreshed and selected.
		/// </summary>
		void RefreshMetadata () {
			if (browser.Tree.SelectedNode is MetadataGetterNode)
				(browser.Tree.SelectedNode as MetadataGetterNode).RefreshMetadata ();
			if (browser.Tree.SelectedNode is MdNode) {
				int index = browser.Tree.SelectedNode.Index;
				TreeNode t = browser.Tree.SelectedNode.Parent;
				browser.Tree.SelectedNode.Remove ();
				MetadataGetterNode n = new MetadataGetterNode ((t as ServerNode).server, browser);
				t.Nodes.Insert (index, n);
				n.RefreshMetadata ();
				n.TreeView.SelectedNode = n;
			}
		}

		/// <summary>
		/// The FileOk handler runs before the dialog closes. Setting Cancel after an error keeps
		/// the dialog open so the user can pick another file.
		/// </summary>
		void SaveMetadata () {
			RetsServerInfo rsinfo = (browser.Tree.SelectedNode.Parent as ServerNode).server;
			SaveFileDialog dlgSaveMetadata;
			if (rsinfo != null) {
				dlgSaveMetadata = new SaveFileDialog ();
				dlgSaveMetadata.Filter = "Xml files|*.xml|All files|*.*";
				dlgSaveMetadata.FileName = rsinfo.Name + " Metadata";
				dlgSaveMetadata.FileOk += (dlgSender, eventArg) => {
					MetadataGetter getter = MetadataGetter.Get (rsinfo, true);
					getter.GetFile (dlgSaveMetadata.FileName);
					if (getter.Error != null) {
						MessageBox.Show ("Unable to store metadata: " + getter.Error.Message);
						eventArg.Cancel = true;
					}
				};
				dlgSaveMetadata.ShowDialog ();
			}
		}

		public override string LeftText {
			get { return ""; }
		}

		public override string RightText {
			get { return "Server: " + Name; }
		}

		public override void Show () {


			// A single value column is used, and the row headers carry the field labels.
			browser.Grid.RowHeadersVisible = true;
			browser.Grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			browser.Grid.Columns.Clear ();
			browser.Grid.Rows.Clear ();
			browser.Grid.Columns.Add ("Value", "");
			AddRow (server.Name, "Name");
			AddRow (server.Url, "Login URL");
			AddRow (server.UserName, "User Name");
			AddRow (server.RetsVersion, "RETS Version");
			AddRow (server.UserAgent, "User Agent");
			// The payload row is omitted when the payload is null or empty.
			if (!string.IsNullOrEmpty (server.Payload))
				AddRow (server.Payload, "Payload Name");
			// The metadata ID and version are both looked up in the cache from the same five
			// server fields.
			AddRow (MetadataCache.Default.GetHashedMetadataID (server.Url, server.UserName, server.UserAgent, server.RetsVersion, server.Payload), "Metadata ID");
			AddRow (MetadataVersion (server), "Metadata Version");
			browser.Grid.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		}

		void AddRow (string value, string name) {
			int index = browser.Grid.Rows.Add (value);
			browser.Grid.Rows[index].HeaderCell.Value = name;
		}

		/// <summary>
		/// Returns "(unknown)" when the cache gives back a null or empty version.
		/// </summary>
		public static string MetadataVersion (RetsServerInfo server) {
			string v = MetadataCache.Default.GetHashedVersion (server.Url, server.UserName, server.UserAgent, server.RetsVersion, server.Payload);
			return string.IsNullOrEmpty (v) ? "(unknown)" : v;
		}
	}

	/// <summary>
	/// The root SERVERS node. It adds itself to the browser tree and creates one ServerNode per
	/// entry in RetsServerInfo.List, in list order.
	/// </summary>
	public class ServersNode : BrowserNode {

		public ServersNode (MetadataBrowser browser)
			: base ("SERVERS", browser)
		{
			browser.AddPluginNode(browser.Tree.Nodes, this);
			browser.AfterNodeSelect += new TreeViewEventHandler (browser_AfterNodeSelect);
			foreach (RetsServerInfo s in RetsServerInfo.List)
				Nodes.Add (new ServerNode (s, browser));
		}

		void browser_AfterNodeSelect (object sender, TreeViewEventArgs e) {
			if (e.Node is ServersNode) {
				browser.AddAction ("AddServer", MetadataBrowser.Img.AddServer, "Add a new server", new MetadataBrowser.ActionMethod (AddServer));
				browser.AddAction ("ExportServers", MetadataBrowser.Img.Export, "Export all server descriptions", new MetadataBrowser.ActionMethod (ExportServer));
				browser.AddAction ("ImportServers", MetadataBrowser.Img.Import, "Import more server descriptions", new MetadataBrowser.ActionMethod (ImportServers));
			}
		}

		/// <summary>
		/// This node contributes no extra lists.
		/// </summary>
		public override string[] ListsAfter {
			get {
				return new string[] { };
			}
		}

		public override string MdTitle (TreeNode node) {
			return "Server: " + node.Text;
		}

		/// <summary>
		/// The row header holds the server name, so the path ends at that server, for example
		/// "SERVERS" plus the separator plus "Alpha".
		/// </summary>
		public override string ClickedPath (MetadataGridView sender, MetadataGridViewCellEventArgs e) {
			return FullPath + TreeView.PathSeparator + e.RowHeader;
		}

		public override string LeftText {
			// For example, 1 child gives "1 Server Available" and 3 give "3 Servers Available".
			get { return string.Format ("{0} Server{1} Available", Nodes.Count, Nodes.Count == 1 ? "" : "s"); }
		}

		public override void Show () {
			browser.Grid.RowHeadersVisible = true;
			browser.Grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			browser.Grid.Rows.Clear ();
			// The column order here must match the argument order of Rows.Add below.
			SetColumns ("Name", "Login URL", "User Name", "RETS Version", "UserAgent", "Metadata Version", "Metadata ID");
			// Each child is cast to ServerNode, and each row header is set to the server name.
			foreach (ServerNode sn in Nodes) {
				RetsServerInfo rsi = sn.server;
				browser.Grid.Rows.Add (rsi.Name, rsi.Url, rsi.UserName, rsi.RetsVersion, rsi.UserAgent,
							ServerNode.MetadataVersion (rsi),
							MetadataCache.Default.GetHashedMetadataID (rsi.Url, rsi.UserName, rsi.UserAgent, rsi.RetsVersion, rsi.Payload)
				);
				browser.Grid.Rows[browser.Grid.Rows.Count - 1].HeaderCell.Value = rsi.Name;
			}
			browser.Grid.AutoResizeColumns (DataGridViewAutoSizeColumnsMode.AllCells);
		}

		void SetColumns (params string[] names) {
			browser.Grid.Columns.Clear ();
			foreach (string n in names)
				browser.Grid.Columns.Add (n, n);
		}

		/// <summary>
		/// Gated by CanAdd(true). The changes are spread to tasks before the new server joins the
		/// list, and the new node is selected.
		/// </summary>
		void AddServer () {
			if (RetsServerInfo.List.CanAdd (true)) {
				ServerSettings dlg = new ServerSettings ();
				if (dlg.ShowDialog () == DialogResult.OK) {
					RetsServerInfo rsi = new RetsServerInfo ();
					dlg.GetServerInfo (rsi);
					var ts = (browser.FindForm () as ITaskServerAssignerProvider).TaskServerAssigner;
					SpreadServerChangesForm.Process (dlg, rsi, ts);
					RetsServerInfo.List.Add (rsi);
					ServerNode n = new ServerNode (rsi, browser);
					Nodes.Add (n);
					browser.Tree.SelectedNode = n;
				}
			}
		}

		/// <summary>
		/// Exports from RetsServerInfo.List, not from the tree, writing one String line per server.
		/// </summary>
		void ExportServer () {
			SaveFileDialog dlg = new SaveFileDialog ();
			dlg.Filter = "Text Files|*.txt|All Files|*.*";
			if (dlg.ShowDialog () == DialogResult.OK) {
				using (StreamWriter sw = File.CreateText (dlg.FileName))
					foreach (RetsServerInfo rsi in RetsServerInfo.List)
						sw.WriteLine (rsi.String);
			}
		}

		/// <summary>
		/// Each line of the file becomes one server. Each server is added with false and the list
		/// is saved once at the end. The first imported node is selected.
		/// </summary>
		void ImportServers () {
			OpenFileDialog dlg = new OpenFileDialog ();
			dlg.Title = "Import Server Settings";
			dlg.Filter = "Text Files|*.txt|All Files|*.*";
			if (dlg.ShowDialog () == DialogResult.OK) {
				ServerNode first = null;
				using (StreamReader sr = File.OpenText (dlg.FileName)) {
					string line;
					while ((line = sr.ReadLine ()) != null) {
						RetsServerInfo server = new RetsServerInfo (line, null, false);
						int index = 1;
						string name = server.Name;
						// The suffix counter restarts at 1 for each line. If "Alpha" and "Alpha -
						// 1" both exist, the imported server becomes "Alpha - 2".
						while (RetsServerInfo.List.FindServer (name) != null)
							name = string.Format ("{0} - {1}", server.Name, index++);
						server.Name = name;
						RetsServerInfo.List.Add (server,false);
						ServerNode node = new ServerNode (server, browser);
						Nodes.Add (node);
						if (first == null)
							first = node;
					}
				}
				RetsServerInfo.List.Save ();
				if (first != null)
					browser.Tree.SelectedNode = first;
			}
		}
	}
}
