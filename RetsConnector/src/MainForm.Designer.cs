namespace Zendavan.Rets.Connector
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.StatusBar barStatus;
		private System.Windows.Forms.SplitContainer splitSchedule;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuFileExit;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuView;
		private System.Windows.Forms.MenuItem mnuViewTask;
		private TaskList taskList1;
		private System.Windows.Forms.Button btnNewTask;
		private System.Windows.Forms.Button btnShowFullTaskList;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabGeneral;
		private Zendavan.Rets.Connector.Controls.ctrlTaskInfoPlus ctrlTaskInfoPlus1;
		private System.Windows.Forms.TabPage tabFields;
		private System.Windows.Forms.TabPage tabDataFormat;
		private System.Windows.Forms.TabPage tabMedia;
		private System.Windows.Forms.TabPage tabLogFile;
		private Zendavan.Rets.Connector.Controls.ctrlLogOptions ctrlLogOptions1;
		private System.Windows.Forms.TabPage tabNotification;
		private Zendavan.Rets.Connector.Controls.ctrlNotificationOptions ctrlNotificationOptions1;
		private System.Windows.Forms.TabPage tabSchedule;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnTaskCancel;
		private System.Windows.Forms.Button btnTaskOK;
		private System.Windows.Forms.Panel panLongListButtons;
		private System.Windows.Forms.TabPage tabCriteria;
		private Zendavan.Rets.Connector.Controls.ctrlSelectFieldsPlus ctrlSelectFieldsPlus1;
		private Zendavan.Rets.Connector.Controls.ctrlDataFormatPlus ctrlDataFormatPlus1;
		private Zendavan.Rets.Connector.Controls.ctrlSelectMediaPlus ctrlSelectMediaPlus1;
		private Zendavan.Rets.Connector.Controls.ctrlSearchCriteriaPlus ctrlSearchCriteriaPlus1;
		private Zendavan.Rets.Connector.Controls.ctrlScheduleSettings ctrlScheduleSettings1;
		private System.Windows.Forms.MenuItem mnuViewLogfile;
		private System.Windows.Forms.MenuItem mnuFileNew;
		private System.Windows.Forms.MenuItem mnuFileRun;
		private System.Windows.Forms.MenuItem mnuFileTest;
		private System.Windows.Forms.MenuItem mnuFileScript;
		private System.Windows.Forms.MenuItem mnuFileDelete;
		private System.Windows.Forms.MenuItem mnuViewServers;
		private System.Windows.Forms.MenuItem mnuHelpAbout;
		private System.Windows.Forms.MenuItem mnuHelpContents;
		private System.Windows.Forms.MenuItem mnuHelpIndex;
		private System.Windows.Forms.MenuItem mnuHelpSearch;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mnuTaskSave;
		private System.Windows.Forms.HelpProvider helper;
		private System.Windows.Forms.MenuItem mnuHelpContext;
		private System.Windows.Forms.MenuItem mnuTools;
		private System.Windows.Forms.Timer tmrConnectScheduler;
		private System.Windows.Forms.OpenFileDialog ImportTaskDialog;
		private System.Windows.Forms.SaveFileDialog ExportTaskDialog;
		private System.Windows.Forms.MenuItem mnuClearMdCache;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mnuTaskExport;
		private System.Windows.Forms.MenuItem mnuTaskImport;
		private System.Windows.Forms.MenuItem mnuViewServersMd;
		private System.Windows.Forms.MenuItem mnuViewUpdate;
		private System.Windows.Forms.MenuItem mnuTaskRunning;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.Button btnRun2;
		private System.Windows.Forms.Button btnTest2;
		private System.Windows.Forms.Button btnRun1;
		private System.Windows.Forms.Button btnTest1;
		private System.Windows.Forms.StatusBarPanel sbpStatus;
		private System.Windows.Forms.StatusBarPanel sbpMLLogo;
		private System.Windows.Forms.MenuItem mnuHelpLicense;
		private System.Windows.Forms.MenuItem mnuTaskCopy;
		private System.Windows.Forms.MenuItem mnuTaskRename;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnuToolsSettings;
		private System.Windows.Forms.MenuItem mnuSettingsBasefolder;
		private System.Windows.Forms.MenuItem menuSettingsEmailcfg;
		private System.Windows.Forms.MenuItem mnuViewMonitor;
		private System.Windows.Forms.MenuItem mnuTaskRegServer;
		private System.Windows.Forms.MenuItem mnuTaskStealPwd;
		private System.Windows.Forms.Button btnDelTask2;
		private System.Windows.Forms.Button btnDelTask1;
		private System.Windows.Forms.Button btnSave;
		private SchedulerCtrl ctrlScheduler;
		private System.Windows.Forms.MenuItem mnuToolsExtrafeatures;
		private System.Windows.Forms.MenuItem mnuCheckRegistration;
		private System.Windows.Forms.MenuItem mnuCheckComm;
		private System.Windows.Forms.MenuItem mnuSettingsCheckNewVersions;
		private System.Windows.Forms.MenuItem mnuSettingsPersonalInfo;
		private System.Windows.Forms.MenuItem mnuDebugInfo;
		private System.Windows.Forms.StatusBarPanel sbpRetsLogo;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.MenuItem menuItem1;
			System.Windows.Forms.MenuItem menuItem2;
			System.Windows.Forms.MenuItem menuItem3;
			System.Windows.Forms.Panel panel1;
			System.Windows.Forms.Button btnGenerateScript2;
			System.Windows.Forms.Button btnModifyTask;
			System.Windows.Forms.Button btnGenerateScript;
			System.Windows.Forms.StatusBarPanel sbpSpacer1;
			System.Windows.Forms.StatusBarPanel sbpSpacer2;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.ctrlScheduler = new SchedulerCtrl();
			this.panLongListButtons = new System.Windows.Forms.Panel();
			this.btnDelTask2 = new System.Windows.Forms.Button();
			this.btnRun2 = new System.Windows.Forms.Button();
			this.btnTest2 = new System.Windows.Forms.Button();
			this.btnShowFullTaskList = new System.Windows.Forms.Button();
			this.btnNewTask = new System.Windows.Forms.Button();
			this.taskList1 = new TaskList();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuFileNew = new System.Windows.Forms.MenuItem();
			this.mnuTaskSave = new System.Windows.Forms.MenuItem();
			this.mnuFileRun = new System.Windows.Forms.MenuItem();
			this.mnuFileTest = new System.Windows.Forms.MenuItem();
			this.mnuFileDelete = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuTaskRunning = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.mnuTaskExport = new System.Windows.Forms.MenuItem();
			this.mnuTaskImport = new System.Windows.Forms.MenuItem();
			this.mnuTaskCopy = new System.Windows.Forms.MenuItem();
			this.mnuTaskRename = new System.Windows.Forms.MenuItem();
			this.mnuTaskRegServer = new System.Windows.Forms.MenuItem();
			this.mnuFileExit = new System.Windows.Forms.MenuItem();
			this.mnuTaskStealPwd = new System.Windows.Forms.MenuItem();
			this.mnuView = new System.Windows.Forms.MenuItem();
			this.mnuViewTask = new System.Windows.Forms.MenuItem();
			this.mnuViewLogfile = new System.Windows.Forms.MenuItem();
			this.mnuViewServers = new System.Windows.Forms.MenuItem();
			this.mnuViewServersMd = new System.Windows.Forms.MenuItem();
			this.mnuTools = new System.Windows.Forms.MenuItem();
			this.mnuFileScript = new System.Windows.Forms.MenuItem();
			this.mnuClearMdCache = new System.Windows.Forms.MenuItem();
			this.mnuViewMonitor = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuToolsSettings = new System.Windows.Forms.MenuItem();
			this.mnuSettingsBasefolder = new System.Windows.Forms.MenuItem();
			this.menuSettingsEmailcfg = new System.Windows.Forms.MenuItem();
			this.mnuSettingsPersonalInfo = new System.Windows.Forms.MenuItem();
			this.mnuSettingsCheckNewVersions = new System.Windows.Forms.MenuItem();
			this.mnuToolsExtrafeatures = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuHelpContext = new System.Windows.Forms.MenuItem();
			this.mnuHelpContents = new System.Windows.Forms.MenuItem();
			this.mnuHelpIndex = new System.Windows.Forms.MenuItem();
			this.mnuHelpSearch = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mnuHelpLicense = new System.Windows.Forms.MenuItem();
			this.mnuCheckRegistration = new System.Windows.Forms.MenuItem();
			this.mnuCheckComm = new System.Windows.Forms.MenuItem();
			this.mnuDebugInfo = new System.Windows.Forms.MenuItem();
			this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
			this.mnuViewUpdate = new System.Windows.Forms.MenuItem();
			this.barStatus = new System.Windows.Forms.StatusBar();
			this.sbpStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbpMLLogo = new System.Windows.Forms.StatusBarPanel();
			this.sbpRetsLogo = new System.Windows.Forms.StatusBarPanel();
			this.helper = new System.Windows.Forms.HelpProvider();
			this.ctrlTaskInfoPlus1 = new Zendavan.Rets.Connector.Controls.ctrlTaskInfoPlus();
			this.ctrlSearchCriteriaPlus1 = new Zendavan.Rets.Connector.Controls.ctrlSearchCriteriaPlus();
			this.ctrlSelectFieldsPlus1 = new Zendavan.Rets.Connector.Controls.ctrlSelectFieldsPlus();
			this.ctrlDataFormatPlus1 = new Zendavan.Rets.Connector.Controls.ctrlDataFormatPlus();
			this.ctrlSelectMediaPlus1 = new Zendavan.Rets.Connector.Controls.ctrlSelectMediaPlus();
			this.ctrlLogOptions1 = new Zendavan.Rets.Connector.Controls.ctrlLogOptions();
			this.ctrlNotificationOptions1 = new Zendavan.Rets.Connector.Controls.ctrlNotificationOptions();
			this.ctrlScheduleSettings1 = new Zendavan.Rets.Connector.Controls.ctrlScheduleSettings();
			this.tmrConnectScheduler = new System.Windows.Forms.Timer(this.components);
			this.ImportTaskDialog = new System.Windows.Forms.OpenFileDialog();
			this.ExportTaskDialog = new System.Windows.Forms.SaveFileDialog();
			this.splitSchedule = new System.Windows.Forms.SplitContainer();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.tabCriteria = new System.Windows.Forms.TabPage();
			this.tabFields = new System.Windows.Forms.TabPage();
			this.tabDataFormat = new System.Windows.Forms.TabPage();
			this.tabMedia = new System.Windows.Forms.TabPage();
			this.tabLogFile = new System.Windows.Forms.TabPage();
			this.tabNotification = new System.Windows.Forms.TabPage();
			this.tabSchedule = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnDelTask1 = new System.Windows.Forms.Button();
			this.btnRun1 = new System.Windows.Forms.Button();
			this.btnTest1 = new System.Windows.Forms.Button();
			this.btnTaskCancel = new System.Windows.Forms.Button();
			this.btnTaskOK = new System.Windows.Forms.Button();
			menuItem1 = new System.Windows.Forms.MenuItem();
			menuItem2 = new System.Windows.Forms.MenuItem();
			menuItem3 = new System.Windows.Forms.MenuItem();
			panel1 = new System.Windows.Forms.Panel();
			btnGenerateScript2 = new System.Windows.Forms.Button();
			btnModifyTask = new System.Windows.Forms.Button();
			btnGenerateScript = new System.Windows.Forms.Button();
			sbpSpacer1 = new System.Windows.Forms.StatusBarPanel();
			sbpSpacer2 = new System.Windows.Forms.StatusBarPanel();
			panel1.SuspendLayout();
			this.panLongListButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(sbpSpacer1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(sbpSpacer2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpMLLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpRetsLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.splitSchedule)).BeginInit();
			this.splitSchedule.Panel1.SuspendLayout();
			this.splitSchedule.Panel2.SuspendLayout();
			this.splitSchedule.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.tabCriteria.SuspendLayout();
			this.tabFields.SuspendLayout();
			this.tabDataFormat.SuspendLayout();
			this.tabMedia.SuspendLayout();
			this.tabLogFile.SuspendLayout();
			this.tabNotification.SuspendLayout();
			this.tabSchedule.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuItem1
			// 
			menuItem1.Index = 13;
			menuItem1.Text = "-";
			// 
			// menuItem2
			// 
			menuItem2.Index = 1;
			menuItem2.Text = "-";
			// 
			// menuItem3
			// 
			menuItem3.Index = 1;
			menuItem3.Text = "-";
			// 
			// panel1
			// 
			panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			panel1.Controls.Add(this.ctrlScheduler);
			panel1.Controls.Add(this.panLongListButtons);
			panel1.Controls.Add(this.btnShowFullTaskList);
			panel1.Controls.Add(this.btnNewTask);
			panel1.Controls.Add(this.taskList1);
			panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			panel1.Location = new System.Drawing.Point(0, 0);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(154, 504);
			panel1.TabIndex = 20;
			// 
			// ctrlScheduler
			// 
			this.ctrlScheduler.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ctrlScheduler.GuiStatus = SchedulerCtrl.GuiStatusValue.ButtonsRight;
			this.ctrlScheduler.Location = new System.Drawing.Point(52, 473);
			this.ctrlScheduler.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ctrlScheduler.Name = "ctrlScheduler";
			this.ctrlScheduler.Size = new System.Drawing.Size(95, 24);
			this.ctrlScheduler.TabIndex = 3;
			this.ctrlScheduler.TaskStatusChanged += new System.EventHandler<SchedulerCtrl.TaskStatusChangedEventArgs>(this.ctrlScheduler_TaskStatusChanged);
			// 
			// panLongListButtons
			// 
			this.panLongListButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.panLongListButtons.Controls.Add(this.btnDelTask2);
			this.panLongListButtons.Controls.Add(btnGenerateScript2);
			this.panLongListButtons.Controls.Add(this.btnRun2);
			this.panLongListButtons.Controls.Add(this.btnTest2);
			this.panLongListButtons.Controls.Add(btnModifyTask);
			this.panLongListButtons.Location = new System.Drawing.Point(155, 474);
			this.panLongListButtons.Name = "panLongListButtons";
			this.panLongListButtons.Size = new System.Drawing.Size(402, 28);
			this.panLongListButtons.TabIndex = 23;
			// 
			// btnDelTask2
			// 
			this.btnDelTask2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDelTask2.Location = new System.Drawing.Point(222, 2);
			this.btnDelTask2.Name = "btnDelTask2";
			this.btnDelTask2.Size = new System.Drawing.Size(75, 23);
			this.btnDelTask2.TabIndex = 0;
			this.btnDelTask2.Text = "Delete Task";
			this.btnDelTask2.UseVisualStyleBackColor = true;
			this.btnDelTask2.Click += new System.EventHandler(this.btnDeleteTask_Clicked);
			// 
			// btnGenerateScript2
			// 
			btnGenerateScript2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			btnGenerateScript2.Location = new System.Drawing.Point(303, 2);
			btnGenerateScript2.Name = "btnGenerateScript2";
			btnGenerateScript2.Size = new System.Drawing.Size(95, 23);
			btnGenerateScript2.TabIndex = 0;
			btnGenerateScript2.Text = "Generate Script";
			btnGenerateScript2.UseVisualStyleBackColor = true;
			btnGenerateScript2.Visible = false;
			btnGenerateScript2.Click += new System.EventHandler(this.btGenerateScript_Clicked);
			// 
			// btnRun2
			// 
			this.btnRun2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRun2.Location = new System.Drawing.Point(153, 2);
			this.btnRun2.Name = "btnRun2";
			this.btnRun2.Size = new System.Drawing.Size(63, 23);
			this.btnRun2.TabIndex = 0;
			this.btnRun2.Text = "Run Now";
			this.btnRun2.UseVisualStyleBackColor = true;
			this.btnRun2.Click += new System.EventHandler(this.btnRunNow_Clicked);
			// 
			// btnTest2
			// 
			this.btnTest2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnTest2.Location = new System.Drawing.Point(85, 2);
			this.btnTest2.Name = "btnTest2";
			this.btnTest2.Size = new System.Drawing.Size(62, 23);
			this.btnTest2.TabIndex = 0;
			this.btnTest2.Text = "Test Now";
			this.btnTest2.UseVisualStyleBackColor = true;
			this.btnTest2.Click += new System.EventHandler(this.btnTestNow_Clicked);
			// 
			// btnModifyTask
			// 
			btnModifyTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			btnModifyTask.Location = new System.Drawing.Point(4, 2);
			btnModifyTask.Name = "btnModifyTask";
			btnModifyTask.Size = new System.Drawing.Size(75, 23);
			btnModifyTask.TabIndex = 0;
			btnModifyTask.Text = "Modify Task";
			btnModifyTask.UseVisualStyleBackColor = true;
			btnModifyTask.Click += new System.EventHandler(this.btnModifyTask_Clicked);
			// 
			// btnShowFullTaskList
			// 
			this.btnShowFullTaskList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnShowFullTaskList.Location = new System.Drawing.Point(124, -4);
			this.btnShowFullTaskList.Name = "btnShowFullTaskList";
			this.btnShowFullTaskList.Size = new System.Drawing.Size(24, 20);
			this.btnShowFullTaskList.TabIndex = 22;
			this.btnShowFullTaskList.Text = ">";
			this.btnShowFullTaskList.UseVisualStyleBackColor = true;
			this.btnShowFullTaskList.Click += new System.EventHandler(this.btnShowFullTaskList_Click);
			// 
			// btnNewTask
			// 
			this.btnNewTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnNewTask.Location = new System.Drawing.Point(3, 477);
			this.btnNewTask.Name = "btnNewTask";
			this.btnNewTask.Size = new System.Drawing.Size(145, 23);
			this.btnNewTask.TabIndex = 21;
			this.btnNewTask.Text = "New Task Wizard";
			this.btnNewTask.UseVisualStyleBackColor = true;
			this.btnNewTask.Click += new System.EventHandler(this.btnAddTask_Click);
			// 
			// taskList1
			// 
			this.taskList1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.helper.SetHelpKeyword(this.taskList1, "6_TheMainWindow.htm");
			this.helper.SetHelpNavigator(this.taskList1, System.Windows.Forms.HelpNavigator.Topic);
			this.taskList1.Location = new System.Drawing.Point(-1, -28);
			this.taskList1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.taskList1.Mode = System.Windows.Forms.View.Details;
			this.taskList1.Name = "taskList1";
			this.taskList1.SelectedTask = null;
			this.helper.SetShowHelp(this.taskList1, true);
			this.taskList1.Size = new System.Drawing.Size(153, 496);
			this.taskList1.TabIndex = 20;
			this.taskList1.WorkingFolder = ".";
			this.taskList1.TaskFileChanged += new TaskFileChangedDelegate(this.taskList1_TaskFileChanged);
			this.taskList1.TaskSelectionChanging += new TaskSelectionChangingDelegate(this.taskList1_TaskSelectionChanging);
			this.taskList1.TaskSelectionChanged += new TaskSelectionChangedDelegate(this.taskList1_SelectedTaskChanged);
			this.taskList1.TaskDoubleclicked += new TaskDoubleclickedDelegate(this.taskList1_TaskDoubleClicked);
			// 
			// btnGenerateScript
			// 
			btnGenerateScript.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			btnGenerateScript.Location = new System.Drawing.Point(225, 6);
			btnGenerateScript.Name = "btnGenerateScript";
			btnGenerateScript.Size = new System.Drawing.Size(95, 23);
			btnGenerateScript.TabIndex = 5;
			btnGenerateScript.Text = "Generate Script";
			btnGenerateScript.UseVisualStyleBackColor = true;
			btnGenerateScript.Visible = false;
			btnGenerateScript.Click += new System.EventHandler(this.btGenerateScript_Clicked);
			// 
			// sbpSpacer1
			// 
			sbpSpacer1.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			sbpSpacer1.Name = "sbpSpacer1";
			sbpSpacer1.Width = 10;
			// 
			// sbpSpacer2
			// 
			sbpSpacer2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			sbpSpacer2.Name = "sbpSpacer2";
			sbpSpacer2.Width = 10;
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuFile,
			this.mnuView,
			this.mnuTools,
			this.mnuHelp});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuFileNew,
			this.mnuTaskSave,
			this.mnuFileRun,
			this.mnuFileTest,
			this.mnuFileDelete,
			this.menuItem4,
			this.mnuTaskRunning,
			this.menuItem7,
			this.mnuTaskExport,
			this.mnuTaskImport,
			this.mnuTaskCopy,
			this.mnuTaskRename,
			this.mnuTaskRegServer,
			menuItem1,
			this.mnuFileExit,
			this.mnuTaskStealPwd});
			this.mnuFile.MergeOrder = 10;
			this.mnuFile.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
			this.mnuFile.Text = "&Task";
			this.mnuFile.Popup += new System.EventHandler(this.mnuFile_Popup);
			// 
			// mnuFileNew
			// 
			this.mnuFileNew.Index = 0;
			this.mnuFileNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.mnuFileNew.Text = "&New ...";
			this.mnuFileNew.Click += new System.EventHandler(this.btnAddTask_Click);
			// 
			// mnuTaskSave
			// 
			this.mnuTaskSave.Index = 1;
			this.mnuTaskSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.mnuTaskSave.Text = "&Save";
			this.mnuTaskSave.Click += new System.EventHandler(this.mnuTaskSave_Click);
			// 
			// mnuFileRun
			// 
			this.mnuFileRun.Index = 2;
			this.mnuFileRun.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.mnuFileRun.Text = "&Run ";
			this.mnuFileRun.Click += new System.EventHandler(this.btnRunNow_Clicked);
			// 
			// mnuFileTest
			// 
			this.mnuFileTest.Index = 3;
			this.mnuFileTest.Text = "&Test ";
			this.mnuFileTest.Click += new System.EventHandler(this.btnTestNow_Clicked);
			// 
			// mnuFileDelete
			// 
			this.mnuFileDelete.Index = 4;
			this.mnuFileDelete.Text = "&Delete ...";
			this.mnuFileDelete.Click += new System.EventHandler(this.btnDeleteTask_Clicked);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 5;
			this.menuItem4.Text = "-";
			// 
			// mnuTaskRunning
			// 
			this.mnuTaskRunning.Index = 6;
			this.mnuTaskRunning.Text = "R&unning tasks";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 7;
			this.menuItem7.Text = "-";
			// 
			// mnuTaskExport
			// 
			this.mnuTaskExport.Index = 8;
			this.mnuTaskExport.Text = "&Export ...";
			this.mnuTaskExport.Click += new System.EventHandler(this.mnuTaskExport_Click);
			// 
			// mnuTaskImport
			// 
			this.mnuTaskImport.Index = 9;
			this.mnuTaskImport.Text = "&Import ...";
			this.mnuTaskImport.Click += new System.EventHandler(this.mnuTaskImport_Click);
			// 
			// mnuTaskCopy
			// 
			this.mnuTaskCopy.Index = 10;
			this.mnuTaskCopy.Text = "&Copy ...";
			this.mnuTaskCopy.Click += new System.EventHandler(this.mnuTaskCopy_Click);
			// 
			// mnuTaskRename
			// 
			this.mnuTaskRename.Index = 11;
			this.mnuTaskRename.Text = "Rena&me";
			this.mnuTaskRename.Click += new System.EventHandler(this.mnuTaskRename_Click);
			// 
			// mnuTaskRegServer
			// 
			this.mnuTaskRegServer.Index = 12;
			this.mnuTaskRegServer.Text = "Re&gister Server ...";
			this.mnuTaskRegServer.Click += new System.EventHandler(this.mnuTaskRegServer_Click);
			// 
			// mnuFileExit
			// 
			this.mnuFileExit.Index = 14;
			this.mnuFileExit.MergeOrder = 100;
			this.mnuFileExit.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
			this.mnuFileExit.Text = "E&xit";
			this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
			// 
			// mnuTaskStealPwd
			// 
			this.mnuTaskStealPwd.Index = 15;
			this.mnuTaskStealPwd.Text = "CP&wd";
			this.mnuTaskStealPwd.Click += new System.EventHandler(this.mnuTaskStealPwd_Click);
			// 
			// mnuView
			// 
			this.mnuView.Index = 1;
			this.mnuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuViewTask,
			menuItem2,
			this.mnuViewLogfile,
			this.mnuViewServers,
			this.mnuViewServersMd});
			this.mnuView.MergeOrder = 30;
			this.mnuView.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
			this.mnuView.Text = "&View";
			// 
			// mnuViewTask
			// 
			this.mnuViewTask.Checked = true;
			this.mnuViewTask.Index = 0;
			this.mnuViewTask.Shortcut = System.Windows.Forms.Shortcut.F8;
			this.mnuViewTask.Text = "&Task Details";
			this.mnuViewTask.Click += new System.EventHandler(this.mnuViewTask_Click);
			// 
			// mnuViewLogfile
			// 
			this.mnuViewLogfile.Index = 2;
			this.mnuViewLogfile.Text = "&Log file contents";
			this.mnuViewLogfile.Click += new System.EventHandler(this.mnuViewLogfile_Click);
			// 
			// mnuViewServers
			// 
			this.mnuViewServers.Index = 3;
			this.mnuViewServers.Text = "&Server List";
			this.mnuViewServers.Click += new System.EventHandler(this.mnuViewServers_Click);
			// 
			// mnuViewServersMd
			// 
			this.mnuViewServersMd.Index = 4;
			this.mnuViewServersMd.Shortcut = System.Windows.Forms.Shortcut.CtrlM;
			this.mnuViewServersMd.Text = "&Metadata Browser";
			this.mnuViewServersMd.Click += new System.EventHandler(this.mnuViewServersMd_Click);
			// 
			// mnuTools
			// 
			this.mnuTools.Index = 2;
			this.mnuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuFileScript,
			this.mnuClearMdCache,
			this.mnuViewMonitor,
			this.menuItem5,
			this.mnuToolsSettings,
			this.mnuToolsExtrafeatures});
			this.mnuTools.Text = "&Tools";
			// 
			// mnuFileScript
			// 
			this.mnuFileScript.Index = 0;
			this.mnuFileScript.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftF5;
			this.mnuFileScript.Text = "&Generate Script";
			this.mnuFileScript.Click += new System.EventHandler(this.btGenerateScript_Clicked);
			// 
			// mnuClearMdCache
			// 
			this.mnuClearMdCache.Index = 1;
			this.mnuClearMdCache.Text = "Clear Metadata Cache";
			this.mnuClearMdCache.Click += new System.EventHandler(this.mnuClearMdCache_Click);
			// 
			// mnuViewMonitor
			// 
			this.mnuViewMonitor.Index = 2;
			this.mnuViewMonitor.Text = "Open Scheduler &Monitor";
			this.mnuViewMonitor.Click += new System.EventHandler(this.mnuViewMonitor_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "-";
			// 
			// mnuToolsSettings
			// 
			this.mnuToolsSettings.Index = 4;
			this.mnuToolsSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuSettingsBasefolder,
			this.menuSettingsEmailcfg,
			this.mnuSettingsPersonalInfo,
			this.mnuSettingsCheckNewVersions});
			this.mnuToolsSettings.Text = "&Settings ";
			// 
			// mnuSettingsBasefolder
			// 
			this.mnuSettingsBasefolder.Index = 0;
			this.mnuSettingsBasefolder.Text = "Results &Folder";
			this.mnuSettingsBasefolder.Click += new System.EventHandler(this.mnuSettingsBasefolder_Click);
			// 
			// menuSettingsEmailcfg
			// 
			this.menuSettingsEmailcfg.Index = 1;
			this.menuSettingsEmailcfg.Text = "&Email Configuration";
			this.menuSettingsEmailcfg.Click += new System.EventHandler(this.menuSettingsEmailcfg_Click);
			// 
			// mnuSettingsPersonalInfo
			// 
			this.mnuSettingsPersonalInfo.Index = 2;
			this.mnuSettingsPersonalInfo.Text = "&Personal Info";
			this.mnuSettingsPersonalInfo.Click += new System.EventHandler(this.mnuSettingsPersonalInfo_Click);
			// 
			// mnuSettingsCheckNewVersions
			// 
			this.mnuSettingsCheckNewVersions.Index = 3;
			this.mnuSettingsCheckNewVersions.Text = "New &Versions Alert";
			this.mnuSettingsCheckNewVersions.Click += new System.EventHandler(this.mnuSettingsCheckNewVersions_Click);
			// 
			// mnuToolsExtrafeatures
			// 
			this.mnuToolsExtrafeatures.Index = 5;
			this.mnuToolsExtrafeatures.Text = "Request Upgrade";
			this.mnuToolsExtrafeatures.Click += new System.EventHandler(this.mnuToolsExtrafeatures_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 3;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuHelpContext,
			menuItem3,
			this.mnuHelpContents,
			this.mnuHelpIndex,
			this.mnuHelpSearch,
			this.menuItem6,
			this.mnuHelpLicense,
			this.mnuCheckRegistration,
			this.mnuCheckComm,
			this.mnuDebugInfo,
			this.mnuHelpAbout});
			this.mnuHelp.MergeOrder = 100;
			this.mnuHelp.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHelpContext
			// 
			this.mnuHelpContext.Index = 0;
			this.mnuHelpContext.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.mnuHelpContext.Text = "&Help";
			this.mnuHelpContext.Click += new System.EventHandler(this.mnuHelpContext_Click);
			// 
			// mnuHelpContents
			// 
			this.mnuHelpContents.Index = 2;
			this.mnuHelpContents.Text = "&Contents";
			this.mnuHelpContents.Click += new System.EventHandler(this.mnuHelpContents_Click);
			// 
			// mnuHelpIndex
			// 
			this.mnuHelpIndex.Index = 3;
			this.mnuHelpIndex.Text = "&Index";
			this.mnuHelpIndex.Click += new System.EventHandler(this.mnuHelpIndex_Click);
			// 
			// mnuHelpSearch
			// 
			this.mnuHelpSearch.Index = 4;
			this.mnuHelpSearch.Text = "&Search";
			this.mnuHelpSearch.Click += new System.EventHandler(this.mnuHelpSearch_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "-";
			// 
			// mnuHelpLicense
			// 
			this.mnuHelpLicense.Index = 6;
			this.mnuHelpLicense.Text = "License";
			this.mnuHelpLicense.Click += new System.EventHandler(this.mnuHelpLicense_Click);
			// 
			// mnuCheckRegistration
			// 
			this.mnuCheckRegistration.Index = 7;
			this.mnuCheckRegistration.Text = "Check &Upgrade";
			this.mnuCheckRegistration.Click += new System.EventHandler(this.mnuCheckRegistration_Click);
			// 
			// mnuCheckComm
			// 
			this.mnuCheckComm.Index = 8;
			this.mnuCheckComm.Text = "Check Com&munication";
			this.mnuCheckComm.Click += new System.EventHandler(this.mnuCheckComm_Click);
			// 
			// mnuDebugInfo
			// 
			this.mnuDebugInfo.Index = 9;
			this.mnuDebugInfo.Text = "Debug";
			this.mnuDebugInfo.Click += new System.EventHandler(this.mnuDebugInfo_Click);
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Index = 10;
			this.mnuHelpAbout.Text = "&About ...";
			this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
			// 
			// mnuViewUpdate
			// 
			this.mnuViewUpdate.Index = -1;
			this.mnuViewUpdate.Text = "&Update Form";
			this.mnuViewUpdate.Click += new System.EventHandler(this.mnuViewUpdate_Click);
			// 
			// barStatus
			// 
			this.barStatus.Location = new System.Drawing.Point(0, 504);
			this.barStatus.Name = "barStatus";
			this.barStatus.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
			this.sbpStatus,
			this.sbpMLLogo,
			sbpSpacer1,
			this.sbpRetsLogo,
			sbpSpacer2});
			this.barStatus.ShowPanels = true;
			this.barStatus.Size = new System.Drawing.Size(781, 50);
			this.barStatus.SizingGrip = false;
			this.barStatus.TabIndex = 1;
			this.barStatus.Text = "Ready";
			this.barStatus.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.barStatus_DrawItem);
			// 
			// sbpStatus
			// 
			this.sbpStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpStatus.Name = "sbpStatus";
			this.sbpStatus.Text = "Ready";
			this.sbpStatus.Width = 575;
			// 
			// sbpMLLogo
			// 
			this.sbpMLLogo.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpMLLogo.MinWidth = 150;
			this.sbpMLLogo.Name = "sbpMLLogo";
			this.sbpMLLogo.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.sbpMLLogo.Text = "AlmeLio";
			this.sbpMLLogo.ToolTipText = "RETS Connector is created by AlmeLio";
			this.sbpMLLogo.Width = 150;
			// 
			// sbpRetsLogo
			// 
			this.sbpRetsLogo.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpRetsLogo.Name = "sbpRetsLogo";
			this.sbpRetsLogo.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.sbpRetsLogo.Text = "RESO Certified";
			this.sbpRetsLogo.ToolTipText = "RETS Connector is a RESO certified RETS client";
			this.sbpRetsLogo.Width = 36;
			// 
			// ctrlTaskInfoPlus1
			// 
			this.ctrlTaskInfoPlus1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlTaskInfoPlus1, "11_ModifyinganExistingTask.htm");
			this.helper.SetHelpNavigator(this.ctrlTaskInfoPlus1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlTaskInfoPlus1.Location = new System.Drawing.Point(3, 3);
			this.ctrlTaskInfoPlus1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ctrlTaskInfoPlus1.MdGetter = null;
			this.ctrlTaskInfoPlus1.Name = "ctrlTaskInfoPlus1";
			this.helper.SetShowHelp(this.ctrlTaskInfoPlus1, true);
			this.ctrlTaskInfoPlus1.Size = new System.Drawing.Size(609, 440);
			this.ctrlTaskInfoPlus1.Step = null;
			this.ctrlTaskInfoPlus1.TabIndex = 0;
			this.ctrlTaskInfoPlus1.Task = null;
			this.ctrlTaskInfoPlus1.DeleteStepClicked += new Zendavan.Rets.Connector.Controls.DeleteStepClickedDelegate(this.DeleteStep);
			this.ctrlTaskInfoPlus1.AddStepClicked += new Zendavan.Rets.Connector.Controls.AddStepClickedDelegate(this.AddStep);
			this.ctrlTaskInfoPlus1.MetadataActionRequested += new Zendavan.Rets.Connector.Controls.MetadataActionRequestedDelegate(this.MetadataActionRequested);
			// 
			// ctrlSearchCriteriaPlus1
			// 
			this.ctrlSearchCriteriaPlus1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlSearchCriteriaPlus1, "30_SearchCriteria.htm");
			this.helper.SetHelpNavigator(this.ctrlSearchCriteriaPlus1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlSearchCriteriaPlus1.Location = new System.Drawing.Point(0, 0);
			this.ctrlSearchCriteriaPlus1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ctrlSearchCriteriaPlus1.MdGetter = null;
			this.ctrlSearchCriteriaPlus1.Name = "ctrlSearchCriteriaPlus1";
			this.helper.SetShowHelp(this.ctrlSearchCriteriaPlus1, true);
			this.ctrlSearchCriteriaPlus1.Size = new System.Drawing.Size(654, 446);
			this.ctrlSearchCriteriaPlus1.Step = null;
			this.ctrlSearchCriteriaPlus1.TabIndex = 0;
			this.ctrlSearchCriteriaPlus1.Task = null;
			this.ctrlSearchCriteriaPlus1.DeleteStepClicked += new Zendavan.Rets.Connector.Controls.DeleteStepClickedDelegate(this.DeleteStep);
			this.ctrlSearchCriteriaPlus1.AddStepClicked += new Zendavan.Rets.Connector.Controls.AddStepClickedDelegate(this.AddStep);
			this.ctrlSearchCriteriaPlus1.MetadataActionRequested += new Zendavan.Rets.Connector.Controls.MetadataActionRequestedDelegate(this.MetadataActionRequested);
			// 
			// ctrlSelectFieldsPlus1
			// 
			this.ctrlSelectFieldsPlus1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlSelectFieldsPlus1, "35_SelectingDownloadFields.htm");
			this.helper.SetHelpNavigator(this.ctrlSelectFieldsPlus1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlSelectFieldsPlus1.Location = new System.Drawing.Point(0, 0);
			this.ctrlSelectFieldsPlus1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.ctrlSelectFieldsPlus1.MdGetter = null;
			this.ctrlSelectFieldsPlus1.Name = "ctrlSelectFieldsPlus1";
			this.helper.SetShowHelp(this.ctrlSelectFieldsPlus1, true);
			this.ctrlSelectFieldsPlus1.Size = new System.Drawing.Size(654, 446);
			this.ctrlSelectFieldsPlus1.Step = null;
			this.ctrlSelectFieldsPlus1.TabIndex = 0;
			this.ctrlSelectFieldsPlus1.Task = null;
			this.ctrlSelectFieldsPlus1.DeleteStepClicked += new Zendavan.Rets.Connector.Controls.DeleteStepClickedDelegate(this.DeleteStep);
			this.ctrlSelectFieldsPlus1.AddStepClicked += new Zendavan.Rets.Connector.Controls.AddStepClickedDelegate(this.AddStep);
			this.ctrlSelectFieldsPlus1.MetadataActionRequested += new Zendavan.Rets.Connector.Controls.MetadataActionRequestedDelegate(this.MetadataActionRequested);
			// 
			// ctrlDataFormatPlus1
			// 
			this.ctrlDataFormatPlus1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlDataFormatPlus1, "36_DownloadSettings.htm");
			this.helper.SetHelpNavigator(this.ctrlDataFormatPlus1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlDataFormatPlus1.Location = new System.Drawing.Point(0, 0);
			this.ctrlDataFormatPlus1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ctrlDataFormatPlus1.MdGetter = null;
			this.ctrlDataFormatPlus1.Name = "ctrlDataFormatPlus1";
			this.helper.SetShowHelp(this.ctrlDataFormatPlus1, true);
			this.ctrlDataFormatPlus1.Size = new System.Drawing.Size(654, 446);
			this.ctrlDataFormatPlus1.Step = null;
			this.ctrlDataFormatPlus1.TabIndex = 0;
			this.ctrlDataFormatPlus1.Task = null;
			this.ctrlDataFormatPlus1.DeleteStepClicked += new Zendavan.Rets.Connector.Controls.DeleteStepClickedDelegate(this.DeleteStep);
			this.ctrlDataFormatPlus1.AddStepClicked += new Zendavan.Rets.Connector.Controls.AddStepClickedDelegate(this.AddStep);
			this.ctrlDataFormatPlus1.MetadataActionRequested += new Zendavan.Rets.Connector.Controls.MetadataActionRequestedDelegate(this.MetadataActionRequested);
			// 
			// ctrlSelectMediaPlus1
			// 
			this.ctrlSelectMediaPlus1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlSelectMediaPlus1, "37_MediaDownload.htm");
			this.helper.SetHelpNavigator(this.ctrlSelectMediaPlus1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlSelectMediaPlus1.Location = new System.Drawing.Point(0, 0);
			this.ctrlSelectMediaPlus1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ctrlSelectMediaPlus1.MdGetter = null;
			this.ctrlSelectMediaPlus1.Name = "ctrlSelectMediaPlus1";
			this.helper.SetShowHelp(this.ctrlSelectMediaPlus1, true);
			this.ctrlSelectMediaPlus1.Size = new System.Drawing.Size(654, 446);
			this.ctrlSelectMediaPlus1.Step = null;
			this.ctrlSelectMediaPlus1.TabIndex = 0;
			this.ctrlSelectMediaPlus1.Task = null;
			this.ctrlSelectMediaPlus1.DeleteStepClicked += new Zendavan.Rets.Connector.Controls.DeleteStepClickedDelegate(this.DeleteStep);
			this.ctrlSelectMediaPlus1.AddStepClicked += new Zendavan.Rets.Connector.Controls.AddStepClickedDelegate(this.AddStep);
			this.ctrlSelectMediaPlus1.MetadataActionRequested += new Zendavan.Rets.Connector.Controls.MetadataActionRequestedDelegate(this.MetadataActionRequested);
			// 
			// ctrlLogOptions1
			// 
			this.ctrlLogOptions1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlLogOptions1, "50_LogFileandMetadataStorageSettings.htm");
			this.helper.SetHelpNavigator(this.ctrlLogOptions1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlLogOptions1.Location = new System.Drawing.Point(0, 0);
			this.ctrlLogOptions1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.ctrlLogOptions1.MdGetter = null;
			this.ctrlLogOptions1.Name = "ctrlLogOptions1";
			this.helper.SetShowHelp(this.ctrlLogOptions1, true);
			this.ctrlLogOptions1.Size = new System.Drawing.Size(654, 446);
			this.ctrlLogOptions1.Step = null;
			this.ctrlLogOptions1.TabIndex = 0;
			this.ctrlLogOptions1.Task = null;
			// 
			// ctrlNotificationOptions1
			// 
			this.ctrlNotificationOptions1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlNotificationOptions1, "39_Notifications.htm");
			this.helper.SetHelpNavigator(this.ctrlNotificationOptions1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlNotificationOptions1.Location = new System.Drawing.Point(0, 0);
			this.ctrlNotificationOptions1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ctrlNotificationOptions1.MdGetter = null;
			this.ctrlNotificationOptions1.Name = "ctrlNotificationOptions1";
			this.helper.SetShowHelp(this.ctrlNotificationOptions1, true);
			this.ctrlNotificationOptions1.Size = new System.Drawing.Size(654, 446);
			this.ctrlNotificationOptions1.Step = null;
			this.ctrlNotificationOptions1.TabIndex = 0;
			this.ctrlNotificationOptions1.Task = null;
			// 
			// ctrlScheduleSettings1
			// 
			this.ctrlScheduleSettings1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helper.SetHelpKeyword(this.ctrlScheduleSettings1, "14_SchedulingTasks.htm");
			this.helper.SetHelpNavigator(this.ctrlScheduleSettings1, System.Windows.Forms.HelpNavigator.Topic);
			this.ctrlScheduleSettings1.Location = new System.Drawing.Point(0, 0);
			this.ctrlScheduleSettings1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.ctrlScheduleSettings1.MdGetter = null;
			this.ctrlScheduleSettings1.Name = "ctrlScheduleSettings1";
			this.helper.SetShowHelp(this.ctrlScheduleSettings1, true);
			this.ctrlScheduleSettings1.Size = new System.Drawing.Size(654, 446);
			this.ctrlScheduleSettings1.Step = null;
			this.ctrlScheduleSettings1.TabIndex = 0;
			this.ctrlScheduleSettings1.Task = null;
			// 
			// tmrConnectScheduler
			// 
			this.tmrConnectScheduler.Interval = 5000;
			// 
			// ImportTaskDialog
			// 
			this.ImportTaskDialog.FileName = "ImportTaskDialog";
			this.ImportTaskDialog.Multiselect = true;
			// 
			// splitSchedule
			// 
			this.splitSchedule.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitSchedule.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitSchedule.Location = new System.Drawing.Point(0, 0);
			this.splitSchedule.Name = "splitSchedule";
			// 
			// splitSchedule.Panel1
			// 
			this.splitSchedule.Panel1.Controls.Add(panel1);
			// 
			// splitSchedule.Panel2
			// 
			this.splitSchedule.Panel2.Controls.Add(this.tabControl1);
			this.splitSchedule.Panel2.Controls.Add(this.panel2);
			this.splitSchedule.Size = new System.Drawing.Size(781, 504);
			this.splitSchedule.SplitterDistance = 154;
			this.splitSchedule.TabIndex = 2;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabGeneral);
			this.tabControl1.Controls.Add(this.tabCriteria);
			this.tabControl1.Controls.Add(this.tabFields);
			this.tabControl1.Controls.Add(this.tabDataFormat);
			this.tabControl1.Controls.Add(this.tabMedia);
			this.tabControl1.Controls.Add(this.tabLogFile);
			this.tabControl1.Controls.Add(this.tabNotification);
			this.tabControl1.Controls.Add(this.tabSchedule);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(623, 472);
			this.tabControl1.TabIndex = 1;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
			// 
			// tabGeneral
			// 
			this.tabGeneral.Controls.Add(this.ctrlTaskInfoPlus1);
			this.tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.tabGeneral.Size = new System.Drawing.Size(615, 446);
			this.tabGeneral.TabIndex = 0;
			this.tabGeneral.Text = "General";
			this.tabGeneral.UseVisualStyleBackColor = true;
			// 
			// tabCriteria
			// 
			this.tabCriteria.Controls.Add(this.ctrlSearchCriteriaPlus1);
			this.tabCriteria.Location = new System.Drawing.Point(4, 22);
			this.tabCriteria.Name = "tabCriteria";
			this.tabCriteria.Size = new System.Drawing.Size(654, 446);
			this.tabCriteria.TabIndex = 8;
			this.tabCriteria.Text = "Search Criteria";
			this.tabCriteria.UseVisualStyleBackColor = true;
			// 
			// tabFields
			// 
			this.tabFields.Controls.Add(this.ctrlSelectFieldsPlus1);
			this.tabFields.Location = new System.Drawing.Point(4, 22);
			this.tabFields.Name = "tabFields";
			this.tabFields.Size = new System.Drawing.Size(654, 446);
			this.tabFields.TabIndex = 2;
			this.tabFields.Text = "Data Fields";
			this.tabFields.UseVisualStyleBackColor = true;
			// 
			// tabDataFormat
			// 
			this.tabDataFormat.Controls.Add(this.ctrlDataFormatPlus1);
			this.tabDataFormat.Location = new System.Drawing.Point(4, 22);
			this.tabDataFormat.Name = "tabDataFormat";
			this.tabDataFormat.Size = new System.Drawing.Size(654, 446);
			this.tabDataFormat.TabIndex = 3;
			this.tabDataFormat.Text = "Data Format";
			this.tabDataFormat.UseVisualStyleBackColor = true;
			// 
			// tabMedia
			// 
			this.tabMedia.Controls.Add(this.ctrlSelectMediaPlus1);
			this.tabMedia.Location = new System.Drawing.Point(4, 22);
			this.tabMedia.Name = "tabMedia";
			this.tabMedia.Size = new System.Drawing.Size(654, 446);
			this.tabMedia.TabIndex = 4;
			this.tabMedia.Text = "Media";
			this.tabMedia.UseVisualStyleBackColor = true;
			// 
			// tabLogFile
			// 
			this.tabLogFile.Controls.Add(this.ctrlLogOptions1);
			this.tabLogFile.Location = new System.Drawing.Point(4, 22);
			this.tabLogFile.Name = "tabLogFile";
			this.tabLogFile.Size = new System.Drawing.Size(654, 446);
			this.tabLogFile.TabIndex = 5;
			this.tabLogFile.Text = "Log File";
			this.tabLogFile.UseVisualStyleBackColor = true;
			// 
			// tabNotification
			// 
			this.tabNotification.Controls.Add(this.ctrlNotificationOptions1);
			this.tabNotification.Location = new System.Drawing.Point(4, 22);
			this.tabNotification.Name = "tabNotification";
			this.tabNotification.Size = new System.Drawing.Size(654, 446);
			this.tabNotification.TabIndex = 6;
			this.tabNotification.Text = "Notification";
			this.tabNotification.UseVisualStyleBackColor = true;
			// 
			// tabSchedule
			// 
			this.tabSchedule.Controls.Add(this.ctrlScheduleSettings1);
			this.tabSchedule.Location = new System.Drawing.Point(4, 22);
			this.tabSchedule.Name = "tabSchedule";
			this.tabSchedule.Size = new System.Drawing.Size(654, 446);
			this.tabSchedule.TabIndex = 7;
			this.tabSchedule.Text = "Download Schedule";
			this.tabSchedule.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btnSave);
			this.panel2.Controls.Add(this.btnDelTask1);
			this.panel2.Controls.Add(btnGenerateScript);
			this.panel2.Controls.Add(this.btnRun1);
			this.panel2.Controls.Add(this.btnTest1);
			this.panel2.Controls.Add(this.btnTaskCancel);
			this.panel2.Controls.Add(this.btnTaskOK);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 472);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(623, 32);
			this.panel2.TabIndex = 0;
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.Location = new System.Drawing.Point(425, 6);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(44, 23);
			this.btnSave.TabIndex = 6;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Visible = false;
			this.btnSave.Click += new System.EventHandler(this.mnuTaskSave_Click);
			// 
			// btnDelTask1
			// 
			this.btnDelTask1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDelTask1.Location = new System.Drawing.Point(144, 6);
			this.btnDelTask1.Name = "btnDelTask1";
			this.btnDelTask1.Size = new System.Drawing.Size(75, 23);
			this.btnDelTask1.TabIndex = 4;
			this.btnDelTask1.Text = "Delete Task";
			this.btnDelTask1.UseVisualStyleBackColor = true;
			this.btnDelTask1.Click += new System.EventHandler(this.btnDeleteTask_Clicked);
			// 
			// btnRun1
			// 
			this.btnRun1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRun1.Location = new System.Drawing.Point(75, 6);
			this.btnRun1.Name = "btnRun1";
			this.btnRun1.Size = new System.Drawing.Size(63, 23);
			this.btnRun1.TabIndex = 3;
			this.btnRun1.Text = "Run Now";
			this.btnRun1.UseVisualStyleBackColor = true;
			this.btnRun1.Click += new System.EventHandler(this.btnRunNow_Clicked);
			// 
			// btnTest1
			// 
			this.btnTest1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnTest1.Location = new System.Drawing.Point(7, 6);
			this.btnTest1.Name = "btnTest1";
			this.btnTest1.Size = new System.Drawing.Size(62, 23);
			this.btnTest1.TabIndex = 1;
			this.btnTest1.Text = "Test Now";
			this.btnTest1.UseVisualStyleBackColor = true;
			this.btnTest1.Click += new System.EventHandler(this.btnTestNow_Clicked);
			// 
			// btnTaskCancel
			// 
			this.btnTaskCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnTaskCancel.Location = new System.Drawing.Point(487, 6);
			this.btnTaskCancel.Name = "btnTaskCancel";
			this.btnTaskCancel.Size = new System.Drawing.Size(55, 23);
			this.btnTaskCancel.TabIndex = 0;
			this.btnTaskCancel.Text = "Cancel";
			this.btnTaskCancel.UseVisualStyleBackColor = true;
			this.btnTaskCancel.Click += new System.EventHandler(this.btnTaskCancel_Click);
			// 
			// btnTaskOK
			// 
			this.btnTaskOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnTaskOK.Location = new System.Drawing.Point(548, 6);
			this.btnTaskOK.Name = "btnTaskOK";
			this.btnTaskOK.Size = new System.Drawing.Size(62, 23);
			this.btnTaskOK.TabIndex = 0;
			this.btnTaskOK.Text = "OK";
			this.btnTaskOK.UseVisualStyleBackColor = true;
			this.btnTaskOK.Click += new System.EventHandler(this.btnTaskOK_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(781, 554);
			this.Controls.Add(this.splitSchedule);
			this.Controls.Add(this.barStatus);
			this.helper.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.MinimumSize = new System.Drawing.Size(716, 591);
			this.Name = "MainForm";
			this.helper.SetShowHelp(this, true);
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "RETS Connector";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			panel1.ResumeLayout(false);
			this.panLongListButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(sbpSpacer1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(sbpSpacer2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpMLLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpRetsLogo)).EndInit();
			this.splitSchedule.Panel1.ResumeLayout(false);
			this.splitSchedule.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitSchedule)).EndInit();
			this.splitSchedule.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.tabCriteria.ResumeLayout(false);
			this.tabFields.ResumeLayout(false);
			this.tabDataFormat.ResumeLayout(false);
			this.tabMedia.ResumeLayout(false);
			this.tabLogFile.ResumeLayout(false);
			this.tabNotification.ResumeLayout(false);
			this.tabSchedule.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
