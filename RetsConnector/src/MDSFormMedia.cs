/*
 * Shows the media downloads of a search step that the current metadata no longer supports, and
 * lets the user pick a replacement media type for each one or drop it. The Media setter builds one
 * list row per selection. The Step setter fills the combo with a "None" entry plus the parent
 * resource's metadata objects. The two selection handlers keep the selected row and the combo in
 * step, and a row's image index records its state: 0 means drop, 1 means replaced. On OK the
 * shared media list is trimmed to the rows still marked for dropping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector
{
    public class MDSFormMedia : MDSFormBase
    {
        /// <summary>
        /// The caller's list itself; btnOK_Click edits it in place, so afterwards it holds only the
        /// downloads to remove.
        /// </summary>
        private List<MediaSelection> media;
        private MetadataProblemsSolver mps;

        private IContainer components;
        private ListView lstSummary;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ImageList imlStatuses;
        private ComboBox cmbAvailableMedia;
        private Label label2;
        private Label label1;

        public MDSFormMedia()
            : base()
        {
            InitializeComponent();
        }

        public MetadataProblemsSolver Mps
        {
            get { return mps; }
            set { mps = value; }
        }

        public List<MediaSelection> Media
        {
            get { return this.media; }
            // Keeps the given list rather than a copy and rebuilds one row per entry, each tagged
            // with its MediaSelection and starting at image 0 (drop); the first row is selected so
            // combo changes have a target.
            set
            {
                this.media = value;

                this.lstSummary.Items.Clear();

                foreach (MediaSelection ms in media)
                {
                    ListViewItem item = new ListViewItem(new string[] { ms.MetadataObjectName, ms.MediaIndexes, ms.MediaFileNames }, 0);
                    item.Tag = ms;
                    item.ImageIndex = 0;
                    this.lstSummary.Items.Add(item);
                }

                if (this.lstSummary.Items.Count > 0)
                {
                    this.lstSummary.SelectedIndices.Add(0);
                }

                foreach (ColumnHeader ch in this.lstSummary.Columns)
                {
                    // A width of -2 makes WinForms size each column to its header text, with the
                    // last column filling the remaining width.
                    ch.Width = -2;
                }
            }
        }

        public override TaskStep Step
        {
            get { return base.Step; }
            set
            {
                base.Step = value;

                //refresh the list of objects
                this.cmbAvailableMedia.Items.Clear();
                // Entry 0 is a string and every later entry is an MdObject, which is how the combo
                // handler tells removal from a replacement.
                this.cmbAvailableMedia.Items.Add("None (Remove from search)");

                //if the parent object disappeared, the object list is null or empty
                if (Step.Metadata.Parent.METADATAOBJECT == null ||
                    Step.Metadata.Parent.METADATAOBJECT.Object == null ||
                    Step.Metadata.Parent.METADATAOBJECT.Object.Count == 0)
                {
                    this.Info = string.Format("Following media cannot be downloaded, since " +
                        "{0} metadata does not support any media any more. " +
                        "Any media download will be removed from the {1} search.",
                        this.Step.Metadata.Parent.ResourceID, Step.Name);
                    // With only the None entry available, every row stays marked for removal.
                    this.cmbAvailableMedia.SelectedIndex = 0;
                    return;
                }

                //metadata exists, some media are missing
                this.Info = string.Format("Following media cannot be downloaded, since " +
                    "{0} metadata does not support the original media types. " +
                    "You may select a different Media type for each download which you want to keep in the {1} search.",
                    this.Step.Metadata.Parent.ResourceID, this.Step.Name);

                foreach (MdObject object_ in
                    this.Step.Metadata.Parent.ObjectList)
                {
                    this.cmbAvailableMedia.Items.Add(object_);
                }
                this.cmbAvailableMedia.SelectedIndex = 0;
            }
        }

        private void cmbAvailableMedia_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no row selected, a combo change has nothing to apply to.
            if (this.lstSummary.SelectedItems.Count <= 0) return;

            MdObject mdo = this.cmbAvailableMedia.SelectedItem as MdObject;
            ListViewItem selected = this.lstSummary.SelectedItems[0];
            MediaSelection ms = selected.Tag as MediaSelection;

            // The None entry is a string, so the cast gives null and the row goes back to being
            // marked for removal.
            if (mdo == null)
            {
                selected.ImageIndex = 0;
                return;
            }

            // Image 1 marks the row as replaced, the first column shows the new type, and the
            // row's selection takes it as MediaType.
            selected.ImageIndex = 1;
            selected.Text = mdo.ToString();
            ms.MediaType = mdo;
        }

        private void lstSummary_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lstSummary.SelectedItems.Count <= 0) return;

            ListViewItem selected = this.lstSummary.SelectedItems[0];
            // Mirrors the row's state into the combo; setting the combo raises its own handler,
            // which writes the same state back to this row.
            if (selected.ImageIndex == 0)
            {
                this.cmbAvailableMedia.SelectedIndex = 0;
            }
            else
            {
                this.cmbAvailableMedia.SelectedItem = (selected.Tag as MediaSelection).MediaType;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.lstSummary.Items)
            {
                // Replaced rows leave the list, and rows still at image 0 are added back only if
                // absent, so pressing OK again after a No gives the same list; e.g. three rows
                // with two replaced leave one entry, and the prompt reports 1.
                if (item.ImageIndex > 0)
                {
                    this.media.Remove(item.Tag as MediaSelection);
                }
                else if (!this.media.Contains(item.Tag as MediaSelection))
                {
                    this.media.Add(item.Tag as MediaSelection);
                }
            }

            // Closes through the base only when nothing is left to drop or the user answers Yes;
            // on No the form stays open with the list already trimmed.
            if ((this.media.Count == 0) || (MessageBox.Show(
                string.Format("There are still {0} media downloads not supported by the current metadata. " +
                "Do you want to remove them from the {1} search?",
                this.media.Count, Step.Name), "Non-supported media downloads", MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) == DialogResult.Yes))
            {
                base.btnOK_Click();
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {

        }

        private void MDSFormMedia_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; imlStatuses images 0 and 1 are the drop and replaced markers that the
        /// handlers read through ImageIndex.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            GroupBox groupBox9;
            GroupBox groupBox1;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MDSFormMedia));
            this.label2 = new Label();
            this.label1 = new Label();
            this.cmbAvailableMedia = new ComboBox();
            this.lstSummary = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.imlStatuses = new ImageList(this.components);
            groupBox9 = new GroupBox();
            groupBox1 = new GroupBox();
            groupBox9.SuspendLayout();
            groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Size = new Size(546, 86);
            this.lblInfo.Text = "Following Media are missing from metadata. For each of them, you must select a different Media type, or remove it from the search.";
            // 
            // btnOK
            // 
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // groupBox9
            // 
            groupBox9.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox9.Controls.Add(this.label2);
            groupBox9.Controls.Add(this.label1);
            groupBox9.Controls.Add(this.cmbAvailableMedia);
            groupBox9.Location = new Point(15, 260);
            groupBox9.Name = "groupBox9";
            groupBox9.Size = new Size(543, 89);
            groupBox9.TabIndex = 30;
            groupBox9.TabStop = false;
            groupBox9.Text = "Available Media Types";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(10, 64);
            this.label2.Name = "label2";
            this.label2.Size = new Size(84, 13);
            this.label2.TabIndex = 35;
            this.label2.Text = "Available media:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(7, 36);
            this.label1.Name = "label1";
            this.label1.Size = new Size(334, 13);
            this.label1.TabIndex = 34;
            this.label1.Text = "Select existing media to download instead of the one selected above:";
            // 
            // cmbAvailableMedia
            // 
            this.cmbAvailableMedia.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cmbAvailableMedia.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbAvailableMedia.FormattingEnabled = true;
            this.cmbAvailableMedia.Location = new Point(100, 57);
            this.cmbAvailableMedia.Name = "cmbAvailableMedia";
            this.cmbAvailableMedia.Size = new Size(435, 21);
            this.cmbAvailableMedia.TabIndex = 33;
            this.cmbAvailableMedia.SelectedIndexChanged += new EventHandler(this.cmbAvailableMedia_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Controls.Add(this.lstSummary);
            groupBox1.Location = new Point(15, 106);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(543, 148);
            groupBox1.TabIndex = 31;
            groupBox1.TabStop = false;
            groupBox1.Text = "Failed Media Summary";
            // 
            // lstSummary
            // 
            this.lstSummary.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstSummary.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3});
            this.lstSummary.FullRowSelect = true;
            this.lstSummary.HideSelection = false;
            this.lstSummary.Location = new Point(9, 20);
            this.lstSummary.MultiSelect = false;
            this.lstSummary.Name = "lstSummary";
            this.lstSummary.Size = new Size(526, 122);
            this.lstSummary.SmallImageList = this.imlStatuses;
            this.lstSummary.TabIndex = 0;
            this.lstSummary.UseCompatibleStateImageBehavior = false;
            this.lstSummary.View = View.Details;
            this.lstSummary.SelectedIndexChanged += new EventHandler(this.lstSummary_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Media Type";
            this.columnHeader1.Width = 68;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Indexes";
            this.columnHeader2.Width = 49;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Files Location";
            this.columnHeader3.Width = 336;
            // 
            // imlStatuses
            // 
            this.imlStatuses.ImageStream = (ImageListStreamer)resources.GetObject("imlStatuses.ImageStream");
            this.imlStatuses.TransparentColor = Color.Transparent;
            this.imlStatuses.Images.SetKeyName(0, "Delete.bmp");
            this.imlStatuses.Images.SetKeyName(1, "Checked.bmp");
            // 
            // MDSFormMedia
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(571, 390);
            this.Controls.Add(groupBox1);
            this.Controls.Add(groupBox9);
            this.helper.SetHelpKeyword(this, "19_ErrorsDuetoMetadataChanges.htm");
            this.helper.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Info = "Following Media are missing from metadata. For each of them, you must select a different Media type, or remove it from the search.";
            this.Name = "MDSFormMedia";
            this.helper.SetShowHelp(this, true);
            this.Load += new EventHandler(this.MDSFormMedia_Load);
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.lblInfo, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(groupBox9, 0);
            this.Controls.SetChildIndex(groupBox1, 0);
            groupBox9.ResumeLayout(false);
            groupBox9.PerformLayout();
            groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
