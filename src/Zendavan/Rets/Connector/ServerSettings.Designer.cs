namespace Zendavan.Rets.Connector
{
    partial class ServerSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnChangePayload = new System.Windows.Forms.Button();
            this.lblPayloadName = new System.Windows.Forms.Label();
            this.cmbPayload = new System.Windows.Forms.ComboBox();
            this.chkDmql = new System.Windows.Forms.CheckBox();
            this.chkShowPwd = new System.Windows.Forms.CheckBox();
            this.chkOffset = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lblExtraOptions = new System.Windows.Forms.Label();
            this.txtServerName = new System.Windows.Forms.TextBox();
            this.btnMoreOptions = new System.Windows.Forms.Button();
            this.dlgSaveMetadata = new System.Windows.Forms.SaveFileDialog();
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.settings = new Zendavan.Rets.Client.RetsClientSettingsControl();
            this.cmbRetsVersion = new Zendavan.Rets.Connector.RetsVersionCombo();
            System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Button btnTestConnection = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            groupBox1.Controls.Add(this.settings);
            groupBox1.Controls.Add(this.btnChangePayload);
            groupBox1.Controls.Add(this.lblPayloadName);
            groupBox1.Controls.Add(this.cmbPayload);
            groupBox1.Controls.Add(this.cmbRetsVersion);
            groupBox1.Controls.Add(btnTestConnection);
            groupBox1.Controls.Add(this.chkDmql);
            groupBox1.Controls.Add(this.chkShowPwd);
            groupBox1.Controls.Add(this.chkOffset);
            groupBox1.Controls.Add(this.label4);
            groupBox1.Controls.Add(this.lblExtraOptions);
            groupBox1.Controls.Add(label8);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(this.txtServerName);
            groupBox1.Location = new System.Drawing.Point(16, 15);
            groupBox1.Margin = new System.Windows.Forms.Padding(4);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new System.Windows.Forms.Padding(4);
            groupBox1.Size = new System.Drawing.Size(475, 533);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            // 
            // btnChangePayload
            // 
            this.btnChangePayload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnChangePayload.Location = new System.Drawing.Point(397, 438);
            this.btnChangePayload.Margin = new System.Windows.Forms.Padding(4);
            this.btnChangePayload.Name = "btnChangePayload";
            this.btnChangePayload.Size = new System.Drawing.Size(70, 28);
            this.btnChangePayload.TabIndex = 10;
            this.btnChangePayload.Text = "Change";
            this.btnChangePayload.UseVisualStyleBackColor = true;
            this.btnChangePayload.Click += new System.EventHandler(this.btnChangePayload_Click);
            // 
            // lblPayloadName
            // 
            this.lblPayloadName.AutoSize = true;
            this.lblPayloadName.Location = new System.Drawing.Point(163, 444);
            this.lblPayloadName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPayloadName.Name = "lblPayloadName";
            this.lblPayloadName.Size = new System.Drawing.Size(155, 17);
            this.lblPayloadName.TabIndex = 9;
            this.lblPayloadName.Text = "RETS Standard Names";
            // 
            // cmbPayload
            // 
            this.cmbPayload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbPayload.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPayload.FormattingEnabled = true;
            this.cmbPayload.Location = new System.Drawing.Point(167, 441);
            this.cmbPayload.Margin = new System.Windows.Forms.Padding(4);
            this.cmbPayload.Name = "cmbPayload";
            this.cmbPayload.Size = new System.Drawing.Size(222, 24);
            this.cmbPayload.TabIndex = 6;
            this.cmbPayload.Visible = false;
            this.cmbPayload.SelectedIndexChanged += new System.EventHandler(this.cmbPayload_SelectedIndexChanged);
            // 
            // btnTestConnection
            // 
            btnTestConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btnTestConnection.Location = new System.Drawing.Point(334, 470);
            btnTestConnection.Margin = new System.Windows.Forms.Padding(4);
            btnTestConnection.Name = "btnTestConnection";
            btnTestConnection.Size = new System.Drawing.Size(133, 28);
            btnTestConnection.TabIndex = 8;
            btnTestConnection.TabStop = false;
            btnTestConnection.Text = "Test Connection";
            btnTestConnection.UseVisualStyleBackColor = true;
            btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // chkDmql
            // 
            this.chkDmql.AutoSize = true;
            this.chkDmql.Location = new System.Drawing.Point(167, 485);
            this.chkDmql.Margin = new System.Windows.Forms.Padding(4);
            this.chkDmql.Name = "chkDmql";
            this.chkDmql.Size = new System.Drawing.Size(148, 21);
            this.chkDmql.TabIndex = 7;
            this.chkDmql.TabStop = false;
            this.chkDmql.Text = "Full DMQL support";
            this.chkDmql.UseVisualStyleBackColor = true;
            this.chkDmql.Visible = false;
            this.chkDmql.CheckStateChanged += new System.EventHandler(this.chkDmql_CheckStateChanged);
            // 
            // chkShowPwd
            // 
            this.chkShowPwd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkShowPwd.AutoSize = true;
            this.chkShowPwd.Location = new System.Drawing.Point(8, 506);
            this.chkShowPwd.Margin = new System.Windows.Forms.Padding(4);
            this.chkShowPwd.Name = "chkShowPwd";
            this.chkShowPwd.Size = new System.Drawing.Size(136, 21);
            this.chkShowPwd.TabIndex = 6;
            this.chkShowPwd.TabStop = false;
            this.chkShowPwd.Text = "Show Passwords";
            this.chkShowPwd.UseVisualStyleBackColor = true;
            this.chkShowPwd.CheckStateChanged += new System.EventHandler(this.chkShowPwd_CheckStateChanged);
            // 
            // chkOffset
            // 
            this.chkOffset.AutoSize = true;
            this.chkOffset.Location = new System.Drawing.Point(167, 465);
            this.chkOffset.Margin = new System.Windows.Forms.Padding(4);
            this.chkOffset.Name = "chkOffset";
            this.chkOffset.Size = new System.Drawing.Size(120, 21);
            this.chkOffset.TabIndex = 6;
            this.chkOffset.TabStop = false;
            this.chkOffset.Text = "Offset support";
            this.chkOffset.UseVisualStyleBackColor = true;
            this.chkOffset.Visible = false;
            this.chkOffset.CheckStateChanged += new System.EventHandler(this.chkOffset_CheckStateChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 443);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(63, 17);
            this.label4.TabIndex = 1;
            this.label4.Text = "Payload:";
            // 
            // lblExtraOptions
            // 
            this.lblExtraOptions.AutoSize = true;
            this.lblExtraOptions.Location = new System.Drawing.Point(14, 459);
            this.lblExtraOptions.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblExtraOptions.Name = "lblExtraOptions";
            this.lblExtraOptions.Size = new System.Drawing.Size(107, 17);
            this.lblExtraOptions.TabIndex = 1;
            this.lblExtraOptions.Text = "Server Options:";
            this.lblExtraOptions.Visible = false;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(14, 415);
            label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(101, 17);
            label8.TabIndex = 1;
            label8.Text = "RETS Version:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(17, 25);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(136, 17);
            label1.TabIndex = 1;
            label1.Text = "RETS Server Name:";
            // 
            // txtServerName
            // 
            this.txtServerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServerName.Location = new System.Drawing.Point(167, 21);
            this.txtServerName.Margin = new System.Windows.Forms.Padding(4);
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new System.Drawing.Size(300, 22);
            this.txtServerName.TabIndex = 0;
            this.txtServerName.TextChanged += new System.EventHandler(this.txtServerName_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(391, 555);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 28);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(283, 555);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnMoreOptions
            // 
            this.btnMoreOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnMoreOptions.Location = new System.Drawing.Point(17, 550);
            this.btnMoreOptions.Margin = new System.Windows.Forms.Padding(4);
            this.btnMoreOptions.Name = "btnMoreOptions";
            this.btnMoreOptions.Size = new System.Drawing.Size(105, 28);
            this.btnMoreOptions.TabIndex = 5;
            this.btnMoreOptions.Text = "More Options";
            this.btnMoreOptions.UseVisualStyleBackColor = true;
            this.btnMoreOptions.Visible = false;
            this.btnMoreOptions.Click += new System.EventHandler(this.btnMoreOptions_Click);
            // 
            // dlgSaveMetadata
            // 
            this.dlgSaveMetadata.DefaultExt = "xml";
            this.dlgSaveMetadata.Filter = "XML files|*.xml|All files|*.*";
            // 
            // settings
            // 
            this.settings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.settings.AuthType = global::Zendavan.Rets.Client.AuthenticationTypes.All;
            this.settings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.settings.BackColor = System.Drawing.SystemColors.Control;
            this.settings.CanModifyUrl = true;
            this.settings.CanShowDialog = false;
            this.settings.Location = new System.Drawing.Point(17, 55);
            this.settings.LoginUrl = "";
            this.settings.MaximumSize = new System.Drawing.Size(2048, 332);
            this.settings.MinimumSize = new System.Drawing.Size(262, 332);
            this.settings.Name = "settings";
            this.settings.OAuthScope = "";
            this.settings.OAuthUrl = "";
            this.settings.Password = "";
            this.settings.PreferPost = true;
            this.settings.ShowPasswords = false;
            this.settings.Size = new System.Drawing.Size(450, 332);
            this.settings.TabIndex = 11;
            this.settings.UserAgent = "";
            this.settings.UserAgentPassword = "";
            this.settings.UserAgentPasswordHash = "";
            this.settings.UserName = "";
            // 
            // cmbRetsVersion
            // 
            this.cmbRetsVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbRetsVersion.FormattingEnabled = true;
            this.cmbRetsVersion.Items.AddRange(new object[] {
            "RETS/1.5",
            "RETS/1.7.2",
            "RETS/1.8"});
            this.cmbRetsVersion.Location = new System.Drawing.Point(167, 412);
            this.cmbRetsVersion.Margin = new System.Windows.Forms.Padding(4);
            this.cmbRetsVersion.Name = "cmbRetsVersion";
            this.cmbRetsVersion.Size = new System.Drawing.Size(300, 24);
            this.cmbRetsVersion.TabIndex = 6;
            this.cmbRetsVersion.Text = "RETS/1.5";
            this.cmbRetsVersion.SelectedIndexChanged += new System.EventHandler(this.cmbRetsVersion_SelectedIndexChanged);
            this.cmbRetsVersion.Validated += new System.EventHandler(this.cmbRetsVersion_Validated);
            // 
            // ServerSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(507, 598);
            this.Controls.Add(this.btnMoreOptions);
            this.Controls.Add(groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.HelpButton = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerSettings";
            this.ShowInTaskbar = false;
            this.Text = "Edit RETS Server definition";
            this.Load += new System.EventHandler(this.ServerSettings_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private Zendavan.Rets.Client.RetsClientSettingsControl settings;
        private System.Windows.Forms.CheckBox chkDmql;
        private System.Windows.Forms.CheckBox chkOffset;
        private System.Windows.Forms.TextBox txtServerName;
        private System.Windows.Forms.Button btnMoreOptions;
        private System.Windows.Forms.SaveFileDialog dlgSaveMetadata;
        private RetsVersionCombo cmbRetsVersion;
        private System.Windows.Forms.Label lblExtraOptions;
        private System.Windows.Forms.ToolTip tooltip;
        private System.Windows.Forms.CheckBox chkShowPwd;
        private System.Windows.Forms.ComboBox cmbPayload;
        private System.Windows.Forms.Button btnChangePayload;
        private System.Windows.Forms.Label lblPayloadName;
        private System.Windows.Forms.Label label4;
    }
}
