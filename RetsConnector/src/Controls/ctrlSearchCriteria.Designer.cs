namespace Zendavan.Rets.Connector.Controls
{
    partial class ctrlSearchCriteria
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.SplitContainer splitContainer1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlSearchCriteria));
            this.grpCriteria = new System.Windows.Forms.GroupBox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.lstFields = new ctrlFieldList();
            this.panSearchControls = new System.Windows.Forms.Panel();
            this.searchCriteriaBooleanControl1 = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaBooleanControl();
            this.searchCriteriaAndOrControl1 = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaAndOrControl();
            this.critNone = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaUnknownControl();
            this.searchCriteriaLookupMultiControl1 = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaLookupMultiControl();
            this.searchCriteriaDateTimeControl1 = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaDateTimeControl();
            this.searchCriteriaDateControl1 = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaDateControl();
            this.searchCriteriaTimeControl1 = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaTimeControl();
            this.lblNote = new System.Windows.Forms.Label();
            this.critLookup = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaLookupControl();
            this.critNumber = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaNumberControl();
            this.critText = new Zendavan.Rets.Connector.SearchControls.SearchCriteriaTextControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnUpdateCriteria = new System.Windows.Forms.Button();
            this.btnRemoveCriteria = new System.Windows.Forms.Button();
            this.btnAddSubcriteria = new System.Windows.Forms.Button();
            this.btnAddToCriteria = new System.Windows.Forms.Button();
            this.grp2 = new System.Windows.Forms.GroupBox();
            this.lstCriteria = new System.Windows.Forms.TreeView();
            this.imlStatuses = new System.Windows.Forms.ImageList(this.components);
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            this.grpCriteria.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.panSearchControls.SuspendLayout();
            this.panel1.SuspendLayout();
            this.grp2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitContainer1.Panel1.Controls.Add(this.grpCriteria);
            splitContainer1.Panel2.Controls.Add(this.grp2);
            splitContainer1.Size = new System.Drawing.Size(484, 391);
            splitContainer1.SplitterDistance = 254;
            splitContainer1.TabIndex = 2;
            // 
            // grpCriteria
            // 
            this.grpCriteria.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpCriteria.Controls.Add(this.splitContainer2);
            this.grpCriteria.Location = new System.Drawing.Point(3, 3);
            this.grpCriteria.Name = "grpCriteria";
            this.grpCriteria.Size = new System.Drawing.Size(478, 250);
            this.grpCriteria.TabIndex = 0;
            this.grpCriteria.TabStop = false;
            this.grpCriteria.Text = "Select Search Criteria";
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(3, 16);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.lstFields);
            this.splitContainer2.Panel2.Controls.Add(this.panSearchControls);
            this.splitContainer2.Panel2.Controls.Add(this.panel1);
            this.splitContainer2.Size = new System.Drawing.Size(472, 231);
            this.splitContainer2.SplitterDistance = 237;
            this.splitContainer2.TabIndex = 0;
            // 
            // lstFields
            // 
            this.lstFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstFields.Location = new System.Drawing.Point(0, 0);
            this.lstFields.Name = "lstFields";
            this.lstFields.Size = new System.Drawing.Size(237, 231);
            this.lstFields.TabIndex = 0;
            this.lstFields.GroupSelected += new GroupSelectedDelegate(this.lstFields_GroupSelected);
            this.lstFields.FieldSelected += new FieldSelectedDelegate(this.lstFields_FieldSelected);
            this.lstFields.BeforeChange += new System.ComponentModel.CancelEventHandler(this.lstFields_BeforeChange);
            // 
            // panSearchControls
            // 
            this.panSearchControls.Controls.Add(this.searchCriteriaBooleanControl1);
            this.panSearchControls.Controls.Add(this.searchCriteriaAndOrControl1);
            this.panSearchControls.Controls.Add(this.critNone);
            this.panSearchControls.Controls.Add(this.searchCriteriaLookupMultiControl1);
            this.panSearchControls.Controls.Add(this.searchCriteriaDateTimeControl1);
            this.panSearchControls.Controls.Add(this.searchCriteriaDateControl1);
            this.panSearchControls.Controls.Add(this.searchCriteriaTimeControl1);
            this.panSearchControls.Controls.Add(this.lblNote);
            this.panSearchControls.Controls.Add(this.critLookup);
            this.panSearchControls.Controls.Add(this.critNumber);
            this.panSearchControls.Controls.Add(this.critText);
            this.panSearchControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panSearchControls.Location = new System.Drawing.Point(0, 0);
            this.panSearchControls.Name = "panSearchControls";
            this.panSearchControls.Size = new System.Drawing.Size(231, 200);
            this.panSearchControls.TabIndex = 11;
            // 
            // searchCriteriaBooleanControl1
            // 
            this.searchCriteriaBooleanControl1.Criteria = null;
            this.searchCriteriaBooleanControl1.Location = new System.Drawing.Point(6, 95);
            this.searchCriteriaBooleanControl1.Name = "searchCriteriaBooleanControl1";
            this.searchCriteriaBooleanControl1.Size = new System.Drawing.Size(41, 38);
            this.searchCriteriaBooleanControl1.Step = null;
            this.searchCriteriaBooleanControl1.TabIndex = 16;
            // 
            // searchCriteriaAndOrControl1
            // 
            this.searchCriteriaAndOrControl1.Criteria = null;
            this.searchCriteriaAndOrControl1.Location = new System.Drawing.Point(53, 3);
            this.searchCriteriaAndOrControl1.Name = "searchCriteriaAndOrControl1";
            this.searchCriteriaAndOrControl1.Size = new System.Drawing.Size(56, 69);
            this.searchCriteriaAndOrControl1.Step = null;
            this.searchCriteriaAndOrControl1.TabIndex = 15;
            // 
            // critNone
            // 
            this.critNone.Criteria = null;
            this.critNone.Location = new System.Drawing.Point(6, 111);
            this.critNone.Name = "critNone";
            this.critNone.Size = new System.Drawing.Size(103, 60);
            this.critNone.Step = null;
            this.critNone.TabIndex = 14;
            this.critNone.Visible = false;
            // 
            // searchCriteriaLookupMultiControl1
            // 
            this.searchCriteriaLookupMultiControl1.Criteria = null;
            this.searchCriteriaLookupMultiControl1.Location = new System.Drawing.Point(6, 181);
            this.searchCriteriaLookupMultiControl1.Name = "searchCriteriaLookupMultiControl1";
            this.searchCriteriaLookupMultiControl1.Size = new System.Drawing.Size(90, 96);
            this.searchCriteriaLookupMultiControl1.Step = null;
            this.searchCriteriaLookupMultiControl1.TabIndex = 12;
            // 
            // searchCriteriaDateTimeControl1
            // 
            this.searchCriteriaDateTimeControl1.Criteria = null;
            this.searchCriteriaDateTimeControl1.Location = new System.Drawing.Point(102, 150);
            this.searchCriteriaDateTimeControl1.Name = "searchCriteriaDateTimeControl1";
            this.searchCriteriaDateTimeControl1.Size = new System.Drawing.Size(100, 54);
            this.searchCriteriaDateTimeControl1.Step = null;
            this.searchCriteriaDateTimeControl1.TabIndex = 11;
            // 
            // searchCriteriaDateControl1
            // 
            this.searchCriteriaDateControl1.Criteria = null;
            this.searchCriteriaDateControl1.Location = new System.Drawing.Point(102, 150);
            this.searchCriteriaDateControl1.Name = "searchCriteriaDateControl1";
            this.searchCriteriaDateControl1.Size = new System.Drawing.Size(100, 54);
            this.searchCriteriaDateControl1.Step = null;
            this.searchCriteriaDateControl1.TabIndex = 11;
            // 
            // searchCriteriaTimeControl1
            // 
            this.searchCriteriaTimeControl1.Criteria = null;
            this.searchCriteriaTimeControl1.Location = new System.Drawing.Point(102, 150);
            this.searchCriteriaTimeControl1.Name = "searchCriteriaTimeControl1";
            this.searchCriteriaTimeControl1.Size = new System.Drawing.Size(100, 54);
            this.searchCriteriaTimeControl1.Step = null;
            this.searchCriteriaTimeControl1.TabIndex = 11;
            // 
            // lblNote
            // 
            this.lblNote.Location = new System.Drawing.Point(3, -12);
            this.lblNote.Name = "lblNote";
            this.lblNote.Padding = new System.Windows.Forms.Padding(20, 30, 20, 0);
            this.lblNote.Size = new System.Drawing.Size(88, 46);
            this.lblNote.TabIndex = 10;
            this.lblNote.Text = "Please select a Field from the list on the left to specify Criteria for your search.";
            this.lblNote.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // critLookup
            // 
            this.critLookup.Criteria = null;
            this.critLookup.Location = new System.Drawing.Point(109, 10);
            this.critLookup.Name = "critLookup";
            this.critLookup.Size = new System.Drawing.Size(83, 69);
            this.critLookup.Step = null;
            this.critLookup.TabIndex = 9;
            this.critLookup.Visible = false;
            // 
            // critNumber
            // 
            this.critNumber.Criteria = null;
            this.critNumber.Location = new System.Drawing.Point(6, 37);
            this.critNumber.Name = "critNumber";
            this.critNumber.Size = new System.Drawing.Size(83, 69);
            this.critNumber.Step = null;
            this.critNumber.TabIndex = 6;
            this.critNumber.Visible = false;
            // 
            // critText
            // 
            this.critText.Criteria = null;
            this.critText.Location = new System.Drawing.Point(109, 85);
            this.critText.Name = "critText";
            this.critText.Size = new System.Drawing.Size(90, 59);
            this.critText.Step = null;
            this.critText.TabIndex = 7;
            this.critText.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnUpdateCriteria);
            this.panel1.Controls.Add(this.btnRemoveCriteria);
            this.panel1.Controls.Add(this.btnAddSubcriteria);
            this.panel1.Controls.Add(this.btnAddToCriteria);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 200);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(231, 31);
            this.panel1.TabIndex = 5;
            // 
            // btnUpdateCriteria
            // 
            this.btnUpdateCriteria.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdateCriteria.Location = new System.Drawing.Point(153, 4);
            this.btnUpdateCriteria.Name = "btnUpdateCriteria";
            this.btnUpdateCriteria.Size = new System.Drawing.Size(75, 23);
            this.btnUpdateCriteria.TabIndex = 1;
            this.btnUpdateCriteria.Text = "Update";
            this.btnUpdateCriteria.UseVisualStyleBackColor = true;
            this.btnUpdateCriteria.Visible = false;
            this.btnUpdateCriteria.Click += new System.EventHandler(this.btnUpdateCriteria_Click);
            // 
            // btnRemoveCriteria
            // 
            this.btnRemoveCriteria.Location = new System.Drawing.Point(4, 4);
            this.btnRemoveCriteria.Name = "btnRemoveCriteria";
            this.btnRemoveCriteria.Size = new System.Drawing.Size(75, 23);
            this.btnRemoveCriteria.TabIndex = 1;
            this.btnRemoveCriteria.Text = "Remove";
            this.btnRemoveCriteria.UseVisualStyleBackColor = true;
            this.btnRemoveCriteria.Visible = false;
            this.btnRemoveCriteria.Click += new System.EventHandler(this.btnRemoveCriteria_Click);
            // 
            // btnAddSubcriteria
            // 
            this.btnAddSubcriteria.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddSubcriteria.Location = new System.Drawing.Point(135, 4);
            this.btnAddSubcriteria.Name = "btnAddSubcriteria";
            this.btnAddSubcriteria.Size = new System.Drawing.Size(93, 23);
            this.btnAddSubcriteria.TabIndex = 0;
            this.btnAddSubcriteria.Text = "Add as Alternate";
            this.btnAddSubcriteria.UseVisualStyleBackColor = true;
            this.btnAddSubcriteria.Visible = false;
            this.btnAddSubcriteria.Click += new System.EventHandler(this.btnAddSubToCriteria_Click);
            // 
            // btnAddToCriteria
            // 
            this.btnAddToCriteria.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddToCriteria.Location = new System.Drawing.Point(6, 4);
            this.btnAddToCriteria.Name = "btnAddToCriteria";
            this.btnAddToCriteria.Size = new System.Drawing.Size(81, 23);
            this.btnAddToCriteria.TabIndex = 0;
            this.btnAddToCriteria.Text = "Add to Criteria";
            this.btnAddToCriteria.UseVisualStyleBackColor = true;
            this.btnAddToCriteria.Visible = false;
            this.btnAddToCriteria.Click += new System.EventHandler(this.btnAddToCriteria_Click);
            // 
            // grp2
            // 
            this.grp2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grp2.Controls.Add(this.lstCriteria);
            this.grp2.Location = new System.Drawing.Point(3, 3);
            this.grp2.Name = "grp2";
            this.grp2.Size = new System.Drawing.Size(478, 129);
            this.grp2.TabIndex = 1;
            this.grp2.TabStop = false;
            this.grp2.Text = "Search Criteria Summary";
            // 
            // lstCriteria
            // 
            this.lstCriteria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstCriteria.FullRowSelect = true;
            this.lstCriteria.HideSelection = false;
            this.lstCriteria.ImageIndex = 0;
            this.lstCriteria.ImageList = this.imlStatuses;
            this.lstCriteria.Location = new System.Drawing.Point(3, 16);
            this.lstCriteria.Name = "lstCriteria";
            this.lstCriteria.SelectedImageIndex = 0;
            this.lstCriteria.ShowLines = false;
            this.lstCriteria.Size = new System.Drawing.Size(472, 110);
            this.lstCriteria.TabIndex = 1;
            this.lstCriteria.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.lstCriteria_SelectedIndexChanged);
            this.lstCriteria.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.lstCriteria_BeforeSelect);
            this.lstCriteria.Click += new System.EventHandler(this.lstCriteria_Click);
            // 
            // imlStatuses
            // 
            this.imlStatuses.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlStatuses.ImageStream")));
            this.imlStatuses.TransparentColor = System.Drawing.Color.White;
            this.imlStatuses.Images.SetKeyName(0, "Blank.bmp");
            this.imlStatuses.Images.SetKeyName(1, "Delete.bmp");
            this.imlStatuses.Images.SetKeyName(2, "Checked.bmp");
            // 
            // ctrlSearchCriteria
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(splitContainer1);
            this.Name = "ctrlSearchCriteria";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.ResumeLayout(false);
            this.grpCriteria.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.panSearchControls.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.grp2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox grpCriteria;
        private System.Windows.Forms.GroupBox grp2;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private ctrlFieldList lstFields;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaLookupControl critLookup;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaNumberControl critNumber;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaTextControl critText;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnAddToCriteria;
        private System.Windows.Forms.Button btnUpdateCriteria;
        private System.Windows.Forms.Button btnRemoveCriteria;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.Panel panSearchControls;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaDateTimeControl searchCriteriaDateTimeControl1;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaDateControl searchCriteriaDateControl1;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaTimeControl searchCriteriaTimeControl1;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaLookupMultiControl searchCriteriaLookupMultiControl1;
        private System.Windows.Forms.ImageList imlStatuses;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaUnknownControl critNone;
        private System.Windows.Forms.TreeView lstCriteria;
        private System.Windows.Forms.Button btnAddSubcriteria;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaAndOrControl searchCriteriaAndOrControl1;
        private Zendavan.Rets.Connector.SearchControls.SearchCriteriaBooleanControl searchCriteriaBooleanControl1;
    }
}
