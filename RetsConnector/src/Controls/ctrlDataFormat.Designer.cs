namespace Zendavan.Rets.Connector.Controls {
    using System;
    
    
    public partial class ctrlDataFormat {
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox cmbDataDelimiter;
        private System.Windows.Forms.RadioButton rdDataXmlDecoded;
        private System.Windows.Forms.RadioButton rdDataXml;
        private System.Windows.Forms.RadioButton rdDataXmlCompact;
        private System.Windows.Forms.RadioButton rdDataXmlStd;
        private System.Windows.Forms.ComboBox cmbHeaderFieldSelection;
        private System.Windows.Forms.CheckBox chkDataWithCount;
        private System.Windows.Forms.CheckBox chkDataWithHeaders;
        private System.Windows.Forms.CheckBox chkDataDecoded;
        /// <summary>
        /// rdDataDelimited starts checked in the designer, so before a step is loaded its handler
        /// sets the delimited-only options as enabled.
        /// </summary>
        private System.Windows.Forms.RadioButton rdDataDelimited;
        private System.Windows.Forms.RadioButton rdDataFileUnique;
        private System.Windows.Forms.RadioButton rdDataFileOverwrite;
        /// <summary>
        /// Input is forced to upper case, and the "all" check in txtLimit_Validated lower-cases it
        /// anyway.
        /// </summary>
        private System.Windows.Forms.TextBox txtLimit;
        /// <summary>
        /// Filter order fixes the FilterIndex values set in rdDataDelimited_CheckedChanged: text is
        /// 1, XML is 2, all files is 3.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog dlgSaveFile;
        private System.Windows.Forms.CheckBox chkUseIndex;
        /// <summary>
        /// fsOutputFile uses dlgSaveFile as its dialog, so filter changes made here show up when
        /// browsing.
        /// </summary>
        private CYLATRA.Utils.FileSelector fsOutputFile;
        private System.Windows.Forms.CheckBox chkUseOffset;
        /// <summary>
        /// Its designer text "automatic" matches how a batch size of 0 is displayed.
        /// </summary>
        private System.Windows.Forms.TextBox txtBatchSize;
        private System.Windows.Forms.Label label2;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.cmbDataDelimiter = new System.Windows.Forms.ComboBox();
            this.rdDataXmlDecoded = new System.Windows.Forms.RadioButton();
            this.rdDataXml = new System.Windows.Forms.RadioButton();
            this.rdDataXmlCompact = new System.Windows.Forms.RadioButton();
            this.rdDataXmlStd = new System.Windows.Forms.RadioButton();
            this.cmbHeaderFieldSelection = new System.Windows.Forms.ComboBox();
            this.chkDataWithCount = new System.Windows.Forms.CheckBox();
            this.chkDataWithHeaders = new System.Windows.Forms.CheckBox();
            this.chkDataDecoded = new System.Windows.Forms.CheckBox();
            this.rdDataDelimited = new System.Windows.Forms.RadioButton();
            this.fsOutputFile = new CYLATRA.Utils.FileSelector();
            this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            this.rdDataFileUnique = new System.Windows.Forms.RadioButton();
            this.rdDataFileOverwrite = new System.Windows.Forms.RadioButton();
            this.txtBatchSize = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.chkUseOffset = new System.Windows.Forms.CheckBox();
            this.chkUseIndex = new System.Windows.Forms.CheckBox();
            this.txtLimit = new System.Windows.Forms.TextBox();
            System.Windows.Forms.GroupBox groupBox10;
            System.Windows.Forms.Panel panel1;
            System.Windows.Forms.GroupBox groupBox12;
            System.Windows.Forms.Label label1;
            System.Windows.Forms.GroupBox groupBox11;
            System.Windows.Forms.Label label8;
            groupBox10 = new System.Windows.Forms.GroupBox();
            panel1 = new System.Windows.Forms.Panel();
            groupBox12 = new System.Windows.Forms.GroupBox();
            label1 = new System.Windows.Forms.Label();
            groupBox11 = new System.Windows.Forms.GroupBox();
            label8 = new System.Windows.Forms.Label();
            groupBox10.SuspendLayout();
            panel1.SuspendLayout();
            groupBox12.SuspendLayout();
            groupBox11.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox10
            // 
            groupBox10.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            groupBox10.Controls.Add(this.cmbDataDelimiter);
            groupBox10.Controls.Add(this.rdDataXmlDecoded);
            groupBox10.Controls.Add(panel1);
            groupBox10.Controls.Add(this.rdDataXmlCompact);
            groupBox10.Controls.Add(this.rdDataXmlStd);
            groupBox10.Controls.Add(this.cmbHeaderFieldSelection);
            groupBox10.Controls.Add(this.chkDataWithCount);
            groupBox10.Controls.Add(this.chkDataWithHeaders);
            groupBox10.Controls.Add(this.chkDataDecoded);
            groupBox10.Controls.Add(this.rdDataDelimited);
            groupBox10.Location = new System.Drawing.Point(3, 3);
            groupBox10.Name = "groupBox10";
            groupBox10.Size = new System.Drawing.Size(410, 141);
            groupBox10.TabIndex = 25;
            groupBox10.TabStop = false;
            groupBox10.Text = "Data Format";
            // 
            // cmbDataDelimiter
            // 
            this.cmbDataDelimiter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDataDelimiter.FormattingEnabled = true;
            this.cmbDataDelimiter.Items.AddRange(new object[] {
            "Tab",
            "CSV",
            "Pipe"});
            this.cmbDataDelimiter.Location = new System.Drawing.Point(305, 19);
            this.cmbDataDelimiter.Name = "cmbDataDelimiter";
            this.cmbDataDelimiter.Size = new System.Drawing.Size(77, 21);
            this.cmbDataDelimiter.TabIndex = 25;
            this.cmbDataDelimiter.SelectedIndexChanged += new System.EventHandler(this.cmbDataDelimiter_SelectedIndexChanged);
            // 
            // rdDataXmlDecoded
            // 
            this.rdDataXmlDecoded.AutoSize = true;
            this.rdDataXmlDecoded.Enabled = false;
            this.rdDataXmlDecoded.Location = new System.Drawing.Point(34, 71);
            this.rdDataXmlDecoded.Name = "rdDataXmlDecoded";
            this.rdDataXmlDecoded.Size = new System.Drawing.Size(114, 17);
            this.rdDataXmlDecoded.TabIndex = 23;
            this.rdDataXmlDecoded.Text = "Compact Decoded";
            this.rdDataXmlDecoded.UseVisualStyleBackColor = true;
            this.rdDataXmlDecoded.CheckedChanged += new System.EventHandler(this.rdDataXmlDecoded_CheckedChanged);
            // 
            // panel1
            // 
            panel1.Controls.Add(this.rdDataXml);
            panel1.Location = new System.Drawing.Point(11, 21);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(68, 17);
            panel1.TabIndex = 37;
            // 
            // rdDataXml
            // 
            this.rdDataXml.AutoSize = true;
            this.rdDataXml.Location = new System.Drawing.Point(3, 0);
            this.rdDataXml.Name = "rdDataXml";
            this.rdDataXml.Size = new System.Drawing.Size(47, 17);
            this.rdDataXml.TabIndex = 20;
            this.rdDataXml.Text = "XML";
            this.rdDataXml.UseVisualStyleBackColor = true;
            this.rdDataXml.CheckedChanged += new System.EventHandler(this.rdDataXml_CheckedChanged);
            // 
            // rdDataXmlCompact
            // 
            this.rdDataXmlCompact.AutoSize = true;
            this.rdDataXmlCompact.Enabled = false;
            this.rdDataXmlCompact.Location = new System.Drawing.Point(34, 54);
            this.rdDataXmlCompact.Name = "rdDataXmlCompact";
            this.rdDataXmlCompact.Size = new System.Drawing.Size(67, 17);
            this.rdDataXmlCompact.TabIndex = 22;
            this.rdDataXmlCompact.Text = "Compact";
            this.rdDataXmlCompact.UseVisualStyleBackColor = true;
            this.rdDataXmlCompact.CheckedChanged += new System.EventHandler(this.rdDataXmlCompact_CheckedChanged);
            // 
            // rdDataXmlStd
            // 
            this.rdDataXmlStd.AutoSize = true;
            this.rdDataXmlStd.Enabled = false;
            this.rdDataXmlStd.Location = new System.Drawing.Point(34, 37);
            this.rdDataXmlStd.Name = "rdDataXmlStd";
            this.rdDataXmlStd.Size = new System.Drawing.Size(68, 17);
            this.rdDataXmlStd.TabIndex = 21;
            this.rdDataXmlStd.Text = "Standard";
            this.rdDataXmlStd.UseVisualStyleBackColor = true;
            this.rdDataXmlStd.CheckedChanged += new System.EventHandler(this.rdDataXmlStd_CheckedChanged);
            // 
            // cmbHeaderFieldSelection
            // 
            this.cmbHeaderFieldSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbHeaderFieldSelection.FormattingEnabled = true;
            this.cmbHeaderFieldSelection.Items.AddRange(new object[] {
            "System ID",
            "Standard name",
            "Short name",
            "Long name",
            "DB name"});
            this.cmbHeaderFieldSelection.Location = new System.Drawing.Point(274, 71);
            this.cmbHeaderFieldSelection.Name = "cmbHeaderFieldSelection";
            this.cmbHeaderFieldSelection.Size = new System.Drawing.Size(108, 21);
            this.cmbHeaderFieldSelection.TabIndex = 28;
            this.cmbHeaderFieldSelection.SelectedIndexChanged += new System.EventHandler(this.cmbHeaderFieldSelection_SelectedIndexChanged);
            // 
            // chkDataWithCount
            // 
            this.chkDataWithCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkDataWithCount.AutoSize = true;
            this.chkDataWithCount.Location = new System.Drawing.Point(174, 106);
            this.chkDataWithCount.Name = "chkDataWithCount";
            this.chkDataWithCount.Size = new System.Drawing.Size(91, 17);
            this.chkDataWithCount.TabIndex = 29;
            this.chkDataWithCount.Text = "Include count";
            this.chkDataWithCount.UseVisualStyleBackColor = true;
            this.chkDataWithCount.CheckedChanged += new System.EventHandler(this.chkDataWithCount_CheckedChanged);
            // 
            // chkDataWithHeaders
            // 
            this.chkDataWithHeaders.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkDataWithHeaders.AutoSize = true;
            this.chkDataWithHeaders.Location = new System.Drawing.Point(254, 55);
            this.chkDataWithHeaders.Name = "chkDataWithHeaders";
            this.chkDataWithHeaders.Size = new System.Drawing.Size(102, 17);
            this.chkDataWithHeaders.TabIndex = 27;
            this.chkDataWithHeaders.Text = "Include headers";
            this.chkDataWithHeaders.UseVisualStyleBackColor = true;
            this.chkDataWithHeaders.CheckedChanged += new System.EventHandler(this.chkDataWithHeaders_CheckedChanged);
            // 
            // chkDataDecoded
            // 
            this.chkDataDecoded.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkDataDecoded.AutoSize = true;
            this.chkDataDecoded.Location = new System.Drawing.Point(254, 38);
            this.chkDataDecoded.Name = "chkDataDecoded";
            this.chkDataDecoded.Size = new System.Drawing.Size(70, 17);
            this.chkDataDecoded.TabIndex = 26;
            this.chkDataDecoded.Text = "Decoded";
            this.chkDataDecoded.UseVisualStyleBackColor = true;
            this.chkDataDecoded.CheckedChanged += new System.EventHandler(this.chkDataDecoded_CheckedChanged);
            // 
            // rdDataDelimited
            // 
            this.rdDataDelimited.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rdDataDelimited.AutoSize = true;
            this.rdDataDelimited.Checked = true;
            this.rdDataDelimited.Location = new System.Drawing.Point(233, 20);
            this.rdDataDelimited.Name = "rdDataDelimited";
            this.rdDataDelimited.Size = new System.Drawing.Size(71, 17);
            this.rdDataDelimited.TabIndex = 24;
            this.rdDataDelimited.TabStop = true;
            this.rdDataDelimited.Text = "Delimited:";
            this.rdDataDelimited.UseVisualStyleBackColor = true;
            this.rdDataDelimited.CheckedChanged += new System.EventHandler(this.rdDataDelimited_CheckedChanged);
            // 
            // groupBox12
            // 
            groupBox12.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            groupBox12.Controls.Add(this.fsOutputFile);
            groupBox12.Controls.Add(label1);
            groupBox12.Controls.Add(this.rdDataFileUnique);
            groupBox12.Controls.Add(this.rdDataFileOverwrite);
            groupBox12.Location = new System.Drawing.Point(3, 293);
            groupBox12.Name = "groupBox12";
            groupBox12.Size = new System.Drawing.Size(410, 145);
            groupBox12.TabIndex = 28;
            groupBox12.TabStop = false;
            groupBox12.Text = "Output File";
            // 
            // fsOutputFile
            // 
            this.fsOutputFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fsOutputFile.FileDialog = this.dlgSaveFile;
            this.fsOutputFile.FileName = "";
            this.fsOutputFile.InitialDirectory = "";
            this.fsOutputFile.Location = new System.Drawing.Point(11, 26);
            this.fsOutputFile.Name = "fsOutputFile";
            this.fsOutputFile.Size = new System.Drawing.Size(393, 20);
            this.fsOutputFile.TabIndex = 34;
            this.fsOutputFile.Validated += new System.EventHandler(this.fsOutputFile_Validated);
            // 
            // dlgSaveFile
            // 
            this.dlgSaveFile.CheckPathExists = false;
            this.dlgSaveFile.Filter = "Text files|*.txt|Xml files|*.xml|All files|*";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(25, 100);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(270, 13);
            label1.TabIndex = 34;
            label1.Text = "(Appends an incremental number to the end of filename)";
            // 
            // rdDataFileUnique
            // 
            this.rdDataFileUnique.AutoSize = true;
            this.rdDataFileUnique.Location = new System.Drawing.Point(6, 76);
            this.rdDataFileUnique.Name = "rdDataFileUnique";
            this.rdDataFileUnique.Size = new System.Drawing.Size(121, 17);
            this.rdDataFileUnique.TabIndex = 36;
            this.rdDataFileUnique.Text = "Use unique filename";
            this.rdDataFileUnique.UseVisualStyleBackColor = true;
            this.rdDataFileUnique.CheckedChanged += new System.EventHandler(this.rdDataFileUnique_CheckedChanged);
            // 
            // rdDataFileOverwrite
            // 
            this.rdDataFileOverwrite.AutoSize = true;
            this.rdDataFileOverwrite.Checked = true;
            this.rdDataFileOverwrite.Location = new System.Drawing.Point(7, 53);
            this.rdDataFileOverwrite.Name = "rdDataFileOverwrite";
            this.rdDataFileOverwrite.Size = new System.Drawing.Size(70, 17);
            this.rdDataFileOverwrite.TabIndex = 35;
            this.rdDataFileOverwrite.TabStop = true;
            this.rdDataFileOverwrite.Text = "Overwrite";
            this.rdDataFileOverwrite.UseVisualStyleBackColor = true;
            this.rdDataFileOverwrite.CheckedChanged += new System.EventHandler(this.rdDataFileOverwrite_CheckedChanged);
            // 
            // groupBox11
            // 
            groupBox11.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            groupBox11.Controls.Add(this.txtBatchSize);
            groupBox11.Controls.Add(this.label2);
            groupBox11.Controls.Add(this.chkUseOffset);
            groupBox11.Controls.Add(this.chkUseIndex);
            groupBox11.Controls.Add(this.txtLimit);
            groupBox11.Controls.Add(label8);
            groupBox11.Location = new System.Drawing.Point(3, 150);
            groupBox11.Name = "groupBox11";
            groupBox11.Size = new System.Drawing.Size(410, 137);
            groupBox11.TabIndex = 27;
            groupBox11.TabStop = false;
            groupBox11.Text = "Data Selection";
            // 
            // txtBatchSize
            // 
            this.txtBatchSize.Location = new System.Drawing.Point(130, 111);
            this.txtBatchSize.Name = "txtBatchSize";
            this.txtBatchSize.Size = new System.Drawing.Size(104, 20);
            this.txtBatchSize.TabIndex = 33;
            this.txtBatchSize.Text = "automatic";
            this.txtBatchSize.Validated += new System.EventHandler(this.txtBatchSize_Validated);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(65, 114);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 23;
            this.label2.Text = "Batch size:";
            // 
            // chkUseOffset
            // 
            this.chkUseOffset.AutoSize = true;
            this.chkUseOffset.Location = new System.Drawing.Point(34, 68);
            this.chkUseOffset.Name = "chkUseOffset";
            this.chkUseOffset.Size = new System.Drawing.Size(202, 17);
            this.chkUseOffset.TabIndex = 32;
            this.chkUseOffset.Text = "Use Offset to overcome server\'s limits";
            this.chkUseOffset.UseVisualStyleBackColor = true;
            this.chkUseOffset.CheckedChanged += new System.EventHandler(this.chkUseOffset_CheckedChanged);
            // 
            // chkUseIndex
            // 
            this.chkUseIndex.AutoSize = true;
            this.chkUseIndex.Location = new System.Drawing.Point(34, 45);
            this.chkUseIndex.Name = "chkUseIndex";
            this.chkUseIndex.Size = new System.Drawing.Size(200, 17);
            this.chkUseIndex.TabIndex = 31;
            this.chkUseIndex.Text = "Use Index to overcome server\'s limits";
            this.chkUseIndex.UseVisualStyleBackColor = true;
            this.chkUseIndex.CheckedChanged += new System.EventHandler(this.chkUseIndex_CheckedChanged);
            // 
            // txtLimit
            // 
            this.txtLimit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLimit.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtLimit.Location = new System.Drawing.Point(174, 19);
            this.txtLimit.Name = "txtLimit";
            this.txtLimit.Size = new System.Drawing.Size(123, 20);
            this.txtLimit.TabIndex = 30;
            this.txtLimit.Validated += new System.EventHandler(this.txtLimit_Validated);
            // 
            // label8
            // 
            label8.Location = new System.Drawing.Point(22, 19);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(154, 17);
            label8.TabIndex = 16;
            label8.Text = "Maximum Records Returned:";
            // 
            // ctrlDataFormat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox12);
            this.Controls.Add(groupBox11);
            this.Controls.Add(groupBox10);
            this.Name = "ctrlDataFormat";
            this.Size = new System.Drawing.Size(420, 438);
            groupBox10.ResumeLayout(false);
            groupBox10.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            groupBox12.ResumeLayout(false);
            groupBox12.PerformLayout();
            groupBox11.ResumeLayout(false);
            groupBox11.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
