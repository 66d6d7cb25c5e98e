/*
 * Runs task files from a folder on their own threads and reports their state to listeners over a
 * named-pipe broadcaster. Scheduler keeps a list of ScheduledTask snapshots, refreshed by
 * LoadTasks, which compares file paths and last-write times, and RunMatchingTasks starts the tasks
 * that are due. Each start builds a TaskHandler, which loads the task file again, runs it through
 * a TaskRunner and passes its progress reports back to the Scheduler. That handler removes
 * finished tasks from runningTasks and sends status and log to listeners. Pipe messages handled in
 * Notifier_Managing can also run, stop, query and reload tasks. Most changes to the two shared
 * collections are made while holding a lock on the collection itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.ServiceProcess;
using System.Configuration.Install;
using CYLATRA.Utils;
using Zendavan.Rets;
using Zendavan.Rets.Connector;

namespace Zendavan.Rets.Connector.Scheduler
{
	/// <summary>
	/// Runs one ScheduledTask on the calling thread and raises the runner's progress events again
	/// with itself as sender, so the Scheduler can find the listener that asked for the run.
	/// </summary>
	class TaskHandler
	{
		readonly ScheduledTask scheduledTask;

		/// <summary>
		/// Stays null until RunTask builds it, so Log and the failure path below both check it.
		/// </summary>
		TaskRunner runner;
		/// <summary>
		/// Holds only the text of a load or run failure; the runner keeps its own log.
		/// </summary>
		string log;
		/// <summary>
		/// Passed unchanged to TaskRunner.Run: the Scheduler passes 'R' for a resumed task, ' ' for
		/// a scheduled one, or the mode character taken from a pipe request.
		/// </summary>
		readonly char mode;
		/// <summary>
		/// The pipe listener that requested the run, or null when the run was started by the
		/// schedule.
		/// </summary>
		public string Listener { get; }

		public TaskHandler( ScheduledTask scheduledTask, string listener, char mode )
		{
			// A null task is rejected with ArgumentException rather than ArgumentNullException.
			if ( scheduledTask == null )
				throw new ArgumentException( "scheduledTask must not be empty", "scheduledTask" );
			this.scheduledTask = scheduledTask;
			Listener = listener;
			this.mode = mode;
		}

		public void RunTask()
		{
			try
			{
				// The task file is read again here instead of reusing the snapshot, and both
				// handlers are attached before Run so reports raised during the run reach them.
				runner = new TaskRunner( Task.LoadFrom(scheduledTask.FileName) );
				runner.RequestTimedOut += Task_TimeoutHandler;
				runner.ProgressReport += Task_ProgressReport;
				runner.Run( mode );
			}
			catch ( Exception e )
			{
				// Writing to the event log can itself throw, and it is wrapped so that this cannot
				// stop the failure report below.
				try
				{
					log = string.Format( "Failed to load and run task:\r\n{0}", e );
					EventLog.WriteEntry( "Rets Connector Scheduler", log, EventLogEntryType.Error );
				}
				catch ( Exception )
				{
				}
				// Without a runner nobody reports the end of the run.
				if ( runner == null && ProgressReport != null )
					ProgressReport( this, new ProgressReportEventArgs( scheduledTask.Name, scheduledTask.Name + ": failed", TaskStatus.Failed ) );

			}
		}

		/// <summary>
		/// Returns the runner's log followed by a CRLF and the failure text; with neither present
		/// it returns an empty string, and it never returns null.
		/// </summary>
		public string Log
		{
			get
			{
				string s = "";

				if ( runner != null )
				{
					s = runner.Log;
				}
				if ( log != null )
				{
					s += "\r\n" + log;
				}
				return s;
			}
		}

		/// <summary>
		/// Forwards the event with this handler as sender, which RetsHandler_ProgressReport needs
		/// to read Listener and Log.
		/// </summary>
		private void Task_ProgressReport( object sender, ProgressReportEventArgs e )
		{
			if ( ProgressReport != null )
				ProgressReport( this, e );
		}

		/// <summary>
		/// Allows a retry while fewer than two timeouts have happened, and doubles the timeout
		/// while it is below three times the original: with an original of 30, a timeout of 30
		/// becomes 60, then 120, and stays at 120 because 120 is not below 90.
		/// </summary>
		private static void Task_TimeoutHandler( object sender, RequestTimedOutEventArgs e )
		{
			e.Retry = e.PreviousTimeoutsCount < 2;
			if ( e.Timeout < 3 * e.OriginalTimeout ) e.Timeout *= 2;
		}
		public delegate void HandlerProgressReportDelegate( object sender, ProgressReportEventArgs e );
		public event HandlerProgressReportDelegate ProgressReport;
	}


	/// <summary>
	/// Deals with scheduled Tasks.
	/// </summary>
	public class ScheduledTask
	{
		/// <summary>
		/// Gets or sets the index of the task.
		/// </summary>
		public int Index { get; set; }

		/// <value>the name of the task</value>
		public string Name { get; set; }
		/// <value>The filePath and name of the task's file</value>
		public string FileName { get; set; }
		/// <value>The DateTime that the task's file was last written</value>
		public DateTime LastWriteTime { get; set; }

		/// <value>The DateTime that the task should next be run</value>
		public DateTime NextRunTime { get; set; }
		/// <value>The DateTime the task was last run</value>
		public DateTime LastRunTime { get; set; }

		/// <summary>
		/// Number of minutes after NextRunTime in which a due task may still start, and the least
		/// number of minutes between runs; it comes from the first schedule entry, or is 1 when
		/// there is none.
		/// </summary>
		public int Slate { get; set; }

		/// <value>Denotes if the task can be run or not</value>
		public TaskStatus Status { get; set; }

		/// <value>Denotes if the task is in the task queue</value>
		public bool Enabled { get; set; }
		/// <value>Denotes if the task is currently running or not</value>
		public bool Running { get; set; }
		/// <value>Denotes if the task can be resumed</value>
		public bool Resuming { get; set; }
		/// <summary>
		/// Loading the task file may throw; LoadTasks catches this and logs it. A task counts as
		/// enabled only if it has at least one schedule entry.
		/// </summary>
		public ScheduledTask ( string path )
		{
			Task t = Task.LoadFrom( path );
			LastWriteTime = File.GetLastWriteTime( path );
			Name = t.Name;
			FileName = path;
			Enabled = t.Enabled && t.Schedule.Count > 0;
			LastRunTime = t.LastRun;
			NextRunTime = t.NextScheduledTime();
			Running = false;
			Slate = t.Schedule.Count > 0 ? t.Schedule[0].Slate: 1;
			Status = t.LastStatus;
			Resuming = t.IsReadyForResume( true );
		}

		/// <summary>
		/// Reads the file again so the next time comes from the task's schedule as it is now on
		/// disk.
		/// </summary>
		public void Reschedule()
		{
			NextRunTime = Task.LoadFrom( FileName ).NextScheduledTime();
		}
	}

	/// <summary>
	/// Schedules Tasks and runs them.
	/// </summary>
	class Scheduler
	{
		/// <value>Denotes the tasks to be run</value>
		readonly List<ScheduledTask> scheduledTasks = new List<ScheduledTask>();
		/// <summary>
		/// Maps a task name to the thread running it. An entry is added in RunTask before the
		/// thread starts and removed when the task reports any status other than Working.
		/// </summary>
		readonly Dictionary<string, Thread> runningTasks = new Dictionary<string, Thread>();
		/// <summary>
		/// Sends notifications (to the RetsConnectorManager)
		/// </summary>
		readonly CALVOLIX.NamedPipe.Broadcaster notifier;

		/// <summary>
		/// Initializes a new instance of the <see cref="Scheduler"/> class.
		/// </summary>
		public Scheduler()
		{
			CYLATRA.Utils.Diagnostics.Trace( GetType(), "Creating the Scheduler" );
			// The shared home caller is assigned before the broadcaster is created and subscribed,
			// so greetings sent to new listeners can read it.
			HomeCaller = Audit.HomeCaller.Himself;
			HomeCaller.CheckMachineStatus();
			notifier = new CALVOLIX.NamedPipe.Broadcaster( "RetsConnectorScheduler" );
			notifier.Managing += Notifier_Managing;
			CYLATRA.Utils.Diagnostics.Trace( GetType(), "Scheduler created" );
		}

		/// <summary>
		/// The object that can notify the Rets Connector Library home web site
		/// with information about machine, users, and tasks
		/// </summary>
		public Audit.IHomeCaller HomeCaller { get; set; }

		/// <summary>
		/// Recounted at the end of each LoadTasks call and sent in the HI! greeting.
		/// </summary>
		public int EnabledTasksCount { get; private set; }

		/// <summary>
		/// A new listener gets a greeting: HI!, one 1ST line per enabled task, then version, user,
		/// data folder and any connection flag. Unknown messages carry commands whose first
		/// character selects the action and whose remaining characters are its argument.
		/// </summary>
		private void Notifier_Managing( object sender, CALVOLIX.NamedPipe.Broadcaster.ManagingEventArgs e )
		{
			notifier.Debug( "Managing {0} event: {1}", e.cause, e.message );
			switch ( e.cause )
			{
				case CALVOLIX.NamedPipe.Broadcaster.ManagingAction.Added:
					Notify( e.listener, "HI!", EnabledTasksCount );
					foreach ( ScheduledTask t in scheduledTasks.Where( t => t.Enabled ))
					{
						Notify( e.listener, "1ST", t.Name, t.NextRunTime, t.Status );
					}
					Assembly a = Assembly.GetExecutingAssembly();
					Notify( e.listener, "VER", a.GetName().Name, a.GetName().Version );
					Notify( e.listener, "USR", WindowsIdentity.GetCurrent().Name, Audit.HomeCaller.Himself.IsAlive, Audit.HomeCaller.Himself.HomeCallUrl.GetLeftPart( UriPartial.Authority ) );
					Notify( e.listener, "USF", UserAuth.AppUser.Current.AppDataFolder() );
					// Dead is checked first, so a caller that is not alive is never also reported
					// as Dying.
					if ( !HomeCaller.IsAlive )
					{
						Notify( e.listener, "FLG", "Dead", HomeCaller.LastCall );
					}
					else if ( !HomeCaller.IsFresh )
					{
						Notify( e.listener, "FLG", "Dying", HomeCaller.ExpirationDate, HomeCaller.LastCall );
					}
					HomeCaller.CheckMachineStatus();
					break;
				case CALVOLIX.NamedPipe.Broadcaster.ManagingAction.Removed:
				case CALVOLIX.NamedPipe.Broadcaster.ManagingAction.Failed:
					break;
				case CALVOLIX.NamedPipe.Broadcaster.ManagingAction.Unknown:
					// An empty message is ignored.
					if ( e.message.Length <= 0 )
						break;
					switch ( e.message[0] )
					{
						case 'K':
							KillTask( e.message.Substring( 1 ), e.listener );
							return;
						case 'R':
							// For "R" the second character is the run mode and the rest is the
							// task name or file path.
							RunTask( e.message.Substring( 2 ), e.listener, e.message[1] );
							return;
						case 'G':
							GC.Collect();
							// Memory is measured after a full collection and reported in whole
							// kilobytes, because the integer division discards the remainder.
							Notify( e.listener, "MEM",  GC.GetTotalMemory( true ) / 1024, "kB" );
							return;
						case 'L':
							foreach ( ScheduledTask t in scheduledTasks.Where( t => t.Enabled ))
							{
								Notify( e.listener, "1ST", t.Name, t.NextRunTime, t.Status );
							}
							return;
						case 'H':
							HomeCaller.CallHome();
							Notify( e.listener, "HCL", string.Join( "| ", UserAuth.AppUser.Current.PrivilegeNames ) );
							if ( HomeCaller.LastConnectionError.Status != Audit.ConnectionError.Result.Succeeded )
								Notify( e.listener, "FLG", HomeCaller.LastConnectionError.Data( "Failed" ) );
							return;
						case 'C':
							switch ( e.message[1] )
							{
								case '+':
									Notify( e.listener, "FLG", HomeCaller.LastConnectionError.Data( "Checked" ) );
									break;
								case '-':
									if ( HomeCaller.LastConnectionError.Status != Audit.ConnectionError.Result.Succeeded )
										Notify( e.listener, "FLG", HomeCaller.LastConnectionError.Data( "Failed" ) );
									break;
								case '!':
									Notify( e.listener, "CCR", new Audit.ConnectionChecker().Data() );
									break;
							}
							return;
						case 'S':
							// Like 'U' below, the name starts after a fixed number of leading
							// characters, so those characters are skipped without being read.
							StatTask( e.message.Substring( 2 ), e.listener );
							return;
						case 'N':
							// Called without a reset, so only added, changed or deleted files
							// cause ADD or REM notices.
							LoadTasks( Task.WorkingFolder, false );
							return;
						case 'U':
							SaveUserInfo( e.message.Substring(3), e.listener );
							return;
						case 'V':
							// Only the first decoded field is stored, and the server list is then
							// reloaded from it.
							UserAuth.AppUser.Current.SerializedServers = CALVOLIX.NamedPipe.Pipe.Decode( e.message.Substring( 1 ) )[0];
							RetsServerInfo.List.Load();
							return;
					}
					break;
			}
		}

		/// <summary>
		/// Sends the code to the home site and answers the listener with SET: OK, or the text of
		/// the last connection error.
		/// </summary>
		private void SaveUserInfo( string code, string listener )
		{
			UserAuth.UserInfo ci = UserAuth.AppUser.Current.UserInfo;
			ci.Code = code;
			if ( Audit.HomeCaller.Himself.SendUserInfo( ci ) )
			{
				Notify( listener, "SET", "OK" );
			}
			else
			{
				Notify( listener, "SET", Audit.HomeCaller.Himself.LastConnectionError.Text );
			}
		}

		/// <summary>
		/// Closes the notifications.
		/// </summary>
		public void CloseNotifications()
		{
			try
			{
				notifier.Close();
			}
			catch ( Exception e )
			{
				try
				{
					EventLog.WriteEntry ( "Rets Connector Scheduler",
						string.Format( "Failed to close notifier:\r\n{0}", e )
						, EventLogEntryType.Error );
				}
				catch ( Exception )
				{
				}
			}
		}

		/// <summary>
		/// Builds the message from the code followed by each argument's ToString: ("FIN", "Daily",
		/// TaskStatus.Failed) is encoded as the fields FIN, Daily and Failed.
		/// </summary>
		private static string NotificationString( string code, params object[] args )
		{
			List<string> s = new List<string> { code };
			s.AddRange( from arg in args select arg.ToString() );
			return CALVOLIX.NamedPipe.Pipe.Encode( s.ToArray() );
		}

		/// <summary>
		/// Writes to every connected listener, while Notify below writes to one.
		/// </summary>
		public void NotifyAll ( string code, params object[] args )
		{
			notifier.Write( NotificationString(code, args) );
		}

		public void Notify( string listener, string code, params object[] args )
		{
			notifier.Write( listener, NotificationString( code, args ) );
		}

		/// <summary>
		/// Loads the tasks.
		/// </summary>
		/// <param name="taskFolder">The folder containing the tasks.</param>
		/// <param name="triggerReset">if set to <c>true</c> to clear the list of scheduled tasks</param>
		public void LoadTasks( string taskFolder, bool triggerReset )
		{
			// First, create a list of Tasks from the task folder
			notifier.Debug( "Loading tasks from {0}", taskFolder );
			lock ( scheduledTasks )
			{
				if (triggerReset)
				{
					notifier.Debug( "Resetting the scheduled tasks list" );
					scheduledTasks.Clear();
				}
			}
			// Only files ending in .fir are treated as tasks.
			string[] files = Directory.GetFiles( taskFolder, "*.fir" );
			List<ScheduledTask> reschedule = new List<ScheduledTask>();
			List<string> reload = new List<string>();
			// A task whose file is gone from the folder is marked for removal.
			foreach ( var task in scheduledTasks )
			{
					if ( !Array.Exists(files, delegate(string file) { return file == task.FileName; }) )
					{
						reschedule.Add( task );
					}
			}
			foreach ( string file in files )
			{
				bool found = false;
				foreach ( ScheduledTask task in scheduledTasks )
					if ( task.FileName == file )
					{
						found = true;
						// A changed write time makes the old entry leave the list and the file be
						// loaded again; a file with no entry is loaded as a new task.
						if ( File.GetLastWriteTime( file ) != task.LastWriteTime )
						{
							reschedule.Add( task );
							reload.Add( file );
						}
						break;
					}
				if ( !found )
				{
					reload.Add( file );
				}
			}
			lock ( scheduledTasks )
			{
				// Each removal is announced as REM, so a changed task sends REM and then ADD or
				// REM again once it has been reloaded.
				foreach ( ScheduledTask each in reschedule )
				{
					scheduledTasks.Remove( each );
					NotifyAll( "REM", each.Name );
				}
				reschedule.Clear();
				// Then, use it to create a list of ScheduledTasks, comparing the new list with any old list
				foreach ( string file in reload )
				{
					try
					{
						// If a file fails to load, the error is logged and the file is skipped, so
						// a changed task whose file no longer loads leaves the list.
						var task = new ScheduledTask( file );
						scheduledTasks.Add( task );
						if ( task.Enabled )
						{
							NotifyAll( "ADD", task.Name, task.NextRunTime, task.Status );
						}
						else
						{
							// A disabled task stays in the list but is announced as REM.
							NotifyAll( "REM", task.Name );
						}
					}
					catch ( Exception e )
					{
						try
						{
							EventLog.WriteEntry ( "Rets Connector Scheduler",
							                      "Unable to load task " + Path.GetFileNameWithoutExtension( file ) + ": " + e.Message, EventLogEntryType.Error );
						}
						catch ( Exception )
						{
						}
					}
				}
				reload.Clear();
				EnabledTasksCount = 0;
				foreach ( ScheduledTask task in scheduledTasks )
					if ( task.Enabled )
						++EnabledTasksCount;
				NotifyAll( "TIM", DateTime.Now, EnabledTasksCount );
				// NumberOfTasks counts every loaded task, and NumberOfScheduledTasks counts only
				// the enabled ones.
				HomeCaller.NumberOfTasks = scheduledTasks.Count;
				HomeCaller.NumberOfScheduledTasks = EnabledTasksCount;
			}
		}

		/// <summary>
		/// Checks to see if any tasks in the task queue are due to begin.
		/// If so, they get started
		/// </summary>
		public void RunMatchingTasks()
		{
			lock ( scheduledTasks )
			{
				try
				{
					// Seconds are dropped so that the comparisons below work in whole minutes.
					DateTime now = DateTime.Now;
					now = new DateTime (
						now.Year, now.Month, now.Day,
						now.Hour, now.Minute, 0,
						DateTimeKind.Local );
					foreach ( ScheduledTask task in scheduledTasks )
					{
						if ( task.Enabled )
						{
							notifier.Debug( "Task {0} scheduling data: now={1}, next={2}, last={3}, slate={4}",
								task.Name,
								DateTime.Now,
								task.NextRunTime,
								task.LastRunTime,
								task.Slate );
						}
						if ( task.Running || task.NextRunTime > now )
							continue;
						// With NextRunTime 10:00 and Slate 5, at 10:06 the window has passed and
						// the task is only rescheduled; at 10:03 it runs if it last ran at 9:58 or
						// earlier, or if it is resuming.
						if ( task.NextRunTime.AddMinutes( task.Slate ) < now ) // we've missed it by that much
						{
							task.Reschedule();
						}
						else if ( task.LastRunTime.AddMinutes( task.Slate ) <= now  || task.Resuming )
						{
							// A null listener marks the run as scheduled, which picks the
							// event-log wording in RunTask.
							RunTask( task, null, task.Resuming ? 'R' : ' ' );
						}
					}
				}
				catch ( Exception e )
				{
					try
					{
						EventLog.WriteEntry( "Rets Connector Scheduler", "Unable to run task due to error:\r\n " + e.Message, EventLogEntryType.Error );
					}
					catch ( Exception )
					{
					}
				}
			}
		}

		private void RunTask(string name, string listener, char mode )
		{
			try
			{
				ScheduledTask task = null;
				// Names are matched without regard to case, and an exact-case match ends the
				// search; without one, the last name that differs only in case is used.
				foreach ( ScheduledTask t in scheduledTasks )
				{
					if ( ! t.Name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) )
						continue;
					task = t;
					if ( t.Name == name )
						break;
				}
				// An unknown name is treated as a file path, and such a task is run without being
				// added to scheduledTasks.
				if ( task == null && IsInTaskFolder( name ) && File.Exists( name ) )
				{
					task = new ScheduledTask( name );
				}
				if ( task == null )
				{
					Notify( listener, "FAL", name, "Task does not exist" );
				}
				else
				{
					RunTask( task, listener, mode );
				}
			}
			catch ( Exception e )
			{
				// Any failure while looking up or starting the task is reported to the requester
				// as FAL.
				Notify( listener, "FAL", name, e.Message );
			}
		}

		private static bool IsInTaskFolder( string path )
		{
			// The working folder, or the current folder when none is set, is given exactly one
			// trailing separator so that a folder named C:\Tasks does not match a path in
			// C:\TasksOld.
			string folder = Path.GetFullPath( string.IsNullOrEmpty( Task.WorkingFolder ) ? "." : Task.WorkingFolder )
				.TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath( path );
			return full.StartsWith( folder, StringComparison.OrdinalIgnoreCase );
		}

		/// <summary>
		/// Runs the task.
		/// </summary>
		/// <param name="task">The task to run</param>
		private void RunTask( ScheduledTask task, string listener, char mode )
		{
			// Refuses with TRD when the home site has not been reached or the user is not
			// registered.
			if ( !HomeCaller.IsAlive )
			{
				CYLATRA.Utils.Diagnostics.Trace( GetType(), "Refused to run task {0}: no connection to the Site since {1}", task.Name, HomeCaller.LastCall );
				Notify( listener, "TRD", task.Name );
				return;
			}
			if ( !UserAuth.AppUser.Current.IsConfigured )
			{
				CYLATRA.Utils.Diagnostics.Trace( GetType(), "Refused to run task {0}: RetsConnector is not yet registered", task.Name );
				Notify( listener, "TRD", task.Name );
				return;
			}
			HomeCaller.CheckMachineStatus();
			var handler = new TaskHandler( task, listener, mode );
			handler.ProgressReport += RetsHandler_ProgressReport;
			// The thread is created before the check below but started only after the name has
			// been claimed, so a duplicate is dropped without ever starting.
			var taskThread = new Thread( handler.RunTask );
			// Checked and taken in one step: the timer's and the pipe's threads both start tasks.
			lock ( runningTasks )
			{
				if ( runningTasks.ContainsKey( task.Name ) )
				{
					Notify( listener, "FAL", task.Name, "Task is already running" );
					return;
				}
				runningTasks[task.Name] = taskThread;
			}
			task.Status = TaskStatus.Working;
			task.Running = true;

			// RUN is broadcast before the thread starts, so it arrives before any PGS or FIN that
			// the thread sends.
			NotifyAll( "RUN", task.Name );
			taskThread.Start();
			// Writing an event-log entry for each run is turned on or off in the settings.
			if ( Connector.Scheduler.Properties.Settings.Default.WinLog_Run )
			{
				try
				{
					if ( listener == null )
					{
						EventLog.WriteEntry ( "Rets Connector Scheduler",
							          " The task " + task.FileName + " has been run for the scheduled time: " + task.NextRunTime.ToString("g") + ".",
							          EventLogEntryType.Information );
					}
					else
					{
						EventLog.WriteEntry ( "Rets Connector Scheduler",
							          " The task " + task.FileName + " has been run on request.",
							          EventLogEntryType.Information );
					}
				}
				catch ( Exception )
				{
				}
			}
		}

		/// <summary>
		/// A listed task is reported with its stored status; a task run only by path is reported as
		/// running while it is in runningTasks.
		/// </summary>
		private void StatTask ( String name, string listener )
		{
			foreach ( var task in scheduledTasks )
			{
				// Unlike RunTask, this lookup compares names with exact case.
				if ( task.Name != name )
					continue;
				Notify( listener, "STA", task.Name, task.Status.ToString() );
				return;
			}
			bool running;
			lock ( runningTasks )
				running = runningTasks.ContainsKey( name );
			if ( running )
			{
				Notify( listener, "STA", name, " Running" );
			}
			else
			{
				Notify( listener, "FAL", name, "Task does not exist" );
			}
		}

		private void KillTask( String name, string listener )
		{
			Thread t;
			bool running;
			// The thread is looked up under the lock, but it is aborted outside it; its entry is
			// removed only when its handler reports an end status.
			lock ( runningTasks )
				running = runningTasks.TryGetValue( name, out t );
			if ( running )
			{
				try
				{
					t.Abort();
					Notify( listener, "MSG", "Task '" + name + "' is being aborted" );
				}
				catch ( Exception e )
				{
					Notify( listener, "ERR", "Failed to abort task '" + name + "': " + e.Message );
				}
			}
			else
			{
				Notify( listener, "ERR", "Task '" + name + "' is not running" );
			}
		}

		/// <summary>
		/// Aborts every running task thread and returns how many aborts threw; each failure is
		/// written to the event log.
		/// </summary>
		public int KillAllTasks()
		{
			int failed = 0;
			// Copied, since an aborted task removes itself from the list.
			KeyValuePair<string, Thread>[] tasks;
			lock ( runningTasks )
				tasks = runningTasks.ToArray();
			foreach ( var task in tasks )
			{
				try
				{
					task.Value.Abort();
				}
				catch( Exception e )
				{
					++failed;
					EventLog.WriteEntry( "Rets Connector Scheduler", "Failed to kill task " + task.Key + ".\r\n" + ExceptionHandler.ExceptionInfo(e), EventLogEntryType.Error );
				}
			}
			return failed;
		}

		/// <summary>
		/// Runs on the task's thread. Working becomes a PGS broadcast, and any other status is
		/// treated as the end of the run: the entry is removed, FIN is broadcast, the log goes to
		/// the requesting listener and the status is stored on the matching ScheduledTask.
		/// </summary>
		private void RetsHandler_ProgressReport( object sender, ProgressReportEventArgs e )
		{
			try
			{
				CYLATRA.Utils.Diagnostics.Trace( "Task Progress Report", "{0}: {1} {2}", e.Task, e.Status, e.Message );
				if ( e.Status == TaskStatus.Working )
				{
					NotifyAll( "PGS", e.Task, e.Message );
				}
				else
				{
					lock ( runningTasks )
						runningTasks.Remove( e.Task );
					NotifyAll( "FIN", e.Task, e.Status );
					var handler = sender as TaskHandler;
					if ( handler == null )
					{
						CYLATRA.Utils.Diagnostics.Trace( sender, "is not a TaskHandler" );
					}
					else if ( handler.Listener == null )
					{
						CYLATRA.Utils.Diagnostics.Trace( sender, "has no listener" );
					}
					else if ( handler.Log == null )
					{
						CYLATRA.Utils.Diagnostics.Trace( sender, "has no log" );
					}
					else
					{
						string log = handler.Log;
						CYLATRA.Utils.Diagnostics.Trace( "Scheduler", "Sending log ({0}B) to {1}", log.Length, handler.Listener );
						Notify( handler.Listener, "LOG", e.Task, log, e.Status );
					}
					lock ( scheduledTasks )
						foreach ( ScheduledTask t in scheduledTasks )
						{
							if ( t.Name != e.Task )
								continue;
							t.Status = e.Status;
							break;
						}
				}
			}
			catch ( Exception x )
			{
				// Exceptions are only traced so that they cannot escape into the task's thread.
				CYLATRA.Utils.Diagnostics.Trace( sender, "retsHandler_ProgressReport failed: {0}", x );
			}
		}
	}
}
