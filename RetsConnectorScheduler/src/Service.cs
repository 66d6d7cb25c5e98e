using System;
using System.ServiceProcess;
using System.Diagnostics;
using System.Timers;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector.Scheduler
{
	public class Service : ServiceBase
	{
		/// <summary>
		/// Static and shared by all handlers; OnStop sets it to null so the next start builds a
		/// fresh Scheduler.
		/// </summary>
		private static Scheduler scheduler;
		private bool isRunning;		// a flag indicating whether the service should consider itself running.
		private readonly System.Timers.Timer mainTimer = new System.Timers.Timer(60000);    // Elapses every minute.
		private readonly System.Timers.Timer activityTimer = new System.Timers.Timer(5000);    // Elapses every 5 seconds.
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Service()
		{
			// Each source is created in the Application log only if missing, before any WriteEntry
			// uses it.
			RegisterEventSource("Rets Connector");
			RegisterEventSource("Rets Connector Scheduler");
			RegisterEventSource("Rets Connector Monitor");
			RegisterEventSource("Rets Connector Runner");
			RegisterEventSource("Rets Client");

			EventLog.WriteEntry("Rets Connector Scheduler", "Starting the Scheduler");

			try
			{
				InitializeComponent();

				mainTimer.Elapsed += this.Timer_Elapsed;
				activityTimer.Elapsed += this.ActivityTimer_Elapsed;
			}
			catch(Exception ex)
			{
				EventLog.WriteEntry("Rets Connector Scheduler", ex.ToString());
			}
		}
		
		private static void RegisterEventSource(string name)
		{
			if(!EventLog.SourceExists(name))
			{
				EventLog.CreateEventSource(name, "Application");
				EventLog.WriteEntry(name, "Registered event log source");
			}
		}

		private void ActivityTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// Heartbeat: 'R' when running, 'P' when paused, plus the period in seconds, 5000 /
				// 1000 = 5.
				if(scheduler != null)
					scheduler.NotifyAll("TCK", isRunning ? 'R' : 'P', (int)activityTimer.Interval / 1000);
			}
			catch(Exception ex)
			{
				EventLog.WriteEntry("Rets Connector Scheduler", ex.ToString());
			}
		}

		protected override void OnStart(string[] args)
		{
			Diagnostics.Trace("Scheduler Service", "Starting");

			StartIt();

			if(scheduler != null)
			{
				CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", String.Format("Scheduler started with {0} scheduled tasks", scheduler.EnabledTasksCount), EventLogEntryType.Information);
				Diagnostics.Trace("Service", "Scheduler started with {0} scheduled tasks", scheduler.EnabledTasksCount);
			}
		}

		private void StartIt()
		{
			try
			{
				if (scheduler == null) scheduler = new Scheduler();
				scheduler.LoadTasks(Task.WorkingFolder, true);
				scheduler.RunMatchingTasks();

				// Aligns ticks to the minute: at 10:15:42.300 the interval is (60 - 42) * 1000 -
				// 300 = 17700 ms.
				DateTime now = DateTime.Now;
				// The next interval will be taken right from the top of the (next) minute...
				mainTimer.Interval = (60 - now.Second) * 1000 - now.Millisecond;

				// Reached only on success; on failure the error is logged, timers stay stopped and
				// the exception is passed on (OnStart fails; OnContinue stays paused).
				isRunning = true;
				mainTimer.Start();
				activityTimer.Start();
			}
			catch (Exception ex)
			{
				CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", "Start Failed: " + ex.ToString());
				Diagnostics.Trace("Service", "Start Failed: {0}", ex);
				throw;
			}
		}
		protected override void OnStop()
		{
			try
			{
				// Handlers already dispatched may still run after Stop, which is why both check
				// scheduler for null.
				mainTimer.Stop();
				activityTimer.Stop();
				isRunning = false;
				if (scheduler != null)
				{
					scheduler.CloseNotifications();
					scheduler.KillAllTasks();
					scheduler = null;
				}
				Diagnostics.Trace("Service", "Stopped");
			}
			catch (Exception x)
			{
				CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", String.Format("OnStop Failed: {0}", x));
			}
		}

		protected override void OnPause()
		{
			// Pause keeps the scheduler and its listeners; OnContinue reloads tasks and runs due
			// ones at once.
			mainTimer.Stop();
			activityTimer.Stop();
			isRunning = false;
			Diagnostics.Trace("Service", "Paused");
		}

		protected override void OnContinue()
		{
			try
			{
				StartIt();
			}
			catch (Exception)
			{
				// Logged by StartIt; a later Continue tries again. Passed on, it would end
				// mono-service's loop and the process without OnStop.
				return;
			}
			if(scheduler != null)
				Diagnostics.Trace("Service", "Scheduler continuing with {0} scheduled tasks", scheduler.EnabledTasksCount);
		}


		private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				System.DateTime now = System.DateTime.Now;
				int nextInterval = (60 - now.Second) * 1000 - now.Millisecond;
				// A tick at :56.5 gives 3500 ms, which becomes 63500 rather than a second tick 3.5
				// s later.
				if (nextInterval < 5000) // if it's the top of the minute, add a whole minute.
					nextInterval = nextInterval + 60000;
				// Changing Interval on a running timer restarts its count, so the next tick is
				// timed from here, not after the tasks finish.
				mainTimer.Interval =  nextInterval;
				if (scheduler != null)
				{
					scheduler.LoadTasks(Task.WorkingFolder, false);
					scheduler.RunMatchingTasks();
				}
			}
			catch (Exception ex)
			{
				// hope its a temp problem... log it and try again on the next tick.
				try
				{
					System.Diagnostics.EventLog.WriteEntry("Rets Connector Scheduler", ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
				}
				catch (Exception)
				{
					// It's a really bad problem or the event log is full.  Nothing to do but squelch it.
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// Service
			// 
			this.CanPauseAndContinue = true;
			this.ServiceName = "RETS Connector Scheduler";
		}
		#endregion
	}
}
