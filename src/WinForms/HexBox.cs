using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace WinForms
{
	/// <summary>
	/// HexBox - a control to edit and view binary data
	/// It consist of a three horisontal panes. One for addresses, one for hex data and character view
	/// HexBox is a UserControl
	/// </summary>
	public class HexBox : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The three panes must stay in step. Pane string positions are converted to data indices
		/// and back by the index translation methods, which rely on the exact line layout that
		/// MakeAddrs, MakeHex and MakeTex produce.
		/// </summary>
		private System.Windows.Forms.TextBox txtAddr;
		private System.Windows.Forms.TextBox txtHex;
		private System.Windows.Forms.TextBox txtText;
		private System.Windows.Forms.VScrollBar scroller;
		private System.Windows.Forms.Panel panel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Never null after construction. SetData replaces it.
		/// </summary>
		private byte[] data = new byte[0];
		private int lineHeight = 10; // height of each "line"
		private int numLinesInBox = 1;
		/// <summary>
		/// Data indices, with selectionEnd exclusive. They are absolute into data, not relative to
		/// the visible lines.
		/// </summary>
		private int selectionStart = 0;
		private int selectionEnd = 0;

		public HexBox()
		{
			InitializeComponent();
			RecalculateLineSize();
		}
		/// <summary>
		/// Sets the data presented by the control
		/// </summary>
		/// <param name="text">Text to set</param>
		/// <param name="encoding">Encoding to use</param>
		public void SetData(string text, Encoding encoding)
		{
			// set the text in the box
			SetData(encoding.GetBytes(text)); // encode into bytes and show
		}
		/// <summary>
		/// Sets the data presented by the control
		/// </summary>
		/// <param name="data"></param>
		public void SetData(byte[] data)
		{
			this.data = data;
			// Old selection and scroll positions may lie beyond the new data, so they are reset
			// before line counts are recalculated.
			selectionStart = selectionEnd = scroller.Value = 0;
			RecalculateLineSize(); // changing data may change number of lines
			RecalculateScroller();
			RewriteBoxes();
		}

		#region Properties
		/// <summary>
		/// Set/Get font for control
		/// </summary>
		public override Font Font 
		{
			get 
			{
				return base.Font;
			}
			set 
			{
				// Only the size and style are taken from value. The family stays that of txtHex,
				// because the column math assumes every character has the same width.
				Font fnt = new Font(txtHex.Font.FontFamily,value.Size,value.Style,value.Unit,value.GdiCharSet,txtHex.Font.GdiVerticalFont);
				txtHex.Font = txtAddr.Font = txtText.Font = base.Font = fnt;
				RecalculateLineSize();
				RecalculateScroller();
				RewriteBoxes();
			}
		}
		/// <summary>
		/// Set/Get the foreground color in control
		/// </summary>
		public override Color ForeColor 
		{
			get 
			{
				return txtText.ForeColor;
			}
			set 
			{
				txtHex.ForeColor = txtText.ForeColor = txtAddr.ForeColor = value;
			}
		}
		/// <summary>
		/// Set/Get the background (panes) color in control
		/// </summary>
		public virtual Color PaneBackColor 
		{
			get 
			{
				return txtText.BackColor;
			}
			set 
			{
				txtHex.BackColor = txtAddr.BackColor = txtText.BackColor = value;
			}
		}
		#endregion

		/// <summary>
		/// The pane strings hold only the visible lines, so after scrolling the selection must be
		/// re-applied relative to the new scroller.Value.
		/// </summary>
		private void scroller_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			RewriteBoxes();
			SetAddrSelection();
			SetHexSelection();
			SetTextSelection();
		}
		private void HexBox_Resize(object sender, System.EventArgs e)
		{
			RecalculateScroller();
			RewriteBoxes();
			// The panes are laid left to right with 4 pixel gaps, using widths from
			// RecalculateLineSize.
			txtAddr.Left = 4;
			txtHex.Left = txtAddr.Right+4;
			txtText.Left = txtHex.Right+4;
		}
		private void PropagateTextSelection(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			PropagateTextSelection();
		}
		private void PropagateTextSelection(object sender, System.EventArgs e)
		{
			PropagateTextSelection();
		}
		private void PropagateTextSelection(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			PropagateTextSelection();
		}
		private void PropagateHexSelection(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			PropagateHexSelection();
		}
		private void PropagateHexSelection(object sender, System.EventArgs e)
		{
			PropagateHexSelection();
		}
		private void PropagateHexSelection(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			PropagateHexSelection();
		}

		protected override Point ScrollToControl(Control activeControl)
		{
			// Keeps the current scroll position instead of scrolling a focused pane into view.
			return DisplayRectangle.Location;
		}
		#region Recalculation
		/// <summary>
		/// Recalculates the size of the "lines" in boxes
		/// </summary>
		private void RecalculateLineSize()
		{
			// Each pane is sized to fit one full line of its sample text. The line height is the
			// tallest of the three.
			lineHeight = Math.Max(RecalculateLineSize(txtAddr, String.Format("{0:X4}", data.Length)),
				Math.Max(RecalculateLineSize(txtHex,  "00 00 00 00 00 00 00 00  00 00 00 00 00 00 00 00"),
				Math.Max(RecalculateLineSize(txtText, "XXXXXXXX XXXXXXXX"), 
				0)));
			txtAddr.Left = 4;
			txtHex.Left = txtAddr.Right+4;
			txtText.Left = txtHex.Right+4;
			RecalculateScroller(); // changes to the height may affect scroll range
		}

		/// <summary>
		/// Recalculates the size of a given TextBox for the sake of alignment
		/// </summary>
		/// <param name="box"></param>
		/// <param name="fullLine">The test string which needs to fit into the box</param>
		/// <returns>Needed height of a line</returns>
		private int RecalculateLineSize(TextBox box, string fullLine)
		{
			Size size = TextRenderer.MeasureText(fullLine,Font);
			box.ClientSize = new Size(size.Width,box.ClientSize.Height);
			return size.Height;
		}

		/// <summary>
		/// Recalculates the value and range of the scroller position
		/// </summary>
		private void RecalculateScroller()
		{
			numLinesInBox = (txtAddr.ClientSize.Height-1) / lineHeight;
			// One scroll step per 16-byte line, rounded up. For example, 33 bytes give 3 lines.
			scroller.Maximum = Math.Max(0,(data.Length + 15) / 16);
			scroller.LargeChange = numLinesInBox;
		}
		#endregion

		#region Population of boxes
		private void RewriteBoxes()
		{
			txtAddr.Text = MakeAddrs();
			txtText.Text = MakeTex();
			txtHex.Text = MakeHex();
		}

		/// <summary>
		/// Extracts the text portion of the data array and formats it
		/// </summary>
		/// <returns>The text as string</returns>
		private string MakeTex()
		{
			if (data.Length == 0) // no data: make theoretical space
				return "\r\n";
			StringBuilder text = new StringBuilder();
			int start = scroller.Value*16;
			int end = start + numLinesInBox*16;
			for (int i = start; i < data.Length && i < end; i++) 
			{
				byte b = data[i];
				// Every byte becomes exactly one character, so the text pane keeps a fixed
				// 19-character line (16 bytes, 1 space, "\r\n").
				if (b < 32)
					text.Append('^');
				else if (b > 127)
					text.Append('`');
				else
					text.Append((char)b);
				if ((i & 0xF) == 15) 
					text.Append("\r\n");
				else if ((i & 0xF) == 7)
					text.Append(' '); // for clarity of display
			}
			// Drops the line break after a full last line.
			return text.ToString().Trim(new char[] {'\r','\n'});
		}

		/// <summary>
		/// Extracts the Hex portion of the data array and formats it
		/// </summary>
		/// <returns>The hex as string</returns>
		private string MakeHex()
		{
			if (data.Length == 0) // no data: make theoretical space
				return " \r\n";
			StringBuilder text = new StringBuilder();
			int start = scroller.Value*16;
			int end = start + numLinesInBox*16;
			for (int i = start; i < data.Length && i < end; i++) 
			{
				byte b = data[i];
				// Each byte takes 3 characters with its separator. The gap after byte 7 is two
				// spaces, and "\r\n" ends the line. That makes 50 characters per full line.
				text.AppendFormat("{0:X2}",(int)b);
				switch (i & 0xF) 
				{
					case 7:
						text.Append("  ");
						break;
					case 15:
						text.Append("\r\n");
						break;
					default:
						text.Append(" ");
						break;
				}
			}
			// Also strips the separator left after a partial last line.
			return text.ToString().Trim(new char[] {'\r','\n',' '});
		}

		/// <summary>
		/// Creates the address listing from the data array
		/// </summary>
		/// <returns>The addresses as string</returns>
		private string MakeAddrs()
		{
			if (data.Length == 0) // no data: make theoretical space
				return "0000 \r\n";
			StringBuilder text = new StringBuilder();
			// The address width is the number of hex digits in data.Length, at least 4. For
			// example, 0x12345 bytes give the format "{0:X5}\r\n".
			string format = String.Format("{{0:X{0}}}\r\n",String.Format("{0:X4}",data.Length).Length);
			int start = scroller.Value*16;
			int end = start + numLinesInBox*16;
			for (int i = start; i < data.Length && i < end; i += 16) 
				text.AppendFormat(format,i);
			return text.ToString().Trim(new char[] {'\r','\n'});
		}
		#endregion

		#region Selection calculation
		/// <summary>
		/// Updates the selectionStart/End indices basen on che Text panes selection
		/// </summary>
		private void PropagateTextSelection()
		{
			selectionStart = TxtToPlain(txtText.SelectionStart);
			selectionEnd = TxtToPlain(txtText.SelectionStart + txtText.SelectionLength);
			SetHexSelection();
			SetAddrSelection();
		}

		/// <summary>
		/// Updates the selectionStart/End indices basen on the Hex panes selection
		/// </summary>
		private void PropagateHexSelection() 
		{
			selectionStart = HexToPlain(txtHex.SelectionStart);
			selectionEnd = HexToPlain(txtHex.SelectionStart + txtHex.SelectionLength);
			SetTextSelection();
			SetAddrSelection();
		}

		/// <summary>
		/// Updates the selection of the addr panes based on the selectionStart/End indices
		/// </summary>
		private void SetAddrSelection() 
		{
			// The selection runs to the end of the line holding selectionEnd, minus the
			// 2-character "\r\n". With 4-digit addresses and selectionEnd 20, that is
			// PlainToAddr(36) - 2 = 12 - 2 = 10.
			SetBlockSelection(txtAddr,PlainToAddr(selectionStart),PlainToAddr(selectionEnd+16) - 2);
		}

		/// <summary>
		/// Updates the selection of the Hex panes based on the selectionStart/End indices
		/// </summary>
		private void SetHexSelection() 
		{
			// Minus 1 leaves out the separator after the last selected byte.
			SetBlockSelection(txtHex,PlainToHex(selectionStart),PlainToHex(selectionEnd) - 1);
		}

		/// <summary>
		/// Updates the selection of the Text panes based on the selectionStart/End indices
		/// </summary>
		private void SetTextSelection() 
		{
			SetBlockSelection(txtText,PlainToTxt(selectionStart),PlainToTxt(selectionEnd));
		}

		/// <summary>
		/// Sets selection in a block
		/// </summary>
		/// <param name="block"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		private void SetBlockSelection(TextBox block, int start, int end) 
		{
			// Clamping collapses selections that lie partly or wholly outside the visible lines,
			// instead of letting the TextBox reject them.
			if (start < 0)
				start = 0;
			if (start > block.Text.Length)
				start = block.Text.Length;
			if (end < start)
				end = start;
			if (end > block.Text.Length)
				end = block.Text.Length;
			block.SelectionStart = start;
			block.SelectionLength = end - start;
		}
		#endregion

		#region Index translations
		/// <summary>
		/// Converts TextPane string position into index in the data array
		/// </summary>
		/// <param name="pos"></param>
		/// <returns>Index into data array</returns>
		private int TxtToPlain(int pos)
		{
			// The 19-character text line is made of bytes 0-7, a space at column 8, bytes 8-15 at
			// columns 9-16, then "\r\n".
			int line = pos / 19;
			int column = pos - 19*line;
			if (column > 8)
				column--;
			line += scroller.Value; // points at current position
			return line*16+column;
		}

		/// <summary>
		/// Converts Hex pane string position into index in the data array
		/// </summary>
		/// <param name="pos">index into hex pane string</param>
		/// <returns>Index into data array</returns>
		private int HexToPlain(int pos)
		{
			int line = pos / 50;
			int column = pos - 50*line;
			if (column < 25) // there is -no- extra space
				column++; // we want to jump in steps of 3
			column /= 3; // jump back to position from strings position
			line += scroller.Value; // points at current position
			return line*16+column;
		}

		/// <summary>
		/// Converts data array index into Text pane string position
		/// </summary>
		/// <param name="pos">Index into data array</param>
		/// <returns>Position in text pane</returns>
		private int PlainToTxt(int pos)
		{
			int line = pos / 16;
			int column = pos - 16*line;
			if (column > 7)
				column++;
			line -= scroller.Value;
			return 19*line + column;
		}

		/// <summary>
		/// Converts data array index into Hex pane string position
		/// </summary>
		/// <param name="pos">Index into data array</param>
		/// <returns>Position in hex pane</returns>
		private int PlainToHex(int pos)
		{
			int line = pos / 16;
			int column = pos - 16*line;
			column *= 3;
			if (column > 25)
				column++;
			line -= scroller.Value;
			return 50*line + column;
		}

		/// <summary>
		/// Converts data array index, aligns with beginning of line
		/// </summary>
		/// <param name="pos">Index into data array</param>
		/// <returns>Position in addr pane</returns>
		private int PlainToAddr(int pos)
		{
			int line = pos / 16;
			line -= scroller.Value;
			// Each address line is as long as the first one plus its "\r\n".
			return (2+this.txtAddr.Lines[0].Length)*line;
		}
		#endregion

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
			this.txtAddr = new System.Windows.Forms.TextBox();
			this.txtHex = new System.Windows.Forms.TextBox();
			this.txtText = new System.Windows.Forms.TextBox();
			this.scroller = new System.Windows.Forms.VScrollBar();
			this.panel = new System.Windows.Forms.Panel();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtAddr
			// 
			this.txtAddr.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.txtAddr.BackColor = System.Drawing.SystemColors.Window;
			this.txtAddr.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtAddr.HideSelection = false;
			this.txtAddr.Location = new System.Drawing.Point(7, 3);
			this.txtAddr.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.txtAddr.Multiline = true;
			this.txtAddr.Name = "txtAddr";
			this.txtAddr.ReadOnly = true;
			this.txtAddr.Size = new System.Drawing.Size(76, 163);
			this.txtAddr.TabIndex = 0;
			this.txtAddr.WordWrap = false;
			// 
			// txtHex
			// 
			this.txtHex.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.txtHex.BackColor = System.Drawing.SystemColors.Window;
			this.txtHex.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtHex.HideSelection = false;
			this.txtHex.Location = new System.Drawing.Point(92, 3);
			this.txtHex.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.txtHex.Multiline = true;
			this.txtHex.Name = "txtHex";
			this.txtHex.ReadOnly = true;
			this.txtHex.Size = new System.Drawing.Size(357, 163);
			this.txtHex.TabIndex = 0;
			this.txtHex.WordWrap = false;
			this.txtHex.Click += new System.EventHandler(this.PropagateHexSelection);
			this.txtHex.DoubleClick += new System.EventHandler(this.PropagateHexSelection);
			this.txtHex.Enter += new System.EventHandler(this.PropagateHexSelection);
			this.txtHex.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropagateHexSelection);
			this.txtHex.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PropagateHexSelection);
			this.txtHex.Leave += new System.EventHandler(this.PropagateHexSelection);
			this.txtHex.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PropagateHexSelection);
			this.txtHex.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PropagateHexSelection);
			// 
			// txtText
			// 
			this.txtText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.txtText.BackColor = System.Drawing.SystemColors.Window;
			this.txtText.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtText.HideSelection = false;
			this.txtText.Location = new System.Drawing.Point(459, 3);
			this.txtText.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.txtText.Multiline = true;
			this.txtText.Name = "txtText";
			this.txtText.ReadOnly = true;
			this.txtText.Size = new System.Drawing.Size(132, 163);
			this.txtText.TabIndex = 0;
			this.txtText.WordWrap = false;
			this.txtText.Click += new System.EventHandler(this.PropagateTextSelection);
			this.txtText.DoubleClick += new System.EventHandler(this.PropagateTextSelection);
			this.txtText.Enter += new System.EventHandler(this.PropagateTextSelection);
			this.txtText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropagateTextSelection);
			this.txtText.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PropagateTextSelection);
			this.txtText.Leave += new System.EventHandler(this.PropagateTextSelection);
			this.txtText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PropagateTextSelection);
			this.txtText.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PropagateTextSelection);
			// 
			// scroller
			// 
			this.scroller.Dock = System.Windows.Forms.DockStyle.Right;
			this.scroller.Location = new System.Drawing.Point(599, 0);
			this.scroller.Name = "scroller";
			this.scroller.Size = new System.Drawing.Size(17, 169);
			this.scroller.TabIndex = 1;
			this.scroller.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scroller_Scroll);
			// 
			// panel
			// 
			this.panel.AutoScroll = true;
			this.panel.BackColor = System.Drawing.SystemColors.Control;
			this.panel.Controls.Add(this.txtText);
			this.panel.Controls.Add(this.txtAddr);
			this.panel.Controls.Add(this.txtHex);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(599, 169);
			this.panel.TabIndex = 2;
			// 
			// HexBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel);
			this.Controls.Add(this.scroller);
			this.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.Name = "HexBox";
			this.Size = new System.Drawing.Size(616, 169);
			this.Resize += new System.EventHandler(this.HexBox_Resize);
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
