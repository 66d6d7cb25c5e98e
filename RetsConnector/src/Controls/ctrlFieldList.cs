/*
 * Lists a class's fields as a tree and turns the user's selections into events. SetClass stores
 * the class, the field-name option and the required-field groups, then rebuilds the tree with no
 * filter. Fill adds one node for each required group that has a matching field, then a "Searchable
 * fields" node. SetRequirements gives the group nodes their captions and colours. The filling flag
 * marks changes made by code, so the search box does not refill the tree twice and rebuilding it
 * raises no selection events. A user selection first asks BeforeChange, which may cancel it, and
 * then raises FieldSelected for a field node or GroupSelected with one of the two notes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// The searchable fields of a class to build criteria on: first a group for each set of
    /// fields of which the server requires one in every search, then all searchable fields. The
    /// box above the list narrows it to the fields whose name contains the text typed.
    /// </summary>
    public class ctrlFieldList : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Sent by GroupSelected for a node tagged with a ReqFieldGroup; AllNote is sent for the
        /// "Searchable fields" node, whose tag is null.
        /// </summary>
        private const string RequiredNote = "The server requires one of the fields of this group in the search criteria. Select a field of the group to build a criterion on it.";
        private const string AllNote = "Select a field from the list to build a criterion on it. Type a part of the field's name above the list to find it.";

        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.TreeView tvFields;

        /// <summary>
        /// Null until SetClass is called; Fill then leaves the tree empty.
        /// </summary>
        private Class cls;
        private FieldNameOption fieldNames;
        private ReqFieldGroups requirements;
        /// <summary>
        /// True while code changes the search box or the tree; both text and selection handlers do
        /// nothing while it is set.
        /// </summary>
        private bool filling;

        public ctrlFieldList()
        {
            InitializeComponent();
        }

        public event GroupSelectedDelegate GroupSelected;
        public event FieldSelectedDelegate FieldSelected;
        /// <summary>
        /// Raised before the selection moves; a handler may cancel the move.
        /// </summary>
        public event CancelEventHandler BeforeChange;

        /// <summary>
        /// Lists the searchable fields of the class, named as fieldNames says, with the groups of
        /// required fields.
        /// </summary>
        public void SetClass(Class cls, FieldNameOption fieldNames, ReqFieldGroups requirements)
        {
            this.cls = cls;
            this.fieldNames = fieldNames;
            this.requirements = requirements;
            // Resets the filter, so text typed for the previous class does not hide fields of the
            // new one.
            SearchForText("");
        }

        public int SearchForText(string text)
        {
            return SearchForText(text, null);
        }

        /// <summary>
        /// Shows only the fields whose name contains the text (every field for an empty text)
        /// and selects the given field when it is shown. Returns the number of fields shown.
        /// </summary>
        public int SearchForText(string text, Field field)
        {
            // Set before the search box changes, so its TextChanged handler skips a second Fill
            // and clearing the nodes raises no selection events.
            filling = true;
            try
            {
                txtSearch.Text = text;
                return Fill(text);
            }
            finally
            {
                // The flag is cleared before SelectField, so selecting the given field raises
                // BeforeChange and FieldSelected just as a click would.
                filling = false;
                if (field != null)
                    SelectField(field);
            }
        }

        /// <summary>
        /// Selects the field's node, as a click on it would; null only clears the selection.
        /// </summary>
        public void SelectField(Field field)
        {
            if (field == null)
            {
                tvFields.SelectedNode = null;
                return;
            }
            // Only the second level is searched. Tags are compared by reference, so the field must
            // be the same object the list was built from. Groups come first, so a field that is
            // both required and searchable is selected inside its group.
            foreach (TreeNode group in tvFields.Nodes)
            {
                foreach (TreeNode node in group.Nodes)
                {
                    if (node.Tag == field)
                    {
                        tvFields.SelectedNode = node;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Shows for each group of required fields whether the criteria use one of its fields.
        /// </summary>
        public void SetRequirements()
        {
            foreach (TreeNode group in tvFields.Nodes)
            {
                // Only required-group nodes carry a ReqFieldGroup tag; the "Searchable fields"
                // node is skipped.
                ReqFieldGroup g = group.Tag as ReqFieldGroup;
                if (g != null)
                {
                    // Fill creates group nodes without text, so this is where they get their
                    // caption; Fill must therefore call this after adding them.
                    group.Text = g.Used ? "Required (one of these): used" : "Required (one of these): missing";
                    group.ForeColor = g.Used ? SystemColors.WindowText : Color.Red;
                }
            }
        }

        private int Fill(string text)
        {
            // Counts only the "Searchable fields" entries. Fields shown in required groups are not
            // counted again, and required fields that are not searchable are not counted at all.
            int count = 0;
            tvFields.BeginUpdate();
            tvFields.Nodes.Clear();
            if (cls != null)
            {
                if (requirements != null)
                {
                    foreach (ReqFieldGroup g in requirements)
                    {
                        TreeNode group = new TreeNode();
                        group.Tag = g;
                        foreach (ReqField rf in g)
                        {
                            // Required fields are listed whether or not they are searchable; only
                            // the filter text decides.
                            if (Matches(rf.Field, text))
                                group.Nodes.Add(FieldNode(rf.Field));
                        }
                        // A group with no field matching the filter is dropped, so its missing
                        // state shows only while the filter matches one of its fields.
                        if (group.Nodes.Count > 0)
                            tvFields.Nodes.Add(group);
                    }
                }
                // When a class is set this node is always added, even if the filter leaves it
                // empty.
                TreeNode all = new TreeNode("Searchable fields");
                foreach (Field f in cls.FieldList)
                {
                    if (f.IsSearchable && Matches(f, text))
                    {
                        all.Nodes.Add(FieldNode(f));
                        count++;
                    }
                }
                tvFields.Nodes.Add(all);
                tvFields.ExpandAll();
            }
            SetRequirements();
            tvFields.EndUpdate();
            return count;
        }

        private string FieldName(Field field)
        {
            return new TaskField(field).Name(fieldNames, false);
        }

        private bool Matches(Field field, string text)
        {
            // Matches the displayed name and the system name, ignoring case. For example, the text
            // "pri" matches a field shown as "List Price", because IndexOf returns 5.
            return string.IsNullOrEmpty(text)
                || FieldName(field).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0
                || field.SystemName.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private TreeNode FieldNode(Field field)
        {
            TreeNode node = new TreeNode(FieldName(field));
            node.Tag = field;
            return node;
        }

        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // Runs only for typed text. When SearchForText sets the box, filling is already true
            // and Fill has been called there.
            if (!filling)
            {
                filling = true;
                try
                {
                    Fill(txtSearch.Text);
                }
                finally
                {
                    filling = false;
                }
            }
        }

        private void tvFields_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Only selections made by the user on a real node are offered to BeforeChange; its
            // Cancel keeps the old selection in place.
            if (!filling && e.Node != null && BeforeChange != null)
            {
                CancelEventArgs ce = new CancelEventArgs();
                BeforeChange(this, ce);
                e.Cancel = ce.Cancel;
            }
        }

        private void tvFields_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (filling || e.Node == null)
                return;
            // Field nodes carry a Field tag. Any other node is a group, and its tag chooses which
            // note is sent.
            Field field = e.Node.Tag as Field;
            if (field != null)
            {
                if (FieldSelected != null)
                    FieldSelected(this, new FieldSelectedEventArgs(field));
            }
            else if (GroupSelected != null)
            {
                GroupSelected(this, new GroupSelectedEventArgs(e.Node.Tag is ReqFieldGroup ? RequiredNote : AllNote));
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSearch = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.tvFields = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(0, 6);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(30, 13);
            this.lblSearch.TabIndex = 0;
            this.lblSearch.Text = "Find:";
            // 
            // txtSearch
            // 
            this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearch.Location = new System.Drawing.Point(36, 3);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(201, 20);
            this.txtSearch.TabIndex = 1;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // tvFields
            // 
            this.tvFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvFields.HideSelection = false;
            this.tvFields.Location = new System.Drawing.Point(0, 27);
            this.tvFields.Name = "tvFields";
            this.tvFields.Size = new System.Drawing.Size(237, 204);
            this.tvFields.TabIndex = 2;
            this.tvFields.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFields_BeforeSelect);
            this.tvFields.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFields_AfterSelect);
            // 
            // ctrlFieldList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvFields);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.lblSearch);
            this.Name = "ctrlFieldList";
            this.Size = new System.Drawing.Size(237, 231);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
