using System;
using System.Drawing;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using CALVOLIX.NamedPipe;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// The main window's link to the RetsConnectorScheduler service. It listens to the service's
	/// broadcast pipe, sends it the commands of the main window (R run, K kill, N reload, H home
	/// call) and reports the progress of the tasks the service runs. Each command is one line:
	/// the command letter and its argument, a tab, then this listener's name.
	/// </summary>
	public class SchedulerCtrl : UserControl
	{
		/// <summary>
		/// Where the control puts its button beside the service state.
		/// </summary>
		public enum GuiStatusValue { ButtonsRight }

		/// <summary>
		/// What happened to a task: the service started it, reported progress, finished it, or
		/// sent its log to the listener that asked for the run.
		/// </summary>
		public enum TaskStatus { Started, Progress, Finished, Log }

		public class TaskStatusChangedEventArgs : EventArgs
		{
			public TaskStatusChangedEventArgs(TaskStatus change, string task, string message, string status)
			{
				Change = change;
				Task = task;
				Message = message;
				Status = status;
			}

			public TaskStatus Change { get; }

			/// <summary> The task's name </summary>
			public string Task { get; }

			/// <summary> The text for the status bar, or the log's text </summary>
			public string Message { get; }

			/// <summary> "running" or "finished", or the run's result for a log </summary>
			public string Status { get; }
		}

		public event EventHandler<TaskStatusChangedEventArgs> TaskStatusChanged;

		/// <summary> The pipe the service broadcasts on, and its Windows service name </summary>
		static string schedulerPipe = "RetsConnectorScheduler";
		const string SchedulerService = "RETS Connector Scheduler";
		const string NotReachable = "Unable to reach the RetsConnectorScheduler service. Please make sure the RetsConnectorScheduler service is running.";

		/// <summary> How long HomeCall waits for the service's answer </summary>
		static readonly TimeSpan HomeCallTimeout = TimeSpan.FromSeconds(60);

		private readonly BroadcastListener listener = new BroadcastListener(schedulerPipe);
		private readonly ManualResetEvent homeCallAnswered = new ManualResetEvent(false);
		private GuiStatusValue guiStatus = GuiStatusValue.ButtonsRight;
		// "running" or "paused" as the service's heartbeat last said; null before it came.
		private string serviceState;
		private Label lblStatus;
		private Button btnConnect;
		private ToolTip toolTip;

		public SchedulerCtrl()
		{
			InitializeComponent();
			listener.InfoAvailable += new Pipe.InfoAvailableHandler(listener_InfoAvailable);
			listener.PipeAborted += new Pipe.PipeAbortedHandler(listener_PipeAborted);
			ShowState(false, null);
		}

		public GuiStatusValue GuiStatus
		{
			get { return guiStatus; }
			set
			{
				guiStatus = value;
				btnConnect.Dock = DockStyle.Right;
			}
		}

		#region Commands

		/// <summary>
		/// Asks the service to read the task folder again. Without a connection nothing is sent:
		/// the service reads the folder every minute anyway.
		/// </summary>
		public void LoadNewTask()
		{
			try
			{
				if (listener.IsConnected) Send("N");
			}
			catch (Exception ex)
			{
				CYLATRA.Utils.Diagnostics.Trace(GetType(), "Unable to ask the scheduler to reload tasks: {0}", ex.Message);
			}
		}

		/// <summary>
		/// Asks the service to run the task: mode ' ' is a normal run, 'T' a test and 'R' the
		/// resume of a failed run.
		/// </summary>
		public void RunTask(string name, char mode)
		{
			Send("R" + mode + name);
		}

		/// <summary>
		/// Asks the service to abort the running task.
		/// </summary>
		public void AbortTask(string name)
		{
			Send("K" + name);
		}

		/// <summary>
		/// Has the service call the home-call service, and waits for its answer. False when no
		/// answer came in time.
		/// </summary>
		public bool HomeCall()
		{
			homeCallAnswered.Reset();
			Send("H");
			return homeCallAnswered.WaitOne(HomeCallTimeout);
		}

		/// <summary>
		/// Opens the connection checker, which asks the service for its last home-call result and
		/// then for a new check.
		/// </summary>
		public void CheckHomecallConnection()
		{
			using (ConnectionCheckerForm form = new ConnectionCheckerForm(new ServiceController(SchedulerService), true))
			{
				form.ShowDialog(FindForm());
			}
		}

		private void Send(string command)
		{
			lock (listener)
			{
				try
				{
					if (!listener.IsConnected) listener.Connect();
					listener.Write(command + "\t" + listener.Name);
					Post(delegate { ShowState(true, null); });
				}
				catch (Exception ex)
				{
					CYLATRA.Utils.Diagnostics.Trace(GetType(), "Unable to send {0} to the scheduler: {1}", command, ex.Message);
					listener.Close();
					Post(delegate { ShowState(false, null); });
					throw new ApplicationException(NotReachable, ex);
				}
			}
		}

		/// <summary>
		/// Joins the service's broadcast off the UI thread, since a missing service takes the pipe
		/// seconds to give up on.
		/// </summary>
		private void ConnectInBackground()
		{
			btnConnect.Enabled = false;
			ThreadPool.QueueUserWorkItem(delegate
			{
				bool connected;
				lock (listener)
				{
					try
					{
						if (!listener.IsConnected) listener.Connect();
					}
					catch (Exception ex)
					{
						CYLATRA.Utils.Diagnostics.Trace(GetType(), "Unable to connect to the scheduler: {0}", ex.Message);
					}
					connected = listener.IsConnected;
				}
				Post(delegate { ShowState(connected, null); });
			});
		}

		#endregion

		#region Pipe events

		private void listener_InfoAvailable(object sender, Pipe.PipeEventArgs e)
		{
			string[] info = Pipe.Decode(e.message);
			// Set here, on the pipe's thread, because HomeCall waits on the UI thread.
			if (info[0] == "HCL") homeCallAnswered.Set();
			Post(delegate { HandleMessage(info); });
		}

		private void listener_PipeAborted(object sender, Pipe.PipeAbortedArgs e)
		{
			Post(delegate { ShowState(false, null); });
		}

		private void HandleMessage(string[] info)
		{
			try
			{
				switch (info[0])
				{
					case "HI!":
						ShowState(true, null);
						break;
					case "TCK":
						ShowState(true, info[1] == "P" ? "paused" : "running");
						break;
					case "RUN":
						OnTaskStatusChanged(TaskStatus.Started, info[1], "Task " + info[1] + " started", "running");
						break;
					case "PGS":
						OnTaskStatusChanged(TaskStatus.Progress, info[1], info[1] + ": " + info[2], "running");
						break;
					case "FIN":
						OnTaskStatusChanged(TaskStatus.Finished, info[1], "Task " + info[1] + " finished: " + info[2], "finished");
						break;
					case "LOG":
						OnTaskStatusChanged(TaskStatus.Log, info[1], info[2], info[3]);
						break;
					case "TRD":
						MessageBox.Show(FindForm(), "The RetsConnectorScheduler service refused to run task '" + info[1] + "'.\r\n\r\n" +
							"The service runs tasks only while RETS Connector is registered and the registration service has " +
							"been reached lately. Use Help > Check Communication to see whether it can be reached.",
							"Task refused", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						break;
					case "FAL":
						MessageBox.Show(FindForm(), "Unable to run task '" + info[1] + "': " + info[2], "Task not run",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					case "MSG":
						MessageBox.Show(FindForm(), info[1], "RetsConnectorScheduler", MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					case "ERR":
						MessageBox.Show(FindForm(), info[1], "RetsConnectorScheduler", MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					case "FLG":
						// "Failed" follows a home call this control asked for; the other flags are
						// the state the service greets every listener with.
						if (info[1] == "Failed")
						{
							MessageBox.Show(FindForm(), "Checking the registration failed:\r\n" +
								new Zendavan.Rets.Connector.Audit.ConnectionError(info, 2).Text,
								"Registration check failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				CYLATRA.Utils.Diagnostics.Trace(GetType(), ex);
			}
		}

		private void OnTaskStatusChanged(TaskStatus change, string task, string message, string status)
		{
			if (TaskStatusChanged != null)
				TaskStatusChanged(this, new TaskStatusChangedEventArgs(change, task, message, status));
		}

		#endregion

		#region GUI

		/// <summary>
		/// Hands the action to the control's thread. Without a window yet, or once it is gone,
		/// there is nothing to show it in.
		/// </summary>
		private void Post(MethodInvoker action)
		{
			try
			{
				if (IsHandleCreated && !IsDisposed) BeginInvoke(action);
			}
			catch (InvalidOperationException)
			{
				// the window was closed meanwhile
			}
		}

		/// <summary>
		/// Shows whether the service is reached and, once its heartbeat came, whether it runs or
		/// is paused. The button is there only while the service is not reached.
		/// </summary>
		private void ShowState(bool connected, string state)
		{
			if (state != null) serviceState = state;
			if (!connected) serviceState = null;
			lblStatus.Text = !connected ? "Offline" : serviceState == "paused" ? "Paused" : serviceState == "running" ? "Running" : "Connected";
			lblStatus.ForeColor = !connected ? Color.DarkRed : serviceState == "paused" ? Color.DarkOrange : Color.DarkGreen;
			toolTip.SetToolTip(lblStatus, "RetsConnectorScheduler service: " + (connected ? (serviceState ?? "connected") : "not connected"));
			btnConnect.Visible = btnConnect.Enabled = !connected;
		}

		private void SchedulerCtrl_Load(object sender, EventArgs e)
		{
			if (!DesignMode) ConnectInBackground();
		}

		private void btnConnect_Click(object sender, EventArgs e)
		{
			ConnectInBackground();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				listener.Dispose();
				toolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnConnect = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.TabIndex = 0;
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnConnect
			// 
			this.btnConnect.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(55, 24);
			this.btnConnect.TabIndex = 1;
			this.btnConnect.Text = "Connect";
			this.btnConnect.UseVisualStyleBackColor = true;
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			this.toolTip.SetToolTip(this.btnConnect, "Connect to the RetsConnectorScheduler service");
			// 
			// SchedulerCtrl
			// 
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.btnConnect);
			this.Name = "SchedulerCtrl";
			this.Size = new System.Drawing.Size(95, 24);
			this.Load += new System.EventHandler(this.SchedulerCtrl_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
