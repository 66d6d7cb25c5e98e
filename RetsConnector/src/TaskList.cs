/*
 * Lists the task files ("*.fir") in a working folder as rows of a details list, one row per file,
 * each built by loading the task and formatting its schedule, server host, user, last run, status,
 * resumability and log name. Rows are kept current in three ways: the Load handler fills the list,
 * a FileSystemWatcher on last-write changes rescans single files on the UI thread, and a
 * one-second timer compares every row's recorded write time against the folder and adds files that
 * have no row yet. Selection changes pass through a cancellable TaskSelectionChanging event; after
 * a cancel, the DontTryToSave flag and an Application.Idle handler put the accepted row back. A
 * column-click sorter orders rows by typed per-column rules rather than by display text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector {
	public class TaskList : System.Windows.Forms.UserControl {
		private System.Windows.Forms.ListView lstTasks;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Timer timerChanges;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader colLastRun;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ImageList imgLstSorting;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Folder scanned for task files; stays null until WorkingFolder is given a non-empty
		/// value, and Load and RescanTasks do nothing while it is null.
		/// </summary>
		private string workingFolder;
		/// <summary>
		/// Created on the first WorkingFolder assignment and reused afterwards, so its handlers are
		/// attached only once.
		/// </summary>
		private FileSystemWatcher watcher;
		/// <summary>
		/// Row whose selection was last accepted; it can differ from the ListView selection until
		/// Application_Idle reselects it.
		/// </summary>
		private TaskListViewItem currentTask;
		/// <summary>
		/// While true, selection changes skip TaskSelectionChanging. It is set after a cancelled
		/// change and by DeleteCurrentTask, and it is cleared on the next accepted change or idle
		/// pass.
		/// </summary>
		private bool DontTryToSave;

		public string WorkingFolder {
			get { return workingFolder; }
			// An empty or null value is ignored, so the previous folder and watcher stay in
			// effect.
			set {
				if (string.IsNullOrEmpty(value))
					return;
				workingFolder = value;
				if (this.watcher == null) {
					this.watcher = new System.IO.FileSystemWatcher(workingFolder, "*.fir");
					this.watcher.Changed += new FileSystemEventHandler(watcher_Changed);
					this.watcher.Created += new FileSystemEventHandler(watcher_Created);
					this.watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
					this.watcher.Error += new System.IO.ErrorEventHandler(watcher_Error);
				}
				// Path is reassigned on every set, so changing folders moves the existing watcher
				// instead of creating a second one.
				this.watcher.Path = workingFolder;
				this.watcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
				this.watcher.IncludeSubdirectories = false;
				this.watcher.EnableRaisingEvents = true;
			}
		}

		public string SelectedTask {
			// Reports the accepted selection (currentTask), not necessarily the row the ListView
			// currently highlights.
			get { return currentTask == null ? null : currentTask.Text; }
			set {
				// Rows are matched by task name (item Text), and the first match wins. Selecting
				// it raises SelectedIndexChanged, which decides whether currentTask changes. A
				// null or unmatched name clears the ListView selection, but the handler ignores an
				// empty selection, so currentTask is not reset.
				if (this.SelectedTask == value)
					return;
				if (value != null) {
					foreach (ListViewItem item in this.lstTasks.Items) {
						if (item.Text == value) {
							item.Selected = true;
							item.EnsureVisible();
							return;
						}
					}
				}
				this.lstTasks.SelectedItems.Clear();
			}
		}

		/// <summary>
		/// Value returned by Mode; it starts as the designer's view, copied in the constructor.
		/// </summary>
		private View lstTasksView = View.Details;

		public View Mode {
			get { return lstTasksView; }

			// Details mode moves parked columns back in the order they were removed, so the
			// original column order returns, and autosizes them (width -2). Other views park every
			// column except the first in extraHeaders.
			set {
				lstTasksView = value;
				if (value == View.Details) {
					while (extraHeaders.Count > 0) {
						ColumnHeader extra = extraHeaders[0];
						extraHeaders.Remove(extra);
						this.lstTasks.Columns.Add(extra);
					}

					foreach (ColumnHeader clmn in this.lstTasks.Columns)
						clmn.Width = -2;
					this.splitContainer1.SplitterDistance = 25;
				} else
					while (this.lstTasks.Columns.Count > 1) {
						ColumnHeader extra = this.lstTasks.Columns[1];
						this.lstTasks.Columns.Remove(extra);
						extraHeaders.Add(extra);
					}
			}
		}

		/// <summary>
		/// Holds the columns removed for non-Details modes. The collection belongs to a separate
		/// ListView, so a parked header's ListView is no longer lstTasks, which ShowTaskStatus
		/// relies on.
		/// </summary>
		readonly System.Windows.Forms.ListView.ColumnHeaderCollection extraHeaders;

		public TaskList() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The sorter is installed after InitializeComponent so it replaces the default text
			// ordering before any rows exist.
			this.lstTasks.ListViewItemSorter = new TaskListViewItem.TaskListViewSorter();
			this.lstTasks.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstTasks.Sort();
			extraHeaders = new ListView().Columns;
			lstTasksView = lstTasks.View;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskList));
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Label label1;
			this.lstTasks = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader(0);
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.colLastRun = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.imgLstSorting = new System.Windows.Forms.ImageList(this.components);
			this.timerChanges = new System.Windows.Forms.Timer(this.components);
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			label1 = new System.Windows.Forms.Label();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			label1.Location = new System.Drawing.Point(5, 28);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(46, 13);
			label1.TabIndex = 0;
			label1.Text = "Task list";
			// 
			// lstTasks
			// 
			this.lstTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.colLastRun,
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader8});
			this.lstTasks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstTasks.FullRowSelect = true;
			this.lstTasks.HideSelection = false;
			this.lstTasks.Location = new System.Drawing.Point(0, 0);
			this.lstTasks.MultiSelect = false;
			this.lstTasks.Name = "lstTasks";
			this.lstTasks.Size = new System.Drawing.Size(537, 360);
			this.lstTasks.SmallImageList = this.imgLstSorting;
			this.lstTasks.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstTasks.TabIndex = 20;
			this.lstTasks.UseCompatibleStateImageBehavior = false;
			this.lstTasks.View = System.Windows.Forms.View.Details;
			this.lstTasks.SelectedIndexChanged += new System.EventHandler(this.lstTasks_SelectedIndexChanged);
			this.lstTasks.DoubleClick += new System.EventHandler(this.lstTasks_DoubleClick);
			this.lstTasks.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstTasks_ColumnClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Task Name";
			this.columnHeader1.Width = 67;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Scheduled";
			this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader2.Width = 63;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Server URL";
			this.columnHeader3.Width = 68;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "User Name";
			this.columnHeader4.Width = 65;
			// 
			// colLastRun
			// 
			this.colLastRun.Text = "Last Run";
			this.colLastRun.Width = 55;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Last Status";
			this.columnHeader6.Width = 65;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Resumable";
			this.columnHeader7.Width = 66;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Log File";
			this.columnHeader8.Width = 145;
			// 
			// imgLstSorting
			// 
			this.imgLstSorting.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstSorting.ImageStream")));
			this.imgLstSorting.TransparentColor = System.Drawing.Color.Transparent;
			this.imgLstSorting.Images.SetKeyName(0, "Up.bmp");
			this.imgLstSorting.Images.SetKeyName(1, "Down.bmp");
			// 
			// timerChanges
			// 
			this.timerChanges.Enabled = true;
			this.timerChanges.Interval = 1000;
			this.timerChanges.Tick += new System.EventHandler(this.timerChanges_Tick);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(label1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.lstTasks);
			this.splitContainer1.Size = new System.Drawing.Size(537, 386);
			this.splitContainer1.SplitterDistance = 25;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 21;
			// 
			// TaskList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "TaskList";
			this.Size = new System.Drawing.Size(537, 386);
			this.Load += new System.EventHandler(this.TaskList_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// A list row tied to one task file. It caches the file's write time and the schedule and
		/// run values so the sorter can compare typed values instead of display strings.
		/// </summary>
		class TaskListViewItem : ListViewItem {
			/// <summary>
			/// Full path of the task file; FindTask and the rescans use it to identify the row.
			/// </summary>
			string fileName;
			/// <summary>
			/// Write time recorded at the last load; rescans compare against it to skip unchanged
			/// files.
			/// </summary>
			DateTime fileTime;
			private bool scheduled;
			private Frequency frequency;
			private DateTime schedTime;
			private DateTime lastRun;
			private TaskStatus lastStatus;

			public TaskListViewItem(string filename) {
				SetFromFile(filename);
			}

			/// <summary>
			/// Rebuilds the whole row from the file. Any exception from loading or from parsing the
			/// login URL propagates to the caller's catch blocks.
			/// </summary>
			public void SetFromFile(string filename) {
				fileName = filename;
				fileTime = File.GetLastWriteTime(filename);
				Task task = Task.LoadFrom(filename);
				this.Name = task.Name;
				// Clearing drops the old columns. The Text assignment that follows supplies column
				// 0, so the Adds below fill the remaining seven columns in header order.
				this.SubItems.Clear();
				Text = task.Name;
				// Only the first schedule entry is shown and used for sorting. A disabled task or
				// an empty schedule counts as unscheduled and gets a blank column.
				if (task.Enabled && task.Schedule.Count > 0) {
					ScheduleTime sched = task.Schedule[0];
					scheduled = true;
					frequency = sched.Frequency;
					schedTime = sched.Time;
					switch (sched.Frequency) {
						case Frequency.Every5Minute:
							SubItems.Add("every 5 minutes");
							break;
						case Frequency.Every10Minute:
							SubItems.Add("every 10 minutes");
							break;
						case Frequency.Every15Minute:
							SubItems.Add("every 15 minutes");
							break;
						case Frequency.Every20Minute:
							SubItems.Add("every 20 minutes");
							break;
						case Frequency.Every30Minute:
							SubItems.Add("every half hour");
							break;
						case Frequency.Hourly:
							// The ordinal suffix comes from the minute; for example, minute 22
							// gives "Hourly at the 22nd minute". Minutes 11 to 13 reach the
							// default case and get "th", and d2 pads minute 5 to "05th".
							switch (sched.Time.Minute) {
								case 0:
									SubItems.Add(string.Format("{0}, on the hour", sched.Frequency));
									break;
								case 1:
								case 21:
								case 31:
								case 41:
								case 51:
									SubItems.Add(string.Format("{0} at the {1:d2}st minute", sched.Frequency, sched.Time.Minute));
									break;
								case 2:
								case 22:
								case 32:
								case 42:
								case 52:
									SubItems.Add(string.Format("{0} at the {1:d2}nd minute", sched.Frequency, sched.Time.Minute));
									break;
								case 3:
								case 23:
								case 33:
								case 43:
								case 53:
									SubItems.Add(string.Format("{0} at the {1:d2}rd minute", sched.Frequency, sched.Time.Minute));
									break;
								default:
									SubItems.Add(string.Format("{0} at the {1:d2}th minute", sched.Frequency, sched.Time.Minute));
									break;
							}
							break;
						case Frequency.Daily:
							// Short time strings follow the current culture.
							SubItems.Add(string.Format("{0} at {1}", sched.Frequency, sched.Time.ToShortTimeString()));
							break;
						case Frequency.Every3Hour:
							SubItems.Add(string.Format("every 3 hours", sched.Frequency, sched.Time.ToShortTimeString()));
							break;
						case Frequency.Every6Hour:
							SubItems.Add(string.Format("every 6 hours", sched.Frequency, sched.Time.ToShortTimeString()));
							break;
						case Frequency.TwiceDaily:
							// The 12-hour "hh:mm" format shows 14:30 as "02:30 am/pm".
							SubItems.Add(string.Format("twice a day at {1} am/pm", sched.Frequency, sched.Time.ToString("hh:mm")));
							break;
						case Frequency.Weekly:
							SubItems.Add(string.Format("{0} on {1} at {2}", sched.Frequency, sched.Time.DayOfWeek,
								sched.Time.ToShortTimeString()));
							break;
						case Frequency.Monthly:
							// Days 1, 21 and 31 get "st", 2 and 22 get "nd", 3 and 23 get "rd",
							// and any other day gets "th", so day 12 shows "12th".
							switch (sched.Time.Day) {
								case 1:
								case 21:
								case 31:
									SubItems.Add(string.Format("{0} on the {1}st day at {2}", sched.Frequency, sched.Time.Day,
										sched.Time.ToShortTimeString()));
									break;
								case 2:
								case 22:
									SubItems.Add(string.Format("{0} on the {1}nd day at {2}", sched.Frequency, sched.Time.Day,
										sched.Time.ToShortTimeString()));
									break;
								case 3:
								case 23:
									SubItems.Add(string.Format("{0} on the {1}rd day at {2}", sched.Frequency, sched.Time.Day,
										sched.Time.ToShortTimeString()));
									break;
								default:
									SubItems.Add(string.Format("{0} on the {1}th day at {2}", sched.Frequency, sched.Time.Day,
										sched.Time.ToShortTimeString()));
									break;
							}
							break;
						// Any other frequency, such as Yearly, leaves the column blank while the
						// row still counts as scheduled.
						default:
							SubItems.Add("");
							break;
					}
				} else {
					scheduled = false;
					SubItems.Add("");
				}
				// Only the host of the login URL is shown; a relative or malformed URL makes the
				// Uri constructor throw.
				SubItems.Add(new Uri(task.LoginUrl).Host);
				SubItems.Add(task.UserName);
				// DateTime.MinValue means the task has never run. Such rows get
				// TaskStatus.Scheduled as their status sort key and show the configured log file
				// name instead of the last log.
				if (task.LastRun > DateTime.MinValue) {
					lastRun = task.LastRun;
					lastStatus = task.LastStatus;
					// The invariant culture keeps this text independent of the user's locale; the
					// Last Run sort uses lastRun, not this text.
					SubItems.Add(task.LastRun.ToString(System.Globalization.CultureInfo.InvariantCulture));
					SubItems.Add(task.LastStatus.ToString());
					// The Resumable column is blank after a successful run; otherwise it shows
					// "yes" or "no" from IsReadyForResume(false).
					SubItems.Add(task.Success(task.LastStatus) ? "" :
						task.IsReadyForResume(false) ? "yes" : "no");
					SubItems.Add(task.LastLogName);
				} else {
					lastRun = DateTime.MinValue;
					lastStatus = TaskStatus.Scheduled;
					SubItems.Add("never");
					SubItems.Add("");
					SubItems.Add("");
					SubItems.Add(task.LogFileName);
				}
			}

			public string FilePath {
				get { return fileName; }
			}

			public DateTime FileTime {
				get { return fileTime; }
			}

			/// <summary>
			/// sortOrder from the base class acts as a sign factor, so every comparison flips when
			/// the direction changes.
			/// </summary>
			public class TaskListViewSorter : ListViewSorter {
				public override int Compare(object x, object y) {
					TaskListViewItem items = x as TaskListViewItem;
					TaskListViewItem itemy = y as TaskListViewItem;
					switch (SortedColumn) {
						// Name, server, user, resumable and log columns compare their display text
						// with the culture-aware string.Compare.
						case 0:
						case 2:
						case 3:
						case 6:
						case 7:
							return sortOrder * string.Compare(items.SubItems[SortedColumn].Text,
								itemy.SubItems[SortedColumn].Text);
						case 1:
							// Scheduled rows come before unscheduled ones in both directions, and
							// unscheduled rows tie with each other.
							if (items.scheduled != itemy.scheduled)
								return items.scheduled ? -1 : 1;
							if (!items.scheduled)
								return 0;
							if (items.frequency != itemy.frequency) {
								// Frequencies are ranked by their first appearance in this list,
								// from the shortest interval to the longest. For Daily against
								// TwiceDaily, TwiceDaily is reached first, so it sorts first in
								// ascending order.
								foreach (Frequency freq in new[] { Frequency.Every5Minute, Frequency.Every10Minute, Frequency.Every15Minute,
										Frequency.Every20Minute, Frequency.Every30Minute, Frequency.Hourly, Frequency.Every3Hour,
										Frequency.Every6Hour, Frequency.TwiceDaily, Frequency.Daily, Frequency.Weekly,
										Frequency.Monthly, Frequency.Yearly })
									if (freq == items.frequency)
										return -sortOrder;
									else if (freq == itemy.frequency)
										return sortOrder;
								// This is reached only when neither frequency is in the list; the
								// enum's numeric order then decides.
								return items.frequency < itemy.frequency ? -sortOrder : sortOrder;
							}
							// For equal frequencies, each schedule time is mapped into January
							// 2000, keeping only the fields that matter for that frequency. Two
							// Hourly tasks at 10:15 and 09:40 compare minute 15 against 40, so the
							// 10:15 task sorts first. Frequencies not handled below keep the same
							// date and tie.
							DateTime dtx = new DateTime(2000, 1, 1, 0, 0, 0), dty = new DateTime(2000, 1, 1, 0, 0, 0);
							switch (items.frequency) {
								case Frequency.Hourly:
								case Frequency.Every5Minute:
								case Frequency.Every10Minute:
								case Frequency.Every15Minute:
								case Frequency.Every20Minute:
								case Frequency.Every30Minute:
									dtx = new DateTime(2000, 1, 1, 0, items.schedTime.Minute, 0);
									dty = new DateTime(2000, 1, 1, 0, itemy.schedTime.Minute, 0);
									break;
								case Frequency.Daily:
								case Frequency.Every3Hour:
								case Frequency.Every6Hour:
								case Frequency.TwiceDaily:
									dtx = new DateTime(2000, 1, 1, items.schedTime.Hour, items.schedTime.Minute, 0);
									dty = new DateTime(2000, 1, 1, itemy.schedTime.Hour, itemy.schedTime.Minute, 0);
									break;
								case Frequency.Weekly:
									// Weekly tasks compare the day of the week first (Sunday is
									// lowest), then the time of day.
									if (items.schedTime.DayOfWeek < itemy.schedTime.DayOfWeek)
										return -sortOrder;
									else if (items.schedTime.DayOfWeek > itemy.schedTime.DayOfWeek)
										return sortOrder;
									dtx = new DateTime(2000, 1, 1, items.schedTime.Hour, items.schedTime.Minute, 0);
									dty = new DateTime(2000, 1, 1, itemy.schedTime.Hour, itemy.schedTime.Minute, 0);
									break;
								case Frequency.Monthly:
									// January has 31 days, so any day of the month fits.
									dtx = new DateTime(2000, 1, items.schedTime.Day, items.schedTime.Hour, items.schedTime.Minute, 0);
									dty = new DateTime(2000, 1, itemy.schedTime.Day, itemy.schedTime.Hour, itemy.schedTime.Minute, 0);
									break;
								case Frequency.Yearly:
									// Year 2000 is a leap year, so a February 29 schedule still
									// converts.
									dtx = new DateTime(2000, items.schedTime.Month, items.schedTime.Day, items.schedTime.Hour, items.schedTime.Minute, 0);
									dty = new DateTime(2000, itemy.schedTime.Month, itemy.schedTime.Day, itemy.schedTime.Hour, itemy.schedTime.Minute, 0);
									break;
							}
							if (dtx < dty)
								return -sortOrder;
							if (dtx > dty)
								return sortOrder;
							return 0;
						case 4:
							// Never-run rows hold DateTime.MinValue and come first in ascending
							// order.
							return DateTime.Compare(items.lastRun, itemy.lastRun) * sortOrder;
						case 5:
							// Statuses compare in TaskStatus enum order.
							if (items.lastStatus < itemy.lastStatus)
								return -sortOrder;
							if (items.lastStatus > itemy.lastStatus)
								return sortOrder;
							return 0;
					}
					// Any other column index falls back to comparing display text.
					return sortOrder * string.Compare(items.SubItems[SortedColumn].Text,
						itemy.SubItems[SortedColumn].Text);
				}
			}
		}
		/// <summary>
		/// Used to marshal watcher_Changed onto the UI thread.
		/// </summary>
		delegate void TaskFileChangedCallback(object sender, FileSystemEventArgs e);
		/// <summary>
		/// Raised after a row is reloaded from a changed file or added for a new file; it is not
		/// raised when a row is removed.
		/// </summary>
		public event TaskFileChangedDelegate TaskFileChanged;

		/// <summary>
		/// Watcher events arrive on worker threads, so the method calls itself again on the UI
		/// thread through Invoke and returns. Rescans started by the watcher never report status.
		/// </summary>
		private void watcher_Changed(object sender, System.IO.FileSystemEventArgs e) {
			if (lstTasks.InvokeRequired) {
				TaskFileChangedCallback tc = new TaskFileChangedCallback(watcher_Changed);
				this.Invoke(tc, new object[] { sender, e });
				return;
			}
			RescanTask(e.FullPath, false);
		}

		/// <summary>
		/// The accepted selection is checked first as a fast path. Paths must match exactly as
		/// stored, because this is plain string equality.
		/// </summary>
		private TaskListViewItem FindTask(string path) {
			if (currentTask != null && currentTask.FilePath == path)
				return currentTask;
			foreach (TaskListViewItem item in this.lstTasks.Items) {
				if (item.FilePath == path)
					return item;
			}
			return null;
		}

		public void RescanTask(Task task, bool report) {
			RescanTask(task.Path, report);
		}

		/// <summary>
		/// An unchanged write time returns without re-sorting or raising events. An IOException,
		/// such as a file still being written, is only reported; other failures offer deletion, and
		/// only when reporting. A missing file removes its row.
		/// </summary>
		private void RescanTask(TaskListViewItem task, bool report) {
			if (File.Exists(task.FilePath)) {
				try {
					if (task.FileTime == File.GetLastWriteTime(task.FilePath))
						return; // already up to date
					task.SetFromFile(task.FilePath);
					lstTasks.Sort();
					if (report)
						ReportToForm("Change in {0} processed", task.Text);
					if (TaskFileChanged != null)
						TaskFileChanged(this, new TaskEventArgs(task.FilePath));
				} catch (IOException ex) {
					if (report)
						ReportToForm("Change detected in {0}. Processing failed: {1}", task.Text, ex.Message);
				} catch (Exception ex) {
					if (report)
						HandleUnreadableTask(task.FilePath, ex);
				}
			} else {
				lstTasks.Items.Remove(task);
				if (report)
					ReportToForm("File {0} removed", task.Text);
			}
		}

		/// <summary>
		/// A path with no row becomes a new row. If the file cannot be read, the constructor throws
		/// before Add, so no row is created. Columns are autosized and the list is re-sorted after
		/// every call.
		/// </summary>
		public void RescanTask(string path, bool report) {
			try {
				TaskListViewItem task = FindTask(path);
				if (task != null) {
					RescanTask(task, report);
				} else {
					task = new TaskListViewItem(path);
					lstTasks.Items.Add(task);
					if (report)
						ReportToForm("New Task {0} detected", task.Text);
					if (TaskFileChanged != null)
						TaskFileChanged(this, new TaskEventArgs(path));
				}
				foreach (ColumnHeader clmn in lstTasks.Columns)
					clmn.Width = -2;
				lstTasks.Sort();
			} catch (Exception ex) {
				if (report)
					HandleUnreadableTask(path, ex);
			}
		}

		/// <summary>
		/// Runs every second from the timer without reporting, and can also be called directly.
		/// </summary>
		public void RescanTasks(bool report) {
			if (!string.IsNullOrEmpty(workingFolder)) {
				string[] fileNames = (string[])Directory.GetFiles(workingFolder, "*.fir").Clone();
				// Rows are copied first because RescanTask can remove rows from lstTasks during
				// the loop.
				List<TaskListViewItem> tasks = new List<TaskListViewItem>();
				foreach (TaskListViewItem item in lstTasks.Items) {
					tasks.Add(item);
				}
				foreach (TaskListViewItem item in tasks) {
					try {
						// For a file that no longer exists, GetLastWriteTime returns a fixed 1601
						// date instead of throwing, so the times differ and RescanTask removes the
						// row.
						if (item.FileTime != File.GetLastWriteTime(item.FilePath)) {
							RescanTask(item, report);
						}
						// Files that already have a row are matched case-insensitively and set to
						// null, so only files without a row remain for the final loop.
						for (int i = 0; i < fileNames.Length; ++i)
							if (string.Compare(fileNames[i], item.FilePath, true) == 0)
								fileNames[i] = null;
					} catch (Exception) {
						continue; // nothing to report from here
					}
				}
				foreach (string fileName in fileNames)
					if (fileName != null)
						RescanTask(fileName, report);
			}
		}

		private void ReportToForm(string format, params object[] data) {
			ReportToForm(string.Format(format, data));
		}

		/// <summary>
		/// Messages go to the MainForm status line when the control is hosted there, and to a
		/// message box otherwise.
		/// </summary>
		private void ReportToForm(string message) {
			MainForm parent = this.ParentForm as MainForm;
			if (parent == null)
				MessageBox.Show("Parent form for TaskList is not MainForm.\r\n" + message);
			else
				parent.ShowWarningStatus(message);
		}

		public event TaskSelectionChangingDelegate TaskSelectionChanging;
		public event TaskSelectionChangedDelegate TaskSelectionChanged;
		/// <summary>
		/// Changing rows raises this event once for the deselection and once for the new selection;
		/// the empty-selection call and a reselection of the accepted row both return without
		/// raising events.
		/// </summary>
		private void lstTasks_SelectedIndexChanged(object sender, System.EventArgs e) {
			TaskListViewItem newTask = null;
			string filePath;
			if (this.lstTasks.SelectedItems.Count > 0) {
				newTask = this.lstTasks.SelectedItems[0] as TaskListViewItem;
				filePath = newTask.FilePath;
				if (newTask == currentTask)
					return; // not really a change
			} else
				return;

			TaskPlusEventArgs te = new TaskPlusEventArgs(filePath);
			// Handlers receive the new row's path and can veto the change by setting Cancel.
			if (!DontTryToSave && this.TaskSelectionChanging != null) {
				this.TaskSelectionChanging(this, te);
			}
			if (te.Cancel) {
				// currentTask stays unchanged, and Application_Idle later selects it again.
				DontTryToSave = true;
				return; // restore prev.selection
			}
			DontTryToSave = false;
			currentTask = newTask;
			if (TaskSelectionChanged != null)
				TaskSelectionChanged(this, new TaskEventArgs(filePath));
		}

		public event TaskDoubleclickedDelegate TaskDoubleclicked;
		/// <summary>
		/// Reports the path of the highlighted row, which can differ from currentTask.
		/// </summary>
		private void lstTasks_DoubleClick(object sender, System.EventArgs e) {
			if (TaskDoubleclicked != null && this.lstTasks.SelectedItems.Count > 0) {
				TaskDoubleclicked(this, new TaskEventArgs(
					(this.lstTasks.SelectedItems[0] as TaskListViewItem).FilePath));
			}
		}

		/// <summary>
		/// Polling covers changes the watcher does not act on, such as created or deleted files,
		/// within about one second.
		/// </summary>
		private void timerChanges_Tick(object sender, System.EventArgs e) {
			RescanTasks(false);
		}

		/// <summary>
		/// Only shows a notice; the timer's next rescan adds the row.
		/// </summary>
		private void watcher_Created(object sender, System.IO.FileSystemEventArgs e) {
			MessageBox.Show(string.Format("Task {0} created ({1})", e.Name, e.ChangeType));
		}

		/// <summary>
		/// Only shows a notice; the timer's next rescan removes the row.
		/// </summary>
		private void watcher_Deleted(object sender, System.IO.FileSystemEventArgs e) {
			MessageBox.Show(string.Format("Task {0} deleted ({1})", e.Name, e.ChangeType));
		}

		private void watcher_Error(object sender, System.IO.ErrorEventArgs e) {
			MessageBox.Show("FileWatcher failed: " + e.GetException().Message);
		}

		/// <summary>
		/// Access-denied failures are ignored silently. For other failures the user is asked
		/// whether to delete the file, with No as the default, and any row for it disappears on a
		/// later rescan.
		/// </summary>
		private void HandleUnreadableTask(string path, Exception ex) {
			if (ex is UnauthorizedAccessException) return;
			if (MessageBox.Show("Unable to check Task " + Path.GetFileNameWithoutExtension(path) + "\r\n " +
				ex.Message + "\r\n\r\nDo you want to delete the task?", "Unable to read a Task", MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
				try {
					File.Delete(path);
				} catch (Exception err) {
					MessageBox.Show(ExceptionHandler.ExceptionInfo(err), "Unable to delete a task",
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
		}

		/// <summary>
		/// With nothing selected, SelectedIndices[0] throws, and the exception is shown in a
		/// message box. The previous row is selected next: deleting row 3 selects row 2, and
		/// deleting row 0 selects the new row 0. DontTryToSave keeps TaskSelectionChanging from
		/// firing for the deleted task.
		/// </summary>
		public void DeleteCurrentTask() {
			try {
				if (currentTask == null)
					return;
				int ix = this.lstTasks.SelectedIndices[0];
				DontTryToSave = true;
				File.Delete(currentTask.FilePath);
				this.lstTasks.Items.Remove(currentTask);
				if (ix > 0) --ix;
				if (this.lstTasks.Items.Count > 0) {
					this.lstTasks.SelectedIndices.Add(ix);
					// Called directly so that currentTask moves to the newly selected row.
					lstTasks_SelectedIndexChanged(null, null);
					if (TaskSelectionChanged != null)
						TaskSelectionChanged(this, new TaskEventArgs(Task.FilePath(this.SelectedTask)));
				} else {
					// When the list becomes empty, listeners receive an empty path.
					currentTask = null;
					if (TaskSelectionChanged != null)
						TaskSelectionChanged(this, new TaskEventArgs(""));
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.ToString());
			}
		}

		/// <summary>
		/// Clicking the sorted column reverses the direction; clicking another column sorts it
		/// ascending. Image 0 (Up) or 1 (Down) marks the column.
		/// </summary>
		private void lstTasks_ColumnClick(object sender, ColumnClickEventArgs e) {
			TaskListViewItem.TaskListViewSorter sorter = this.lstTasks.ListViewItemSorter as TaskListViewItem.TaskListViewSorter;
			if (sorter.SortedColumn >= 0 && sorter.SortedColumn < lstTasks.Columns.Count)
				lstTasks.Columns[sorter.SortedColumn].ImageIndex = -1;
			if (sorter.SortedColumn == e.Column)
				sorter.Ascending = !sorter.Ascending;
			else {
				sorter.SortedColumn = e.Column;
				sorter.Ascending = true;
			}
			lstTasks.Columns[sorter.SortedColumn].ImageIndex = sorter.Ascending ? 0 : 1;
			lstTasks.Sort();
		}

		/// <summary>
		/// Per-file IO and access errors are skipped silently, and other errors offer deletion. Any
		/// file skipped here is picked up by later timer rescans.
		/// </summary>
		private void TaskList_Load(object sender, EventArgs e) {
			if (!string.IsNullOrEmpty(workingFolder)) {
				foreach (string fileName in Directory.GetFiles(workingFolder, "*.fir")) {
					try {
						lstTasks.Items.Add(new TaskListViewItem(fileName));
					} catch (IOException) {
					} catch (UnauthorizedAccessException) {
					} catch (Exception ex) {
						HandleUnreadableTask(fileName, ex);
					}
				}
			}
			Application.Idle += Application_Idle;
		}

		/// <summary>
		/// Puts the selection back on currentTask after a cancelled change. Clearing DontTryToSave
		/// here limits its effect to the events raised before this idle pass.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e) {
			if (currentTask != null) {
				if (this.lstTasks.SelectedItems.Count == 0 || currentTask != this.lstTasks.SelectedItems[0]) {
					currentTask.Selected = true;
					Console.WriteLine("Selected current task");
				}
			}
			DontTryToSave = false;
		}

		/// <summary>
		/// In Details mode colLastRun.Index is 4. When the column is parked, its index in
		/// extraHeaders is 3, because columns 1 to 3 were parked ahead of it, and the increment
		/// restores subitem 4.
		/// </summary>
		public void ShowTaskStatus(string taskName, string status) {
			TaskListViewItem item = this.FindTask(Task.FilePath(taskName));
			int ix = colLastRun.Index;
			if(colLastRun.ListView != this.lstTasks)
				++ix;
			// "finished" reloads the file to show the new run time; any other status shows
			// "Running".
			if (status == "finished") {
				Task task = Task.LoadFrom(item.FilePath);
				item.SubItems[ix].Text = task.LastRun.ToString(System.Globalization.CultureInfo.InvariantCulture);
			} else {
				item.SubItems[ix].Text = "Running";
			}

		}
	}

	public class TaskPlusEventArgs : EventArgs {
		public readonly string FileName;
		/// <summary>
		/// Set by a TaskSelectionChanging handler to veto the selection change.
		/// </summary>
		public bool Cancel;

		public TaskPlusEventArgs(string FileName) {
			this.FileName = FileName;
			this.Cancel = false;
		}
	}

	public class TaskEventArgs : EventArgs {
		/// <summary>
		/// The task file path, or an empty string when no task remains.
		/// </summary>
		public readonly string FileName;

		public TaskEventArgs(string FileName) {
			this.FileName = FileName;
		}
	}
}
