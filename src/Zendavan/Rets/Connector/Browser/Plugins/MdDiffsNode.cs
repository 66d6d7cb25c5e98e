/*
 * Root tree node that collects metadata comparisons: it registers itself in the browser tree when
 * constructed, lists its comparison children in the grid, and offers an Add action that asks which
 * metadata to compare and appends a new comparison node under a unique name.
 */
using Zendavan.Rets.Connector.Browser.Plugins;
using System;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
	class MdDiffsNode : BrowserNode
	{
		public MdDiffsNode(MetadataBrowser browser)
			: base("MD Comparison", browser)
		{
			browser.AddPluginNode(browser.Tree.Nodes, this);
		}

		public override string[] ListsAfter
		{
			get
			{
				return new string[] { "ServersNode", "MdFilesNode" };
			}
		}

		public override string LeftText
		{
			get
			{
				return "Metadata differencies";
			}
		}

		public override void Show()
		{
			if (Nodes.Count > 0)
			{
				Object[][] rows = new Object[Nodes.Count][];
				int index = 0;
				// Each child is cast to MdDiffWrapperNode; every child that CompareMetadata adds
				// is one.
				foreach (MdDiffWrapperNode n in Nodes)
				{
					rows[index++] = new object[] { n.Name, n.Count };
				}

				browser.Grid.Show(new string[] { "Name", "Count" }, rows);
			}
			else
			{
				browser.Grid.Show(new string[] { "", "Click the Add icon to compare metadata", "" });
			}
			browser.AddAction("Add", MetadataBrowser.Img.Plus, "Compare two or more sets of metadata", CompareMetadata);
		}
		private void CompareMetadata()
		{
			MdDiffSelectDlg sel = new MdDiffSelectDlg();
			if (sel.ShowDialog() == DialogResult.OK)
			{
				try
				{
					System.Collections.Generic.List<MdDiffTopElement> diffs = new System.Collections.Generic.List<MdDiffTopElement>();
					foreach (MdDiffTopElement el in sel.Items)
						diffs.Add(el);
					string name = sel.ComparisonName;
					int i = 0;
					// Rescans the children after each rename until none has the name: with "A" and
					// "A (1)" taken, "A" becomes "A (1)" and then "A (2)".
					for (bool ok = false; ok == false; )
					{
						ok = true;
						foreach (TreeNode node in Nodes)
						{
							if (name == node.Name)
							{
								ok = false;
								name = string.Format("{0} ({1})", sel.ComparisonName, ++i);
								break;
							}
						}
					}
					MdDiffWrapperNode wrapper = new MdDiffWrapperNode(name, diffs.ToArray(), browser);
					Nodes.Add(wrapper);
					browser.Tree.SelectedNode = wrapper;
				}
				catch (Exception ex)
				{
					// Errors from building the comparison are shown to the user instead of
					// propagating.
					MessageBox.Show(ex.Message, "Unable to compare metadata");
				}
			}
		}
	}
}
