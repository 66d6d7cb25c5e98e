using System;
using System.Data; using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Read-only rich text window.
	/// </summary>
	public class RichTextForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Shared by all instances: the last size a user drags any window to becomes the starting
		/// size of windows created afterwards.
		/// </summary>
		private static Size defsize = new Size(400,600);
		/// <summary>
		/// Every window that has been constructed and not yet closed. CloseAll works from this
		/// list.
		/// </summary>
		private static List<RichTextForm> list = new List<RichTextForm>();

        private System.Windows.Forms.Button btnClose;
        protected System.Windows.Forms.Label lblBottom;
        protected System.Windows.Forms.RichTextBox rtf;

		public RichTextForm()
		{
			// Registered before the controls exist, so a window counts as open from construction
			// until FormClosed.
			list.Add(this);
			InitializeComponent();
		}
		public RichTextForm(string text, string title, string label) : this() 
		{
			SetText(text);
			this.Text = title;
			lblBottom.Text = label;
			Size = defsize;
		}
		public RichTextForm(Stream text, string title, string label) : this()
		{
			// The stream is read as RTF markup, not plain text.
			rtf.LoadFile(text,RichTextBoxStreamType.RichText);
			this.Text = title;
			lblBottom.Text = label;
			Size = defsize;
		}
		/// <summary>
		/// Closes all windows (thread-safe)
		/// </summary>
		public static void CloseAll() 
		{
			List<RichTextForm> closees = new List<RichTextForm>();
			foreach (RichTextForm f in list)
			{
				// Closing a window raises FormClosed, which removes it from list. Enumerating list
				// directly while closing would change it mid-loop.
				closees.Add(f);	// just to copy 'em so we don't iterate list while it's changing
			}
			foreach (RichTextForm f in closees)	// close ALL windows so we can flush the messagepump and exit process
			{
				// Windows created on another thread must be closed on their own thread, so Close
				// is marshalled there.
				if (f.InvokeRequired) 
					f.Invoke(new CloseDelegate(f.Close));
				else
					f.Close();
			}
		}
		delegate void CloseDelegate();
		protected virtual void SetText(string text)
		{
			rtf.Text = text;
		}
		/// <summary>
		/// Shows a modal text window
		/// </summary>
		/// <param name="text">Text to show</param>
		/// <param name="title">Title of window</param>
		/// <param name="label">Label string shown on bottom left of window</param>
		public static DialogResult ShowDialog(string text, string title, string label) 
		{
			RichTextForm w = new RichTextForm(text,title,label);			
			return w.ShowDialog();
		}
		/// <summary>
		/// Shows a modal text window
		/// </summary>
		/// <param name="text">Text to show</param>
		/// <param name="title">Title of window</param>
		public static DialogResult ShowDialog(string text, string title)
		{
			return ShowDialog(text,title,"");
		}
		/// <summary>
		/// Shows a modal text window
		/// </summary>
		/// <param name="text">Text to show</param>
		public static DialogResult ShowDialog(string text)
		{
			// Without a title, "Rets Connector" is used as the window title.
			return ShowDialog(text,"Rets Connector","");
		}

		/// <summary>
		/// Shows a non-modal text window
		/// </summary>
		/// <param name="text">Text to show</param>
		/// <param name="title">Title of window</param>
		/// <param name="label">Label string to be shown on bottom left of window</param>
		public static void Show(string text, string title, string label) 
		{
			RichTextForm w = new RichTextForm(text,title,label);			
			w.Show();
		}
		/// <summary>
		/// Shows a non-modal text window
		/// </summary>
		/// <param name="text">Text to show</param>
		/// <param name="title">Title of window</param>
		public static void Show(string text, string title)
		{
			Show(text,title,"");
		}
		/// <summary>
		/// Shows a non-modal text window
		/// </summary>
		/// <param name="text">Text to show</param>
		public static void Show(string text)
		{
			Show(text,"Rets Connector","");
		}

		private void TextForm_ResizeEnd(object sender, System.EventArgs e)
		{
			// The value is stored in the static field, so it affects later windows, not the ones
			// already open.
			defsize = Size;	// save last resize
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			// Returned from ShowDialog when a modal window is closed with the button.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void TextForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// we have to remove from list on closed and not closing, because
			// it is still active as a window until it closes
			list.Remove(this);
		}

		public bool WordWrap 
		{
			get { return rtf.WordWrap; }
			set { rtf.WordWrap = value; }
		}
		/// <summary>
		/// Sets tab stops in presentation
		/// </summary>
		/// <param name="tabs">array of pixel positions for tab stops</param>
		public void SetTabs(params int[] tabs) 
		{
			// SelectionTabs applies only to the selected text. Selecting everything applies the
			// tabs to the whole text, then the user's selection is put back.
			int selstart = rtf.SelectionStart;
			int sellength = rtf.SelectionLength;
			rtf.SelectAll();
			rtf.SelectionTabs = tabs;
			rtf.SelectionStart = selstart;
			rtf.SelectionLength = sellength;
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
            this.lblBottom = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.rtf = new System.Windows.Forms.RichTextBox();
            System.Windows.Forms.Panel panel1 = new System.Windows.Forms.Panel();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(this.lblBottom);
            panel1.Controls.Add(this.btnClose);
            panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(0, 469);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(434, 23);
            panel1.TabIndex = 1;
            // 
            // lblBottom
            // 
            this.lblBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBottom.Location = new System.Drawing.Point(16, 4);
            this.lblBottom.Name = "lblBottom";
            this.lblBottom.Size = new System.Drawing.Size(324, 19);
            this.lblBottom.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(342, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // rtf
            // 
            this.rtf.BackColor = System.Drawing.SystemColors.Info;
            this.rtf.DetectUrls = false;
            this.rtf.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtf.Location = new System.Drawing.Point(0, 0);
            this.rtf.Name = "rtf";
            this.rtf.ReadOnly = true;
            this.rtf.Size = new System.Drawing.Size(434, 469);
            this.rtf.TabIndex = 2;
            this.rtf.Text = "";
            this.rtf.WordWrap = false;
            // 
            // RichTextForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 492);
            this.Controls.Add(this.rtf);
            this.Controls.Add(panel1);
            this.Name = "RichTextForm";
            this.Text = "RichTextForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TextForm_FormClosed);
            this.ResizeEnd += new System.EventHandler(this.TextForm_ResizeEnd);
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
