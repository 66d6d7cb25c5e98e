/*
 * Presents one metadata comparison as a node in the browser tree, with its children built lazily
 * from the diff's sub elements. Selecting it fills the shared grid with one column per compared
 * metadata set and one virtual row per sub element. Show loads those rows into virtualRows once,
 * and the grid then pulls cell text and colours through GetCellValue. Sorting goes through a
 * nested comparer whose column and direction can be saved and loaded as a separate sorter object,
 * so the row order survives between showings. Children start as plain placeholder nodes and become
 * real comparison nodes only when Bind is called.
 */
using Zendavan.Rets.Connector.Browser.Plugins;
using Zendavan.Rets.Client;
using System;
using System.Windows.Forms;
using System.Drawing;
using CYLATRA.Utils;
using System.Diagnostics;
using Zendavan.Rets.Metadata;
using System.Text;
using System.Collections.Generic;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
	class MdDiffNode : BrowserNode, IVirtualCellsProvider, ILateBindingNode
	{
		/// <summary>
		/// Stays null when the node is built with the browser-only constructor, which is why
		/// LeftText, RightText and FillMe test it.
		/// </summary>
		MdDiff diff;
		/// <summary>
		/// Becomes true only after FillMe(true); a placeholder fill leaves it false so Bind can
		/// still build the real children.
		/// </summary>
		bool isFilled = false;
		/// <summary>
		/// Pairs of normal and selected background colours, one pair per SameAs group.
		/// </summary>
		static Color[][] diffColor =
		{
			new Color[] {Color.LightBlue, Color.DarkBlue},
			new Color[] {Color.LightGreen, Color.DarkGreen},
			new Color[] {Color.LightPink, Color.DeepPink},
			new Color[] {Color.Yellow, Color.DarkGoldenrod},
			new Color[] {Color.LightCyan, Color.DarkCyan},
			new Color[] {Color.LightGray, Color.DarkGray}
		};
		static void SetCellColor(DataGridViewCell cell, int i)
		{
			// A negative group marks a cell that has no metadata.
			if (i < 0)
			{
				cell.Style.BackColor = Color.White;
				cell.Style.SelectionBackColor = Color.Gray;
			}
			else
			{
				// Groups beyond the table wrap around: SameAs 7 gives 7 % 6 = 1, the green pair.
				Color[] colors = diffColor[i % diffColor.Length];
				cell.Style.BackColor = colors[0];
				cell.Style.SelectionBackColor = colors[1];
			}
		}
		/// <summary>
		/// Sub diffs shown as grid rows, kept in the current sort order; filled once by Show.
		/// </summary>
		List<MdDiff> virtualRows = new List<MdDiff>();
		#region IMdGridViewSorter
		class MdDiffComparer : IMdGridViewSorter, IComparer<MdDiff>
		{
			/// <summary>
			/// Starts on column 1 with no direction set; while sortOrder is 0, Direction reports
			/// Descending and Compare multiplies every name comparison by 0.
			/// </summary>
			int sortIndex = 1;
			int sortOrder = 0;

			#region IMdGridViewSorter Members

			public int SortedIndex
			{
				get
				{
					return sortIndex;
				}
				// Choosing a new column starts ascending (1). Choosing the same column again flips
				// the order; an unset order becomes ascending.
				set
				{
					if (sortIndex != value)
						sortOrder = 1;
					else // sortIndex == value
						sortOrder = (sortOrder == 1) ? -1 : 1;
					sortIndex = value;
				}
			}

			public SortOrder Direction
			{
				get
				{
					if (sortOrder == 1)
						return SortOrder.Ascending;
					else
						return SortOrder.Descending;
				}
			}

			/// <summary>
			/// Returns a separate copy, so later sorts on this comparer do not change the saved
			/// state.
			/// </summary>
			public IMdGridViewSorter Save()
			{
				return new MdDiffComparer() { sortIndex = sortIndex, sortOrder = sortOrder };
			}

			/// <summary>
			/// Copies the other comparer's column and direction and returns true only if either
			/// changed; any sorter that is not an MdDiffComparer changes nothing and returns false.
			/// </summary>
			public bool Load(IMdGridViewSorter sorter)
			{
				bool result = false;
				MdDiffComparer cmp = sorter as MdDiffComparer;
				if (cmp != null)
				{
					if (sortIndex != cmp.sortIndex)
					{
						result = true;
						sortIndex = cmp.sortIndex;
					}
					if (sortOrder != cmp.sortOrder)
					{
						result = true;
						sortOrder = cmp.sortOrder;
					}
				}
				return result;
			}

			#endregion

			#region IComparer<MdDiff> Members

			public int Compare(MdDiff x, MdDiff y)
			{
				try
				{
					// Null rows, and rows with no metadata in the sort column, return 1 or -1
					// before sortOrder is applied, so they go to the end in either direction.
					if (x == null && y == null)
						return 0;
					if (x == null)
						return 1;
					if (y == null)
						return -1;
					MetadataBase mdx = x[sortIndex].Md;
					MetadataBase mdy = y[sortIndex].Md;
					// When neither row has metadata in the sort column, the other columns break
					// the tie.
					if (mdx == null && mdy == null)
						return FullCompare(x, y);
					if (mdx == null)
						return 1;
					if (mdy == null)
						return -1;
					return sortOrder * string.Compare(mdx.Name, mdy.Name);
				}
				catch (Exception ex)
				{
					// A failing comparison is logged and counted as equal, so the sort carries on.
					Diagnostics.Trace(GetType(), "Unable to compare '{0}' to '{1}': {2}", x, y, ex);
					return 0;
				}
			}

			/// <summary>
			/// The leftmost column where at least one row has metadata decides; columns empty in
			/// both are skipped, and rows empty everywhere compare equal. The loop runs over x's
			/// column count and indexes y the same way.
			/// </summary>
			private int FullCompare(MdDiff x, MdDiff y)
			{
				for (int i = 0; i < x.Count; i++)
				{
					MetadataBase mdx = x[i].Md;
					MetadataBase mdy = y[i].Md;
					if (mdx == null && mdy == null)
						continue;
					if (mdx == null)
						return 1;
					if (mdy == null)
						return -1;
					return sortOrder * string.Compare(mdx.Name, mdy.Name);
				}
				return 0;
			}

			#endregion
		}
		MdDiffComparer comparer = new MdDiffComparer();
		#endregion
		public MdDiffNode(MetadataBrowser browser)
			: base(browser)
		{
			// Only this constructor subscribes; the handler adds a Remove action whenever the
			// newly selected tree node's parent is an MdDiffsNode, and RemoveMe removes whichever
			// node is selected.
			browser.AfterNodeSelect += new TreeViewEventHandler(browser_AfterNodeSelect);
		}

		void browser_AfterNodeSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Parent is MdDiffsNode)
				browser.AddAction("Remove", MetadataBrowser.Img.Delete, "Remove this MD comparison", RemoveMe);
		}

		public MdDiffNode(MdDiff diff, MetadataBrowser browser)
			: base(diff.Md == null ? "Not available" : (diff.Md is SYSTEM ? "System" : diff.Md.Name), browser)
		{
			this.diff = diff;
			// Fills children as placeholders only, so building one node does not build its whole
			// subtree.
			FillMe(false);
		}
		#region BrowserNode
		public override string LeftText
		{
			get
			{
				MetadataBase md = diff == null ? null : diff.Md;
				if (md == null)
					return "N/A";
				StringBuilder sb = new StringBuilder();
				if (md is MetadataContainer)
					sb.AppendLine(md.Name + "-List");
				// Walks up to the root; each container ancestor adds a line naming it together
				// with the element just below it, so the text lists the path upward.
				while (md.Ancestor != null)
				{
					if (md.Ancestor is MetadataContainer)
						sb.AppendFormat("{0} {1}\r\n", md.Ancestor.Name, md.Name);
					md = md.Ancestor;
				}
				return sb.ToString();
			}
		}

		public override string RightText
		{
			get
			{
				if (diff == null || diff.Root == null)
					return "N/A";
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Metadata Comparison");
				// One line per metadata set being compared, taken from the diff's root: its system
				// name and version, or a marker when that set has no metadata.
				for (int i = 0; i < diff.Root.Count; i++)
				{
					MdDiffElement me = diff.Root[i];
					if (me.Md == null)
						sb.AppendFormat("(metadata missing)\r\n");
					else
						sb.AppendFormat("{0} {1}\r\n", me.Md.RootSystem.Name, me.Md.Root.Version);
				}
				return sb.ToString();
			}
		}
		/// <summary>
		/// One column for each compared metadata and one row for each sub element; a cell shows
		/// that metadata's name for the element, coloured by its SameAs group. The rows are taken
		/// from the diff once, so a sort chosen earlier stays when the node is shown again.
		/// </summary>
		public override void Show()
		{
			MetadataGridView grid = browser.Grid;

			grid.Rows.Clear();
			grid.Columns.Clear();
			grid.RowHeadersVisible = true;
			grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
			// Column i matches index i of each row's diff; programmatic sort mode keeps the grid
			// from reordering rows by itself.
			for (int i = 0; i < diff.Count; i++)
			{
				grid.Columns.Add(i.ToString(), diff.Name(i));
				grid.Columns[i].SortMode = DataGridViewColumnSortMode.Programmatic;
			}
			if (virtualRows.Count == 0 && diff.Subs != null)
				virtualRows.AddRange(diff.Subs.Values);
			// From here the grid reads rows through VirtualRowsCount and GetCellValue.
			grid.VirtualCellsProvider = this;
		}
		public override string ClickedPath(MetadataGridView sender, MetadataGridViewCellEventArgs e)
		{
			// The row header holds the sub element's name, written by GetCellValue.
			return browser.CreateSubPath(browser.Grid.Rows[e.RowIndex].HeaderCell.Value.ToString(), false);
		}
		void RemoveMe()
		{
			TreeNode node = browser.Tree.SelectedNode;
			node.Parent.Nodes.Remove(node);
		}
		#endregion
		#region IVirtualCellsProvider
		public int VirtualRowsCount
		{
			get
			{
				return virtualRows.Count;
			}
		}

		public object GetCellValue(int rowindex, int columnindex, MetadataGridView grid)
		{
			DataGridViewCell cell = grid.Rows[rowindex].Cells[columnindex];
			// The header is rewritten on every cell request, which is what lets ClickedPath read
			// the row's name back.
			grid.Rows[rowindex].HeaderCell.Value = virtualRows[rowindex].Md.Name;
			MdDiffElement de = virtualRows[rowindex][columnindex];
			if (de == null || de.Md == null)
			{
				SetCellColor(cell, -1);
				return null;
			}
			else
			{
				SetCellColor(cell, de.SameAs);
				return de.Md.Name;
			}
		}
		public IMdGridViewSorter Sorter
		{
			get
			{
				return comparer.Save();
			}
			set
			{
				// Resorts only when the loaded column or direction differs from the current one.
				if (comparer.Load(value))
					virtualRows.Sort(comparer);
			}
		}

		public void SortLines(int columnindex)
		{
			comparer.SortedIndex = columnindex;
			virtualRows.Sort(comparer);
		}

		public SortOrder SortDirection(int columnindex)
		{
			// Only the sorted column reports a direction; every other column reports None.
			if (comparer.SortedIndex == columnindex)
				return comparer.Direction;
			else
				return SortOrder.None;
		}
		#endregion
		#region ILateBindingNode
		/// <summary>
		/// This node wants to fill in its nodes when it is clicked on (to save memory, etc.)
		/// </summary>
		public void Bind()
		{
			FillMe(true);
		}
		#endregion
		private void FillMe(bool really)
		{
			if (isFilled)
				return;
			// Clearing first drops any placeholders left by an earlier FillMe(false).
			Nodes.Clear();
			if (diff != null && diff.Subs != null)
			{
				foreach (string s in diff.Subs.Keys)
				{
					// A real fill creates an MdDiffNode for each sub diff, each of which holds its
					// own placeholders; otherwise a plain node with the key as its text stands in.
					Nodes.Add(really ? new MdDiffNode(diff.Subs[s], browser) : new TreeNode(s));
				}
			}
			isFilled = really;
		}
	}
}
