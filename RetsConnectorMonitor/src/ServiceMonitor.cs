using System;
using System.Drawing;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using CALVOLIX.NamedPipe;

namespace Zendavan.Rets.Connector.Monitor
{
	/// <summary>
	/// The Monitor's window. It listens to the RetsConnectorScheduler service's broadcast pipe,
	/// lists the service's scheduled tasks with their state and progress, shows the flags the
	/// service greets with, and asks the service to run or stop the selected task. The log of a
	/// run asked for here is sent to this listener only, and opens in a LogViewer.
	/// Each command is one line: the command letter and its argument, a tab, then this
	/// listener's name.
	/// </summary>
	public class ServiceMonitor : Form
	{
		public delegate void ShowAndActivateDelegate ();

		/// <summary>
		/// The pipe the service broadcasts on (a field, so tests can give it a name of their own
		/// beside a running service), and its service name
		/// </summary>
		private static string schedulerPipe = "RetsConnectorScheduler";
		private const string SchedulerService = "RETS Connector Scheduler";

		/// <summary>
		/// The service's heartbeat (TCK) period until it tells its own; the pipe is retried this
		/// often while the service can't be reached.
		/// </summary>
		private const int RetrySeconds = 5;

		private readonly BroadcastListener listener;
		private bool connecting;
		// Set by the service's greeting (HI!), cleared when this listener joins again.
		private bool greeted;
		private DateTime lastHeard = DateTime.MinValue;
		// The heartbeat period the service last sent with TCK; 0 while none has come since the
		// greeting (a paused service sends none).
		private int tickSeconds;
		private string serviceState = "connected";
		// What the service said of its tasks: their count, and when it last read them.
		private string scheduledInfo = "";
		// What the greeting tells of the service (VER, USR, USF).
		private string version;
		private string account;
		private string dataFolder;

		private System.ComponentModel.IContainer components;
		private Label lblService;
		private Label lblInfo;
		private LinkLabel lnkFlag;
		private ListView lvTasks;
		private ColumnHeader colTask;
		private ColumnHeader colNextRun;
		private ColumnHeader colStatus;
		private ColumnHeader colProgress;
		private Panel pnlButtons;
		private Button btnRun;
		private Button btnStop;
		private Label lblMessage;
		private NotifyIcon notifyIcon;
		private System.Windows.Forms.Timer retryTimer;

		public ServiceMonitor (string[] args)
		{
			InitializeComponent ();
			notifyIcon.Icon = Icon;
			foreach ( string a in args )
			{
				string arg = a.ToLower ();
				if ( arg == "/minimized" || arg == "-minimized" )
				{
					WindowState = FormWindowState.Minimized;
				}
			}
			listener = new BroadcastListener (schedulerPipe);
			listener.InfoAvailable += new Pipe.InfoAvailableHandler (listener_InfoAvailable);
			listener.PipeAborted += new Pipe.PipeAbortedHandler (listener_PipeAborted);
			ShowService ("Connecting to the RetsConnectorScheduler service...", Color.Black);
		}

		/// <summary>
		/// Brings the window up from the tray or the taskbar; a second start of the Monitor asks
		/// for it through the activator pipe.
		/// </summary>
		public void ShowAndActivate ()
		{
			Show ();
			if ( WindowState == FormWindowState.Minimized )
			{
				WindowState = FormWindowState.Normal;
			}
			Activate ();
		}

		#region Connection

		/// <summary>
		/// Joins the service's broadcast off the UI thread, since a missing service takes the pipe
		/// seconds to give up on. The service greets a new listener with HI!, its task list, its
		/// details and flags; the pipe may hand them over in any order, so what a greeting fills
		/// is emptied here, before joining.
		/// </summary>
		private void ConnectInBackground ()
		{
			lvTasks.Items.Clear ();
			version = account = dataFolder = null;
			ShowInfo ();
			lnkFlag.Visible = false;
			connecting = true;
			greeted = false;
			tickSeconds = 0;
			lastHeard = DateTime.Now;
			EnableCommands ();
			ThreadPool.QueueUserWorkItem (delegate
			{
				string failure = null;
				lock ( listener )
				{
					try
					{
						listener.Connect ();
					}
					catch ( Exception ex )
					{
						failure = ex.Message;
						CYLATRA.Utils.Diagnostics.Trace (GetType (), "Unable to connect to the scheduler: {0}", ex.Message);
					}
				}
				Post (delegate
				{
					connecting = false;
					if ( failure != null )
					{
						ShowUnreachable (failure);
					}
					else if ( !greeted )
					{
						lastHeard = DateTime.Now;
						ShowService ("Connected to the RetsConnectorScheduler service, waiting for its greeting...", Color.Black);
					}
				});
			});
		}

		/// <summary>
		/// Tries again while the service can't be reached, and joins again when the service
		/// doesn't greet, or stops its heartbeat, for three periods (stopped without saying so,
		/// or restarted: a new service knows no listener of the old one). A paused service sends
		/// no heartbeat after its greeting: that is left alone.
		/// </summary>
		private void retryTimer_Tick (object sender, EventArgs e)
		{
			if ( connecting )
				return;
			if ( !listener.IsConnected )
			{
				ConnectInBackground ();
			}
			else if ( (!greeted || tickSeconds > 0) && DateTime.Now - lastHeard > TimeSpan.FromSeconds (3 * (tickSeconds > 0 ? tickSeconds : RetrySeconds)) )
			{
				ShowService ("The RetsConnectorScheduler service does not answer. Connecting again...", Color.DarkRed);
				ConnectInBackground ();
			}
		}

		private void Send (string command)
		{
			try
			{
				lock ( listener )
				{
					if ( !listener.IsConnected )
						listener.Connect ();
					listener.Write (command + "\t" + listener.Name);
				}
			}
			catch ( Exception ex )
			{
				CYLATRA.Utils.Diagnostics.Trace (GetType (), "Unable to send {0} to the scheduler: {1}", command, ex.Message);
				listener.Close ();
				ShowUnreachable (ex.Message);
			}
		}

		private void ShowUnreachable (string reason)
		{
			tickSeconds = 0;
			ShowService (string.Format ("The RetsConnectorScheduler service cannot be reached ({0}). Please make sure the service is running. Trying again every {1} seconds.",
				reason.TrimEnd ('.'), RetrySeconds), Color.DarkRed);
		}

		#endregion

		#region Pipe events

		private void listener_InfoAvailable (object sender, Pipe.PipeEventArgs e)
		{
			string[] info = Pipe.Decode (e.message);
			Post (delegate { HandleMessage (info); });
		}

		private void listener_PipeAborted (object sender, Pipe.PipeAbortedArgs e)
		{
			// The service says "-" to its listeners when it stops.
			Post (delegate { ShowUnreachable ("the service has stopped"); });
		}

		private void HandleMessage (string[] info)
		{
			lastHeard = DateTime.Now;
			try
			{
				switch ( info[0] )
				{
					case "HI!":
						greeted = true;
						serviceState = "connected";
						scheduledInfo = info[1] + " scheduled tasks";
						ShowConnected ();
						break;
					case "1ST":
					case "ADD":
						ShowTask (info[1], info[2], info[3], null);
						break;
					case "REM":
						lvTasks.Items.RemoveByKey (info[1]);
						break;
					case "VER":
						version = "Service: " + info[1] + " " + info[2];
						ShowInfo ();
						break;
					case "USR":
						account = "Account: " + info[1] + "; registration lease alive: " + info[2] + "; registration site: " + info[3];
						ShowInfo ();
						break;
					case "USF":
						dataFolder = "Data folder: " + info[1];
						ShowInfo ();
						break;
					case "FLG":
						ShowFlag (info);
						break;
					case "TIM":
						scheduledInfo = info[2] + " scheduled tasks, read at " + info[1];
						ShowConnected ();
						break;
					case "TCK":
						tickSeconds = int.Parse (info[2]);
						string state = info[1] == "P" ? "paused" : "running";
						if ( state != serviceState )
						{
							serviceState = state;
							ShowConnected ();
						}
						break;
					case "RUN":
						ShowTask (info[1], null, "Running", "Started");
						break;
					case "PGS":
						ShowTask (info[1], null, null, info[2]);
						break;
					case "FIN":
						ShowTask (info[1], null, info[2], "Finished");
						break;
					case "STA":
						ShowTask (info[1], null, info[2].Trim (), null);
						break;
					case "MSG":
						ShowMessage (info[1], false);
						break;
					case "ERR":
						ShowMessage (info[1], true);
						break;
					case "LOG":
						LogViewer.Show (info[2], "Log: " + info[1], info[3], DateTime.Now);
						break;
					case "TRD":
						ShowTask (info[1], null, "Refused", null);
						ShowMessage ("The RetsConnectorScheduler service refused to run task '" + info[1] + "': it runs tasks only while RETS Connector is registered " +
							"and the registration service has been reached lately.", true);
						break;
					case "FAL":
						ShowMessage ("Unable to run task '" + info[1] + "': " + info[2], true);
						break;
				}
			}
			catch ( Exception ex )
			{
				CYLATRA.Utils.Diagnostics.Trace (GetType (), ex);
			}
		}

		#endregion

		#region GUI

		private void Post (MethodInvoker action)
		{
			try
			{
				if ( IsHandleCreated && !IsDisposed )
					BeginInvoke (action);
			}
			catch ( Exception ex )
			{
				// The window closed while the pipe still talked.
				CYLATRA.Utils.Diagnostics.Trace (GetType (), ex);
			}
		}

		/// <summary>
		/// Puts a task's row in the list, or changes the parts given (null leaves a part as it
		/// is). A task the service runs on request may be one it doesn't schedule: it gets a row
		/// too.
		/// </summary>
		private void ShowTask (string name, string nextRun, string status, string progress)
		{
			ListViewItem item;
			int index = lvTasks.Items.IndexOfKey (name);
			if ( index < 0 )
			{
				item = new ListViewItem (new string[] { name, "", "", "" });
				item.Name = name;
				lvTasks.Items.Add (item);
			}
			else
			{
				item = lvTasks.Items[index];
			}
			if ( nextRun != null )
				item.SubItems[1].Text = nextRun;
			if ( status != null )
				item.SubItems[2].Text = status;
			if ( progress != null )
				item.SubItems[3].Text = progress;
		}

		private void ShowConnected ()
		{
			ShowService ("The RetsConnectorScheduler service is " + serviceState + ": " + scheduledInfo + ".",
				serviceState == "paused" ? Color.DarkOrange : Color.DarkGreen);
		}

		private void ShowService (string text, Color color)
		{
			lblService.Text = text;
			lblService.ForeColor = color;
			string tip = "RETS Connector Monitor: " + (listener != null && listener.IsConnected ? serviceState : "not connected");
			notifyIcon.Text = tip.Length > 63 ? tip.Substring (0, 63) : tip;
			EnableCommands ();
		}

		private void ShowInfo ()
		{
			lblInfo.Text = string.Join ("\r\n", new string[] { version, account, dataFolder }.Where (line => line != null));
		}

		/// <summary>
		/// The service greets with "Dead" (last home call) when the registration lease has
		/// expired, and with "Dying" (expiration, last home call) when it soon will. The link
		/// opens the connection checker, which asks the service for its check.
		/// </summary>
		private void ShowFlag (string[] info)
		{
			switch ( info[1] )
			{
				case "Dead":
					DateTime lastCall;
					lnkFlag.Text = DateTime.TryParse (info[2], out lastCall) && lastCall == DateTime.MinValue ?
						"The registration service has never been reached: the service runs no task until it is. Click to check the connection." :
						"The registration service has not been reached since " + info[2] + ": the service runs no task until it is. Click to check the connection.";
					break;
				case "Dying":
					lnkFlag.Text = "The registration lease expires at " + info[2] + "; the registration service was last reached at " + info[3] + ". Click to check the connection.";
					break;
				default:
					lnkFlag.Text = "Registration service: " + string.Join (" ", info, 1, info.Length - 1) + ". Click to check the connection.";
					break;
			}
			lnkFlag.LinkArea = new LinkArea (0, lnkFlag.Text.Length);
			lnkFlag.Visible = true;
		}

		private void ShowMessage (string text, bool error)
		{
			lblMessage.Text = text;
			lblMessage.ForeColor = error ? Color.DarkRed : Color.Black;
		}

		private string SelectedTask
		{
			get { return lvTasks.SelectedItems.Count > 0 ? lvTasks.SelectedItems[0].Name : null; }
		}

		private void EnableCommands ()
		{
			bool ready = listener != null && listener.IsConnected && !connecting && SelectedTask != null;
			btnRun.Enabled = ready;
			btnStop.Enabled = ready;
		}

		private void btnRun_Click (object sender, EventArgs e)
		{
			string task = SelectedTask;
			if ( task == null )
				return;
			lblMessage.Text = "";
			// ' ' is a normal run ('T' would be a test, 'R' the resume of a failed run).
			Send ("R " + task);
		}

		private void btnStop_Click (object sender, EventArgs e)
		{
			string task = SelectedTask;
			if ( task == null )
				return;
			lblMessage.Text = "";
			Send ("K" + task);
		}

		private void lvTasks_SelectedIndexChanged (object sender, EventArgs e)
		{
			EnableCommands ();
		}

		private void lnkFlag_LinkClicked (object sender, LinkLabelLinkClickedEventArgs e)
		{
			using ( ConnectionCheckerForm form = new ConnectionCheckerForm (new ServiceController (SchedulerService), true) )
			{
				form.ShowDialog (this);
			}
		}

		private void notifyIcon_DoubleClick (object sender, EventArgs e)
		{
			ShowAndActivate ();
		}

		private void ServiceMonitor_Load (object sender, EventArgs e)
		{
			ConnectInBackground ();
			retryTimer.Start ();
		}

		private void ServiceMonitor_FormClosed (object sender, FormClosedEventArgs e)
		{
			retryTimer.Stop ();
			notifyIcon.Visible = false;
			lock ( listener )
			{
				listener.Close ();
			}
		}

		protected override void Dispose (bool disposing)
		{
			if ( disposing && components != null )
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
			this.lblService = new System.Windows.Forms.Label ();
			this.lblInfo = new System.Windows.Forms.Label ();
			this.lnkFlag = new System.Windows.Forms.LinkLabel ();
			this.lvTasks = new System.Windows.Forms.ListView ();
			this.colTask = new System.Windows.Forms.ColumnHeader ();
			this.colNextRun = new System.Windows.Forms.ColumnHeader ();
			this.colStatus = new System.Windows.Forms.ColumnHeader ();
			this.colProgress = new System.Windows.Forms.ColumnHeader ();
			this.pnlButtons = new System.Windows.Forms.Panel ();
			this.btnRun = new System.Windows.Forms.Button ();
			this.btnStop = new System.Windows.Forms.Button ();
			this.lblMessage = new System.Windows.Forms.Label ();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon (this.components);
			this.retryTimer = new System.Windows.Forms.Timer (this.components);
			this.pnlButtons.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// lblService
			// 
			this.lblService.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblService.Name = "lblService";
			this.lblService.Padding = new System.Windows.Forms.Padding (6, 0, 6, 0);
			this.lblService.Size = new System.Drawing.Size (584, 36);
			this.lblService.TabIndex = 0;
			this.lblService.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblInfo
			// 
			this.lblInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Padding = new System.Windows.Forms.Padding (6, 0, 6, 0);
			this.lblInfo.Size = new System.Drawing.Size (584, 48);
			this.lblInfo.TabIndex = 1;
			// 
			// lnkFlag
			// 
			this.lnkFlag.Dock = System.Windows.Forms.DockStyle.Top;
			this.lnkFlag.Name = "lnkFlag";
			this.lnkFlag.Size = new System.Drawing.Size (584, 36);
			this.lnkFlag.TabIndex = 2;
			this.lnkFlag.TabStop = true;
			this.lnkFlag.Visible = false;
			this.lnkFlag.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler (this.lnkFlag_LinkClicked);
			// 
			// lvTasks
			// 
			this.lvTasks.Columns.AddRange (new System.Windows.Forms.ColumnHeader[] {
				this.colTask,
				this.colNextRun,
				this.colStatus,
				this.colProgress});
			this.lvTasks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvTasks.FullRowSelect = true;
			this.lvTasks.HideSelection = false;
			this.lvTasks.MultiSelect = false;
			this.lvTasks.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvTasks.Name = "lvTasks";
			this.lvTasks.TabIndex = 3;
			this.lvTasks.UseCompatibleStateImageBehavior = false;
			this.lvTasks.View = System.Windows.Forms.View.Details;
			this.lvTasks.SelectedIndexChanged += new System.EventHandler (this.lvTasks_SelectedIndexChanged);
			this.colTask.Text = "Task";
			this.colTask.Width = 160;
			this.colNextRun.Text = "Next run";
			this.colNextRun.Width = 140;
			this.colStatus.Text = "Status";
			this.colStatus.Width = 90;
			this.colProgress.Text = "Progress";
			this.colProgress.Width = 180;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add (this.lblMessage);
			this.pnlButtons.Controls.Add (this.btnStop);
			this.pnlButtons.Controls.Add (this.btnRun);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size (584, 48);
			this.pnlButtons.TabIndex = 4;
			// 
			// btnRun
			// 
			this.btnRun.Enabled = false;
			this.btnRun.Location = new System.Drawing.Point (6, 12);
			this.btnRun.Name = "btnRun";
			this.btnRun.Size = new System.Drawing.Size (75, 23);
			this.btnRun.TabIndex = 0;
			this.btnRun.Text = "&Run";
			this.btnRun.UseVisualStyleBackColor = true;
			this.btnRun.Click += new System.EventHandler (this.btnRun_Click);
			// 
			// btnStop
			// 
			this.btnStop.Enabled = false;
			this.btnStop.Location = new System.Drawing.Point (87, 12);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size (75, 23);
			this.btnStop.TabIndex = 1;
			this.btnStop.Text = "&Stop";
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Click += new System.EventHandler (this.btnStop_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblMessage.Location = new System.Drawing.Point (168, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size (410, 48);
			this.lblMessage.TabIndex = 2;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// notifyIcon
			// 
			this.notifyIcon.Text = "RETS Connector Monitor";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler (this.notifyIcon_DoubleClick);
			// 
			// retryTimer
			// 
			this.retryTimer.Interval = RetrySeconds * 1000;
			this.retryTimer.Tick += new System.EventHandler (this.retryTimer_Tick);
			// 
			// ServiceMonitor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size (584, 362);
			this.Controls.Add (this.lvTasks);
			this.Controls.Add (this.pnlButtons);
			this.Controls.Add (this.lnkFlag);
			this.Controls.Add (this.lblInfo);
			this.Controls.Add (this.lblService);
			this.MinimumSize = new System.Drawing.Size (400, 250);
			this.Name = "ServiceMonitor";
			this.Text = "RETS Connector Monitor";
			this.Load += new System.EventHandler (this.ServiceMonitor_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler (this.ServiceMonitor_FormClosed);
			this.pnlButtons.ResumeLayout (false);
			this.ResumeLayout (false);
		}

		#endregion
	}
}
