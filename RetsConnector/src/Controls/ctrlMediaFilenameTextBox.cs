/*
 * A WinForms user control for editing a media filename pattern. It offers two kinds of completion
 * in one list box: `{key}` placeholders matched against the caller's Hints, and plain path
 * segments matched against subfolders on disk. Key and mouse handlers call ShowHints, which uses
 * the caret position to choose between filtering hints and ShowPathHints. The shared field
 * hintedPath records which kind the visible list holds, and SetHint reads it to choose SetKeyName
 * or SetFolderName. The list box sits over the help label, which is hidden while the list shows.
 * The folder button swaps the folder part of the text through a folder browser dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace Zendavan.Rets.Connector.Controls
{
    public partial class ctrlMediaFilenameTextBox : UserControl
    {
        /// <summary>
        /// Passed to Task.AbsolutePath together with the formatted path after a folder is picked in
        /// changeFolder.
        /// </summary>
        public string BaseFolder
        {
            get { return this.baseFolder; }
            set { this.baseFolder = value; }
        }

        /// <summary>
        /// Null while the list holds key hints. Otherwise it is the text up to the selection end
        /// that the folder list was built from, which lets ShowPathHints skip rereading the disk
        /// when that prefix is unchanged.
        /// </summary>
        private string hintedPath;
        /// <summary>
        /// Hints are matched by their ToString() text. A null or empty array turns off all
        /// completion, path hints included, because ShowHints returns before doing anything.
        /// </summary>
        private object[] hints;
        private string baseFolder;

        public object[] Hints
        {
            get { return hints; }
            set { this.hints = value; }
        }

        /// <summary>
        /// Creates hintable Save Media filename text box.
        /// </summary>
        public ctrlMediaFilenameTextBox()
        {
            InitializeComponent();
        }

        public string HelpText 
        {
            get { return label1.Text; }
            set { label1.Text = value; }
        }

        /// <summary>
        /// Reads and writes the inner text box rather than the user control's own text.
        /// </summary>
        public override string Text
        {
            get { return textBox1.Text; }
            set  { textBox1.Text = value; }
        }

        private void ShowHints()
        {
            try
            {
                if (this.hints == null || this.hints.Length == 0)
                {
                    return;
                }

                // Kept so the same object, compared by reference, is selected again after the list
                // is rebuilt.
                object selectedItem = listBox1.SelectedItem;
                int start = textBox1.SelectionStart;
                int end = start + textBox1.SelectionLength;

                if (start <= 0)
                {
                    listBox1.Visible = false;
                }
                else
                {
                    // Looks for the nearest '{' before the caret. If there is none, it searches
                    // back from the selection end, so a selection that spans an opening brace
                    // still counts as being inside a key.
                    int keyStart = textBox1.Text.LastIndexOf('{', start - 1);
                    if (keyStart < 0)
                    {
                        keyStart = textBox1.Text.LastIndexOf('{', end - 1);
                    }

                    if (keyStart < 0)
                    {
                        // Return non-key hints
                        this.ShowPathHints();
                        return;
                    }

                    // An unclosed key runs to the selection end. If the closing brace lies before
                    // the caret, the caret is past a finished key and the list is hidden.
                    int keyEnd = textBox1.Text.IndexOf('}', keyStart);
                    if (keyEnd < 0)
                    {
                        keyEnd = end;
                    }

                    if (keyEnd < start)
                    {
                        listBox1.Visible = false;
                        return;
                    }

                    listBox1.Items.Clear();
                    // The text between the braces is a case-insensitive substring filter. For
                    // "{ab" with the caret at 3, keyStart is 0, keyEnd is 3 and name is "ab".
                    string name = textBox1.Text.Substring(keyStart + 1, keyEnd - keyStart - 1);
                    foreach (object o in this.hints)
                    {
                        if (o.ToString().IndexOf(name, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        {
                            listBox1.Items.Add(o);
                            if (selectedItem == o)
                            {
                                listBox1.SelectedIndex = listBox1.Items.Count - 1;
                            }
                        }
                    }

                    // When nothing matches, every hint is shown, with the earlier selection or the
                    // first hint selected.
                    if (listBox1.Items.Count < 1 && this.hints.Length != 0)
                    {
                        // add whole Hints collection to the list
                        listBox1.Items.AddRange(this.hints);
                        listBox1.SelectedItem = selectedItem == null ? this.hints[0] : selectedItem;
                    }

                    // A null hintedPath marks the list as key hints for SetHint and the '}' key
                    // handler.
                    this.hintedPath = null;
                    listBox1.Visible = true;
                    if (listBox1.SelectedIndex < 0)
                    {
                        listBox1.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is reported in a message box and the list is hidden.
                MessageBox.Show(ex.Message, "Filename error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                listBox1.Visible = false;
            }
        }

        private void ShowPathHints()
        {
            // show folder list
            if (textBox1.SelectedText.Contains(@"\"))
            {
                listBox1.Visible = false;
                return;
            }
            
            // The path prefix is the text up to the end of the selection.
            string text = textBox1.Text.Substring(0, textBox1.SelectionStart + textBox1.SelectionLength);
            if (text.EndsWith(":"))
            {
                listBox1.Visible = false;
                return;
            }

            if (text != this.hintedPath)
            {
                this.hintedPath = text;
                string fileName = "";
                // Splits the prefix into a folder and a partial name. "C:\Me" gives folder "C:\"
                // and name "Me", while a bare root such as "C:\" is listed as it stands with an
                // empty name.
                if (text != Path.GetPathRoot(text))
                {
                    fileName = Path.GetFileName(text) ?? "";
                    text = Path.GetDirectoryName(text);
                }

                if (Directory.Exists(text))
                {
                    string[] list = Directory.GetDirectories(text, fileName + "*.*");

                    string[] list1 = new string[list.Length + 1];
                    int index = 0;
                    // The first entry is the partial name followed by "..." as a placeholder for
                    // what was typed. It stays selected after sorting, and SetFolderName ignores
                    // it. A list of only this placeholder means no folder matched, so the list is
                    // hidden.
                    list1[index++] = (fileName += "...");
                    foreach (string s in list)
                    {
                        list1[index++] = Path.GetFileName(s);
                    }
                    if (list1.Length > 1)
                    {
                        Array.Sort(list1);
                        listBox1.Items.Clear();
                        listBox1.Items.AddRange(list1);
                        listBox1.SelectedItem = fileName;
                        listBox1.Visible = true;
                    }
                    else
                    {
                        listBox1.Visible = false;
                    }

                }
                else
                {
                    listBox1.Visible = false;
                }
            }
        }

        /// <summary>
        /// Applies the current list selection, and only while the list is visible.
        /// </summary>
        private void SetHint()
        {
            if (listBox1.Visible)
            {
                if (this.hintedPath == null)
                {
                    this.SetKeyName();
                }
                else
                {
                    this.SetFolderName();
                }
            }
        }

        /// <summary>
        /// Replaces the whole key around the caret with "{item}". Any exception leaves the text as
        /// it was, for example when no '{' precedes the caret or nothing is selected.
        /// </summary>
        private void SetKeyName()
        {
            try
            {
                int pos = textBox1.Text.LastIndexOf('{', textBox1.SelectionStart - 1);

                // The key ends at the last '}' before the next '{', or before the end of the text.
                // For "{ab}x" with the caret at 2, pos is 0 and end becomes 3, so "{ab}" is
                // replaced.
                int end = textBox1.Text.IndexOf('{', pos + 1);
                if (end < pos)
                {
                    end = textBox1.Text.Length - 1;
                }

                if (end > -1)
                {
                    end = textBox1.Text.LastIndexOf('}', end);
                }

                if (end < pos)
                {
                    // An unclosed key is replaced up to the selection end.
                    end = textBox1.SelectionStart + textBox1.SelectionLength;
                }

                textBox1.SelectionStart = pos;
                textBox1.SelectionLength = end - pos + 1;
                textBox1.SelectedText = "{" + listBox1.SelectedItem.ToString() + "}";
                this.ShowHints();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Replaces the path segment at the caret with the selected folder name. It acts only when
        /// nothing is selected and the chosen entry is not the "..." placeholder.
        /// </summary>
        private void SetFolderName()
        {
            try
            {
                if (listBox1.Visible && this.hintedPath != null)
                {
                    string item = listBox1.SelectedItem.ToString();
                    if (!item.EndsWith("...") && textBox1.SelectionLength == 0)
                    {
                        int start = textBox1.SelectionStart;
                        // When a backslash follows the caret, the range runs from just after the
                        // previous backslash through that one. Otherwise it runs from after the
                        // last backslash to the caret. For "C:\Me" with the caret at 5, "Me" is
                        // replaced by the chosen name.
                        int end = textBox1.Text.IndexOf('\\', start) + 1;
                        if (end > 0)
                        {
                            start = textBox1.Text.LastIndexOf('\\', end - 2) + 1;
                        }
                        else
                        {
                            end = start;
                            start = textBox1.Text.LastIndexOf('\\') + 1;
                        }
                        textBox1.SelectionStart = start;
                        textBox1.SelectionLength = end - start;
                        textBox1.SelectedText = item;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                return;
            }
            // Up and Down move the list selection while focus stays in the text box. They are
            // marked handled so the text box does not act on them.
            if (e.KeyCode == Keys.Up)
            {
                if (listBox1.SelectedIndex > 0)
                {
                    listBox1.SelectedIndex--;
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (listBox1.SelectedIndex < listBox1.Items.Count - 1)
                {
                    listBox1.SelectedIndex++;
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Tab)
            {
                // Tab is swallowed, so it neither inserts a tab nor moves focus.
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.OemPipe)
            {
                // '\' key
                if (this.hintedPath != null && listBox1.Visible)
                {
                    //  set subfolder name
                    this.SetFolderName();
                }
            }
            else if (e.KeyCode == Keys.Back)
            {
                // If the selection holds unequal counts of '{' and '}', it collapses to its end,
                // so Backspace removes one character instead of half a key.
                if (textBox1.SelectionLength != 0)
                {
                    int count = textBox1.SelectedText.Length;
                    int start = count - textBox1.SelectedText.Replace("{", "").Length;
                    int end = count - textBox1.SelectedText.Replace("}", "").Length;
                    if (start != end)
                    {
                        textBox1.SelectionStart += textBox1.SelectionLength;
                        textBox1.SelectionLength = 0;
                    }
                }
                else if (textBox1.SelectionStart > 0)
                {
                    // Selecting the preceding character makes Backspace delete it as usual. If
                    // that character is '}', the selection grows back to its '{' so the whole key
                    // goes. For "a{k}" with the caret at 4, "{k}" is selected.
                    textBox1.SelectionStart--;
                    textBox1.SelectionLength = 1;
                    if (textBox1.SelectedText == "}")
                    {
                        int s = textBox1.Text.LastIndexOf('{', textBox1.SelectionStart);
                        if (s >= 0)
                        {
                            int l = textBox1.SelectionLength + textBox1.SelectionStart - s;
                            textBox1.SelectionStart = s;
                            textBox1.SelectionLength = l;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// KeyUp runs after the character is in the text, so the brace handling here sees the typed
        /// character already inserted.
        /// </summary>
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Tab)
            {
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.OemOpenBrackets)
            {
                // '{' key
                textBox1.SelectedText = "}";
                // The inserted '}' leaves the caret after it, so stepping back puts the caret
                // between the braces.
                textBox1.SelectionStart--;
                this.ShowHints();
            }
            else if (e.KeyCode == Keys.OemCloseBrackets)
            {
                // '}' key
                if (this.hintedPath == null && listBox1.SelectedIndex >= 0)
                {
                    // With key hints active, typing '}' completes the key with the highlighted
                    // hint.
                    this.SetKeyName();
                }
                e.Handled = true;
            }
            else
            {
                this.ShowHints();
            }
        }

        private void textBox1_MouseClick(object sender, MouseEventArgs e)
        {
            this.ShowHints();
        }

        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            textBox1_KeyDown(sender, e);
        }

        private void listBox1_KeyUp(object sender, KeyEventArgs e)
        {
            textBox1_KeyUp(sender, e);
        }

        /// <summary>
        /// In folder mode, a backslash is appended so the next refresh lists that folder's
        /// subfolders. Focus always goes back to the text box.
        /// </summary>
        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (listBox1.SelectedIndex >= 0)
            {
                this.SetHint();
                if (this.hintedPath != null)
                {
                    textBox1.SelectedText = @"\";
                }
                this.ShowHints();
            }
            textBox1.Select();
        }

        private void ctrlMediaFilenameTextBox_EnabledChanged(object sender, EventArgs e)
        {
            // The help label shows only while the control is enabled, and disabling it also hides
            // the list.
            label1.Visible = this.Enabled;
            if (!this.Enabled)
            {
                listBox1.Visible = false;
            }
        }

        private  void ctrlMediaFilenameTextBox_Leave(object sender, EventArgs e)
        {
            // The highlighted hint is applied when focus leaves, and then the list is closed.
            this.SetHint();
            listBox1.Visible = false;
        }

        private void listBox1_VisibleChanged(object sender, EventArgs e)
        {
            // The list and the label cover the same area, so only one of them is shown at a time.
            label1.Visible = !listBox1.Visible;
        }

        private void changeFolder()
        {
            string path = textBox1.Text;
            // Splits at the last backslash before the first '{', or before the end. For
            // "C:\Media\{k}.jpg", the dialog starts at "C:\Media" and "\{k}.jpg" is kept. Text
            // with no backslash is kept whole behind a leading "\".
            int pos = path.IndexOf('{');
            if (pos < 0)
            {
                pos = path.Length - 1;
            }
            pos = path.LastIndexOf('\\', pos);
            if (pos >= 0)
            {
                folderBrowserDialog1.SelectedPath = path.Substring(0, pos);
                path = path.Substring(pos);
            }
            else
            {
                path = @"\" + path;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                // The chosen folder is joined to the kept remainder, which is then formatted, and
                // the caret moves to the end.
                path = folderBrowserDialog1.SelectedPath + path;

                textBox1.Text = Task.AbsolutePath(MediaSelection.MediaFilenameFormat(path), this.BaseFolder);
                textBox1.SelectionLength = 0;
                textBox1.SelectionStart = textBox1.Text.Length;
                this.ShowHints();
            }
        }

        private void btnSelectFolder_Click(object sender, EventArgs e)
        {
            this.changeFolder();
        }
    }
}
