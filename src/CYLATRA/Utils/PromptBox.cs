/*
 * Modal dialog that shows a message, a prompt label and a single-line text box, with up to three
 * buttons configured like a MessageBox. Every instance ShowBox overload funnels into the
 * eleven-parameter one. That method fills the labels and reply, maps the MessageBoxButtons choice
 * onto three fixed button slots and opens the form modally. Static Show creates a fresh box, runs
 * ShowBox and hands back both the DialogResult and the typed text. The GetReply overloads build on
 * Show and return the text only when the pressed button is in an accepted set, otherwise null.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CYLATRA;

namespace CYLATRA.Utils
{
    public class PromptBox : Form
    {
        private IContainer components;
        private Label lblMessage;
        private Label lblPrompt;
        private TextBox txtReply;
        /// <summary>
        /// Three button slots laid out left to right; ShowBox reuses them for whichever captions
        /// and results the chosen MessageBoxButtons needs, so a slot's name says nothing about its
        /// role.
        /// </summary>
        private Button button1;
        private Button button2;
        private Button button3;

        public PromptBox()
        {
            InitializeComponent();
            // Clears the designer's placeholder label text, so a box shown with a null prompt or
            // message shows empty labels rather than placeholders.
            lblMessage.Text = lblPrompt.Text = "";
        }

        /// <summary>
        /// These properties read and write the controls directly, with no backing field, so
        /// ReplyText still returns what the user typed after the modal dialog has closed and been
        /// hidden.
        /// </summary>
        public string ReplyText { get { return txtReply.Text; } set { txtReply.Text = value; } }
        public string Message { get { return lblMessage.Text; } set { lblMessage.Text = value; } }
        public string Prompt { get { return lblPrompt.Text; } set { lblPrompt.Text = value; } }

        /// <summary>
        /// A null prompt, message or reply leaves the current text in place, while the caption is
        /// always assigned. Default buttons are numbered by visible position from the left: with
        /// YesNo, Button1 picks Yes in the middle slot and Button2 picks No in the right slot.
        /// </summary>
        public DialogResult ShowBox(IWin32Window owner, string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, string helpFilePath, HelpNavigator helpNavigator, object helpID)
        {
            if (prompt != null)
                Prompt = prompt;
            if (message != null)
                Message = message;
            if (reply != null)
                ReplyText = reply;
            Text = caption;
            // Hides every slot first so only the buttons set below show, which matters when the
            // same instance is shown again with fewer buttons; a MessageBoxButtons value not
            // handled below leaves all three hidden.
            button1.Visible = button2.Visible = button3.Visible = false;
            switch (buttons)
            {
                // A single OK goes in the rightmost slot, so it sits at the right edge where the
                // buttons are anchored.
                case MessageBoxButtons.OK: SetButton(button3, "OK", DialogResult.OK,
                    defaultButton == MessageBoxDefaultButton.Button1); break;
                case MessageBoxButtons.OKCancel:
                    SetButton(button3, "OK", DialogResult.OK, defaultButton == MessageBoxDefaultButton.Button1);
                    SetButton(button2, "Cancel", DialogResult.Cancel, defaultButton == MessageBoxDefaultButton.Button2);
                    break;
                case MessageBoxButtons.YesNo:
                    SetButton(button2, "Yes", DialogResult.Yes, defaultButton == MessageBoxDefaultButton.Button1);
                    SetButton(button3, "No", DialogResult.No, defaultButton == MessageBoxDefaultButton.Button2);
                    break;
                // Three-button layouts use all slots, and only they can honour Button3 as default;
                // with YesNoCancel and Button3, Cancel becomes the Enter key target.
                case MessageBoxButtons.YesNoCancel:
                    SetButton(button1, "Yes", DialogResult.Yes, defaultButton == MessageBoxDefaultButton.Button1);
                    SetButton(button2, "No", DialogResult.No, defaultButton == MessageBoxDefaultButton.Button2);
                    SetButton(button3, "Cancel", DialogResult.Cancel, defaultButton == MessageBoxDefaultButton.Button3);
                    break;
                case MessageBoxButtons.RetryCancel:
                    SetButton(button2, "Retry", DialogResult.Retry,
                        defaultButton == MessageBoxDefaultButton.Button1);
                    SetButton(button3, "Cancel", DialogResult.Cancel,
                        defaultButton == MessageBoxDefaultButton.Button2);
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    SetButton(button1, "Abort", DialogResult.Abort,
                        defaultButton == MessageBoxDefaultButton.Button1);
                    SetButton(button2, "Retry", DialogResult.Retry,
                        defaultButton == MessageBoxDefaultButton.Button2);
                    SetButton(button3, "Ignore", DialogResult.Ignore,
                        defaultButton == MessageBoxDefaultButton.Button3);
                    break;
            }
            // Either way the call blocks until a button carrying a DialogResult closes the form,
            // and that result is returned.
            if (owner == null)
                return ShowDialog();
            else
                return ShowDialog(owner);
        }

        /// <summary>
        /// Fills the MessageBox-style extras with neutral values, no icon and no help file, so
        /// callers only give the text and buttons.
        /// </summary>
        public DialogResult ShowBox(IWin32Window owner, string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton) { return
                ShowBox(owner, prompt, message, reply, caption, buttons, MessageBoxIcon.None, defaultButton, null, HelpNavigator.Index, null); }
        public DialogResult ShowBox(string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton) { return
                ShowBox(null, prompt, message, reply, caption, buttons, MessageBoxIcon.None, defaultButton, null, HelpNavigator.Index, null); }

        /// <summary>
        /// Overloads from here down make the first visible button the Enter target.
        /// </summary>
        public DialogResult ShowBox(IWin32Window owner, string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons) { return
                ShowBox(owner, prompt, message, reply, caption, buttons, MessageBoxDefaultButton.Button1); }
        public DialogResult ShowBox(string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons) { return
                ShowBox(null, prompt, message, reply, caption, buttons, MessageBoxDefaultButton.Button1); }

        /// <summary>
        /// Passes null for the message, leaving the message label unchanged.
        /// </summary>
        public DialogResult ShowBox(IWin32Window owner, string prompt, string reply, string caption,
            MessageBoxButtons buttons) { return
                ShowBox(owner, prompt, null, reply, caption, buttons, MessageBoxDefaultButton.Button1); }
        public DialogResult ShowBox(string prompt, string reply, string caption,
            MessageBoxButtons buttons) { return
                ShowBox(null, prompt, null, reply, caption, buttons, MessageBoxDefaultButton.Button1); }

        /// <summary>
        /// Passes null for both message and reply, so only the prompt and caption change.
        /// </summary>
        public DialogResult ShowBox(IWin32Window owner, string prompt, string caption,
            MessageBoxButtons buttons) { return
                ShowBox(owner, prompt, null, null, caption, buttons, MessageBoxDefaultButton.Button1); }
        public DialogResult ShowBox(string prompt, string caption, MessageBoxButtons buttons) { return
                ShowBox(null, prompt, null, null, caption, buttons, MessageBoxDefaultButton.Button1); }

        /// <summary>
        /// Creates a new box per call. The reply is copied out whichever button was pressed,
        /// including Cancel, so callers check the returned DialogResult before trusting it.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string prompt, string message, string defaultReply, string caption,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, out string reply)
        {
            var dlg = new PromptBox();
            var res = dlg.ShowBox(owner, prompt, message, defaultReply, caption, buttons, defaultButton);
            reply = dlg.ReplyText;
            return res;
        }

        public static string GetReply(IWin32Window owner, string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton,
            params DialogResult[] acceptableResults)
        {
            // Example: with OKCancel and the default accepted set, pressing OK returns the typed
            // text, while pressing Cancel or closing the window returns null, so null tells
            // cancellation apart from an empty reply. An empty acceptableResults array always
            // yields null.
            string s; var c = Show(owner, prompt, message, reply, caption, buttons, defaultButton, out s);
            foreach (var res in acceptableResults)
                if (c == res)
                    return s;
            return null;
        }
        /// <summary>
        /// Treats OK, Yes and Retry as acceptance; No, Cancel, Abort and Ignore give null.
        /// </summary>
        public static string GetReply(IWin32Window owner, string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        { return GetReply(owner, prompt, message, reply, caption, buttons, defaultButton, 
            DialogResult.OK, DialogResult.Yes, DialogResult.Retry); }
        public static string GetReply(IWin32Window owner, string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons)
        { return GetReply(owner, prompt, message, reply, caption, buttons, MessageBoxDefaultButton.Button1, 
            DialogResult.OK, DialogResult.Yes, DialogResult.Retry); }
        public static string GetReply(IWin32Window owner, string prompt, string message, string reply, string caption)
        { return GetReply(owner, prompt, message, reply, caption, MessageBoxButtons.OKCancel); }
        /// <summary>
        /// Starts the reply box empty.
        /// </summary>
        public static string GetReply(IWin32Window owner, string prompt, string message, string caption)
        { return GetReply(owner, prompt, message, "", caption, MessageBoxButtons.OKCancel); }
        /// <summary>
        /// Uses an empty prompt label and an empty reply, so only the message and caption are
        /// supplied.
        /// </summary>
        public static string GetReply(IWin32Window owner, string message, string caption)
        { return GetReply(owner, "", message, "", caption, MessageBoxButtons.OKCancel); }

        /// <summary>
        /// These owner-less overloads mirror the ones above and show the dialog with a null owner.
        /// </summary>
        public static string GetReply(string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton,
            params DialogResult[] acceptableResults)
        {
            return GetReply((IWin32Window)null, prompt, message, reply, caption, buttons, defaultButton, acceptableResults);
        }
        public static string GetReply(string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return GetReply(null, prompt, message, reply, caption, buttons, defaultButton);
        }
        public static string GetReply(string prompt, string message, string reply, string caption,
            MessageBoxButtons buttons)
        {
            return GetReply(null, prompt, message, reply, caption, buttons);
        }
        public static string GetReply(string prompt, string message, string reply, string caption)
        {
            return GetReply(null, prompt, message, reply, caption, MessageBoxButtons.OKCancel);
        }
        public static string GetReply(string prompt, string message, string caption)
        {
            return GetReply(null, prompt, message, "", caption, MessageBoxButtons.OKCancel);
        }
        public static string GetReply(string message, string caption)
        {
            return GetReply(null, "", message, "", caption, MessageBoxButtons.OKCancel);
        }

        /// <summary>
        /// Makes the slot visible with the given caption and result; clicking a button whose
        /// DialogResult is set closes the modal form with that result. Only the default one becomes
        /// AcceptButton, so Enter triggers it.
        /// </summary>
        private void SetButton(Button button, string text, DialogResult result, bool isDefault)
        {
            button.Text = text;
            button.DialogResult = result;
            button.Visible = true;
            if (isDefault)
                AcceptButton = button;
        }

        /// <summary>
        /// Selecting the whole reply and focusing the box lets the user overwrite a default reply
        /// by typing straight away.
        /// </summary>
        private void PromptBox_Load(object sender, EventArgs e)
        {
            txtReply.SelectAll();
            txtReply.Select();
            txtReply.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The message label is anchored on all sides and grows with the form, while the prompt,
        /// reply box and buttons are anchored to the bottom; button1 to button3 run left to right
        /// at x 49, 130 and 211.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.lblPrompt = new Label();
            this.txtReply = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.SuspendLayout();
            // lblMessage
            this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblMessage.Location = new Point(12, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(282, 59);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "label1";
            // lblPrompt
            this.lblPrompt.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblPrompt.Location = new Point(12, 78);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new Size(282, 23);
            this.lblPrompt.TabIndex = 1;
            this.lblPrompt.Text = "label2";
            // txtReply
            this.txtReply.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtReply.Location = new Point(12, 95);
            this.txtReply.Name = "txtReply";
            this.txtReply.Size = new Size(282, 20);
            this.txtReply.TabIndex = 2;
            // button1
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.Location = new Point(49, 132);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // button2
            this.button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button2.Location = new Point(130, 132);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "button1";
            this.button2.UseVisualStyleBackColor = true;
            // button3
            this.button3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button3.Location = new Point(211, 132);
            this.button3.Name = "button3";
            this.button3.Size = new Size(75, 23);
            this.button3.TabIndex = 3;
            this.button3.Text = "button1";
            this.button3.UseVisualStyleBackColor = true;
            // PromptBox
            this.ClientSize = new Size(306, 164);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.txtReply);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.lblMessage);
            this.Name = "PromptBox";
            this.Text = "PromptBox";
            this.Load += new EventHandler(this.PromptBox_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
