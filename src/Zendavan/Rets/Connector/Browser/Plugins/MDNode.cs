/*
 * A tree node in a RETS metadata browser that wraps one metadata object and drives the shared grid
 * when selected. Child nodes are built lazily: the constructor adds name-only placeholder
 * TreeNodes, and Bind replaces them with real MdNodes. Show fills the grid in one of two modes.
 * For a single item it adds one row per XML-serialized property. For a container it sets up
 * virtual rows and columns, which GetCellValue, SortLines and SortDirection then read. ClickedPath
 * turns a clicked cell into a browser path, and the nested comparer holds the sort column and
 * direction across redisplays.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using System.Reflection;
using System.Xml.Serialization;

using Zendavan;
using Zendavan.Rets;
using Zendavan.Rets.Metadata;
using Zendavan.Rets.Connector.Browser;

using CYLATRA.Utils;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
	/// <summary>
	/// TreeNode with the current md inside
	/// </summary>
	public class MdNode : BrowserNode, ILateBindingNode, IVirtualCellsProvider
	{
		/// <summary>
		/// May be null when built through the name-only constructor; FillMe then adds no children.
		/// </summary>
		private MetadataBase		md;
		/// <summary>
		/// Set to true only by a real fill, so the placeholder fill done at construction can still
		/// be redone by Bind.
		/// </summary>
		private bool				isFilled = false;		// late binding pattern

		public MetadataBase Md { get { return md; } }

		#region variables for IVirtualCellsProvider (i.e. containers)
			/// <summary>
			/// Rows shown in container mode, one metadata item each; cleared in item mode.
			/// </summary>
			List<MetadataItem>	virtualRows	= new List<MetadataItem>();
			/// <summary>
			/// Parallel to the grid's columns in container mode: entry i is the property shown in
			/// column i. It is null after an item-mode Show.
			/// </summary>
			List<PropertyInfo>	virtualColumns;				// Field properties to display
		#endregion

		#region Constructors

		public MdNode(MetadataBrowser browser) : this("", null, browser)
		{ }

		/// <summary>
		/// md must be non-null here because its Name becomes the node text.
		/// </summary>
		public MdNode(MetadataBase md, MetadataBrowser browser) : this(md.Name, md, browser)
		{ }
		#endregion

		#region private

		/// <summary>
		/// Lives as long as the node, so a sort chosen once is reapplied whenever Show refills the
		/// rows.
		/// </summary>
		MdItemComparer				rowsComparer = new MdItemComparer();

		public MdNode(string name, MetadataBase md, MetadataBrowser browser) : base(name, browser)
		{
			this.md = md;
			// Children become plain TreeNodes holding only names, so the tree can show expandable
			// entries without building the whole hierarchy recursively.
			FillMe(false);				// late binding: fill metadata one level deep only
		}

		public void Bind()
		{
			// Each child built here is an MdNode whose own constructor adds placeholder
			// grandchildren, so expansion proceeds one level at a time.
			FillMe(true);				// asked for a node => next level down are fully instantiated
		}


		private void FillMe(bool really)
		{
			if(isFilled) return;
			// Removes any placeholders before real children are added.
			this.Nodes.Clear();

			if(md != null)
			{
				foreach(object o in md.MetadataContents)
				{
					MetadataBase m = o as MetadataBase;
					// Content entries that are not MetadataBase are skipped.
					if(m != null) Nodes.Add(really ? new MdNode(m, browser) : new TreeNode(m.Name));
				}
			}
			// After Bind this is true and later calls return at once; a placeholder fill leaves it
			// false.
			isFilled = really;
		}
		#endregion


		#region rendering overrides

		/// <summary>
		/// Builds one line per step up the ancestor chain, starting from this node. For example, an
		/// item named "Property" whose ancestor is a container named "Resource" contributes the
		/// line "Resource Property".
		/// </summary>
		public override string LeftText
		{
			get
			{
				MetadataBase m = md;
				StringBuilder title = new StringBuilder();

				// Containers get an extra first line with their own name plus "-List".
				if(m is MetadataContainer)
				{
					title.AppendLine(m.Name + "-List");
				}

				while(m.Ancestor != null)
				{
					if(m.Ancestor is MetadataContainer) title.AppendFormat("{0} {1}\r\n", m.Ancestor.Name, m.Name);
					else if(m is SYSTEM)  title.AppendFormat("System {0}\r\n", (m as SYSTEM).SystemID);
					m = m.Ancestor;
				}

				return title.ToString();
			}
		}

		public override string RightText
		{
			get
			{
				// System id, version and date always come from the root's METADATA-SYSTEM,
				// whichever node is shown.
				METADATASYSTEM ms = md.Root.METADATASYSTEM;

				// traverse the tree show the first Session name up in the tree
				BrowserNode up = this;
				String sess = "RETS Connector";
				// Climbs while parents are MdNodes; the first non-MdNode parent supplies the
				// session title for the topmost MdNode. The default text stands only if no such
				// parent is reached.
				while(up != null) 
				{
					if(!(up.Parent is MdNode)) { sess = (up.Parent as BrowserNode).MdTitle(up); break; }
					
					up = up.Parent as BrowserNode;
				}
				// Long titles are cut to 30 characters plus "...", so a 42-character name becomes
				// 33 characters.
				if(sess.Length > 30) sess = sess.Substring(0,30)+"...";

				return String.Format("{0}\r\n\r\n{1}\r\nVersion {2}\r\n{3}", sess, ms.System.SystemID, ms.Version, ms.Date);
			}
		}
		#endregion rendering overrides

		#region cell rendering and hyperlinks

		/// <summary>
		/// Set up the rendering for the grid depending on the renderer
		/// For containers, prepare virtualCellsprovider
		/// </summary>
		public override void Show()
		{
			MetadataGridView	grid = browser.Grid;
	
			// Every Show starts from an empty grid, so switching nodes never mixes rows or
			// columns.
			grid.Rows.Clear();
			grid.Columns.Clear();
			grid.RowHeadersVisible = true;
			if(md is MetadataItem)		// details, render as Params.Value Params.Description
			{
				// Detaching the virtual provider makes the grid display the real rows added below.
				virtualColumns		= null;
				grid.VirtualCellsProvider = null;
				virtualRows.Clear();

				grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;

				grid.Columns.Add("Value", "");
				grid.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				grid.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;

				foreach(PropertyInfo pi in md.GetType().GetProperties())
				{
					// Properties whose names start with an underscore are hidden.
					if(pi.Name[0] == '_') continue;							// skip metadata_ ContainerOrder columns
					// Only the first XmlElement or XmlAttribute attribute counts; properties with
					// neither are not shown.
					foreach(Attribute a in pi.GetCustomAttributes(false))
					{
						if(a is XmlElementAttribute)
						{
							grid.Rows.Add(pi.GetValue(md, null));
							grid.Rows[grid.Rows.Count-1].HeaderCell.Value = (a as XmlElementAttribute).ElementName;
							break;
						}
						else if(a is XmlAttributeAttribute)
						{
							grid.Rows.Add(pi.GetValue(md, null));
							grid.Rows[grid.Rows.Count-1].HeaderCell.Value = (a as XmlAttributeAttribute).AttributeName;
							break;
						}
					}
				}
			}
			else if(md is MetadataContainer)		//show each matadata item on a row
			{
				grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;

				virtualColumns = new List<PropertyInfo>();

				// Expect all items of a container to be homogeneous so we can
				// display them as columns
				MetadataContainer m = md as MetadataContainer;
				// Columns come from the first item only. The container's items are assumed to
				// share one type.
				MetadataBase item = m.Sub(0);
				if(item != null)
				{
					foreach(PropertyInfo pi in item.GetType().GetProperties())
					{
						if(pi.Name[0] == '_') continue;							// skip metadata_ ContainerOrder columns
						// Child containers such as Tables under a Class get no column.
						if(pi.PropertyType.IsSubclassOf(typeof(MetadataContainer))) continue;	// skip Tables under Class, etc.
						foreach(Attribute a in pi.GetCustomAttributes(false))
						{
							if(a is XmlElementAttribute)
							{
								grid.Columns.Add((a as XmlElementAttribute).ElementName, (a as XmlElementAttribute).ElementName);
								virtualColumns.Add(pi);
							}
							else if(a is XmlAttributeAttribute)
							{
								grid.Columns.Add((a as XmlAttributeAttribute).AttributeName, (a as XmlAttributeAttribute).AttributeName);
								virtualColumns.Add(pi);
							}
							else continue;
							// Programmatic mode keeps the grid from sorting by itself; ordering is
							// done by SortLines.
							grid.Columns[grid.Columns.Count-1].SortMode = DataGridViewColumnSortMode.Programmatic;
							break;
						}
					}
					virtualRows.Clear();
				}
				// The foreach casts every content entry to MetadataItem.
				foreach(MetadataItem mi in m.MetadataContents)
				{
					virtualRows.Add(mi);
				}
				if(rowsComparer.SortedProperty != null) virtualRows.Sort(rowsComparer);	// refilled rows keep the sort chosen before
				// Assigned last, once rows and columns are ready to be read through GetCellValue.
				grid.VirtualCellsProvider = this;
				
			}

		}

		/// <summary>
		/// translate a click on a cell into the next display level of the browser
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		public override string ClickedPath(MetadataGridView sender, MetadataGridViewCellEventArgs e)
		{
			// Falls back to the current node's path whenever a click should not navigate.
			String path = base.FullPath;
			// Clicks on the column header row keep the current path.
			if(e.RowIndex < 0) return path;

			string cellname = e.ColumnIndex < 0 ? e.RowHeader : e.CellText;


			MetadataBase md = Md;
			string colname;
			if(md is MetadataContainer)
			{
				if (cellname.Length==0) return path;
				if (e.RowHeader.Length==0) return path;

				// In container mode the row header names the item, and the column header selects
				// the link below.
				md = (md as MetadataContainer).Sub(e.RowHeader);
				colname = e.ColumnHeader;
			}
			else
			{
				// In item mode the row header is the property name, and its value is read from the
				// single value column.
				colname = e.RowHeader;
				object o = browser.Grid[0, e.RowIndex].Value;
				cellname = o == null ? "" : o.ToString();
				// Rows named METADATA-... link to the child named by their value.
				if(colname.StartsWith("METADATA-"))
				{
					return string.IsNullOrEmpty(cellname) ? path : browser.CreateSubPath(cellname, false);
				}
			}
	
			// Dispatches on the runtime type name. The empty column name covers clicks where no
			// column header applies, such as a container row header.
			switch (md.GetType().Name)
			{
				case "Resource":
					switch(colname)
					{
                        case "ClassCount":
                        case "ResourceID":
                        case "StandardName":
                        case "ClassVersion":
                        case "VisibleName":
                        case "ClassDate":
                        case "":
                            return browser.CreatePath(4, md.Name, "Class");

                        // KeyField opens the Field entry named by the cell's value.
                        case "KeyField": return browser.CreatePath(4, md.Name, "Class", "", "Field", cellname);

						case "ObjectDate":
						case "ObjectVersion":		return browser.CreatePath(4, md.Name, "Object");
						case "SearchHelpDate":
						case "SearchHelpVersion":	return browser.CreatePath(4, md.Name, "SearchHelp");
						case "EditMaskDate":
						case "EditMaskVersion":		return browser.CreatePath(4, md.Name, "EditMask");
						case "LookupDate":
						case "LookupVersion":		return browser.CreatePath(4, md.Name, "Lookup");
						case "UpdateDate":
						case "UpdateVersion":		return browser.CreatePath(4, md.Name, "Update");
						case "UpdateHelpDate":
						case "UpdateHelpVersion":	return browser.CreatePath(4, md.Name, "UpdateHelp");
						case "ValidationExpressionDate":
						case "ValidationExpressionVersion":	return browser.CreatePath(4, md.Name, "ValidationExpression");
						case "ValidationLookupDate":
						case "ValidationLookupVersion":		return browser.CreatePath(4, md.Name, "ValidationLookup");
						case "ValidationExternalDate":
						case "ValidationExternalVersion":	return browser.CreatePath(4, md.Name, "ValidationExternal");
					}
					break;
				case "Class":
					switch(colname)
					{
						case "ClassName":
						case "StandardName":
						case "VisibleName":
						case "TableVersion":
						case "TableDate":
						case "":			return browser.CreatePath(6, md.Name, "Field");
					
						case "UpdateVersion":
						case "UpdateDate":		return browser.CreatePath(6, md.Name, "UpdateType");
						case "ClassTimeStamp":
						case "DeletedFlagField":	return browser.CreatePath(6, md.Name, "Field", cellname);
					}
					break;
				case "Field":
					switch(colname)
					{
                        case "MetadataEntryID":
                        case "SystemName":
                        case "StandardName":
                        case "LongName":
                        case "DBName":
                        case "ShortName":
                        case "":            return browser.CreatePath(8, md.Name);

                        //--- value is a pointer
                        case "EditMaskID":      return browser.CreatePath(5, "EditMask", cellname);
						case "LookupName":			return browser.CreatePath(5, "Lookup", cellname, "LookupType");
						case "UpdateType":			return browser.CreatePath(7, "UpdateType", cellname, "UpdateField");
						case "SearchHelpID":		return browser.CreatePath(5, "SearchHelp", cellname);
					}
					break;
				case "UpdateType":
					switch(colname)
					{
						case "":
						case "MetadataEntryID":
						case "UpdateName":
						case "UpdateTypeVersion":
						case "UpdateTypeDate":	return browser.CreatePath(8, md.Name, "UpdateField");
						case "KeyField":		return browser.CreatePath(7, "Field", cellname);
					}
					break;
				case "UpdateField":
					switch(colname)
					{
						case "":
						case "MetadataEntryID":	return browser.CreatePath(10, md.Name);
						case "SystemName":		return browser.CreatePath(7, "Field", (md as UpdateField).SystemName);
						// Nothing is navigated here: a popup lists the flag digits found in the
						// value, and the path stays unchanged. For example, "1,3" lists Display
						// Only and Autopop.
						case "Attributes":		var cflags = new ContextMenu();
												if(cellname.Contains("1")) cflags.MenuItems.Add("1 - Display Only");
												if(cellname.Contains("2")) cflags.MenuItems.Add("2 - Required");
												if(cellname.Contains("3")) cflags.MenuItems.Add("3 - Autopop");
												if(cellname.Contains("4")) cflags.MenuItems.Add("4 - Interactive Validate");
												if(cellname.Contains("5")) cflags.MenuItems.Add("5 - Clear On Cloning");
												cflags.Show(browser.Grid, browser.Grid.PointToClient(Cursor.Position));
												break;
						// A single id navigates directly. Several ids open a menu, and each
						// entry's Tag holds its path for ShowValexp.
						case "ValidationExpressionID": string[] vnames = cellname.Split(',');
												switch(vnames.Length)
												{
													case 1:	return browser.CreatePath(5, "ValidationExpression", vnames[0]);
													case 0: break;
													default:
												var cexp = new ContextMenu();
												foreach(string vn in vnames)
												{
													var mi = new MenuItem(vn, ShowValexp);
													mi.Tag = browser.CreatePath(5, "ValidationExpression", vn);
													cexp.MenuItems.Add(mi);
												}
												cexp.Show(browser.Grid, browser.Grid.PointToClient(Cursor.Position));
												break;
													
												}
												break;
						case "UpdateHelpID":	return browser.CreatePath(5, "UpdateHelp", cellname);
						case "ValidationLookupName":	return browser.CreatePath(5, "ValidationLookup", cellname, "ValidationLookupType");
						case "ValidationExternalName":	return browser.CreatePath(5, "ValidationExternal", cellname);
					}
					break;
				case "ForeignKey":
					// Foreign key links are built from the object's own ids, not from the clicked
					// cell text.
					var fk = md as ForeignKey;
					switch(colname)
					{
						case "":
						case "ForeignKeyID":			return browser.CreatePath(4, md.Name);
						case "ChildResourceID":			return browser.CreatePath(3, "Resource", fk.ChildResourceID, "Class");
						case "ChildClassID":			return browser.CreatePath(3, "Resource", fk.ChildResourceID, "Class", fk.ChildClassID, "Field");
						case "ChildSystemName":			return browser.CreatePath(3, "Resource", fk.ChildResourceID, "Class", fk.ChildClassID, "Field", fk.ChildSystemName);
						case "ParentResourceID":		return browser.CreatePath(3, "Resource", fk.ParentResourceID, "Class");
						case "ParentClassID":			return browser.CreatePath(3, "Resource", fk.ParentResourceID, "Class", fk.ParentClassID, "Field");
						case "ParentSystemName":		return browser.CreatePath(3, "Resource", fk.ParentResourceID, "Class", fk.ParentClassID, "Field", fk.ParentSystemName);
                    }
					break;
				default:
					// Other types navigate to the child named by the row header.
					return browser.CreateSubPath(e.RowHeader, true);
			}
			return path;
		}

		private void ShowValexp(object sender, EventArgs e)
		{
			// Reads the path stored in the Tag of the clicked menu item.
			browser.SelectNode(((MenuItem)sender).Tag.ToString());
		}

		#endregion cell rendering and hyperlinks

		#region virtual cells protocol implementation

		public int VirtualRowsCount
		{
			get { return virtualRows.Count; }
		}

		/// <summary>
		/// Needs a container-mode Show first so that virtualColumns is set. As it reads each cell,
		/// it also writes the item name into the row header.
		/// </summary>
		public object GetCellValue(int rowindex, int columnindex, MetadataGridView grid)
		{
			if (virtualRows != null)
			{
				MetadataItem mi = virtualRows[rowindex];
				if (mi == null) return null;
				grid.Rows[rowindex].HeaderCell.Value = mi.Name;

				return virtualColumns[columnindex].GetValue(mi, null);
			}
			return null;

		}

		public void SortLines(int columnindex)
		{
			// The SortedProperty setter flips the direction when the same column is chosen again.
			rowsComparer.SortedProperty = virtualColumns[columnindex];
			virtualRows.Sort(rowsComparer);
		}

		public SortOrder SortDirection(int columnindex)
		{
			if(rowsComparer.SortedProperty == null) return SortOrder.None;
			// Only the currently sorted column reports a direction; all other columns report None.
			if(virtualColumns[columnindex] != rowsComparer.SortedProperty) return SortOrder.None;
			return rowsComparer.Direction;
		}

		public IMdGridViewSorter Sorter
		{
			// Returns a separate copy, so later clicks do not change a saved sorter.
			get { return rowsComparer.Save(); }
			// Rows are sorted again only when the loaded state differs from the current one.
			set { if(rowsComparer.Load(value)) virtualRows.Sort(rowsComparer); }
		}

		#endregion VirtualCells protocol implementation
		#region MdItemComparer class

		class MdItemComparer : IMdGridViewSorter, IComparer<MetadataItem>
		{
			private PropertyInfo sortedProperty;
			/// <summary>
			/// Multiplier for every comparison: 1 means ascending and -1 means descending.
			/// </summary>
			private int sortOrder = 1;

			public PropertyInfo SortedProperty
			{ get { return sortedProperty; }
				set {
					// Clicking column A sorts ascending, clicking A again sorts descending, and
					// then clicking B sorts ascending.
					if (sortedProperty != value) sortOrder = 1;
					else sortOrder *= -1;
					sortedProperty = value;
				}
			}

			public SortOrder Direction { get { return sortOrder == 1 ? SortOrder.Ascending : SortOrder.Descending; } }

			public IMdGridViewSorter Save()
			{
				return new MdItemComparer {sortedProperty = sortedProperty, sortOrder = sortOrder};
			}

			public bool Load(IMdGridViewSorter sorter)
			{
				bool changed = false;
				// Sorters of any other type are ignored, and Load reports no change.
				MdItemComparer sender = sorter as MdItemComparer;
				if(sender != null)
				{
					if(sortedProperty != sender.sortedProperty)
					{
						changed = true;
						sortedProperty = sender.sortedProperty;
					}
					if(sortOrder != sender.sortOrder)
					{
						changed = true;
						sortOrder = sender.sortOrder;
					}
				}
				return changed;
			}

			#region IComparer members

			public int Compare(MetadataItem x, MetadataItem y)
			{
				try
				{
					if (x == null && y == null) return 0;
					// Nulls are checked before the direction multiplier, so a null item sorts
					// first in both directions.
					if (x == null) return -1;
					if (y == null) return 1;

					if(sortedProperty == null)
					{
						return sortOrder * string.Compare(x.ToString(), y.ToString(), true);
					}

					// Compares the property values' text; ties fall back to a case-insensitive
					// comparison of the items' text.
					int result = sortOrder * string.Compare(sortedProperty.GetValue(x, null).ToString(),
										sortedProperty.GetValue(y, null).ToString());
					if(result != 0) return result;

					return sortOrder * string.Compare(x.ToString(), y.ToString(), true);
				}
				catch (Exception e)
				{
					// Any failure, such as a null property value, is traced, and the items count
					// as equal.
					Diagnostics.Trace(this.GetType(), "Unable to compare '{0}' to '{1}': {2}", x, y, e);
				}

				return 0;
			}

			public int Compare(object x, object y)
			{
				// Arguments that are not MetadataItem become null and are ordered by the null
				// rules above.
				return Compare(x as MetadataItem, y as MetadataItem);
			}

			#endregion
		}


		#endregion MdItemComparer class

	}
}
