using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace CYLATRA.Utils
{
  /// <summary>
  /// The ListViewSorter allows a target List View to be sorted by any column.
  /// 
  /// The sorter works on List View items only.  To use, create one and then
  /// indicate which column to sort.
  /// </summary>
  /// <remarks>
  /// This object does not use popup menus nor does it change the sort order as
  /// the column is selected multiple times.  The deriving object is responsible for
  /// these actions.
  /// </remarks>
  public class ListViewSorter : IComparer
  {
    private int column = 0;
    private bool blanksSortLast = true;
    /// <summary>
    /// This is 1 for ascending and -1 for descending. Every comparison result is multiplied by it.
    /// </summary>
    protected int sortOrder = 1;

    public ListViewSorter ()
    {
    }

    #region Properties
    /// <summary>
    /// The column number to sort by with the first column being 0.
    /// </summary>
    public int SortedColumn
    {
      get
      { return this.column; }
      set
      { 
        this.column = value;
      }
    }

    /// <summary>
    /// Whether blank values sort after non-blank ones.
    /// </summary>
    public bool BlanksSortLast
    {
      get
      { return this.blanksSortLast; }
      set
      {
        this.blanksSortLast = value;
      }
    }

    public bool Ascending
    {
      get { return this.sortOrder == 1; }
      set { this.sortOrder = value ? 1 : -1; }
    }
    #endregion

    #region IComparer Members
    /// <summary>
    /// Compares the texts of the sorted column of two <see cref="ListViewItem"/> objects.
    /// This method can be overriden to do more complex comparisons in the ListView.
    /// </summary>
    /// <param name="x">the first object being sorted</param>
    /// <param name="y">teh second object being sorted</param>
    /// <returns>negative if x &lt; y, 0 if x == y, positive if x &gt; y</returns>
    /// <exception cref="ArgumentException">If the objects are not List View items</exception>
    public virtual int Compare (object x, object y)
    {
      if (!(x is ListViewItem))
        throw new System.ArgumentException ("Argument must be ListViewItem", "x");
      if (!(y is ListViewItem))
        throw new System.ArgumentException ("Argument must be ListViewItem", "y");

      ListViewItem lvix = x as ListViewItem;
      ListViewItem lviy = y as ListViewItem;
      string cx, cy;

      if (this.column == 0)
      {
	      cx = lvix.Text;
	      cy = lviy.Text;
      }
      else
      {
	      // An item with fewer sub-items than the sorted column counts as blank instead of
	      // throwing.
	      cx = (this.column >= lvix.SubItems.Count) ? "" : lvix.SubItems [this.column].Text;
	      cy = (this.column >= lviy.SubItems.Count) ? "" : lviy.SubItems [this.column].Text;
      }
      // Blank results are also multiplied by sortOrder. So blanks come after non-blank values when
      // ascending and before them when descending.
      if (this.blanksSortLast) {
        if (cx.Length == 0) {
          if (cy.Length == 0)
            return 0;
          return this.sortOrder;
        }
        if (cy.Length == 0)
          return -1 * this.sortOrder;
      }
      // string.Compare with two arguments is culture-sensitive and case-sensitive.
      return string.Compare (cx, cy) * this.sortOrder;
    }
    #endregion
  }
}
