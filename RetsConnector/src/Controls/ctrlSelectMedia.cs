/*
 * Drives the wizard page on which the user picks which media of each metadata object a task step
 * downloads, and where the media go. Setting Step fills the media type list and the filename
 * hints, and turns each of the step's MediaSelection entries into a MediaView row of the summary
 * list. The event handlers then keep three things in step: the selected row, the radio buttons
 * with the indexes box, and the storage choice (a file path, or locations written into the data
 * file). The innerSelectionChange flag keeps the two lists from echoing each other's selection
 * changes. BeforeNext blocks navigation while a row that loads media still has no file location.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Media selection wizard page.
    /// </summary>
    public class ctrlSelectMedia : ctrlWizardControlBase
    {
        /// <summary>
        /// Class defining the item in the awaiting hints in media file name box.
        /// </summary>
        public class FieldHint : IComparable
        {
            /// <summary>
            /// Name as given; it is displayed as is when no metadata field matches it.
            /// </summary>
            private string name;
            /// <summary>
            /// Resolved task field, or null when the name could not be found in the step's
            /// metadata.
            /// </summary>
            private TaskField field;
            private TaskStep step;

            /// <summary>
            /// Constructor for dynamic fields.
            /// </summary>
            /// <param name="name">The name of the field.</param>
            /// <param name="step">The step used to look up field in metadata.</param>
            public FieldHint(string name, TaskStep step)
            {
                this.name = name;
                this.step = step;
                // Without metadata no lookup is possible, so field stays null and only the raw
                // name is kept.
                if (step.Metadata != null)
                {
                    Zendavan.Rets.Metadata.Field f = step.Metadata.Field(name);
                    if (f != null)
                    {
                        field = new TaskField(f);
                    }
                }
            }

            /// <summary>
            /// Constructor for task fields.
            /// </summary>
            /// <param name="field">The task field to wrap.</param>
            /// <param name="step">The step used to look up the field in.</param>
            public FieldHint(TaskField field , TaskStep step)
            {
                this.field = field;
                this.step = step;
                // The stored name follows the task's FieldNameToUse setting, so the same field may
                // show under different names depending on the task.
                name = field.Name(step.Task.FieldNameToUse);
            }

            /// <summary>
            /// Constructor for standard metadata fields.
            /// </summary>
            /// <param name="field">The field descriptor.</param>
            /// <param name="step">The step used to look up the field in.</param>
            public FieldHint(Zendavan.Rets.Metadata.Field field, TaskStep step)
                : this(new TaskField(field), step)
            {
            }

            /// <summary>
            /// Get name to display in the box.
            /// </summary>
            /// <returns>Name that represents the field as given in the metadata.</returns>
            public override string ToString()
            {
                // Hints built from a bare name with no matching field fall back to that name, so
                // the fixed hints such as "id" still show text.
                if (field == null)
                {
                    return name;
                }
                // Passes false as an extra argument to Name, unlike the constructor, so the
                // displayed text can differ from the stored name.
                return field.Name(step.Task.FieldNameToUse, false);
            }

            /// <summary>
            /// Wrapped task field. Null if the name was not found in the metadata.
            /// </summary>
            public TaskField Field
            {
                get
                {
                    return field;
                }
            }

            /// <summary>
            /// Lets a hint be cast straight to its wrapped TaskField; the result is null for an
            /// unresolved name.
            /// </summary>
            public static explicit operator TaskField(FieldHint hint)
            {
                return hint.Field;
            }

            /// <summary>
            /// Unwraps two levels, from the hint to the TaskField and then to its metadata field.
            /// </summary>
            public static explicit operator Zendavan.Rets.Metadata.Field(FieldHint hint)
            {
                return hint.Field.Field;
            }

            /// <summary>
            /// Orders hints by their display text, which is what awaitingHints.Sort() in the Step
            /// setter uses; for example "Area" sorts before "City".
            /// </summary>
            public int CompareTo(object obj)
            {
                return ToString().CompareTo(obj.ToString());
            }
        }

        /// <summary>
        /// Class defining the row in the media selection summary list.
        /// </summary>
        private class MediaView : ListViewItem
        {
            /// <summary>
            /// The step's own MediaSelection object, not a copy, so the setters below change the
            /// task data directly.
            /// </summary>
            private MediaSelection media;
            private TaskStep step;

            public MediaSelection Media
            {
                get
                {
                    return media;
                }
            }

            public Zendavan.Rets.Metadata.MdObject Object
            {
                get
                {
                    return media.MediaType;
                }
            }

            /// <summary>
            /// Maps the stored index code to the text shown in column 1: "*" gives "All", "0" gives
            /// "Default", an empty string gives "None", and a list such as "1:3" is shown
            /// unchanged.
            /// </summary>
            public string Indexes
            {
                get
                {
                    switch (media.MediaIndexes)
                    {
                        case "*": return "All";
                        case "0": return "Default";
                        case "": return "None";
                        default: return media.MediaIndexes;
                    }
                }
                set
                {
                    media.MediaIndexes = value;
                    // Re-reads through the getter so the cell shows the mapped label, for example
                    // "All" after setting "*".
                    SubItems[1].Text = Indexes;
                }
            }

            /// <summary>
            /// What column 3 shows depends on the storage kind: the filename pattern for loaded
            /// media, the locations file name for file storage, and an empty string for locations
            /// kept in the data.
            /// </summary>
            public string Path
            {
                get
                {
                    switch (media.Storage)
                    {
                        case MediaSelection.StorageType.Object: return media.MediaFileNamesForGui(step.Task.FieldNameToUse);
                        case MediaSelection.StorageType.File: return media.LocationsFilename;
                        default: return "";
                    }
                }
                // Writes the value into the field that matches the current storage kind; with Loc
                // storage nothing is stored, but the cell text is still updated.
                set
                {
                    switch (media.Storage)
                    {
                        case MediaSelection.StorageType.Object: media.MediaFileNames = value; break;
                        case MediaSelection.StorageType.File: media.LocationsFilename = value; break;
                    }
                    SubItems[3].Text = value;
                }
            }

            public MediaSelection.StorageType Storage
            {
                get
                {
                    return media.Storage;
                }
                set
                {
                    // Only acts on a real change, so setting the same storage again leaves the
                    // cells alone.
                    if (media.Storage != value)
                    {
                        media.Storage = value;
                        ShowStorage();
                        // Rereads the path under the new storage kind and writes it back through
                        // the setter so column 3 matches; for example, switching to Loc blanks the
                        // cell.
                        Path = Path;
                    }
                }
            }

            /// <summary>
            /// Column 2 gets the storage label; a storage kind outside these three leaves the cell
            /// unchanged.
            /// </summary>
            private void ShowStorage()
            {
                switch (media.Storage)
                {
                    case MediaSelection.StorageType.Object: SubItems[2].Text = "Load Media"; break;
                    case MediaSelection.StorageType.File: SubItems[2].Text = "Loc in file"; break;
                    case MediaSelection.StorageType.Loc: SubItems[2].Text = "Loc in data"; break;
                }
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            public MediaView(MediaSelection media, TaskStep step)
            {
                this.media = media;
                this.step = step;
                Text = media.MetadataObjectName;
                // A selection with no indexes gets three empty cells and no storage label;
                // otherwise the cells are indexes, a storage placeholder filled by ShowStorage,
                // and the path.
                if (media.MediaIndexes.Length == 0)
                {
                    SubItems.AddRange(new string[] { "", "", "" });
                }
                else
                {
                    SubItems.AddRange(new string[] { Indexes, "", Path });
                    ShowStorage();
                }
            }
        }

        /// <summary>
        /// Set while code, rather than the user, changes a selection, so the selection handlers of
        /// the two lists don't undo each other.
        /// </summary>
        private bool innerSelectionChange = false;
        /// <summary>
        /// When false, the branches below that would fall back to "Add locations to data file"
        /// select "No Media" instead.
        /// </summary>
        private bool enableLocationsInData = true;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lstMediaType;
        private System.Windows.Forms.TextBox txtMediaIndexes;
        private System.Windows.Forms.RadioButton rdMediaDefault;
        private System.Windows.Forms.RadioButton rdMediaNone;
        private System.Windows.Forms.RadioButton rdMediaSpecific;
        private System.Windows.Forms.RadioButton rdMediaAll;
        private System.Windows.Forms.ListView lstSummary;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.GroupBox grpMediaSelection;
        private System.Windows.Forms.Label label1;
        private ctrlMediaFilenameTextBox txtMediaFileNames;
        private System.Windows.Forms.CheckBox chkLocationsInData;
        private FolderBrowserDialog dlgSelectFolder;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ctrlSelectMedia()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Override to pass the step to embedded editor.
        /// </summary>
        public override TaskStep Step
        {
            get
            {
                return base.Step;
            }
            // Rebuilds the whole page for the new step: it clears both lists, fills the media
            // types and hints by one of three cases, then loads one summary row per existing
            // selection. Any exception is shown in a message box rather than passed to the caller.
            set
            {
                try
                {
                    base.Step = value;
                    lstMediaType.Items.Clear();
                    lstSummary.Items.Clear();
                    if (step != null)
                    {
                        List<FieldHint> awaitingHints = new List<FieldHint>();

                        enableLocationsInData = true;
                        chkLocationsInData.Enabled = enableLocationsInData;
                        // Case one, no metadata: the selection group is disabled and hints come
                        // only from the fields already used in the step's filename patterns.
                        if (step.Metadata == null)
                        {
                            grpMediaSelection.Enabled = false;
                            // enumerate the selections for search fields as hints
                            foreach (MediaSelection mediaSelection in step.Media)
                            {
                                foreach (TaskField tf in mediaSelection.FilenameFields)
                                {
                                    // Linear duplicate check with ==, so a field used by several
                                    // selections is offered only once.
                                    bool present_already = false;
                                    foreach (FieldHint hint in awaitingHints)
                                    {
                                        if (hint.Field == tf)
                                        {
                                            present_already = true;
                                        }
                                    }
                                    if (!present_already)
                                    {
                                        awaitingHints.Add(new FieldHint(tf, step));
                                    }
                                }
                            }
                        }
                        else if (step.Metadata.Parent.ObjectList != null && step.Metadata.Parent.ObjectList.Count > 0)
                        {
                            grpMediaSelection.Enabled = true;
                            foreach (MdObject mdo in step.Metadata.Parent.ObjectList)
                            {
                                lstMediaType.Items.Add(mdo);
                            }
                            // Selecting the first type fires lstMediaType_SelectedIndexChanged
                            // while the summary is still empty, so that handler resets the radios
                            // to "No Media" before the rows are loaded below.
                            lstMediaType.SelectedIndex = 0;
                            foreach (Zendavan.Rets.Metadata.Field field in step.Metadata.FieldList)
                            {
                                if (field.IsSearchable)
                                {
                                    awaitingHints.Add(new FieldHint(field, step));
                                }
                            }
                        }
                        else
                        {
                            // Case three, metadata without media objects: nothing can be chosen,
                            // so both the group and the checkbox are disabled.
                            grpMediaSelection.Enabled = false;
                            chkLocationsInData.Enabled = false;
                        }

                        awaitingHints.Sort();
                        // Five fixed hints always come first, followed by the sorted field hints;
                        // with 3 field hints the array has 8 entries, the fields at positions 5 to
                        // 7. The fixed names are looked up in the metadata too, so their Field may
                        // be null.
                        FieldHint[] hints = new FieldHint[awaitingHints.Count + 5];
                        hints[0] = new FieldHint("id", step);
                        hints[1] = new FieldHint("index", step);
                        hints[2] = new FieldHint("type", step);
                        hints[3] = new FieldHint("date", step);
                        hints[4] = new FieldHint("time", step);
                        awaitingHints.CopyTo(hints, 5);
                        txtMediaFileNames.Hints = hints;
                        // The filename box gets an empty string rather than null when the task has
                        // no base folder.
                        txtMediaFileNames.BaseFolder = task.BaseFolder ?? "";

                        if (step.Media.Count > 0)
                        {
                            foreach (MediaSelection mediaSelection in step.Media)
                            {
                                lstSummary.Items.Add(new MediaView(mediaSelection, step));
                            }
                            // Shows the first row's path and storage, then selects that row, which
                            // fires lstSummary_SelectedIndexChanged to sync the remaining
                            // controls.
                            txtMediaFileNames.Text = ((MediaView)lstSummary.Items[0]).Path;
                            chkLocationsInData.Checked = ((MediaView)lstSummary.Items[0]).Storage == MediaSelection.StorageType.Loc;
                            lstSummary.Items[0].Selected = true;
                        }
                        else
                        {
                            // With no selections yet there is no row to attach a path or storage
                            // to, so both inputs stay disabled until one is created.
                            chkLocationsInData.Enabled = txtMediaFileNames.Enabled = false;
                        }
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.ToString());
                }
            }
        }

        /// <summary>
        /// Return true to allow to switch pages, false to prevent navigation.
        /// </summary>
        public override bool BeforeNext()
        {
            try
            {
                // Checks every row, not just the selected one, and stops at the first that can't
                // be completed.
                foreach (MediaView view in lstSummary.Items)
                {
                    // don't allow to move forward without either specifying the location of media
                    if (view.Storage == MediaSelection.StorageType.Object && string.IsNullOrEmpty(view.Media.MediaFileNames))
                    {
                        view.Selected = true;
                        MessageBox.Show("Media files location must be specified");
                        txtMediaFileNames.Select();
                        // Offers the folder dialog; cancelling keeps the user on this page, and
                        // accepting stores the default pattern and runs the same validation as
                        // editing the box by hand.
                        string txt = DefaultPath(view.Text);
                        if (txt == null)
                        {
                            return false;
                        }
                        view.Path = txtMediaFileNames.Text = txt;
                        txtMediaFileNames_Validated(this, EventArgs.Empty);
                    }
                    // or the name of the file to keep the media locations in
                    if (view.Storage == MediaSelection.StorageType.File && string.IsNullOrEmpty(view.Media.LocationsFilename))
                    {
                        view.Selected = true;
                        MessageBox.Show("Media locations filename must be specified");
                        txtMediaFileNames.Select();
                        // A locations file name can't be defaulted here, so the page is blocked
                        // without a prompt.
                        return false;
                    }
                }
                return base.BeforeNext();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Copies the selected row's selection into the editing controls. With no selection, the
        /// controls are cleared only when the user caused it, not during an inner change.
        /// </summary>
        private void lstSummary_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lstSummary.SelectedItems.Count > 0)
                {
                    MediaSelection mediaSelection = ((MediaView)lstSummary.SelectedItems[0]).Media;
                    // Moving the media type list to the row's type would otherwise make
                    // lstMediaType_SelectedIndexChanged search the rows and change the summary
                    // selection again.
                    if (lstMediaType.SelectedItem != mediaSelection.MediaType)
                    {
                        innerSelectionChange = true;
                        lstMediaType.SelectedItem = mediaSelection.MediaType;
                        innerSelectionChange = false;
                    }
                    txtMediaIndexes.Text = mediaSelection.MediaIndexes;
                    // The box shows the absolute form of the pattern, resolved against the task;
                    // txtMediaFileNames_Validated later turns it back into the relative form.
                    txtMediaFileNames.Text = task.AbsolutePath(mediaSelection.MediaFileNamesForGui(step.Task.FieldNameToUse));
                    txtMediaFileNames.Enabled = mediaSelection.Storage == MediaSelection.StorageType.Object;
                    chkLocationsInData.Checked = mediaSelection.Storage == MediaSelection.StorageType.Loc;
                    // The checkbox stays usable while it is checked, so a row already in Loc
                    // storage can still be switched back.
                    chkLocationsInData.Enabled = enableLocationsInData || chkLocationsInData.Checked;
                    switch (mediaSelection.MediaIndexes)
                    {
                        case "*":
                            rdMediaAll.Checked = true;
                            break;
                        case "0":
                            rdMediaDefault.Checked = true;
                            break;
                        case "":
                            rdMediaNone.Checked = true;
                            break;
                        default:
                            rdMediaSpecific.Checked = true;
                            break;
                    }
                }
                else if (!innerSelectionChange)
                {
                    rdMediaNone.Checked = true;
                    txtMediaIndexes.Text = "";
                    txtMediaFileNames.Text = "";
                    chkLocationsInData.Checked = false;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Digits and control keys such as Backspace pass unchanged; any other character from space
        /// up to code 255 is turned into ':', so typing "1,3" gives "1:3", the separator used in
        /// index lists.
        /// </summary>
        private void txtMediaIndexes_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                char ch = e.KeyChar;
                if (ch >= ' ' && ch <= (char)255)
                {
                    if (ch < '0' || ch > '9')
                        e.KeyChar = ':';
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Bound to all four radios, so one click runs it twice, once for the button being
        /// unchecked and once for the one being checked; the if chain acts on whichever is now
        /// checked.
        /// </summary>
        private void rdIndexSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (rdMediaNone.Checked)
                {
                    ShowMediaIndexes("");
                }
                else if (rdMediaDefault.Checked)
                {
                    ShowMediaIndexes("0");
                }
                else if (rdMediaAll.Checked)
                {
                    ShowMediaIndexes("*");
                }
                else if (rdMediaSpecific.Checked)
                {
                    // For "Specific" a real list in the box is kept. The special values "*", "0"
                    // and empty are replaced first by the selected row's indexes, then, if those
                    // are special too, by "1". For example, switching from "All" with the row at
                    // "*" gives "1".
                    string index = txtMediaIndexes.Text;
                    if (index == "*" || index == "0" || index.Length == 0)
                    {
                        if (lstSummary.SelectedItems.Count > 0)
                        {
                            index = ((MediaView)lstSummary.SelectedItems[0]).Media.MediaIndexes;
                        }
                    }
                    if (index == "*" || index == "0" || index.Length == 0)
                    {
                        index = "1"; // default to the first object
                    }
                    ShowMediaIndexes(index);
                }
                // The filename box and checkbox are usable only once at least one row exists.
                txtMediaFileNames.Enabled = lstSummary.Items.Count > 0;
                chkLocationsInData.Enabled = enableLocationsInData && lstSummary.Items.Count > 0;
                if (!enableLocationsInData && chkLocationsInData.Checked)
                {
                    chkLocationsInData.Checked = false;
                }
                // A row that stores media files but has no path yet prompts for a folder at once.
                if (lstSummary.SelectedItems.Count > 0 && !chkLocationsInData.Checked && txtMediaFileNames.Text.Length == 0)
                {
                    MediaView view = (MediaView)lstSummary.SelectedItems[0];
                    string path = view.Path;
                    if (string.IsNullOrEmpty(path))
                    {
                        path = DefaultPath(view.Text);
                    }
                    if (path != null)
                    {
                        view.Path = txtMediaFileNames.Text = path;
                        txtMediaFileNames_Validated(sender, e);
                        if (!enableLocationsInData && chkLocationsInData.Checked)
                        {
                            chkLocationsInData.Checked = chkLocationsInData.Enabled = false;
                        }
                    }
                    else
                    {
                        // A cancelled folder prompt falls back to keeping locations in the data
                        // file; that check change runs AssertStorage.
                        if (enableLocationsInData)
                        {
                            chkLocationsInData.Checked = true;
                        }
                        else
                        {
                            rdMediaNone.Checked = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Applies txtMediaIndexes.Text to the model. First the radios are synced; setting one
        /// fires rdIndexSelectionChanged, which stops early in ShowMediaIndexes(string) because the
        /// text already matches.
        /// </summary>
        private void ShowMediaIndexes()
        {
            switch (txtMediaIndexes.Text)
            {
                case "":
                    rdMediaNone.Checked = true;
                    break;
                case "0":
                    rdMediaDefault.Checked = true;
                    break;
                case "*":
                    rdMediaAll.Checked = true;
                    break;
                default:
                    rdMediaSpecific.Checked = true;
                    break;
            }
            // An empty index list means "No Media", so the selected row's selection is removed
            // from the step and its row is deleted.
            if (txtMediaIndexes.Text.Length == 0 && lstSummary.SelectedItems.Count > 0)
            {
                step.Media.Remove(((MediaView)lstSummary.SelectedItems[0]).Media);
                step.SetDirty();
                lstSummary.SelectedItems[0].Remove();
            }
            // Indexes entered with no row selected create a new selection for the chosen media
            // type, using the current filename pattern and every hint that resolved to a field,
            // and select its new row.
            if (txtMediaIndexes.Text.Length > 0 && lstSummary.SelectedItems.Count == 0)
            {
                MediaSelection mediaSelection = new MediaSelection(step);
                mediaSelection.MediaType = lstMediaType.SelectedItem as MdObject;
                mediaSelection.MediaIndexes = txtMediaIndexes.Text;
                List<TaskField> fields = new List<TaskField>();
                foreach (FieldHint fieldHint in txtMediaFileNames.Hints)
                {
                    if (fieldHint.Field != null)
                    {
                        fields.Add(fieldHint.Field);
                    }
                }
                mediaSelection.SetMediaFileNames(txtMediaFileNames.Text, fields, step.Task.FieldNameToUse);
                step.Media.Add(mediaSelection);
                step.SetDirty();
                lstSummary.Items.Add(new MediaView(mediaSelection, step)).Selected = true;
                // A new row starts with no storage set here, so AssertStorage decides between a
                // file path and locations in the data.
                AssertStorage();
            }
            // Writes the indexes to both the model and the row cells, so column 1 shows the mapped
            // label.
            if (txtMediaIndexes.Text.Length > 0)
            {
                ((MediaView)lstSummary.SelectedItems[0]).Media.MediaIndexes = txtMediaIndexes.Text;
                ((MediaView)lstSummary.SelectedItems[0]).Indexes = txtMediaIndexes.Text;
                lstSummary.Invalidate();
            }
        }

        private void ShowMediaIndexes(string text)
        {
            // The equality check ends the loop between this method and the radio handler: once the
            // box holds the text, a further call does nothing.
            if (txtMediaIndexes.Text != text)
            {
                txtMediaIndexes.Text = text;
                // Stores the value on the selected row's model first, so ShowMediaIndexes() sees
                // it before creating or removing rows.
                if (lstSummary.SelectedItems.Count == 1)
                {
                    ((MediaView)lstSummary.SelectedItems[0]).Media.MediaIndexes = text;
                }
                ShowMediaIndexes();
            }
        }

        private void txtMediaIndexes_Validated(object sender, EventArgs e)
        {
            try
            {
                ShowMediaIndexes();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Commits the filename box to the selected row: it fills in a default folder when the box
        /// is empty, stores the pattern against all resolved hint fields, then shows the relative
        /// form of the result.
        /// </summary>
        private void txtMediaFileNames_Validated(object sender, EventArgs e)
        {
            try
            {
                if (lstSummary.SelectedItems.Count == 1)
                {
                    MediaView view = (MediaView)lstSummary.SelectedItems[0];
                    if (txtMediaFileNames.Text.Length == 0 && !chkLocationsInData.Checked)
                    {
                        string txt = DefaultPath(view.Text);
                        if (txt == null)
                        {
                            // Cancelling the folder prompt leaves the path unset and falls back to
                            // locations in data, or to "No Media" when that is turned off.
                            if (enableLocationsInData)
                            {
                                chkLocationsInData.Checked = true;
                            }
                            else
                            {
                                rdMediaNone.Checked = true;
                            }
                            return;
                        }
                        txtMediaFileNames.Text = txt;
                        if (!enableLocationsInData && chkLocationsInData.Checked)
                        {
                            chkLocationsInData.Checked = chkLocationsInData.Enabled = false;
                        }
                    }
                    // The row path is set before the pattern is parsed so column 3 reflects the
                    // typed text even if parsing changes it.
                    view.Path = txtMediaFileNames.Text;
                    List<TaskField> fields = new List<TaskField>();
                    foreach (FieldHint fieldHint in txtMediaFileNames.Hints)
                    {
                        if (fieldHint.Field != null)
                        {
                            fields.Add(fieldHint.Field);
                        }
                    }
                    view.Media.SetMediaFileNames(txtMediaFileNames.Text, fields, step.Task.FieldNameToUse);
                    // Replaces the typed text with the relative form of the stored pattern.
                    txtMediaFileNames.Text = view.Media.MediaFileNamesRelative;
                    lstSummary.Invalidate();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// When the user picks a media type, selects that type's summary row if one exists;
        /// otherwise clears the row selection and shows "No Media" so new indexes create a new row.
        /// </summary>
        private void lstMediaType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if(!innerSelectionChange)
                {
                  foreach (MediaView view in lstSummary.Items)
                  {
                    if (view.Media.MediaType == lstMediaType.SelectedItem)
                    {
                      view.Selected = true;
                      // Set after selecting the row so the clearing block below is skipped; the
                      // flag is reset just after.
                      innerSelectionChange = true;
                      break;
                    }
                  }
                }
                if (!innerSelectionChange)
                {
                    // Set before clearing so lstSummary_SelectedIndexChanged skips its own reset
                    // while the rows are cleared.
                    innerSelectionChange = true;
                    lstSummary.SelectedItems.Clear();
                    rdMediaNone.Checked = true;
                    txtMediaFileNames.Text = "";
                }
                innerSelectionChange = false;
                // Every editing control depends on a media type being chosen; with none selected
                // they are disabled and reset below.
                rdMediaNone.Enabled = rdMediaDefault.Enabled = rdMediaAll.Enabled =
                    rdMediaSpecific.Enabled = txtMediaIndexes.Enabled = chkLocationsInData.Enabled = txtMediaFileNames.Enabled = (lstMediaType.SelectedItem != null);
                if (lstMediaType.SelectedItem == null)
                {
                    rdMediaNone.Checked = true;
                    txtMediaFileNames.Text = null;
                    chkLocationsInData.Checked = false;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Asks for a folder and builds the default filename pattern from it, or returns null if
        /// the dialog is not confirmed with OK. For name "Photo" and folder "D:\Out" the result is
        /// "D:\Out\Photo{id}-{index}.{type}", whose braces name the id, index and type hints.
        /// </summary>
        private string DefaultPath(string name)
        {
            dlgSelectFolder.Description = "Select a folder where to store downloaded " + name + " media.";
            if (enableLocationsInData)
            {
                dlgSelectFolder.Description += " You may click 'Cancel' to add media locations to the data file.";
            }
            dlgSelectFolder.SelectedPath = task.BaseFolder;
            if (dlgSelectFolder.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            return System.IO.Path.Combine(dlgSelectFolder.SelectedPath, name + "{id}-{index}.{type}");
        }

        /// <summary>
        /// Column captions of the media selection summary.
        /// </summary>
        public string[] DataColumns
        {
            // A new array on each call, one caption per DataRows cell.
            get
            {
                return new string[] { "Type", "Indexes", "File Name" };
            }
        }

        /// <summary>
        /// Returns the rows of the media selection summary for the step.
        /// </summary>
        public IEnumerable<string[]> DataRows(TaskStep step)
        {
            foreach (MediaSelection mediaSelection in step.Media)
            {
                yield return new string[] { mediaSelection.MetadataObjectName, mediaSelection.MediaIndexes, mediaSelection.MediaFileNames };
            }
        }

        /// <summary>
        /// Acts only with exactly one row selected; loaded media also take their path from the
        /// filename box.
        /// </summary>
        private void SetSelectedStorage(MediaSelection.StorageType storage)
        {
            if (lstSummary.SelectedItems.Count == 1)
            {
                MediaView view = (MediaView)lstSummary.SelectedItems[0];
                view.Storage = storage;
                if (storage == MediaSelection.StorageType.Object)
                {
                    view.Path = txtMediaFileNames.Text;
                }
                lstSummary.Invalidate();
            }
        }

        /// <summary>
        /// Also reached when code sets Checked, so each of those assignments runs the storage logic
        /// again.
        /// </summary>
        private void chkLocationsInData_CheckedChanged(object sender, EventArgs e)
        {
            AssertStorage();
        }

        /// <summary>
        /// Turns the checkbox state into the selected row's storage. When unchecked with no path, a
        /// folder prompt runs; cancelling it rechecks the box, which runs this method again nested,
        /// so the state is read again afterwards.
        /// </summary>
        private void AssertStorage()
        {
            bool loc = chkLocationsInData.Checked;
            if (!loc && lstSummary.SelectedItems.Count > 0 && txtMediaFileNames.Text.Length == 0)
            {
                MediaView view = (MediaView)lstSummary.SelectedItems[0];
                string txt = DefaultPath(view.Text);
                if (txt != null)
                {
                    txtMediaFileNames.Text = txt;
                }
                else
                {
                    if (enableLocationsInData)
                    {
                        chkLocationsInData.Checked = true;
                    }
                    else
                    {
                        rdMediaNone.Checked = true;
                    }
                }
                if (!enableLocationsInData && chkLocationsInData.Checked)
                {
                    chkLocationsInData.Checked = chkLocationsInData.Enabled = false;
                }
            }
            if (loc)
            {
                // Locations in data need a delimited data file; these messages only warn and leave
                // the box checked.
                if (string.IsNullOrEmpty(step.DataFileName))
                {
                    MessageBox.Show("Data file must be specified. Go to the 'Data Format' tab and specify the Output file.");
                }
                else
                {
                    if (step.OutFormat != SearchOutputFormat.Delimited)
                    {
                        MessageBox.Show("Locations cannot be stored in XML files. Go to the 'Data Format' tab and switch to Delimited format.");
                    }
                }
            }
            // Read again because the prompt above may have changed the checkbox.
            loc = chkLocationsInData.Checked;
            SetSelectedStorage(loc ? MediaSelection.StorageType.Loc : MediaSelection.StorageType.Object);
            txtMediaFileNames.Enabled = !loc;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components; the child controls are released by
            // base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstSummary = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.grpMediaSelection = new System.Windows.Forms.GroupBox();
            this.lstMediaType = new System.Windows.Forms.ListBox();
            this.txtMediaIndexes = new System.Windows.Forms.TextBox();
            this.rdMediaDefault = new System.Windows.Forms.RadioButton();
            this.rdMediaNone = new System.Windows.Forms.RadioButton();
            this.rdMediaSpecific = new System.Windows.Forms.RadioButton();
            this.rdMediaAll = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMediaFileNames = new Zendavan.Rets.Connector.Controls.ctrlMediaFilenameTextBox();
            this.chkLocationsInData = new System.Windows.Forms.CheckBox();
            this.dlgSelectFolder = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
            groupBox1.SuspendLayout();
            this.grpMediaSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(8, 20);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(66, 13);
            label7.TabIndex = 30;
            label7.Text = "Media Type:";
            // 
            // groupBox1
            // 
            groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)
                ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
            groupBox1.Controls.Add(this.lstSummary);
            groupBox1.Location = new System.Drawing.Point(3, 232);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(474, 159);
            groupBox1.TabIndex = 30;
            groupBox1.TabStop = false;
            groupBox1.Text = "Media Summary";
            // 
            // lstSummary
            // 
            this.lstSummary.Anchor = ((System.Windows.Forms.AnchorStyles)
                ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
            this.lstSummary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader4,
            this.columnHeader3});
            this.lstSummary.FullRowSelect = true;
            this.lstSummary.HideSelection = false;
            this.lstSummary.Location = new System.Drawing.Point(9, 20);
            this.lstSummary.MultiSelect = false;
            this.lstSummary.Name = "lstSummary";
            this.lstSummary.Size = new System.Drawing.Size(457, 133);
            this.lstSummary.TabIndex = 0;
            this.lstSummary.UseCompatibleStateImageBehavior = false;
            this.lstSummary.View = System.Windows.Forms.View.Details;
            this.lstSummary.SelectedIndexChanged += new System.EventHandler(this.lstSummary_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Media Type";
            this.columnHeader1.Width = 70;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Indexes";
            this.columnHeader2.Width = 49;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Storage";
            this.columnHeader4.Width = 70;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Files Location";
            this.columnHeader3.Width = 336;
            // 
            // grpMediaSelection
            // 
            this.grpMediaSelection.Anchor = ((System.Windows.Forms.AnchorStyles)
                (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
            this.grpMediaSelection.Controls.Add(this.lstMediaType);
            this.grpMediaSelection.Controls.Add(label7);
            this.grpMediaSelection.Controls.Add(this.txtMediaIndexes);
            this.grpMediaSelection.Controls.Add(this.rdMediaDefault);
            this.grpMediaSelection.Controls.Add(this.rdMediaNone);
            this.grpMediaSelection.Controls.Add(this.rdMediaSpecific);
            this.grpMediaSelection.Controls.Add(this.rdMediaAll);
            this.grpMediaSelection.Location = new System.Drawing.Point(3, 3);
            this.grpMediaSelection.Name = "grpMediaSelection";
            this.grpMediaSelection.Size = new System.Drawing.Size(474, 129);
            this.grpMediaSelection.TabIndex = 29;
            this.grpMediaSelection.TabStop = false;
            this.grpMediaSelection.Text = "Media Selection";
            // 
            // lstMediaType
            // 
            this.lstMediaType.Anchor = ((System.Windows.Forms.AnchorStyles)
                ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
            this.lstMediaType.FormattingEnabled = true;
            this.lstMediaType.Location = new System.Drawing.Point(9, 34);
            this.lstMediaType.Name = "lstMediaType";
            this.lstMediaType.Size = new System.Drawing.Size(248, 82);
            this.lstMediaType.TabIndex = 31;
            this.lstMediaType.SelectedIndexChanged += new System.EventHandler(this.lstMediaType_SelectedIndexChanged);
            // 
            // txtMediaIndexes
            // 
            this.txtMediaIndexes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMediaIndexes.Location = new System.Drawing.Point(378, 100);
            this.txtMediaIndexes.Name = "txtMediaIndexes";
            this.txtMediaIndexes.Size = new System.Drawing.Size(88, 20);
            this.txtMediaIndexes.TabIndex = 28;
            this.txtMediaIndexes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMediaIndexes_KeyPress);
            this.txtMediaIndexes.Validated += new System.EventHandler(this.txtMediaIndexes_Validated);
            // 
            // rdMediaDefault
            // 
            this.rdMediaDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rdMediaDefault.AutoSize = true;
            this.rdMediaDefault.Location = new System.Drawing.Point(275, 59);
            this.rdMediaDefault.Name = "rdMediaDefault";
            this.rdMediaDefault.Size = new System.Drawing.Size(115, 17);
            this.rdMediaDefault.TabIndex = 27;
            this.rdMediaDefault.Text = "Default Media Only";
            this.rdMediaDefault.UseVisualStyleBackColor = true;
            this.rdMediaDefault.CheckedChanged += new System.EventHandler(this.rdIndexSelectionChanged);
            // 
            // rdMediaNone
            // 
            this.rdMediaNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rdMediaNone.AutoSize = true;
            this.rdMediaNone.Checked = true;
            this.rdMediaNone.Location = new System.Drawing.Point(275, 38);
            this.rdMediaNone.Name = "rdMediaNone";
            this.rdMediaNone.Size = new System.Drawing.Size(71, 17);
            this.rdMediaNone.TabIndex = 26;
            this.rdMediaNone.TabStop = true;
            this.rdMediaNone.Text = "No Media";
            this.rdMediaNone.UseVisualStyleBackColor = true;
            this.rdMediaNone.CheckedChanged += new System.EventHandler(this.rdIndexSelectionChanged);
            // 
            // rdMediaSpecific
            // 
            this.rdMediaSpecific.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rdMediaSpecific.AutoSize = true;
            this.rdMediaSpecific.Location = new System.Drawing.Point(275, 101);
            this.rdMediaSpecific.Name = "rdMediaSpecific";
            this.rdMediaSpecific.Size = new System.Drawing.Size(105, 17);
            this.rdMediaSpecific.TabIndex = 27;
            this.rdMediaSpecific.Text = "Specific indexes:";
            this.rdMediaSpecific.UseVisualStyleBackColor = true;
            this.rdMediaSpecific.CheckedChanged += new System.EventHandler(this.rdIndexSelectionChanged);
            // 
            // rdMediaAll
            // 
            this.rdMediaAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rdMediaAll.AutoSize = true;
            this.rdMediaAll.Location = new System.Drawing.Point(275, 80);
            this.rdMediaAll.Name = "rdMediaAll";
            this.rdMediaAll.Size = new System.Drawing.Size(68, 17);
            this.rdMediaAll.TabIndex = 27;
            this.rdMediaAll.Text = "All Media";
            this.rdMediaAll.UseVisualStyleBackColor = true;
            this.rdMediaAll.CheckedChanged += new System.EventHandler(this.rdIndexSelectionChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 138);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 13);
            this.label1.TabIndex = 32;
            this.label1.Text = "Download files to:";
            // 
            // txtMediaFileNames
            // 
            this.txtMediaFileNames.Anchor = ((System.Windows.Forms.AnchorStyles)
                (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMediaFileNames.BaseFolder = null;
            this.txtMediaFileNames.HelpText = "Type in the path to store media files. Data values may be part of the name if enclosed in curly braces.";
            this.txtMediaFileNames.Hints = null;
            this.txtMediaFileNames.Location = new System.Drawing.Point(118, 138);
            this.txtMediaFileNames.Name = "txtMediaFileNames";
            this.txtMediaFileNames.Size = new System.Drawing.Size(353, 98);
            this.txtMediaFileNames.TabIndex = 31;
            this.txtMediaFileNames.Validated += new System.EventHandler(this.txtMediaFileNames_Validated);
            // 
            // chkLocationsInData
            // 
            this.chkLocationsInData.Location = new System.Drawing.Point(16, 182);
            this.chkLocationsInData.Name = "chkLocationsInData";
            this.chkLocationsInData.Size = new System.Drawing.Size(100, 35);
            this.chkLocationsInData.TabIndex = 33;
            this.chkLocationsInData.Text = "Add locations to data file";
            this.chkLocationsInData.UseVisualStyleBackColor = true;
            this.chkLocationsInData.CheckedChanged += new System.EventHandler(this.chkLocationsInData_CheckedChanged);
            // 
            // dlgSelectFolder
            // 
            this.dlgSelectFolder.Description = "Select a folder where to save the downloaded media";
            // 
            // ctrlSelectMedia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkLocationsInData);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtMediaFileNames);
            this.Controls.Add(groupBox1);
            this.Controls.Add(this.grpMediaSelection);
            this.Name = "ctrlSelectMedia";
            groupBox1.ResumeLayout(false);
            this.grpMediaSelection.ResumeLayout(false);
            this.grpMediaSelection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
