/*
 * Shows text or RTF in a read-only, non-wrapping rich text window with a Close button and a bottom
 * label. Each instance joins a static list on construction and leaves it when closed, so CloseAll
 * can shut every open window from any thread. Finishing a resize on one window sets the size the
 * next one opens with. Static Show and ShowDialog open modeless or modal windows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.ComponentModel;

namespace Zendavan.Rets.Connector
{
    public class RichTextForm : Form
    {
        private delegate void CloseDelegate();
        /// <summary>
        /// Starts at 400 by 600 and is overwritten on each ResizeEnd.
        /// </summary>
        static Size defsize = new Size(400, 600);
        static List<RichTextForm> list = new List<RichTextForm>();

        private IContainer components;
        private Button btnClose;
        protected Label lblBottom;
        protected RichTextBox rtf;

        public RichTextForm()
        {
            list.Add(this);
            InitializeComponent();
        }

        public RichTextForm(string text, string title, string label) : this()
        {
            SetText(text);
            this.Text = title;
            lblBottom.Text = label;
            // Applied after InitializeComponent so it overrides the designer's client size.
            Size = defsize;
        }
        public RichTextForm(Stream text, string title, string label) : this()
        {
            // The stream is read as RTF, not plain text.
            rtf.LoadFile(text, RichTextBoxStreamType.RichText);
            this.Text = title;
            lblBottom.Text = label;
            Size = defsize;
        }

        public static void CloseAll()
        {
            // Works on a copy because each Close raises FormClosed, which removes the form from
            // the list and would break an enumeration over it.
            List<RichTextForm> l = new List<RichTextForm>();
            foreach (RichTextForm f in list)
                l.Add(f);
            foreach (RichTextForm f in l)
            {
                // Close must run on the thread that owns the form, so it is marshalled there when
                // called from another thread.
                if (f.InvokeRequired)
                    f.Invoke(new CloseDelegate(f.Close));
                else
                    f.Close();
            }
        }
        protected virtual void SetText(string text)
        {
            rtf.Text = text;
        }

        public static DialogResult ShowDialog(string text, string title, string label)
        {
            var dlg = new RichTextForm(text, title, label);
            return dlg.ShowDialog();
        }

        public static DialogResult ShowDialog(string text, string title)
        {
            return ShowDialog(text, title, "");
        }

        public static DialogResult ShowDialog(string text)
        {
            return ShowDialog(text, "Rets Connector", "");
        }

        public static void Show(string text, string title, string label)
        {
            var dlg = new RichTextForm(text, title, label);
            dlg.Show();
        }

        public static void Show(string text, string title)
        {
            Show(text, title, "");
        }

        public static void Show(string text)
        {
            Show(text, "Rets Connector", "");
        }

        public bool WordWrap { get { return rtf.WordWrap; } set { rtf.WordWrap = value; } }
        public void SetTabs(params int[] tabs)
        {
            // Saves the selection, selects everything so the tab stops cover the whole text, then
            // restores the selection.
            int n = rtf.SelectionStart, m = rtf.SelectionLength;
            rtf.SelectAll();
            rtf.SelectionTabs = tabs;
            rtf.SelectionStart = n;
            rtf.SelectionLength = m;
        }

        private void TextForm_ResizeEnd(object sender, EventArgs e)
        {
            defsize = this.Size;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void TextForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            list.Remove(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblBottom = new Label();
            this.btnClose = new Button();
            this.rtf = new RichTextBox();
            Panel panel1 = new Panel();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // panel1
            panel1.Controls.Add(this.lblBottom);
            panel1.Controls.Add(this.btnClose);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 469);
            panel1.Name = "panel1";
            panel1.Size = new Size(434, 23);
            panel1.TabIndex = 1;
            // lblBottom
            this.lblBottom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblBottom.Location = new Point(16, 4);
            this.lblBottom.Name = "lblBottom";
            this.lblBottom.Size = new Size(324, 19);
            this.lblBottom.TabIndex = 1;
            // btnClose
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new Point(342, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // rtf
            this.rtf.BackColor = SystemColors.Info;
            this.rtf.DetectUrls = false;
            this.rtf.Dock = DockStyle.Fill;
            this.rtf.Location = new Point(0, 0);
            this.rtf.Name = "rtf";
            this.rtf.ReadOnly = true;
            this.rtf.Size = new Size(434, 469);
            this.rtf.TabIndex = 2;
            this.rtf.Text = "";
            this.rtf.WordWrap = false;
            // RichTextForm
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(434, 492);
            this.Controls.Add(this.rtf);
            this.Controls.Add(panel1);
            this.Name = "RichTextForm";
            this.Text = "RichTextForm";
            this.FormClosed += new FormClosedEventHandler(this.TextForm_FormClosed);
            this.ResizeEnd += new EventHandler(this.TextForm_ResizeEnd);
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
