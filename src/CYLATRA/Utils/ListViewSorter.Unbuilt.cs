/*
 * Orders ListViewItems by the text of one column, for any API taking a non-generic IComparer. Set
 * the column, direction and blank handling through the properties before sorting.
 */
using System;
using System.Windows.Forms;

namespace CYLATRA.Utils {

	public class ListViewSorter : System.Collections.IComparer {
		private int column;
		private bool blanksSortLast = true;
		/// <summary>
		/// Holds 1 for ascending or -1 for descending, and every result is multiplied by it.
		/// </summary>
		protected int sortOrder = 1;

		public ListViewSorter() {
		}

		public int SortedColumn {
			get { return column; }
			set { column = value; }
		}

		public bool BlanksSortLast {
			get { return blanksSortLast; }
			set { blanksSortLast = value; }
		}

		/// <summary>
		/// Set to true or false.
		/// </summary>
		public bool Ascending {
			get { return sortOrder == 1; }
			set { sortOrder = value ? 1 : -1; }
		}

		public virtual int Compare(object x, object y) {
			if (!(x is ListViewItem)) { throw new ArgumentException("Argument must be ListViewItem", "x"); }
			if (!(y is ListViewItem)) { throw new ArgumentException("Argument must be ListViewItem", "y"); }

			var itemx = x as ListViewItem;
			var itemy = y as ListViewItem;
			string sx, sy;

			if (column == 0) {
				sx = itemx.Text;
				sy = itemy.Text;
			} else {
				// A missing subitem counts as blank text, so rows with fewer columns don't throw.
				sx = column >= itemx.SubItems.Count ? "" : itemx.SubItems[column].Text;
				sy = column >= itemy.SubItems.Count ? "" : itemy.SubItems[column].Text;
			}
			// Blank text ranks above non-blank text before the direction is applied, so blanks
			// come last when ascending and first when descending.
			if (blanksSortLast) {
				if (sx.Length == 0) {
					if (sy.Length == 0) { return 0; } else { return sortOrder; }
				} else if (sy.Length == 0) { return -1 * sortOrder; }
			}
			return string.Compare(sx, sy) * sortOrder;
		}
	}
}
