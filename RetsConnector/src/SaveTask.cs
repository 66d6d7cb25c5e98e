using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Asks what to do with a task's unsaved changes, offering only the choices the caller
	/// allows.
	/// </summary>
	public class SaveTask : Form
	{
		/// <summary>
		/// The choices; a caller combines the ones it offers.
		/// </summary>
		[Flags]
		public enum Option
		{
			/// <summary> Nothing was chosen </summary>
			None = 0,
			/// <summary> Save the changes </summary>
			Save = 1,
			/// <summary> Go on with the changes unsaved </summary>
			Keep = 2,
			/// <summary> Drop the changes and go back to the saved task </summary>
			Discard = 4,
			/// <summary> Stop what was about to happen </summary>
			Cancel = 8
		}

		private Option result = Option.None;
		private Label lblMessage;
		private FlowLayoutPanel panButtons;

		private SaveTask(string message, Option options)
		{
			InitializeComponent();
			lblMessage.Text = message;
			// Right to left, so Cancel ends up rightmost as in other dialogs.
			AddButton(options, Option.Cancel, "Cancel");
			AddButton(options, Option.Discard, "Discard changes");
			AddButton(options, Option.Keep, "Keep changes");
			AddButton(options, Option.Save, "Save");
		}

		/// <summary>
		/// Shows the message with a button for each option offered and returns the one chosen.
		/// Closing the window counts as Cancel when Cancel is offered, else as None.
		/// </summary>
		public static Option Show(IWin32Window owner, string message, Option options)
		{
			using (SaveTask dlg = new SaveTask(message, options))
			{
				dlg.ShowDialog(owner);
				if (dlg.result == Option.None && (options & Option.Cancel) != 0)
					return Option.Cancel;
				return dlg.result;
			}
		}

		private void AddButton(Option options, Option option, string text)
		{
			if ((options & option) == 0) return;
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.MinimumSize = new Size(75, 23);
			button.Tag = option;
			button.Click += new EventHandler(button_Click);
			panButtons.Controls.Add(button);
			if (option == Option.Save) AcceptButton = button;
			if (option == Option.Cancel) CancelButton = button;
		}

		private void button_Click(object sender, EventArgs e)
		{
			result = (Option)((Button)sender).Tag;
			DialogResult = result == Option.Cancel ? DialogResult.Cancel : DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.panButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Padding = new System.Windows.Forms.Padding(12);
			this.lblMessage.TabIndex = 0;
			// 
			// panButtons
			// 
			this.panButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.panButtons.Name = "panButtons";
			this.panButtons.Padding = new System.Windows.Forms.Padding(6);
			this.panButtons.Size = new System.Drawing.Size(460, 42);
			this.panButtons.TabIndex = 1;
			// 
			// SaveTask
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(460, 200);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.panButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveTask";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save Task";
			this.ResumeLayout(false);
		}
	}
}
