/*
 * Stacks child controls top to bottom in an auto-scrolling panel, each stretched to the panel's
 * width. AddControl gives each child the panel's full height. ResizeControls runs on every panel
 * resize and after AddControls or SetControls, capping heights at the client height and placing
 * the children.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CYLATRA.Utils.Forms
{
	public class LinearLayoutPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// A 1x1 label that heads the stack until Clear or SetControls removes it.
		/// </summary>
		private System.Windows.Forms.Label StartControl;
		private System.ComponentModel.Container components = null;

		public LinearLayoutPanel()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.StartControl = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// StartControl
			// 
			this.StartControl.Location = new System.Drawing.Point(0,0);
			this.StartControl.Name = "StartControl";
			this.StartControl.Size = new System.Drawing.Size(1,1);
			this.StartControl.TabIndex = 0;
			// 
			// LinearLayoutPanel
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.StartControl);
			this.Name = "LinearLayoutPanel";
			this.Size = new System.Drawing.Size(248, 304);
			this.Resize += new System.EventHandler(this.LinearLayoutPanel_Resize);
			this.ResumeLayout(false);
		}
		#endregion

		private void LinearLayoutPanel_Resize(object sender, System.EventArgs e)
		{
			ResizeControls();
		}

		private void Control_Resized(object sender, System.EventArgs e)
		{
		}

		public void ResizeControls()
		{
			this.SuspendLayout();
			int combinedHeights=0;
			foreach (Control child in this.Controls)
			{
				if(child.Height > this.ClientSize.Height)
				{
					child.Height = this.ClientSize.Height;
				}
				combinedHeights+=child.Height;
			}

			// With width 248, children get 246, less a scroll bar's width plus one when summed
			// heights exceed the panel height.
			int width = this.Width - 2;
			if(combinedHeights > this.Height)
			{
				width -= new VScrollBar().Width +1;
			}

			// AutoScrollPosition is negative when scrolled, so children stay aligned with the
			// scrolled content; unscrolled, three 100-high children land at 0, 100 and 200.
			Point loc = new Point(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);
			foreach (Control child in this.Controls)
			{
				child.Width = width;
				child.Location = loc;
				loc=new Point(loc.X, loc.Y + child.Height);
			}
			this.ResumeLayout();
		}
            
		/// <summary>
		/// Null is ignored, and no layout happens here, so callers run ResizeControls afterward.
		/// </summary>
		public void AddControl(Control c)
		{
			if(c != null)
			{
				this.Controls.Add(c);
				c.Height=this.Height;
				c.SizeChanged += new EventHandler(this.Control_Resized);
			}
		}

		public void Clear()
		{
			this.SuspendLayout();
			this.Controls.Clear();
			this.ResumeLayout();
		}

		public void SetControls(params Control[] ctrls)
		{
			this.SuspendLayout();
			this.Controls.Clear();
			foreach(Control ctrl in ctrls)
			{
				this.AddControl(ctrl);
			}
			this.ResizeControls();
			this.ResumeLayout();
		}

		public void AddControls(params Control[] ctrls)
		{
			this.SuspendLayout();
			foreach(Control ctrl in ctrls)
			{
				this.AddControl(ctrl);
			}
			this.ResizeControls();
			this.ResumeLayout();
		}
	}
}
