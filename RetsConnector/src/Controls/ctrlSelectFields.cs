/*
 * Fills a checked list from the current step and writes the user's ticks back into that step. The
 * Step setter lists two kinds of rows. The first are the step's fields that Unresolved reports,
 * tagged with their TaskField, shown only in correction mode or when there is no metadata. The
 * second are every field of the metadata's FieldList, tagged with the Field and ticked when the
 * step already holds it. Afterwards the check handlers add fields through step.FieldsAdd or remove
 * them from step.Fields. BeforeNext strips unresolved fields and refuses an empty list while data
 * is to be downloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Wizard page and Data Fields tab: the fields of the class whose data a search downloads,
    /// in the order they are ticked, or no data at all (media only). In correction mode (a task
    /// adapted to changed metadata) the search's fields that the metadata no longer has are
    /// listed too, in red; they are removed from the search before the page is left.
    /// </summary>
    public class ctrlSelectFields : ctrlWizardControlBase
    {
        private System.Windows.Forms.CheckBox chkLoadData;
        private System.Windows.Forms.CheckBox chkAllFields;
        private System.Windows.Forms.ListView lstFields;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colType;
        /// <summary>
        /// Read by the Step setter, so the owner sets it before assigning Step for the red rows to
        /// appear.
        /// </summary>
        private bool correctionMode;
        /// <summary>
        /// True only while the Step setter refills the controls, so the handlers leave the step
        /// alone and nothing read from it is written back or marked dirty.
        /// </summary>
        private bool showing;

        public ctrlSelectFields()
        {
            InitializeComponent();
        }

        [DefaultValue(false)]
        public bool CorrectionMode
        {
            get { return correctionMode; }
            set { correctionMode = value; }
        }

        public override TaskStep Step
        {
            get
            {
                return base.Step;
            }
            set
            {
                base.Step = value;
                showing = true;
                lstFields.BeginUpdate();
                lstFields.Items.Clear();
                if (step != null)
                {
                    chkLoadData.Checked = step.LoadData;
                    chkAllFields.Checked = step.LoadAllFields;
                    // The task's name option builds the Field column for both kinds of row, so
                    // they read alike.
                    FieldNameOption fno = step.Task.FieldNameToUse;
                    foreach (TaskField tf in step.Fields)
                    {
                        // Without metadata the search's fields are only listed.
                        if (Unresolved(tf) && (correctionMode || step.Metadata == null))
                        {
                            // With no metadata Unresolved is always true, so every field of the
                            // step is listed ticked, with an empty second column and not in red.
                            ListViewItem item = new ListViewItem(new string[] { tf.Name(fno, false),
                                step.Metadata == null ? "" : "not in metadata" });
                            // A TaskField tag marks a row the metadata lacks; ItemCheck and
                            // ItemChecked tell it from metadata rows, which carry a Field.
                            item.Tag = tf;
                            item.Checked = true;
                            if (step.Metadata != null)
                                item.ForeColor = System.Drawing.Color.Red;
                            lstFields.Items.Add(item);
                        }
                    }
                    if (step.Metadata != null)
                    {
                        foreach (Field f in step.Metadata.FieldList)
                        {
                            // The metadata field is wrapped in a TaskField only to build its name
                            // the same way as the step's fields.
                            ListViewItem item = new ListViewItem(new string[] { new TaskField(f).Name(fno, false), f.DataType });
                            item.Tag = f;
                            // IndexOf compares by reference, so a row is ticked only if one of the
                            // step's TaskFields points to this very Field object.
                            item.Checked = IndexOf(f) >= 0;
                            lstFields.Items.Add(item);
                        }
                    }
                }
                lstFields.EndUpdate();
                showing = false;
                EnableControls();
            }
        }

        public override bool BeforeNext()
        {
            // Without a step or metadata nothing is checked and the page can be left.
            if (step != null && step.Metadata != null)
            {
                if (correctionMode)
                {
                    List<TaskField> missing = step.Fields.FindAll(Unresolved);
                    if (missing.Count > 0)
                    {
                        if (MessageBox.Show(string.Format("{0} of the fields are no longer in the metadata, so their data cannot be downloaded. "
                            + "Do you want to remove them from the {1} search?", missing.Count, step.Name),
                            "Fields not in metadata", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                        {
                            // Answering No keeps the user on the page with the search unchanged.
                            return false;
                        }
                        step.Fields.RemoveAll(Unresolved);
                        // Marked dirty so the removal is saved with the task.
                        step.SetDirty();
                    }
                }
                // The same check runs whether or not correction mode removed fields just before.
                if (step.LoadData && step.Fields.Count == 0)
                {
                    MessageBox.Show("Please select at least one field to download, or clear \"Download data\" to download media only.",
                        "No field selected");
                    return false;
                }
            }
            return base.BeforeNext();
        }

        /// <summary>
        /// A field of the search that is not one of the class's fields in the current metadata.
        /// </summary>
        private bool Unresolved(TaskField tf)
        {
            // True when there is no metadata, or the field's Parent is another metadata object; a
            // field from an earlier metadata load counts even if a field of that name exists now.
            return tf.Field == null || step.Metadata == null || !object.ReferenceEquals(tf.Field.Parent, step.Metadata);
        }

        private int IndexOf(Field field)
        {
            // Returns -1 when the step does not hold this Field object.
            return step.Fields.FindIndex(tf => tf.Field == field);
        }

        private void EnableControls()
        {
            // Example: metadata loaded, Download data ticked, All fields ticked leaves both
            // checkboxes enabled and the list disabled.
            bool md = step != null && step.Metadata != null;
            chkLoadData.Enabled = md;
            chkAllFields.Enabled = md && chkLoadData.Checked;
            lstFields.Enabled = md && chkLoadData.Checked && !chkAllFields.Checked;
        }

        private void lstFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // A field the metadata no longer has can be removed, not chosen again.
            TaskField tf = lstFields.Items[e.Index].Tag as TaskField;
            // ItemCheck runs before the tick changes, so resetting NewValue stops a red row from
            // being ticked again; the setter's own ticks pass while showing.
            if (!showing && tf != null && Unresolved(tf) && e.NewValue == CheckState.Checked)
                e.NewValue = CheckState.Unchecked;
        }

        private void lstFields_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (showing || step == null)
                return;
            Field field = e.Item.Tag as Field;
            if (field != null)
            {
                int index = IndexOf(field);
                if (e.Item.Checked && index < 0)
                {
                    // The index test keeps a field from being added twice.
                    step.FieldsAdd(field);
                }
                else if (!e.Item.Checked && index >= 0)
                {
                    step.Fields.RemoveAt(index);
                    step.SetDirty();
                }
            }
            else if (!e.Item.Checked)
            {
                // Only unticking matters here; the row's TaskField is found by reference and
                // removed.
                int index = step.Fields.FindIndex(tf => object.ReferenceEquals(tf, e.Item.Tag));
                if (index >= 0)
                {
                    step.Fields.RemoveAt(index);
                    step.SetDirty();
                }
            }
        }

        private void chkLoadData_CheckedChanged(object sender, EventArgs e)
        {
            if (!showing && step != null)
                step.LoadData = chkLoadData.Checked;
            EnableControls();
        }

        /// <summary>
        /// All fields are then downloaded, in the order the metadata lists them.
        /// </summary>
        private void chkAllFields_CheckedChanged(object sender, EventArgs e)
        {
            if (!showing && step != null)
            {
                step.LoadAllFields = chkAllFields.Checked;
                // Ticking each metadata row raises ItemChecked, which adds the fields the step
                // lacks; clearing All fields leaves the ticks as they are.
                if (chkAllFields.Checked)
                {
                    foreach (ListViewItem item in lstFields.Items)
                    {
                        if (item.Tag is Field)
                            item.Checked = true;
                    }
                }
            }
            EnableControls();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkLoadData = new System.Windows.Forms.CheckBox();
            this.chkAllFields = new System.Windows.Forms.CheckBox();
            this.lstFields = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // chkLoadData
            // 
            this.chkLoadData.AutoSize = true;
            this.chkLoadData.Checked = true;
            this.chkLoadData.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLoadData.Location = new System.Drawing.Point(8, 8);
            this.chkLoadData.Name = "chkLoadData";
            this.chkLoadData.Size = new System.Drawing.Size(99, 17);
            this.chkLoadData.TabIndex = 0;
            this.chkLoadData.Text = "Download data";
            this.chkLoadData.UseVisualStyleBackColor = true;
            this.chkLoadData.CheckedChanged += new System.EventHandler(this.chkLoadData_CheckedChanged);
            // 
            // chkAllFields
            // 
            this.chkAllFields.AutoSize = true;
            this.chkAllFields.Location = new System.Drawing.Point(140, 8);
            this.chkAllFields.Name = "chkAllFields";
            this.chkAllFields.Size = new System.Drawing.Size(67, 17);
            this.chkAllFields.TabIndex = 1;
            this.chkAllFields.Text = "All fields";
            this.chkAllFields.UseVisualStyleBackColor = true;
            this.chkAllFields.CheckedChanged += new System.EventHandler(this.chkAllFields_CheckedChanged);
            // 
            // lstFields
            // 
            this.lstFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFields.CheckBoxes = true;
            this.lstFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colType});
            this.lstFields.FullRowSelect = true;
            this.lstFields.HideSelection = false;
            this.lstFields.Location = new System.Drawing.Point(8, 31);
            this.lstFields.Name = "lstFields";
            this.lstFields.Size = new System.Drawing.Size(297, 225);
            this.lstFields.TabIndex = 2;
            this.lstFields.UseCompatibleStateImageBehavior = false;
            this.lstFields.View = System.Windows.Forms.View.Details;
            this.lstFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstFields_ItemCheck);
            this.lstFields.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstFields_ItemChecked);
            // 
            // colName
            // 
            this.colName.Text = "Field";
            this.colName.Width = 180;
            // 
            // colType
            // 
            this.colType.Text = "Data Type";
            this.colType.Width = 90;
            // 
            // ctrlSelectFields
            // 
            this.Controls.Add(this.lstFields);
            this.Controls.Add(this.chkAllFields);
            this.Controls.Add(this.chkLoadData);
            this.Name = "ctrlSelectFields";
            this.Size = new System.Drawing.Size(313, 261);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
