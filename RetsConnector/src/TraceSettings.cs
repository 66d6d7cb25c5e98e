using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Shows and edits the debug tracing of the suite's programs. Each program watches the same
	/// Tracing.cfg (CYLATRA.Utils.Diagnostics.TraceConfigWatcher) for a line "Tag + file", and
	/// traces into that file while the line is there. A part switched off here keeps its file as
	/// "Tag - file", which no watcher takes.
	/// </summary>
	public class TraceSettings : Form
	{
		/// <summary> The tags the programs watch for: RetsConnector, Monitor, Runner, Scheduler </summary>
		static readonly string[] Parts = { "Connector", "Monitor", "Runner", "Scheduler" };

		/// <summary> The file the programs' watchers read </summary>
		public static string ConfigFile
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Zendavan\RetsConnector\Tracing.cfg"); }
		}

		private readonly CheckBox[] chkParts = new CheckBox[Parts.Length];
		private readonly TextBox[] txtFiles = new TextBox[Parts.Length];
		private Button btnOK;
		private Button btnCancel;
		private Label lblInfo;

		public TraceSettings()
		{
			InitializeComponent();
			string[] lines = ReadConfig();
			for (int i = 0; i < Parts.Length; i++)
			{
				bool on;
				txtFiles[i].Text = TraceFile(lines, Parts[i], out on) ?? "";
				chkParts[i].Checked = on;
			}
		}

		/// <summary>
		/// The parts that are tracing now, or null when none is.
		/// </summary>
		public static string[] TracingParts()
		{
			List<string> tracing = new List<string>();
			string[] lines = ReadConfig();
			foreach (string part in Parts)
			{
				bool on;
				TraceFile(lines, part, out on);
				if (on) tracing.Add(part);
			}
			return tracing.Count > 0 ? tracing.ToArray() : null;
		}

		private static string[] ReadConfig()
		{
			try
			{
				return File.Exists(ConfigFile) ? File.ReadAllLines(ConfigFile) : new string[0];
			}
			catch (Exception ex)
			{
				CYLATRA.Utils.Diagnostics.Trace(typeof(TraceSettings), "Unable to read {0}: {1}", ConfigFile, ex.Message);
				return new string[0];
			}
		}

		/// <summary>
		/// Splits a line as the watcher does: tag, switch and the rest as the file.
		/// </summary>
		private static string[] Words(string line)
		{
			return line.Replace('\t', ' ').Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// The part's trace file: the first "Tag + file" line, as the watcher takes it, else the
		/// first "Tag - file" line; null without either.
		/// </summary>
		private static string TraceFile(string[] lines, string part, out bool on)
		{
			string off = null;
			foreach (string line in lines)
			{
				string[] words = Words(line);
				if (words.Length < 3 || !words[0].Trim().Equals(part, StringComparison.InvariantCultureIgnoreCase) || words[2].Trim().Length == 0)
					continue;
				if (words[1].Trim() == "+")
				{
					on = true;
					return words[2].Trim();
				}
				if (words[1].Trim() == "-" && off == null) off = words[2].Trim();
			}
			on = false;
			return off;
		}

		/// <summary>
		/// Writes the parts' lines, keeping every other line of the file.
		/// </summary>
		private void SaveConfig()
		{
			List<string> lines = new List<string>();
			foreach (string line in ReadConfig())
			{
				string[] words = Words(line);
				if (words.Length > 0 && Array.Exists(Parts, p => p.Equals(words[0].Trim(), StringComparison.InvariantCultureIgnoreCase)))
					continue;
				lines.Add(line);
			}
			for (int i = 0; i < Parts.Length; i++)
			{
				if (txtFiles[i].Text.Trim().Length > 0)
					lines.Add(Parts[i] + (chkParts[i].Checked ? " + " : " - ") + txtFiles[i].Text.Trim());
			}
			Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
			File.WriteAllLines(ConfigFile, lines.ToArray());
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < Parts.Length; i++)
			{
				if (chkParts[i].Checked && txtFiles[i].Text.Trim().Length == 0)
				{
					MessageBox.Show(this, "Please give the file " + Parts[i] + " traces into.", "Debug trace settings",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					txtFiles[i].Focus();
					return;
				}
			}
			try
			{
				SaveConfig();
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to save the debug trace settings:\r\n" + ex.Message, "Debug trace settings",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(12, 9);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(456, 30);
			this.lblInfo.Text = "A checked part writes debug traces into its file. Traces grow fast: switch them off when they are no longer needed.";
			// 
			// chkParts, txtFiles
			// 
			for (int i = 0; i < Parts.Length; i++)
			{
				this.chkParts[i] = new System.Windows.Forms.CheckBox();
				this.chkParts[i].Location = new System.Drawing.Point(12, 45 + 28 * i);
				this.chkParts[i].Name = "chk" + Parts[i];
				this.chkParts[i].Size = new System.Drawing.Size(90, 20);
				this.chkParts[i].TabIndex = 2 * i;
				this.chkParts[i].Text = Parts[i];
				this.txtFiles[i] = new System.Windows.Forms.TextBox();
				this.txtFiles[i].Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
				this.txtFiles[i].Location = new System.Drawing.Point(108, 45 + 28 * i);
				this.txtFiles[i].Name = "txt" + Parts[i];
				this.txtFiles[i].Size = new System.Drawing.Size(360, 20);
				this.txtFiles[i].TabIndex = 2 * i + 1;
				this.Controls.Add(this.chkParts[i]);
				this.Controls.Add(this.txtFiles[i]);
			}
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(312, 165);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(393, 165);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// TraceSettings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(480, 200);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TraceSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Debug trace settings";
			this.ResumeLayout(false);
		}
	}
}
