namespace Zendavan.Rets.Connector.Controls
{
    partial class ctrlLogOptions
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
            this.fsLogFile = new CYLATRA.Utils.FileSelector();
            this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            this.chkLogFile = new System.Windows.Forms.CheckBox();
            this.rdLogFileUnique = new System.Windows.Forms.RadioButton();
            this.rdLogFileAppend = new System.Windows.Forms.RadioButton();
            this.rdLogFileOverwrite = new System.Windows.Forms.RadioButton();
            this.dlgSaveMetadata = new System.Windows.Forms.SaveFileDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fsMetadataFile = new CYLATRA.Utils.FileSelector();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chkSaveMd = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panPerfInFile = new System.Windows.Forms.Panel();
            this.rdPerfSteps = new System.Windows.Forms.RadioButton();
            this.rdPerfTask = new System.Windows.Forms.RadioButton();
            this.chkPerfInLog = new System.Windows.Forms.CheckBox();
            this.chkPerfInFile = new System.Windows.Forms.CheckBox();
            this.fsPerfMonFile = new CYLATRA.Utils.FileSelector();
            this.dlgSavePerfMon = new System.Windows.Forms.SaveFileDialog();
            this.fileSelector1 = new CYLATRA.Utils.FileSelector();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.GroupBox groupBox5 = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panPerfInFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox5
            // 
            groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            groupBox5.Controls.Add(this.fsLogFile);
            groupBox5.Controls.Add(label1);
            groupBox5.Controls.Add(this.chkLogFile);
            groupBox5.Controls.Add(this.rdLogFileUnique);
            groupBox5.Controls.Add(this.rdLogFileAppend);
            groupBox5.Controls.Add(this.rdLogFileOverwrite);
            groupBox5.Location = new System.Drawing.Point(17, 15);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new System.Drawing.Size(517, 127);
            groupBox5.TabIndex = 37;
            groupBox5.TabStop = false;
            groupBox5.Text = "Logging options";
            // 
            // fsLogFile
            // 
            this.fsLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fsLogFile.FileDialog = this.dlgSaveFile;
            this.fsLogFile.FileName = "";
            this.fsLogFile.InitialDirectory = "";
            this.fsLogFile.Location = new System.Drawing.Point(124, 26);
            this.fsLogFile.Name = "fsLogFile";
            this.fsLogFile.Size = new System.Drawing.Size(387, 20);
            this.fsLogFile.TabIndex = 2;
            this.fsLogFile.Validated += new System.EventHandler(this.fsLogFile_Validated);
            // 
            // dlgSaveFile
            // 
            this.dlgSaveFile.CheckPathExists = false;
            this.dlgSaveFile.DefaultExt = "log";
            this.dlgSaveFile.Filter = "LOG files|*.log|Text files|*.txt|All files|*.*";
            this.dlgSaveFile.Title = "Log File";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(167, 100);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(270, 13);
            label1.TabIndex = 39;
            label1.Text = "(Appends an incremental number to the end of filename)";
            // 
            // chkLogFile
            // 
            this.chkLogFile.AutoSize = true;
            this.chkLogFile.Checked = true;
            this.chkLogFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLogFile.Location = new System.Drawing.Point(6, 29);
            this.chkLogFile.Name = "chkLogFile";
            this.chkLogFile.Size = new System.Drawing.Size(75, 17);
            this.chkLogFile.TabIndex = 1;
            this.chkLogFile.Text = "Log to File";
            this.chkLogFile.UseVisualStyleBackColor = true;
            this.chkLogFile.CheckedChanged += new System.EventHandler(this.chkLogFile_CheckedChanged);
            // 
            // rdLogFileUnique
            // 
            this.rdLogFileUnique.AutoSize = true;
            this.rdLogFileUnique.Location = new System.Drawing.Point(40, 98);
            this.rdLogFileUnique.Name = "rdLogFileUnique";
            this.rdLogFileUnique.Size = new System.Drawing.Size(121, 17);
            this.rdLogFileUnique.TabIndex = 5;
            this.rdLogFileUnique.Text = "Use unique filename";
            this.rdLogFileUnique.UseVisualStyleBackColor = true;
            this.rdLogFileUnique.CheckedChanged += new System.EventHandler(this.rdLogFileOptions_CheckedChanged);
            // 
            // rdLogFileAppend
            // 
            this.rdLogFileAppend.AutoSize = true;
            this.rdLogFileAppend.Location = new System.Drawing.Point(40, 75);
            this.rdLogFileAppend.Name = "rdLogFileAppend";
            this.rdLogFileAppend.Size = new System.Drawing.Size(129, 17);
            this.rdLogFileAppend.TabIndex = 4;
            this.rdLogFileAppend.Text = "Append to existing log";
            this.rdLogFileAppend.UseVisualStyleBackColor = true;
            this.rdLogFileAppend.CheckedChanged += new System.EventHandler(this.rdLogFileOptions_CheckedChanged);
            // 
            // rdLogFileOverwrite
            // 
            this.rdLogFileOverwrite.AutoSize = true;
            this.rdLogFileOverwrite.Checked = true;
            this.rdLogFileOverwrite.Location = new System.Drawing.Point(40, 52);
            this.rdLogFileOverwrite.Name = "rdLogFileOverwrite";
            this.rdLogFileOverwrite.Size = new System.Drawing.Size(70, 17);
            this.rdLogFileOverwrite.TabIndex = 3;
            this.rdLogFileOverwrite.TabStop = true;
            this.rdLogFileOverwrite.Text = "Overwrite";
            this.rdLogFileOverwrite.UseVisualStyleBackColor = true;
            this.rdLogFileOverwrite.CheckedChanged += new System.EventHandler(this.rdLogFileOptions_CheckedChanged);
            // 
            // dlgSaveMetadata
            // 
            this.dlgSaveMetadata.CheckPathExists = false;
            this.dlgSaveMetadata.DefaultExt = "xml";
            this.dlgSaveMetadata.Filter = "Xml files|*.xml|ALl files|*.*";
            this.dlgSaveMetadata.OverwritePrompt = false;
            this.dlgSaveMetadata.Title = "Metadata storage";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.fsMetadataFile);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.chkSaveMd);
            this.groupBox1.Location = new System.Drawing.Point(17, 278);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(517, 132);
            this.groupBox1.TabIndex = 38;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Metadata storage";
            // 
            // fsMetadataFile
            // 
            this.fsMetadataFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fsMetadataFile.FileDialog = this.dlgSaveMetadata;
            this.fsMetadataFile.FileName = "";
            this.fsMetadataFile.InitialDirectory = "";
            this.fsMetadataFile.Location = new System.Drawing.Point(124, 80);
            this.fsMetadataFile.Name = "fsMetadataFile";
            this.fsMetadataFile.Size = new System.Drawing.Size(386, 20);
            this.fsMetadataFile.TabIndex = 7;
            this.fsMetadataFile.Validated += new System.EventHandler(this.fsMetadataFile_Validated);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 110);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(288, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Metadata version number will be appended to the file name.";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(5, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(505, 46);
            this.label2.TabIndex = 3;
            this.label2.Text = "When metadata is changed on the server, running the task may save the new metadata in a local file, which can later be inspected in the Metadata browser and compared with other versions of metadata.";
            // 
            // chkSaveMd
            // 
            this.chkSaveMd.AutoSize = true;
            this.chkSaveMd.Location = new System.Drawing.Point(6, 83);
            this.chkSaveMd.Name = "chkSaveMd";
            this.chkSaveMd.Size = new System.Drawing.Size(109, 17);
            this.chkSaveMd.TabIndex = 6;
            this.chkSaveMd.Text = "Save metadata in";
            this.chkSaveMd.UseVisualStyleBackColor = true;
            this.chkSaveMd.CheckedChanged += new System.EventHandler(this.chkSaveMd_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.panPerfInFile);
            this.groupBox2.Controls.Add(this.chkPerfInLog);
            this.groupBox2.Controls.Add(this.chkPerfInFile);
            this.groupBox2.Controls.Add(this.fsPerfMonFile);
            this.groupBox2.Location = new System.Drawing.Point(17, 149);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(516, 123);
            this.groupBox2.TabIndex = 39;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Performance counters";
            // 
            // panPerfInFile
            // 
            this.panPerfInFile.Controls.Add(this.rdPerfSteps);
            this.panPerfInFile.Controls.Add(this.rdPerfTask);
            this.panPerfInFile.Location = new System.Drawing.Point(27, 69);
            this.panPerfInFile.Name = "panPerfInFile";
            this.panPerfInFile.Size = new System.Drawing.Size(218, 50);
            this.panPerfInFile.TabIndex = 3;
            // 
            // rdPerfSteps
            // 
            this.rdPerfSteps.AutoSize = true;
            this.rdPerfSteps.Location = new System.Drawing.Point(13, 3);
            this.rdPerfSteps.Name = "rdPerfSteps";
            this.rdPerfSteps.Size = new System.Drawing.Size(127, 17);
            this.rdPerfSteps.TabIndex = 3;
            this.rdPerfSteps.TabStop = true;
            this.rdPerfSteps.Text = "Include step counters";
            this.rdPerfSteps.UseVisualStyleBackColor = true;
            // 
            // rdPerfTask
            // 
            this.rdPerfTask.AutoSize = true;
            this.rdPerfTask.Location = new System.Drawing.Point(13, 26);
            this.rdPerfTask.Name = "rdPerfTask";
            this.rdPerfTask.Size = new System.Drawing.Size(184, 17);
            this.rdPerfTask.TabIndex = 2;
            this.rdPerfTask.TabStop = true;
            this.rdPerfTask.Text = "One liner - Task performance only";
            this.rdPerfTask.UseVisualStyleBackColor = true;
            this.rdPerfTask.CheckedChanged += new System.EventHandler(this.PerfMonOptionChanged);
            // 
            // chkPerfInLog
            // 
            this.chkPerfInLog.AutoSize = true;
            this.chkPerfInLog.Location = new System.Drawing.Point(9, 20);
            this.chkPerfInLog.Name = "chkPerfInLog";
            this.chkPerfInLog.Size = new System.Drawing.Size(105, 17);
            this.chkPerfInLog.TabIndex = 2;
            this.chkPerfInLog.Text = "Include in log file";
            this.chkPerfInLog.UseVisualStyleBackColor = true;
            this.chkPerfInLog.CheckedChanged += new System.EventHandler(this.chkPerfInLog_CheckedChanged);
            // 
            // chkPerfInFile
            // 
            this.chkPerfInFile.AutoSize = true;
            this.chkPerfInFile.Location = new System.Drawing.Point(9, 43);
            this.chkPerfInFile.Name = "chkPerfInFile";
            this.chkPerfInFile.Size = new System.Drawing.Size(87, 17);
            this.chkPerfInFile.TabIndex = 1;
            this.chkPerfInFile.Text = "Store in a file";
            this.chkPerfInFile.UseVisualStyleBackColor = true;
            this.chkPerfInFile.CheckedChanged += new System.EventHandler(this.chkPerfInFile_CheckedChanged);
            // 
            // fsPerfMonFile
            // 
            this.fsPerfMonFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fsPerfMonFile.FileDialog = this.dlgSavePerfMon;
            this.fsPerfMonFile.FileName = "";
            this.fsPerfMonFile.InitialDirectory = "";
            this.fsPerfMonFile.Location = new System.Drawing.Point(123, 43);
            this.fsPerfMonFile.Name = "fsPerfMonFile";
            this.fsPerfMonFile.Size = new System.Drawing.Size(386, 20);
            this.fsPerfMonFile.TabIndex = 0;
            this.fsPerfMonFile.Validated += new System.EventHandler(this.fsPerfMonFile_Validated);
            // 
            // dlgSavePerfMon
            // 
            this.dlgSavePerfMon.CheckPathExists = false;
            this.dlgSavePerfMon.DefaultExt = "csv";
            this.dlgSavePerfMon.Filter = "Text files|*.txt|All files|*.*";
            this.dlgSavePerfMon.OverwritePrompt = false;
            // 
            // fileSelector1
            // 
            this.fileSelector1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fileSelector1.FileDialog = null;
            this.fileSelector1.FileName = "";
            this.fileSelector1.InitialDirectory = "";
            this.fileSelector1.Location = new System.Drawing.Point(123, 43);
            this.fileSelector1.Name = "fileSelector1";
            this.fileSelector1.Size = new System.Drawing.Size(386, 20);
            this.fileSelector1.TabIndex = 0;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(9, 20);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(105, 17);
            this.checkBox2.TabIndex = 2;
            this.checkBox2.Text = "Include in log file";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(9, 43);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(87, 17);
            this.checkBox1.TabIndex = 1;
            this.checkBox1.Text = "Store in a file";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // ctrlLogOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(groupBox5);
            this.Name = "ctrlLogOptions";
            this.Size = new System.Drawing.Size(555, 426);
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panPerfInFile.ResumeLayout(false);
            this.panPerfInFile.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox chkLogFile;
        private System.Windows.Forms.RadioButton rdLogFileUnique;
        private System.Windows.Forms.RadioButton rdLogFileOverwrite;
        private System.Windows.Forms.SaveFileDialog dlgSaveFile;
        private System.Windows.Forms.RadioButton rdLogFileAppend;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkSaveMd;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.SaveFileDialog dlgSaveMetadata;
        private System.Windows.Forms.Label label3;
        private CYLATRA.Utils.FileSelector fsLogFile;
        private CYLATRA.Utils.FileSelector fsMetadataFile;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkPerfInFile;
        private CYLATRA.Utils.FileSelector fsPerfMonFile;
        private System.Windows.Forms.Panel panPerfInFile;
        private System.Windows.Forms.RadioButton rdPerfSteps;
        private System.Windows.Forms.RadioButton rdPerfTask;
        private System.Windows.Forms.CheckBox chkPerfInLog;
        private CYLATRA.Utils.FileSelector fileSelector1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.SaveFileDialog dlgSavePerfMon;
    }
}
