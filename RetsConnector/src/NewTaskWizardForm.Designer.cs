namespace Zendavan.Rets.Connector
{
    partial class NewTaskWizardForm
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
            this.panNavigation = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.barStatus = new System.Windows.Forms.StatusBar();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.panContents = new System.Windows.Forms.Panel();
            this.helper = new System.Windows.Forms.HelpProvider();
            this.ctrlConfirmTask1 = new Zendavan.Rets.Connector.Controls.ctrlConfirmTask();
            this.ctrlScheduleSettings1 = new Zendavan.Rets.Connector.Controls.ctrlScheduleSettings();
            this.ctrlNotificationOptions1 = new Zendavan.Rets.Connector.Controls.ctrlNotificationOptions();
            this.ctrlLogOptions1 = new Zendavan.Rets.Connector.Controls.ctrlLogOptions();
            this.ctrlSelectMedia1 = new Zendavan.Rets.Connector.Controls.ctrlSelectMedia();
            this.ctrlDataFormat1 = new Zendavan.Rets.Connector.Controls.ctrlDataFormat();
            this.ctrlSelectFields1 = new Zendavan.Rets.Connector.Controls.ctrlSelectFields();
            this.ctrlSearchCriteria1 = new Zendavan.Rets.Connector.Controls.ctrlSearchCriteria();
            this.ctrlSelectClass1 = new Zendavan.Rets.Connector.Controls.ctrlSelectClass();
            this.ctrlNewTask1 = new Zendavan.Rets.Connector.Controls.ctrlNewTask();
            this.panNavigation.SuspendLayout();
            this.panContents.SuspendLayout();
            this.SuspendLayout();
            // 
            // panNavigation
            // 
            this.panNavigation.Controls.Add(this.barStatus);
            this.panNavigation.Controls.Add(this.button3);
            this.panNavigation.Controls.Add(this.button2);
            this.panNavigation.Controls.Add(this.button1);
            this.panNavigation.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panNavigation.Location = new System.Drawing.Point(0, 417);
            this.panNavigation.Name = "panNavigation";
            this.panNavigation.Size = new System.Drawing.Size(478, 36);
            this.panNavigation.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(391, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Next";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // barStatus
            // 
            this.barStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.barStatus.Dock = System.Windows.Forms.DockStyle.None;
            this.barStatus.Location = new System.Drawing.Point(3, 11);
            this.barStatus.Name = "barStatus";
            this.barStatus.Size = new System.Drawing.Size(220, 22);
            this.barStatus.SizingGrip = false;
            this.barStatus.TabIndex = 1;
            // 
            // button3
            // 
            this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button3.Location = new System.Drawing.Point(229, 10);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 0;
            this.button3.Text = "Cancel";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(310, 10);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 0;
            this.button2.Text = "Back";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // panContents
            // 
            this.panContents.BackColor = System.Drawing.SystemColors.Control;
            this.panContents.Controls.Add(this.ctrlConfirmTask1);
            this.panContents.Controls.Add(this.ctrlScheduleSettings1);
            this.panContents.Controls.Add(this.ctrlNotificationOptions1);
            this.panContents.Controls.Add(this.ctrlLogOptions1);
            this.panContents.Controls.Add(this.ctrlSelectMedia1);
            this.panContents.Controls.Add(this.ctrlDataFormat1);
            this.panContents.Controls.Add(this.ctrlSelectFields1);
            this.panContents.Controls.Add(this.ctrlSearchCriteria1);
            this.panContents.Controls.Add(this.ctrlSelectClass1);
            this.panContents.Controls.Add(this.ctrlNewTask1);
            this.panContents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helper.SetHelpKeyword(this.panContents, "10_CreatingaNewTask.htm");
            this.helper.SetHelpNavigator(this.panContents, System.Windows.Forms.HelpNavigator.Topic);
            this.panContents.Location = new System.Drawing.Point(0, 0);
            this.panContents.Name = "panContents";
            this.helper.SetShowHelp(this.panContents, true);
            this.panContents.Size = new System.Drawing.Size(478, 417);
            this.panContents.TabIndex = 1;
            // 
            // helper
            // 
            this.helper.HelpNamespace = "..\\docs\\rets_connector_user_guide.chm";
            // 
            // ctrlConfirmTask1
            // 
            this.helper.SetHelpKeyword(this.ctrlConfirmTask1, "10_CreatingaNewTask.htm");
            this.helper.SetHelpNavigator(this.ctrlConfirmTask1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlConfirmTask1.Location = new System.Drawing.Point(124, 130);
            this.ctrlConfirmTask1.MdGetter = null;
            this.ctrlConfirmTask1.Name = "ctrlConfirmTask1";
            this.helper.SetShowHelp(this.ctrlConfirmTask1, true);
            this.ctrlConfirmTask1.Size = new System.Drawing.Size(330, 261);
            this.ctrlConfirmTask1.Step = null;
            this.ctrlConfirmTask1.TabIndex = 18;
            this.ctrlConfirmTask1.Task = null;
            // 
            // ctrlScheduleSettings1
            // 
            this.helper.SetHelpKeyword(this.ctrlScheduleSettings1, "14_SchedulingTasks.htm");
            this.helper.SetHelpNavigator(this.ctrlScheduleSettings1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlScheduleSettings1.Location = new System.Drawing.Point(111, 115);
            this.ctrlScheduleSettings1.MdGetter = null;
            this.ctrlScheduleSettings1.Name = "ctrlScheduleSettings1";
            this.helper.SetShowHelp(this.ctrlScheduleSettings1, true);
            this.ctrlScheduleSettings1.Size = new System.Drawing.Size(328, 270);
            this.ctrlScheduleSettings1.Step = null;
            this.ctrlScheduleSettings1.TabIndex = 17;
            this.ctrlScheduleSettings1.Task = null;
            // 
            // ctrlNotificationOptions1
            // 
            this.helper.SetHelpKeyword(this.ctrlNotificationOptions1, "39_Notifications.htm");
            this.helper.SetHelpNavigator(this.ctrlNotificationOptions1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlNotificationOptions1.Location = new System.Drawing.Point(96, 100);
            this.ctrlNotificationOptions1.MdGetter = null;
            this.ctrlNotificationOptions1.Name = "ctrlNotificationOptions1";
            this.helper.SetShowHelp(this.ctrlNotificationOptions1, true);
            this.ctrlNotificationOptions1.Size = new System.Drawing.Size(327, 269);
            this.ctrlNotificationOptions1.Step = null;
            this.ctrlNotificationOptions1.TabIndex = 16;
            this.ctrlNotificationOptions1.Task = null;
            // 
            // ctrlLogOptions1
            // 
            this.helper.SetHelpKeyword(this.ctrlLogOptions1, "50_LogFileandMetadataStorageSettings.htm");
            this.helper.SetHelpNavigator(this.ctrlLogOptions1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlLogOptions1.Location = new System.Drawing.Point(83, 86);
            this.ctrlLogOptions1.MdGetter = null;
            this.ctrlLogOptions1.Name = "ctrlLogOptions1";
            this.helper.SetShowHelp(this.ctrlLogOptions1, true);
            this.ctrlLogOptions1.Size = new System.Drawing.Size(323, 266);
            this.ctrlLogOptions1.Step = null;
            this.ctrlLogOptions1.TabIndex = 15;
            this.ctrlLogOptions1.Task = null;
            // 
            // ctrlSelectMedia1
            // 
            this.helper.SetHelpKeyword(this.ctrlSelectMedia1, "37_MediaDownload.htm");
            this.helper.SetHelpNavigator(this.ctrlSelectMedia1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlSelectMedia1.Location = new System.Drawing.Point(70, 72);
            this.ctrlSelectMedia1.MdGetter = null;
            this.ctrlSelectMedia1.Name = "ctrlSelectMedia1";
            this.helper.SetShowHelp(this.ctrlSelectMedia1, true);
            this.ctrlSelectMedia1.Size = new System.Drawing.Size(315, 267);
            this.ctrlSelectMedia1.Step = null;
            this.ctrlSelectMedia1.TabIndex = 14;
            this.ctrlSelectMedia1.Task = null;
            // 
            // ctrlDataFormat1
            // 
            this.helper.SetHelpKeyword(this.ctrlDataFormat1, "36_DownloadSettings.htm");
            this.helper.SetHelpNavigator(this.ctrlDataFormat1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlDataFormat1.Location = new System.Drawing.Point(58, 62);
            this.ctrlDataFormat1.MdGetter = null;
            this.ctrlDataFormat1.Name = "ctrlDataFormat1";
            this.helper.SetShowHelp(this.ctrlDataFormat1, true);
            this.ctrlDataFormat1.Size = new System.Drawing.Size(315, 264);
            this.ctrlDataFormat1.Step = null;
            this.ctrlDataFormat1.TabIndex = 13;
            this.ctrlDataFormat1.Task = null;
            // 
            // ctrlSelectFields1
            // 
            this.ctrlSelectFields1.CorrectionMode = false;
            this.helper.SetHelpKeyword(this.ctrlSelectFields1, "35_SelectingDownloadFields.htm");
            this.helper.SetHelpNavigator(this.ctrlSelectFields1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlSelectFields1.Location = new System.Drawing.Point(45, 50);
            this.ctrlSelectFields1.MdGetter = null;
            this.ctrlSelectFields1.Name = "ctrlSelectFields1";
            this.helper.SetShowHelp(this.ctrlSelectFields1, true);
            this.ctrlSelectFields1.Size = new System.Drawing.Size(313, 261);
            this.ctrlSelectFields1.Step = null;
            this.ctrlSelectFields1.TabIndex = 12;
            this.ctrlSelectFields1.Task = null;
            // 
            // ctrlSearchCriteria1
            // 
            this.ctrlSearchCriteria1.CorrectionMode = false;
            this.helper.SetHelpKeyword(this.ctrlSearchCriteria1, "30_SearchCriteria.htm");
            this.helper.SetHelpNavigator(this.ctrlSearchCriteria1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlSearchCriteria1.Location = new System.Drawing.Point(33, 38);
            this.ctrlSearchCriteria1.MdGetter = null;
            this.ctrlSearchCriteria1.Name = "ctrlSearchCriteria1";
            this.helper.SetShowHelp(this.ctrlSearchCriteria1, true);
            this.ctrlSearchCriteria1.Size = new System.Drawing.Size(309, 259);
            this.ctrlSearchCriteria1.Step = null;
            this.ctrlSearchCriteria1.TabIndex = 11;
            this.ctrlSearchCriteria1.Task = null;
            // 
            // ctrlSelectClass1
            // 
            this.helper.SetHelpKeyword(this.ctrlSelectClass1, "10_CreatingaNewTask.htm");
            this.helper.SetHelpNavigator(this.ctrlSelectClass1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlSelectClass1.Location = new System.Drawing.Point(22, 23);
            this.ctrlSelectClass1.MdGetter = null;
            this.ctrlSelectClass1.Name = "ctrlSelectClass1";
            this.helper.SetShowHelp(this.ctrlSelectClass1, true);
            this.ctrlSelectClass1.Size = new System.Drawing.Size(307, 263);
            this.ctrlSelectClass1.Step = null;
            this.ctrlSelectClass1.TabIndex = 4;
            this.ctrlSelectClass1.Task = null;
            // 
            // ctrlNewTask1
            // 
            this.helper.SetHelpKeyword(this.ctrlNewTask1, "10_CreatingaNewTask.htm");
            this.helper.SetHelpNavigator(this.ctrlNewTask1, System.Windows.Forms.HelpNavigator.Topic);
            this.ctrlNewTask1.Location = new System.Drawing.Point(12, 12);
            this.ctrlNewTask1.MdGetter = null;
            this.ctrlNewTask1.Name = "ctrlNewTask1";
            this.helper.SetShowHelp(this.ctrlNewTask1, true);
            this.ctrlNewTask1.Size = new System.Drawing.Size(306, 266);
            this.ctrlNewTask1.Step = null;
            this.ctrlNewTask1.TabIndex = 10;
            this.ctrlNewTask1.Task = null;
            // 
            // NewTaskWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(478, 453);
            this.Controls.Add(this.panContents);
            this.Controls.Add(this.panNavigation);
            this.HelpButton = true;
            this.helper.SetHelpKeyword(this, "10_CreatingaNewTask.htm");
            this.helper.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewTaskWizardForm";
            this.helper.SetShowHelp(this, true);
            this.Text = "NewTaskWizardForm";
            this.Load += new System.EventHandler(this.NewTaskWizardForm_Load);
            this.panNavigation.ResumeLayout(false);
            this.panContents.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panNavigation;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Panel panContents;
        private Controls.ctrlNewTask ctrlNewTask1;
        private Controls.ctrlSelectClass ctrlSelectClass1;
        private Controls.ctrlSearchCriteria ctrlSearchCriteria1;
        private Controls.ctrlSelectFields ctrlSelectFields1;
        private Controls.ctrlSelectMedia ctrlSelectMedia1;
        private Controls.ctrlDataFormat ctrlDataFormat1;
        private Controls.ctrlConfirmTask ctrlConfirmTask1;
        private Controls.ctrlScheduleSettings ctrlScheduleSettings1;
        private Controls.ctrlNotificationOptions ctrlNotificationOptions1;
        private Controls.ctrlLogOptions ctrlLogOptions1;
        private System.Windows.Forms.StatusBar barStatus;
        private System.Windows.Forms.HelpProvider helper;
    }
}
