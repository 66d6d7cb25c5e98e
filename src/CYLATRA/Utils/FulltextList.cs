/*
 * An owner-drawn, sorted list box that adds one entry for every word start in an item's text, so
 * the item can be found by any of its words. Each entry splits the text at its break and sorts by
 * the part from the break onward, because ToString puts that part first. The part before the break
 * is drawn right-aligned in the first third of the row, and the rest follows it. The entries of
 * one item are linked in a ring, so removing any of them removes them all.
 */
using System;
using System.Drawing;
using System.Data; using System.Windows.Forms;

namespace CYLATRA.Utils
{
	/// <summary>
	/// ListBox displaying items fully visible and aligned vertically.
	/// </summary>
	public class FulltextList : System.Windows.Forms.ListBox
	{
		public class FullTextListItem 
		{
			object item;
			string left;
			string right;
			/// <summary>
			/// Circular link to the next entry of the same item; a lone entry points to itself.
			/// </summary>
			FullTextListItem next;

			public FullTextListItem(object item, int brk, FullTextListItem prev) 
			{
				this.item = item;
				string text = item.ToString();
				// Splits at brk, which must lie within the text. For example, "red apple" at 4
				// gives Left "red " and Right "apple".
				left = text.Substring(0,brk);
				right = text.Substring(brk);
				if (prev == null) 
					next = this;
				else 
				{
					// Inserts this entry after prev in the ring.
					next = prev.next;
					prev.next = this;
				}
			}
			public object RemoveFrom(ListBox list) 
			{
				FullTextListItem n = this;
				list.Items.Remove(this);
				while ((n = n.next) != this)	// remove all entries of the same item
					list.Items.Remove(n);
				return item;
			}
			public object Item 
			{
				get 
				{
					return item;
				}
			}
			public string Left 
			{
				get 
				{
					return left;
				}
			}
			public string Right 
			{
				get 
				{
					return right;
				}
			}
			public override string ToString()
			{
				// This string is the sort key, e.g. "apple, red ".
				return right + ", " + left;
			}
		}
		private System.Windows.Forms.ColumnHeader columnHeader1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public FulltextList()
		{
			InitializeComponent();
		}
		public void AddItem(object item) 
		{
			string text = item.ToString();
			FullTextListItem n = new FullTextListItem(item,0,null);
			Items.Add(n);
			for (int i = 1; i < text.Length; i++) 
			{
				// A break falls on each non-space character that follows whitespace. "red apple"
				// adds a second entry at 4; text with no inner words keeps only the entry at 0.
				if (Char.IsWhiteSpace(text[i-1]) && !Char.IsWhiteSpace(text[i])) 
				{
					n = new FullTextListItem(item,i,n);
					Items.Add(n);
				}
			}
		}
		public object RemoveItem(FullTextListItem item) 
		{
			return item.RemoveFrom(this);
		}
		public object RemoveItem(int index) 
		{
			return RemoveItem(Items[index] as FullTextListItem);
		}
		public object this[int index] 
		{
			get 
			{
				// Returns the underlying item, not the entry.
				return (Items[index] as FullTextListItem).Item;
			}
		}
		private void FulltextList_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= Items.Count)
				return;
			Graphics gfx = e.Graphics;
			Rectangle bounds = e.Bounds;
			e.DrawBackground();
			e.DrawFocusRectangle();
			// For example, a width of 402 gives a 134-pixel left column.
			int mid = bounds.Width / 3; // 1/3 of panel
			string left="", right="";
			if (Items[e.Index] is FullTextListItem) 
			{
				FullTextListItem item = Items[e.Index] as FullTextListItem;
				left = item.Left;
				if ((int)gfx.MeasureString(left,Font).Width > mid) 
				{
					// Shortens from the start and keeps an ellipsis. Each loop step removes the
					// ellipsis plus one more original character and then re-adds the ellipsis;
					// strings of four or fewer characters lose one character at a time until they
					// fit or are empty.
					left = "..." + left.Substring(1);
					while (left.Length > 0 && (int)gfx.MeasureString(left,Font).Width >= mid) 
					{
						if (left.Length > 4)
							left = "..." + left.Substring(4);
						else if (left.Length > 1)
							left = left.Substring(1);
						else
							left = "";
					}
				}
				right = item.Right;
			}
			else
				right = Items[e.Index].ToString();
			Brush brush = new SolidBrush(e.ForeColor);
			StringFormat format = StringFormat.GenericDefault;
			format.Trimming = StringTrimming.EllipsisCharacter;
			format.Alignment = StringAlignment.Far;
			gfx.DrawString(left,Font,brush,new Rectangle(bounds.X,bounds.Y,mid,bounds.Height),format);
			format.Alignment = StringAlignment.Near;
			gfx.DrawString(" " + right,Font,brush,new Rectangle(bounds.X+mid,bounds.Y,bounds.Width-mid,bounds.Height),format);
		}
		private void FulltextList_Resize(object sender, System.EventArgs e)
		{
			// The column split depends on the width, so all rows are redrawn.
			Invalidate();
		}
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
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
			this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.IntegralHeight = false;
			this.Size = new System.Drawing.Size(402, 233);
			this.Sorted = true;
			this.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.FulltextList_DrawItem);
			this.Resize += new System.EventHandler(this.FulltextList_Resize);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
