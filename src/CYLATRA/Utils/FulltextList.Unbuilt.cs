using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CYLATRA.Utils
{
  // Summary:
  //     List box that shows each item once for every word it contains,
  //     so the items can be looked up by any of their words.
  public class FulltextList : ListBox
  {
    private IContainer components;
    private ColumnHeader columnHeader1;

    // Summary:
    //     Initializes a new instance of the FulltextList class.
    public FulltextList ()
    {
      InitializeComponent ();
    }

    public class FullTextListItem
    {
      private object item;
      private string left;
      private string right;
      private FulltextList.FullTextListItem next;

      public FullTextListItem (object item, int brk, FullTextListItem prev)
      {
        this.item = item;
        var txt = item.ToString ();
        this.left = txt.Substring (0, brk);
        this.right = txt.Substring (brk);

        if (prev == null)
          this.next = this;
        else
        {
          this.next = prev.next;
          prev.next = this;
        }
      }

      public object RemoveFrom (ListBox list)
      {
        FulltextList.FullTextListItem ftli = this;
        list.Items.Remove (this);
        while ((ftli = ftli.next) != this)
          list.Items.Remove (ftli);

        return item;
      }

      public object Item
      { get { return item; } }
      public string Left
      { get { return left; } }
      public string Right
      { get { return right; } }

      override public string ToString ()
      { return right + ", " + left; }
    }

    public void AddItem (object item)
    {
      string txt = item.ToString ();

      FulltextList.FullTextListItem current = 
        new FulltextList.FullTextListItem (item, 0, null);
      this.Items.Add (current);

      for (int i = 1; i < txt.Length; ++i)
      {
        //
        // We want to split into words, not characters. First check that the
        // combination of this char and previous char constitute a start of a word
        //
        if (Char.IsWhiteSpace (txt [i-1]) && !Char.IsWhiteSpace (txt [i]))
        {
          current = new FulltextList.FullTextListItem (item, i, current);
          this.Items.Add(current);
        }
      }
    }

    public object RemoveItem (FulltextList.FullTextListItem item)
    { return item.RemoveFrom (this); }
    public object RemoveItem (int index)
    { return RemoveItem (this.Items [index] as FulltextList.FullTextListItem); }

    //
    // Returns the "original" item, not the representation in the list box.
    //
    public object this [int index]
    {
      get
      { return (Items [index] as FulltextList.FullTextListItem).Item; }
    }

    private void FulltextList_DrawItem (object sender, DrawItemEventArgs e)
    {
      if (e.Index < 0 || e.Index >= this.Items.Count)
        return;

      Graphics graph = e.Graphics;
      Rectangle rect = e.Bounds;
      e.DrawBackground ();
      e.DrawFocusRectangle ();

      // figure out the centre between the columns - could also be any fixed 
      // width that you choose
      int center = rect.Width / 3;
      //
      // We draw the item as two columns, and within left one we truncate the
      // searched last name to fit, instead of cut it off
      //
      string left = "";
      string right = "";
      if (Items [e.Index] is FulltextList.FullTextListItem)
      {
        FulltextList.FullTextListItem current = 
          Items [e.Index] as FulltextList.FullTextListItem;
        left = current.Left;
				SizeF sizeString = graph.MeasureString (left, this.Font);
        int width;
				width = (int) sizeString.Width;
        if (width > center)
        {
          left = "..." + left.Substring (1);
          while (left.Length > 0 && (width = (int) graph.MeasureString (left, this.Font).Width) >= center)
          {
            if (left.Length > 4)
              left = "..." + left.Substring (4);
            else if (left.Length > 1)
              left = left.Substring (1);
            else
              left = "";
          }
        }
        right = current.Right;
      }
      else
        right = Items [e.Index].ToString ();

      // Prepare the arguments to DrawString()
      Brush brush = new SolidBrush (e.ForeColor);
      StringFormat format = StringFormat.GenericDefault;
      format.Trimming = StringTrimming.EllipsisCharacter;
      format.Alignment = StringAlignment.Far;
      // Draw the columns. 
      graph.DrawString (left, this.Font, brush, 
          new Rectangle (rect.X, rect.Y, center, rect.Height), format);
      format.Alignment = StringAlignment.Near;
      graph.DrawString (" " + right, this.Font, brush, 
          new Rectangle (rect.X + center, rect.Y, 
          rect.Width - center, rect.Height), format);
    }

    private void FulltextList_Resize (object sender, EventArgs e)
    {
      this.Invalidate ();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose ();
      }
      base.Dispose (disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();
      // 
      // columnHeader1
      // 
      this.columnHeader1.Width = 600;
      // 
      // FulltextList
      // 
      this.DrawMode = DrawMode.OwnerDrawFixed;
      this.IntegralHeight = false;
      this.Size = new System.Drawing.Size (402, 233);
      this.Sorted = true;

      this.DrawItem += new System.Windows.Forms.DrawItemEventHandler (this.FulltextList_DrawItem);
      this.Resize += new System.EventHandler (this.FulltextList_Resize);
      this.ResumeLayout (false);

    }
    #endregion
  }
}
