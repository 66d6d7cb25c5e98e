/*
 * Adds a "FILES" branch to the metadata browser for metadata read from local files. On
 * construction it hooks the browser's node selection so that a load action is offered on this node
 * and an unload action on its direct file children. Loading parses each chosen file and adds one
 * MdNode child per file, keeping the full path in Tag, which Show later reads to list file names
 * and modification dates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Zendavan.Rets.Connector.Browser;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
	/// <summary>A central place to store and access node for local metadata files</summary>
	public class MdFilesNode : BrowserNode
	{
		public MdFilesNode(MetadataBrowser browser) : base ("FILES", browser)
		{
			browser.AfterNodeSelect += new TreeViewEventHandler(browser_AfterNodeSelect);
			browser.AddPluginNode(browser.Tree.Nodes, this);
		}

		void browser_AfterNodeSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node is MdFilesNode)
			{
				browser.AddAction("LoadFromFile", MetadataBrowser.Img.Load, "Load metadata from a local file", LoadFile);
			}
			if (e.Node is MdNode && e.Node.Parent is MdFilesNode)
			{
				browser.AddAction("UnloadMetadata", MetadataBrowser.Img.Unload, "Remove this file from the list", UnloadFile);
			}
		}

		public override string[] ListsAfter { get { return new string[] { "ServersNode" }; } }

		private void LoadFile()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Xml files|*.xml|All files|*.*";
			dlg.Multiselect = true;
			dlg.FileName = " Metadata";

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// Holds the last file added successfully, so the tree selects it after the loop;
				// it stays null if every file failed.
				MdNode node = null;
				foreach (string filename in dlg.FileNames)
				{
					try
					{
						METADATA md = RETSMetadata.From(filename);
						// Metadata without a system section is treated like a parse error, so it
						// reaches the same message handling below.
						if (md != null && md.METADATASYSTEM != null && md.METADATASYSTEM.System != null)
						{
							node = new MdNode(Path.GetFileName(filename), md.METADATASYSTEM.System, browser);
							node.Tag = filename;
							Nodes.Add(node);
						}
						else
							throw new RetsMetadataException("Unable to get metadata from " + filename + ":\r\nMetadata is empty or incorrect");
					}
					catch (Exception x)
					{
						// With several files the user may stop the batch; files already added stay
						// in the list.
						if (dlg.FileNames.Length > 1)
						{
							if (MessageBox.Show(x.Message + "\r\n\r\nContinue opening other files?", Path.GetFileName(filename), MessageBoxButtons.YesNo) == DialogResult.No)
								break;
						}
						else
							MessageBox.Show(x.Message, Path.GetFileName(filename));
					}
				}
				if (node != null)
					browser.Tree.SelectedNode = node;
			}
		}

		private void UnloadFile()
		{
			// The action is offered only when the selected node is an MdNode whose parent is an
			// MdFilesNode, so Parent is set here.
			browser.Tree.SelectedNode.Parent.Nodes.Remove(browser.Tree.SelectedNode);
		}

		public override string LeftText
		{
			// With one child this reads "1 File Loaded"; with none or three, "0 Files Loaded" or
			// "3 Files Loaded".
			get { return string.Format("{0} File{1} Loaded", Nodes.Count, Nodes.Count == 1 ? "" : "s"); }
		}

		public override string RightText
		{
			get { return base.RightText; }
		}

		public override string ClickedPath(MetadataGridView sender, MetadataGridViewCellEventArgs e)
		{
			return FullPath + browser.Tree.PathSeparator + e.RowHeader;
		}

		public override string MdTitle(TreeNode node)
		{
			return "File: " + node.Text;
		}

		public override void Show()
		{
			if (Nodes.Count > 0)
			{
				object[][] rows = new object[Nodes.Count][];
				int r = 0;
				foreach (TreeNode node in Nodes)
				{
					// The date is read from the file system each time the grid is shown, from the
					// path kept in Tag (the node's name is the file name only).
					FileInfo info = new FileInfo((string)node.Tag);
					rows[r++] = new object[] { info.Name, info.LastWriteTime };
				}
				browser.Grid.Show(new string[] { "File Name", "Date" }, rows);
				// Each row header is the file name, which ClickedPath appends to FullPath.
				for (r = 0; r < rows.Length; r++)
					browser.Grid.Rows[r].HeaderCell.Value = rows[r][0];
			}
			else
				browser.Grid.Show(new string[] { "", "Click the Load icon to open a metadata file", "" });
		}
	}
}
