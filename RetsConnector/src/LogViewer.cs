/*
 * Shows log text in a rich text window and turns the file paths that follow known log phrases into
 * blue underlined links. Clicking a link finds the underlined run around the click, then opens
 * either that file or, for a path containing a brace pattern, its folder. Opening a file falls
 * back from the shell association to Notepad, and finally to the containing folder, with message
 * boxes on failure. The log time passed in is kept so that a file written after the log can be
 * flagged as possibly stale.
 */
namespace Zendavan.Rets.Connector
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	public class LogViewer : RichTextForm
	{
		protected HelpProvider Helper;
		/// <summary>
		/// Time the log was written; ShowFile compares each opened file's last write time against
		/// it.
		/// </summary>
		private readonly DateTime logTime;
		public LogViewer(string text, string title, string label, DateTime logTime)
			: base(text, title, label)
		{
			InitializeComponent();
			this.logTime = logTime;
			Helper.HelpNamespace = Program.HelpFileLocation;
			SetTabs(new[] { 130 });
		}

		public static DialogResult ShowDialog(string text, string title, string label, DateTime logTime)
		{
			var form = new LogViewer(text, title, label, logTime);
			return form.ShowDialog();
		}
		public static void Show(string text, string title, string label, DateTime logTime)
		{
			var form = new LogViewer(text, title, label, logTime);
			form.Show();
		}
		void ShowLinks(string tag)
		{
			// Scans every occurrence of the tag; the link runs from just after the tag to the next
			// newline, so a tag with no newline after it is not styled.
			for (var i = 0; ;)
			{
				i = rtf.Text.IndexOf(tag, i, StringComparison.Ordinal);
				if (i < 0)
					break;
				i += tag.Length;
				var j = rtf.Text.IndexOf('\n', i);
				if (j <= 0) continue;
				rtf.SelectionStart = i;
				rtf.SelectionLength = j - i;
				rtf.SelectionColor = Color.Blue;
				rtf.SelectionFont = new Font(rtf.SelectionFont, FontStyle.Underline);
				rtf.SelectionStart = rtf.SelectionLength = 0;
			}
		}
		protected override void SetText(string text)
		{
			// rtf.Text results in a newline being added to the end. So we have to remove any \r before we see the rtf.Text.
			base.SetText(text.Replace("\r", ""));
			// Tags starting with "\n" match only at the start of a line after the first, so a
			// phrase on the log's first line is never linked.
			ShowLinks("\nData file: ");
			ShowLinks("\nMedia file format: ");
			ShowLinks("\nMetadata stored in ");
			ShowLinks(" locations collected in ");
			ShowLinks(" files stored at ");
			ShowLinks("\nPerformance data: ");
			rtf.MouseClick += Rtf_MouseClick;
		}
		void Rtf_MouseClick(object sender, MouseEventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				var selectionIndex = rtf.SelectionStart;
				var selectionLength = rtf.SelectionLength;
				rtf.SelectionLength = 0;
				if (rtf.SelectionFont.Underline == false)
				{
					rtf.SelectionStart++;
				}
				else
				{
					// Walks the caret back, then forward, while the formatting at it stays
					// underlined, giving the clicked link's bounds as pos1 and pos2.
					int pos1;
					do
					{
						pos1 = --rtf.SelectionStart;
					} while (rtf.SelectionFont.Underline == true);
					int pos2;
					do
					{
						pos2 = rtf.SelectionStart++;
					} while (rtf.SelectionFont.Underline == true);
					rtf.SelectionStart = pos1;
					rtf.SelectionLength = pos2 - pos1;
					var path = rtf.SelectedText;
					// A '{' after the first character marks a path pattern rather than a single
					// file, so its folder is opened instead.
					if ((pos1 = path.IndexOf('{')) > 0)
						ShowFolder(path, pos1);
					else
						ShowFile(path);
				}
				// Restores the user's original selection whether or not a link was clicked.
				rtf.SelectionStart = selectionIndex;
				rtf.SelectionLength = selectionLength;
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.ToString());
			}
			Cursor = Cursors.Default;
		}
		private static void ShowFolder(string path, int pos1)
		{
			// Cuts the path at the last separator before the brace; for "C:\logs\{0}.csv" the
			// brace is at 8 and the separator at 7, giving "C:\logs". With no separator after
			// index 0 it falls back to "Desktop".
			pos1 = path.LastIndexOf(Path.DirectorySeparatorChar, pos1);
			path = pos1 > 0 ? path.Substring(0, pos1) : "Desktop";

			if (!Directory.Exists(path))
				MessageBox.Show("Folder '" + path + "' does not exist.");
			else
			{
				try
				{
					Process.Start("explorer", "\"" + path + "\"");
				}
				catch (Win32Exception)
				{
					try
					{
						Process.Start(path);
					}
					catch (Exception exception)
					{
						MessageBox.Show("Unable to open folder " + path + ": " + exception.Message);
					}
				}
				catch (Exception exception)
				{
					MessageBox.Show("Unable to open folder " + path + ": " + exception.Message);
				}
			}
		}
		private void ShowFile(string path)
		{
			try
			{
				if (!File.Exists(path))
					MessageBox.Show("Unable to find file '" + path + "'" + "\r\nThe file may have been deleted or moved.");
				else
				{
					// Only warns and still opens the file, since its content may no longer match
					// what the log reports.
					if (new FileInfo(path).LastWriteTime > logTime)
						MessageBox.Show("File '" + path + "' has been changed. It's data may not be accurate.");

					try
					{
						Process.Start(path);
					}
					catch (Win32Exception)
					{
						try
						{
							Process.Start("Notepad", path);
						}
						catch (Win32Exception)
						{
							MessageBox.Show("Windows does not know how to open file '" + path + "'.\r\nAssociate the file with a program and try again.");
							// Passing the last index makes ShowFolder cut at the final separator,
							// so the file's parent folder opens.
							ShowFolder(path, path.Length - 1);
						}
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show("Unable to open file '" + path + "':\r\n" + exception.Message);
			}
		}
		private void InitializeComponent()
		{
			Helper = new HelpProvider();
			SuspendLayout();
			Helper.Tag = "48_LogFilesandMetadataStorage.htm";
			AutoScaleDimensions = new SizeF(6F, 13F);
			ClientSize = new Size(434, 492);
			Helper.SetHelpKeyword(this, "48_LogFilesandMetadataStorage.htm");
			Helper.SetHelpNavigator(this, HelpNavigator.Topic);
			Name = "LogViewer";
			Helper.SetShowHelp(this, true);
			Controls.SetChildIndex(rtf, 0);
			ResumeLayout(false);
		}
	}
}
