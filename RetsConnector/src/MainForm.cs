/*
 * The application's main window keeps a task list on the left and a tabbed editor for the selected
 * task on the right, and it passes one loaded task between them. The fields task, step and
 * mdGetter hold the form's working state. The control on the visible tab borrows them through
 * ShowTaskIn and hands them back through GetTaskFrom when the tab changes. Every action that would
 * lose edits (selecting another task, hiding the editor, running, clearing the cache, closing)
 * first goes through SaveTaskIfDirty, and a Cancel result stops the action. Metadata is fetched on
 * background threads, and task runs are handed to ctrlScheduler; both report back through events
 * that are moved onto the UI thread before they touch controls.
 */
using Zendavan.Rets.Connector.Browser;
using Zendavan.Rets.Connector.Controls;
using Zendavan.Rets.Client;
using Zendavan.Rets.UserAuth;
using CYLATRA;
using CYLATRA.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// The main UI window of the program.
	/// </summary>
	public partial class MainForm: Form, IStatusView, ITaskServerAssigner
	{
		/// <summary>
		/// Owner-drawn status bar images; either stays null when its resource stream is missing,
		/// and barStatus_DrawItem then draws nothing for that panel.
		/// </summary>
		readonly Image mlLogo;
		readonly Image resoLogo;

		/// <summary> Creates new instance of the main window </summary>
		public MainForm()
		{
			InitializeComponent();
			// The list must scan the same folder that Task uses for its files; the designer value
			// "." is only a placeholder until this line runs.
			taskList1.WorkingFolder = Task.WorkingFolder;
			// Every Help menu handler and every F1 lookup through helper reads this help file.
			helper.HelpNamespace = Program.HelpFileLocation;
			using (Stream stream = this.GetType().Assembly.GetManifestResourceStream(
				"Zendavan.Rets.Connector.Resources.AlmeLio.gif"))
			{
				// The Bitmap is built while the stream is still open, inside the using block,
				// because Bitmap reads from the stream it is given.
				if (stream != null) mlLogo = new Bitmap(stream);
			}
			using (Stream stream = this.GetType().Assembly.GetManifestResourceStream(
				"Zendavan.Rets.Connector.Resources.ResoCertified.png"))
			{
				if (stream != null) resoLogo = new Bitmap(stream);
			}
		}

		/// <summary>
		/// Metadata source for the current task's server. It is reset to null whenever another task
		/// is loaded, so SetMetadata fetches it again.
		/// </summary>
		private Zendavan.Rets.Metadata.IMetadataGetter mdGetter;
		/// <summary>
		/// Currently loaded task, or null when nothing is selected; this is the same instance the
		/// tab controls edit while they hold it.
		/// </summary>
		private Zendavan.Rets.Connector.Task task;
		/// <summary>
		/// Step shown on the tabs; LoadTask sets it to the first step, AddStep to the newly added
		/// one.
		/// </summary>
		private Zendavan.Rets.Connector.TaskStep step;
		private MainMenu baseMenu;
		/// <summary>
		/// Tab whose control currently holds task, step and mdGetter; tab switching and
		/// SaveTaskIfDirty read that control through this field.
		/// </summary>
		private TabPage tab;
		/// <summary>
		/// Single Metadata Browser instance, reused until it is disposed.
		/// </summary>
		private MetadataBrowserForm form;

		#region General form

		private void MainForm_Load(object sender, EventArgs e)
		{
			this.baseMenu = this.mainMenu;
			// Records the starting tab so that ShowTaskIn and EmptyCurrentTab have a page to work
			// on before any tab switch happens.
			this.tab = this.tabControl1.SelectedTab;
			// mnuViewTask starts checked in the designer, so this call hides the task editor. No
			// task is loaded yet, so no save prompt appears.
			mnuViewTask_Click(null, null);
			mnuViewMonitor.Visible = false;
			mnuTaskRegServer.Visible = false;
			mnuTaskStealPwd.Visible = false;
			mnuFileScript.Visible = false;
			NewVersionAlert.Alert(false);
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Settings are saved before the task prompt, so they are kept even when the user
			// cancels the close.
			Zendavan.Rets.Connector.Properties.Settings.Default.Save();
			// Save writes the task, Discard drops the edits, and Cancel keeps the window open.
			if (SaveTaskIfDirty(true, SaveTask.Option.Save | SaveTask.Option.Discard | SaveTask.Option.Cancel ) == SaveTask.Option.Cancel) 
			{
				e.Cancel = true;
			}
			if (!e.Cancel)
			{
				RichTextForm.CloseAll();
				// Only running-menu entries whose Tag is a metadata getter are cancelled here;
				// entries for scheduled task runs carry a task-name string and are skipped.
				foreach (MenuItem item in this.mnuTaskRunning.MenuItems) 
				{
					if (item.Tag is Zendavan.Rets.Metadata.IMetadataGetter) 
					{
						((Zendavan.Rets.Metadata.IMetadataGetter)item.Tag).Cancel();
					}
				}
				this.ShowStatus("");
			}
		}

		/// <summary>
		/// Mono validates every control of a closing window, those on the hidden task tabs (with no
		/// task or search behind them) too; .NET validates only the one being left. Only the shown
		/// ones are validated there.
		/// </summary>
		public override bool ValidateChildren()
		{
			// On Windows the base .NET validation is used unchanged; on any other platform only
			// visible, selectable controls are checked.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return base.ValidateChildren();
			return ValidateChildren(ValidationConstraints.Selectable | ValidationConstraints.Visible);
		}

		#endregion

		#region Tasks: [New Task] (left panel), [Show Task Details], [<], [>]

		private void btnAddTask_Click(object sender, System.EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try 
			{

                // The wizard opens only when any unsaved edits have been saved or discarded.
                // Cancel leaves everything as it was.
                if (SaveTaskIfDirty(true, SaveTask.Option.Save
                    | SaveTask.Option.Discard | SaveTask.Option.Cancel) != SaveTask.Option.Cancel)
				{
					// Passing null for both the task and the metadata getter makes the wizard
					// build a whole new task, not a step of an existing one.
					NewTaskWizardForm form = new NewTaskWizardForm( null, null );
					if (form.ShowDialog() == DialogResult.OK)
					{
						// The scheduler, the task list entry and the selection are all refreshed
						// so the new task shows up and becomes current.
						ctrlScheduler.LoadNewTask();
						taskList1.RescanTask(form.Task, false);
						taskList1.SelectedTask = form.Task.Name;
					}
				}
			} 
			catch (Exception ex) 
			{
				// An exception here is shown in full. The cursor reset after the catch still runs,
				// so the wait cursor never stays on.
				MessageBox.Show(ex.ToString());
			}
			Cursor = Cursors.Default;
		}

		private void btnShowFullTaskList_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
            try
            {
                // Toggle visibility of right panel
                mnuViewTask_Click(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ExceptionHandler.ExceptionInfo(ex));
            }
            Cursor = Cursors.Default;
        }

        #endregion

#region Task details actions: [Modify Task], [Test Now], [Run Now], [Delete Task], [Generate script]

        private void taskList1_TaskDoubleClicked(object sender, TaskEventArgs e)
        {
            // A double-click acts like Modify Task: it opens the detail tabs for the selected
            // task.
            btnModifyTask_Clicked(sender, e);
        }

        private void btnModifyTask_Clicked(object sender, EventArgs e)
        {
            // Both flags are true: show the tabs, and prompt if needed. Showing may first warn
            // that the task's server is not in the user's server list.
            ShowTaskTabsGui(true, true);
        }

        private void btnTestNow_Clicked(object sender, EventArgs e)
        {
			Cursor = Cursors.WaitCursor;
            try 
			{
				// Test mode; RunTask turns this into action 'T' for the scheduler.
				RunTask(true, null);
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex));
			}
			Cursor = Cursors.Default;
		}

		private void btnRunNow_Clicked(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
            try 
			{
				// Normal run; RunTask may still offer to resume an earlier failed run.
				RunTask(false, null);
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex));
			}
			Cursor = Cursors.Default;
		}



		private void btnDeleteTask_Clicked(object sender, EventArgs e)
		{
			// Nothing is deleted unless the user answers Yes.
			if (MessageBox.Show("Are you sure to delete task '" + task.Name + "'?", "Delete a Task",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
			Cursor = Cursors.WaitCursor;
			try 
			{
				taskList1.DeleteCurrentTask();
				// After the delete the list may already select another task; that task is loaded
				// so the form state matches the new selection.
				if (!String.IsNullOrEmpty(taskList1.SelectedTask))LoadTask(Task.FilePath(taskList1.SelectedTask));
				// The editor is hidden after a delete whether or not another task was loaded.
				ShowTaskTabs(false);
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex));
			}
			Cursor = Cursors.Default;
		}

		private void btGenerateScript_Clicked(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try 
			{
				GenerateScript();
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex));
			}
            Cursor = Cursors.Default;
        }

        #endregion

        #region Task Edit buttons: [OK], [Cancel]

        private void btnTaskOK_Click(object sender, System.EventArgs e)
		{
			// Hiding the tabs goes through ShowTaskTabs with promptIfDirty false, so a clean task
			// is accepted without a question and a dirty one is checked and saved by
			// SaveTaskIfDirty.
			this.ShowTaskTabsGui( false, false );
		}

		private void btnTaskCancel_Click(object sender, System.EventArgs e)
		{
			// The question is asked only for a dirty task. Its text depends on whether the task
			// file already exists on disk, that is, whether the task was ever saved.
			if (task.IsDirty 
				&& MessageBox.Show(
					(File.Exists(task.Path)? 
						"Are you sure to discard your changes and return to the previously saved version of this task?":
						"This task has not been saved yet. Are you sure to discard it?"
					),
					"Cancel Task changes", 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question)
				!= DialogResult.Yes) return;
			// Reloading from task.Path replaces the edited instance, so hiding the tabs afterwards
			// finds nothing dirty to ask about.
			if (task.IsDirty) LoadTask(task.Path);
			ShowTaskTabs(false);
		}

		#endregion

		#region Menu commands

		private void EnableRunTaskGui(bool enable)
		{
			// A chained assignment gives every run, test and delete control the same value; this
			// pair of buttons is turned off while the selected task is running.
			btnRun1.Enabled = btnRun2.Enabled = 
				btnTest1.Enabled = btnTest2.Enabled = 
				btnDelTask1.Enabled = btnDelTask2.Enabled = 
				this.mnuFileRun.Enabled = mnuFileTest.Enabled = mnuFileDelete.Enabled = enable;
		}

		/// <summary>
		/// Enables/disables menu commands depending on current settings
		/// </summary>
		private void mnuFile_Popup(object sender, EventArgs e)
		{
			// Save is offered only when there is something to save.
			this.mnuTaskSave.Enabled = task != null && task.IsDirty;
			// Rename is allowed only on a clean task, because mnuTaskRename_Click saves the task
			// under its new name.
			this.mnuTaskRename.Enabled = task != null && !task.IsDirty;
			this.mnuTaskRegServer.Enabled = task != null;
			// The CPwd item also needs the current user to hold the EncryptData privilege.
			this.mnuTaskStealPwd.Enabled = task != null 
				&& Zendavan.Rets.UserAuth.AppUser.Current.IsAllowed( UserPrivilege.EncryptData );
		}

		private void mnuTaskSave_Click(object sender, EventArgs e)
		{
			// askFirst is false, so a task with no problems is saved without a dialog. Warnings or
			// errors still bring up a dialog, which offers Save and Cancel only.
			if (task != null) SaveTaskIfDirty(false, SaveTask.Option.Save | SaveTask.Option.Cancel);
		}

		private void mnuTaskExport_Click(object sender, EventArgs e)
		{
			new Zendavan.Rets.Connector.DialogExportTasks().ShowDialog();
		}

		private void mnuTaskImport_Click(object sender, EventArgs e)
		{
			// The import dialog receives this form as its ITaskServerAssigner. Rescanning and
			// reloading the scheduler happen however the dialog was closed.
			new Zendavan.Rets.Connector.DialogImportTask( this ).ShowDialog();
			taskList1.RescanTasks(true);
	        ctrlScheduler.LoadNewTask();
		}

		private void mnuFileExit_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try 
			{
				Close();
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex));
			}
			Cursor = Cursors.Default;
		}

		private void mnuViewLogfile_Click(object sender, EventArgs e)
		{
			try 
			{
				if (task!=null) 
				{
					string txt;
					// The whole last log is read into memory before the viewer opens. A missing
					// file or an empty log name ends up in the catch below.
					using (StreamReader reader = File.OpenText(task.LastLogName)) 
					{
						txt = reader.ReadToEnd();
					}
					Zendavan.Rets.Connector.LogViewer.Show(txt, task.Name + " (Log)", 
						task.LastLogName, new FileInfo(task.LastLogName).LastWriteTime);
				}
				else
				{
					MessageBox.Show("Please select a task");
				}
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message, "Unable to show a log file");
			}
		}

		private void mnuViewServers_Click(object sender, EventArgs e)
		{
			new ServerList( this ).ShowDialog();
		}

		private void mnuViewServersMd_Click(object sender, EventArgs e)
		{
			// The browser is rebuilt only when there is none, or when the user closed the old one
			// (a closed form is disposed).
			if (form == null || form.IsDisposed || form.Disposing) 
			{
				form = new MetadataBrowserForm( this ); 
			}
			form.Show();
			// Show alone does not restore a minimized window, so it is set back to Normal before
			// it takes focus.
			if (form.WindowState == FormWindowState.Minimized) 
			{
				form.WindowState = FormWindowState.Normal;
			}
			form.Focus();
		}

		private void mnuViewUpdate_Click(object sender, System.EventArgs e)
		{
		}

		private void mnuViewTask_Click(object sender, EventArgs e)
		{
			// Works as a toggle: a checked item hides the tabs, an unchecked one shows them.
			// ShowTaskTabs then sets Checked to match the result.
			ShowTaskTabsGui(!mnuViewTask.Checked, true);
		}

		private void mnuClearMdCache_Click(object sender, System.EventArgs e)
		{
			try 
			{
				// Clearing the cache forces metadata to be fetched again, so unsaved edits are
				// resolved first; Cancel aborts the clear.
				if (SaveTaskIfDirty(true, SaveTask.Option.Save | SaveTask.Option.Discard | SaveTask.Option.Cancel ) == SaveTask.Option.Cancel) return;
				ShowTaskTabs(false);
				Zendavan.Rets.Metadata.MetadataCache.Default.DiscardAll();
				MetadataGetter.DiscardAll();
				// Setting mdGetter to null makes the next SetMetadata call fetch fresh metadata,
				// not reuse the discarded getter.
				mdGetter = null;
			} 
			catch (Exception ex) 
			{
				// {0} is a CRLF, so the error text sits between blank lines.
				MessageBox.Show(string.Format("Unable to clear metadata: {0}{0} {1} {0}{0} Note: You may refresh metadata for any server in the Metadata Browser.", "\r\n", ExceptionHandler.ExceptionInfo(ex)), 
					"Error clearing metadata",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		#region Help Menu
		private void mnuHelpAbout_Click(object sender, System.EventArgs e)
		{
			(new About()).ShowDialog();
		}

		private void mnuHelpContents_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helper.HelpNamespace, HelpNavigator.TableOfContents, null);
		}

		private void mnuHelpIndex_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helper.HelpNamespace, HelpNavigator.Index, null);
		}

		private void mnuHelpSearch_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, helper.HelpNamespace, HelpNavigator.Find, "");
		}

		private void mnuHelpContext_Click(object sender, EventArgs e)
		{
			// Uses the form's current help navigator and keyword. ShowTaskIn points them at the
			// visible tab's topic, and hiding the tabs sets them back to the table of contents.
			Help.ShowHelp(this, helper.HelpNamespace, helper.GetHelpNavigator(this), helper.GetHelpKeyword(this));
		}

		#endregion

		#region Task Events: List Selection Changing, List Selection Changed, List task changed, ...

		private void taskList1_TaskSelectionChanging(object sender, TaskPlusEventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try 
			{
				// Setting e.Cancel keeps the old task selected when the user cancels the save
				// prompt.
				if (SaveTaskIfDirty(true, SaveTask.Option.Save | 
					SaveTask.Option.Discard | SaveTask.Option.Cancel)
					== SaveTask.Option.Cancel) e.Cancel = true;
            }
            catch (Exception ex)
            {
                // Any failure while saving also cancels the selection change, so the unsaved task
                // stays loaded.
                e.Cancel = true;
                MessageBox.Show(ex.ToString());
            }
            Cursor = Cursors.Default;
        }


        private void taskList1_SelectedTaskChanged(object sender, TaskEventArgs e)
        {
            // An empty or null file name unselects; otherwise the named task file is loaded.
            SelectTask(e.FileName);
        }

        private void taskList1_TaskFileChanged(object sender, TaskEventArgs e)
        {
            // Only changes to the file of the loaded task matter. Other tasks' files are refreshed
            // by the list itself.
            if ((task != null) && (task.Path == e.FileName))
            {
                // The run results are reread from the changed file, and the tab control refreshes
                // only if LoadRunResults reports that something was loaded.
                if (task.LoadRunResults())
                {
                    var tabStepControl = tab?.Controls[0];
                    var wizardControlBase = tabStepControl as Zendavan.Rets.Connector.Controls.ctrlWizardControlBase;
                    wizardControlBase?.RefreshRunResults();
                }
            }
        }


        #endregion

        #region Task Tabs Events: Tab Selecting, Tab Selected, MetadataActionRequested

        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try 
			{
				// this.tab still points at the page being left, because ShowTaskIn updates it only
				// after the switch. BeforeNext returning false keeps the user on that page.
				Connector.Controls.ctrlWizardControlBase ctrl = tab.Controls[0] as Zendavan.Rets.Connector.Controls.ctrlWizardControlBase;
				if (ctrl!=null && !ctrl.BeforeNext()) 
				{
					e.Cancel = true;
				}
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex));
				// An exception is treated like a failed validation and blocks the switch.
				e.Cancel = true;
			}
			Cursor = Cursors.Default;
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try 
			{
				// The order matters: the old control may have changed step, task or metadata
				// source, so these are read back before EmptyCurrentTab clears it, and only then
				// passed to the new page.
				GetTaskFrom( tab.Controls[0] as Connector.Controls.ctrlWizardControlBase );
				EmptyCurrentTab();
				ShowTaskIn( tabControl1.SelectedTab );
			} 
			catch (Exception ex) 
			{
				MessageBox.Show (ExceptionHandler.ExceptionInfo(ex));
			}
			Cursor = Cursors.Default;
		}

		private void MetadataActionRequested(object sender, MetadataActionRequestedEventArgs e)
		{
			switch (e.Action) 
			{
				// The action arrives as a plain string from the tab controls; an unknown string is
				// ignored.
				case "Cancel":
					e.Getter.Cancel();
					// A cancelled getter starts no thread, so the method returns at once.
					return;
				case "Load metadata":
					// "Load metadata" starts Run on a new background thread; "Try again" below
					// starts Rerun.
					GetMetadata( e.Getter, true );
					break;
				case "Try again":
					GetMetadata( e.Getter, false );
					break;
				case "Attach to this task":
					// The cast gives null for a getter that is not a MetadataGetter; ApplyMetadata
					// then returns false and the tabs are left alone.
					if (ApplyMetadata( e.Getter as MetadataGetter )) 
					{
						ShowTaskTabs( true );
					}
					break;
			}
		}

		#endregion

		#region Status Bar events
		
		private void barStatus_DrawItem(object sender, StatusBarDrawItemEventArgs sbdEvent)
		{
			if (sbdEvent.Panel == sbpMLLogo && mlLogo != null) 
			{
				// Each logo is scaled to fill its owner-drawn panel's bounds (150 and 36 pixels
				// wide in the designer).
				sbdEvent.Graphics.DrawImage(mlLogo, sbdEvent.Bounds);
			}
			if (sbdEvent.Panel == sbpRetsLogo && resoLogo != null)
			{
				sbdEvent.Graphics.DrawImage(resoLogo, sbdEvent.Bounds);
			}
		}

		#endregion

		#region Ctrls events: Add Step, Delete Step

		private void AddStep(object sender, EventArgs args)
		{
			// The wizard receives the current task and metadata so it adds a search step to that
			// task, not a new task.
			NewTaskWizardForm wizForm = new NewTaskWizardForm( this.task, this.mdGetter );
			wizForm.Text = "New Search";
			if (wizForm.ShowDialog()!=DialogResult.OK) return;
			// The new step becomes current before it is pushed to the visible tab, so the tab
			// opens on it.
			this.step = wizForm.Step;
			this.task.AddStep( this.step );
			// Pushing again to the selected tab makes its control pick up the grown task and the
			// new step.
			this.ShowTaskIn( this.tabControl1.SelectedTab );
		}

		private void DeleteStep(object sender, StepEventArgs args)
		{
			this.task.RemoveStep( args.Step );
		}

		#endregion

		#region Task ShowTaskTabs, SelectTask, LoadTask, ...

		private void WarnAboutLegacyTaskModification()
		{
			// No warning is shown unless the task's server is missing from the user's server list;
			// RunAllowed then decides which of the two messages is shown.
			if (task != null 
				&& !task.ServerAllowed)
			{
                if (task.RunAllowed)
                {
                    MessageBox.Show(this, 
                        "Your task uses a server which you do not have in your server definitions. "+
                        "RETSConnector is still able to run this task, since it was created in a previous version. "+
                        "However, if you make any changes, the task will be subject to RETSConnector server limitations "+
                        "and you will not be able to run the task unless you add its server to your server list. ",
                        "Legacy task modification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this,
                        "Your task uses a server which you do not have in your server definitions. " +
                        "You will not be able to run the task unless you add its server to your server list. ",
                        "Orphan task modification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
			}
		}

		private void ShowTaskTabsGui(bool show, bool promptIfDirty) 
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				if (show)
				{
					// The warning comes only when the editor opens, not when it closes.
					WarnAboutLegacyTaskModification();
				}
				// Exceptions from showing or hiding are shown in full instead of reaching the menu
				// or button that started the action.
				ShowTaskTabs( show, promptIfDirty );
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.ToString());
			}
			Cursor = Cursors.Default;
		}

		private void ShowTaskTabs(bool show) 
		{
			// The short form always allows the save prompt.
			ShowTaskTabs( show, true );
		}

		private void ShowTaskTabs(bool show, bool promptIfDirty) 
		{
			// When showing, no save check is needed, so result starts as Save; only hiding asks
			// SaveTaskIfDirty.
			SaveTask.Option result = SaveTask.Option.Save;
			if (!show) 
			{
				result = this.SaveTaskIfDirty(promptIfDirty, SaveTask.Option.Save 
					| SaveTask.Option.Discard | SaveTask.Option.Cancel );
				// A cancelled prompt leaves the layout unchanged.
				if (result == SaveTask.Option.Cancel) return;
			}
			// With no task loaded, a request to show turns into a hide.
			if (this.task == null) show = false;
			if (show) 
			{
				lock (task) 
				{
					// SetMetadata may start a background metadata fetch. Its Finished handler
					// later calls ShowTaskTabs(true) again once the metadata has been applied.
					this.SetMetadata();
					ShowTaskIn( this.tab );
					this.mnuViewTask.Checked = true;
					this.splitSchedule.Panel2Collapsed = false;
					this.btnShowFullTaskList.Text = ">";
					// The editor view switches the list to the compact List mode and hides the
					// wide-list buttons and the scheduler control; the hide branch below reverses
					// each of these changes.
					this.taskList1.Mode = View.List;
					this.panLongListButtons.Visible = false;
					this.ctrlScheduler.Visible = false;
				}
			} 
			else 
			{
				// Discard means the edits were dropped, so the task is read back from disk.
				if (result == SaveTask.Option.Discard) LoadTask( this.task.Path );
				helper.SetHelpNavigator( this, HelpNavigator.TableOfContents );
				// The hidden tab's control gives up its task, step and metadata references.
				EmptyCurrentTab();
				this.mnuViewTask.Checked = false;
				this.splitSchedule.Panel2Collapsed = true;
				this.btnShowFullTaskList.Text = "<";
				this.taskList1.Mode = View.Details;
				this.panLongListButtons.Visible = true;
				this.ctrlScheduler.Visible = true;
			}
			// Task actions stay disabled whenever no task is loaded.
			this.EnableTaskActions( this.task != null );
		}

		private void ShowTaskIn (TabPage tab) 
		{
			// This becomes the page that tab switching and SaveTaskIfDirty query next.
			this.tab = tab;
			Connector.Controls.ctrlWizardControlBase ctrl = tab.Controls[0] as Zendavan.Rets.Connector.Controls.ctrlWizardControlBase;
			if (ctrl!=null) 
			{
				ctrl.Task = task;
				ctrl.Step = step;
				ctrl.MdGetter = mdGetter;
				helper.SetHelpNavigator( this, HelpNavigator.Topic );
				// F1 and Help > Help then open the help topic the designer set for this tab's
				// control.
				helper.SetHelpKeyword( this, helper.GetHelpKeyword( ctrl ) );
			}
		}

		private void UnselectTask()
		{
			// The task is cleared first, so the ShowTaskTabs(false) that follows finds nothing to
			// save and never prompts.
			UnloadTask();
			ShowTaskTabs( false );
			taskList1.SelectedTask = null;
			EnableTaskActions( false );
			EnableRunTaskGui( false );
		}

		private void LoadTask(string filename) 
		{
			// The handler is moved from the old task to the new one, so dirty-flag events from a
			// task that is no longer shown cannot change btnSave.
			if (task!=null) task.DirtyFlagChanged -= new EventHandler<DirtyFlagEventArgs>(task_DirtyFlagChanged);
			task = Task.LoadFrom( filename );
			task.DirtyFlagChanged += new EventHandler<DirtyFlagEventArgs>(task_DirtyFlagChanged);
			// The first step becomes current; a task with no steps gives a null step.
			step = task.Count > 0 ? task[0] : null;
			btnSave.Visible = task.IsDirty;
			// The new task may use another server, so its metadata is fetched again when needed.
			mdGetter = null;
		}

		private void ReloadTask() 
		{
			// The current step is found by reference, so the step at the same position is current
			// after the reload. Example: step equals task[2], so after the reload step is the new
			// task[2]. If no step matches, index stays 0.
			int index = 0;
			for (int i=0; i<task.Count; i++) 
			{
				if (task[i]==step) index = i;	
			}
			task.DirtyFlagChanged -= new EventHandler<DirtyFlagEventArgs>(task_DirtyFlagChanged);
			// Unlike LoadTask, this keeps mdGetter, so metadata does not have to be fetched again.
			task = Task.LoadFrom( task.Path );
			task.DirtyFlagChanged += new EventHandler<DirtyFlagEventArgs>(task_DirtyFlagChanged);
			step = task.Count > 0 ? task[index] : null;
			btnSave.Visible = task.IsDirty;
		}

		private void UnloadTask()
		{
			if (task!=null) task.DirtyFlagChanged -= new EventHandler<DirtyFlagEventArgs>(task_DirtyFlagChanged);
			task = null;
			step = null;
			mdGetter = null;
		}

		private void task_DirtyFlagChanged(object sender, DirtyFlagEventArgs e)
		{
			// Events from any task other than the current one are ignored.
			if (sender.Equals( task )) btnSave.Visible = task.IsDirty;
		}

        private void SelectTask(string filename)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                if (String.IsNullOrEmpty(filename))
                    UnselectTask();
                else
                {
                    // Unloading first means the hide below never prompts; any save question comes
                    // up in taskList1_TaskSelectionChanging.
                    UnloadTask();
                    ShowTaskTabs(false);
                    LoadTask(filename);
                    btnSave.Visible = task.IsDirty;
                    EnableTaskActions(true);
                    EnableRunTaskGui(true);
                    // Run, test and delete stay disabled when a running-menu entry is tagged with
                    // this task's name, so the task cannot be started a second time while it runs.
                    foreach (MenuItem item in this.mnuTaskRunning.MenuItems)
                    {
                        string tag = item.Tag as string;
                        if (tag != null && tag == task.Name)
                        {
                            EnableRunTaskGui(false);
                            break;
                        }
                    }
                    // The log view is offered only when the task records a last log name.
                    mnuViewLogfile.Enabled = !String.IsNullOrEmpty(task.LastLogName);
                }
            }
            catch (FileNotFoundException)
            {
                // A missing file just clears the selection; no message is shown.
                UnselectTask();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                UnselectTask();
            }
            Cursor = Cursors.Default;
        }

        private void SetMetadata()
		{
			// A getter that already holds metadata is reused; without one, a new getter is
			// requested.
			if (mdGetter != null && mdGetter.Metadata != null) return;
			// The getter is requested for the task's login URL, RETS version and payload; the
			// settings form built here gets the task and its user-agent password.
			mdGetter = MetadataGetter.Get(task.LoginUrl, new ClientSettingsForm(task.LoginUrl, this.task, task.UserAgentPassword), task.RetsVersion, task.PayloadName, true);
			// The handler is removed before it is added, so the form stays subscribed exactly once
			// even if the same getter is returned again (removing a handler that is not attached
			// has no effect).
			mdGetter.Progress -= new Zendavan.Rets.Metadata.MetadataGetterProgressDelegate( mdg_Progress );
			mdGetter.Progress += new Zendavan.Rets.Metadata.MetadataGetterProgressDelegate( mdg_Progress );
			mdGetter.Finished -= new Zendavan.Rets.Metadata.MetadataGetterFinishedDelegate( mdg_Finished );
			mdGetter.Finished += new Zendavan.Rets.Metadata.MetadataGetterFinishedDelegate( mdg_Finished );
			GetMetadata( mdGetter, true );
		}

		private void GetMetadata( Zendavan.Rets.Metadata.IMetadataGetter getter, bool isFirstRun ) 
		{
			System.Threading.Thread t;
			if (isFirstRun) 
			{
				// A first run calls Run; a retry calls Rerun on the same getter.
				t = new System.Threading.Thread( new System.Threading.ThreadStart( getter.Run ) );
			} 
			else 
			{
				t = new System.Threading.Thread( new System.Threading.ThreadStart( getter.Rerun ) );
			}
			// A background thread does not keep the process alive once the form has closed.
			t.IsBackground = true;
			t.Start();
		}

		private void CancelRunningMetadata(object sender, EventArgs e)
		{
			// The clicked item is a child whose parent menu entry holds the getter in its Tag;
			// that parent entry is removed after the cancel.
			MenuItem category = (sender as MenuItem).Parent as MenuItem;
			(category.Tag as Zendavan.Rets.Metadata.IMetadataGetter).Cancel();
			category.Parent.MenuItems.Remove( category );
		}

		private void SetTaskTo(Connector.Controls.ctrlWizardControlBase ctrl) 
		{
			if (ctrl != null)
			{
				// Does the same as ShowTaskIn but leaves this.tab unchanged.
				ctrl.MdGetter = this.mdGetter;
				ctrl.Task = this.task;
				ctrl.Step = this.step;
				helper.SetHelpNavigator(this, HelpNavigator.Topic);
				helper.SetHelpKeyword(this, helper.GetHelpKeyword(ctrl));
			}
		}

		/// <summary>
		/// Lets the TaskStatusChanged handler call taskList1.RescanTask through Invoke.
		/// </summary>
		private delegate void RescanTaskDelegate( string path, bool report );

		private void mdg_Progress(Zendavan.Rets.Metadata.IMetadataGetter sender, Zendavan.Rets.Metadata.TextEventArgs e)
		{
            // Progress that arrives while no task is loaded is dropped.
            if (task == null) return; 
            MetadataGetter getter = sender as MetadataGetter;
			if (getter != null && this.tab.Controls.Count > 0) 
			{
				Connector.Controls.ctrlTabStepControlBase ctrl = this.tab.Controls[0] as Connector.Controls.ctrlTabStepControlBase;
				// Progress is shown only when the getter's key matches the current task's login
				// URL, user, RETS version, user agent and payload. Other getters running at the
				// same time cannot overwrite the status.
				if (ctrl != null && MetadataGetter.Key(getter) == MetadataGetter.Key(this.task.LoginUrl, this.task.UserName, this.task.RetsVersion, this.task.UserAgent, this.task.PayloadName) )
				{
					ctrl.ShowMdGetterStatus( getter );
				}
			}
		}

		private void mdg_Finished(Zendavan.Rets.Metadata.IMetadataGetter sender, System.EventArgs e)
		{
			// The getter reports from its worker thread, so the call is moved onto the UI thread
			// before menus or tabs are touched.
			if (this.InvokeRequired) 
			{
				this.Invoke(new Zendavan.Rets.Metadata.MetadataGetterFinishedDelegate( mdg_Finished ), sender, e);
			} 
			else 
			{
				MetadataGetter getter = sender as MetadataGetter;
				foreach (MenuItem item in this.mnuTaskRunning.MenuItems) 
				{
					// Running-menu entries tagged with this getter are removed now that it has
					// finished.
					if (item != null && item.Tag == getter ) mnuTaskRunning.MenuItems.Remove( item );
				}
				if (getter.Status != Zendavan.Rets.Metadata.MetadataGetterStatus.Ok) 
				{
					Exception ex = getter.Error;
					if (ex==null) 
					{
						MessageBox.Show(string.Format( "Metadata getter finished: {0}", getter.Status ));
					}
					else if (!(ex is System.Threading.ThreadAbortException)) 
					{
						MessageBox.Show(string.Format( "Metadata getter finished: {0}\r\n{1}", getter.Status,
							ExceptionHandler.ExceptionInfo(ex)));
					}
				} 
				else if (this.task != null
					&& MetadataGetter.Key(this.task.LoginUrl, this.task.UserName, this.task.RetsVersion, this.task.UserAgent, this.task.PayloadName) == MetadataGetter.Key(getter) )
				{
					// Successful metadata is applied only if it belongs to the task that is still
					// loaded (same key as in mdg_Progress); the tabs are then shown again.
					if (this.ApplyMetadata( getter )) 
					{
						ShowTaskTabs( true );
					}
				}
			}
		}

		private bool ApplyMetadata(MetadataGetter mdg)
		{
			try 
			{
				// Returns false with no message when there is no getter or it has no metadata yet.
				if (mdg == null || mdg.Metadata == null)
				{
					return false;
				}
				this.mdGetter = mdg;
                // First attempt: a non-interactive solver (false). If the credentials still match
                // and the metadata applies cleanly, nothing is shown and the method returns true.
                var problemSolver = new InteractiveMetadataProblemSolver(false);
                if (!problemSolver.CheckChangedCredentials(task, mdg.UserName, mdg.Password)
                    || !task.SetMetadata(this.mdGetter.Metadata, problemSolver))
                {
                    // Only when that quiet attempt fails is the user asked to save first, because
                    // fixing the task for the new metadata may change it. Cancel keeps the old
                    // metadata.
                    if (SaveTaskIfDirty(true,
                        "\r\nMetadata changed. " +
                        "\r\nSome modifications may be needed to adapt the task to the new metadata." +
                        "\r\nIt's recommended that you save your current changes " +
                        "\r\nbefore the new metadata is aplied; " +
                        "\r\notherwise, you will lose changes you have done so far " +
                        "\r\nif you decide not to accept the new metadata.\r\n",
                        SaveTask.Option.Save | SaveTask.Option.Keep | SaveTask.Option.Discard | SaveTask.Option.Cancel
                       ) == SaveTask.Option.Cancel)
                        return false;
                    this.mdGetter = mdg;
                    // Second attempt: this solver can ask the user, with this form as owner. It
                    // works on the same task again.
                    problemSolver = new InteractiveMetadataProblemSolver(this);
                    if (!problemSolver.CheckChangedCredentials(task, mdg.UserName, mdg.Password))
                        return false;
                    task.SetMetadata(this.mdGetter.Metadata, problemSolver);
                    if (problemSolver.Cancelled)
                    {
                        // A cancelled fix reloads the task from disk, so changes made in part by
                        // SetMetadata are dropped.
                        ReloadTask();
                        return false;
                    }
                    switch (problemSolver.Severity)
                    {
                        case ProblemStringBuilder.SeverityLevel.Error:
                            MessageBox.Show(problemSolver.ToString(), "Metadata Errors", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Errors also reload the task and reject the metadata; warnings are
                            // shown but the metadata is kept.
                            ReloadTask();
                            return false;
                        case ProblemStringBuilder.SeverityLevel.Warning:
                            MessageBox.Show(problemSolver.ToString(), "Metadata Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            break;
                    }
                }
                return true;
            } 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex), "Unable to apply metadata");
				return false;
			}
		}

		#endregion

		#region Task Management: Save Task

		private SaveTask.Option SaveTaskIfDirty(bool askFirst, SaveTask.Option mode)
		{
			return SaveTaskIfDirty(askFirst, null, mode);
		}

		private SaveTask.Option SaveTaskIfDirty(bool askFirst, string message, SaveTask.Option mode)
		{
			// Returns Save when there is nothing to save, so callers simply go on; this covers
			// both no task and a clean, valid task.
			if (task == null) return SaveTask.Option.Save;
			ProblemStringBuilder problems = new ProblemStringBuilder();
			Connector.Controls.ctrlWizardControlBase ctrl = this.tab.Controls[0] as Zendavan.Rets.Connector.Controls.ctrlWizardControlBase;
			// The visible control is checked only while it holds this very task. If its BeforeNext
			// refuses, that counts as an error, even for a task that is not dirty.
			if (ctrl != null && ctrl.Task == task && !ctrl.BeforeNext())
			{
				problems.Error("Cannot save the task at this moment.");
			} 
			else if (task.IsDirty)
			{
				// FinalCheck gathers warnings and errors for a dirty task into problems.
				task.FinalCheck( problems );
			}
			else 
			{
				return SaveTask.Option.Save;
			}
			// A caller's message is followed by a blank line before the question.
			if (message != null) message = message + "\r\n\r\n";
			SaveTask.Option result = SaveTask.Option.None;
			switch (problems.Severity)
			{
				case ProblemStringBuilder.SeverityLevel.None:
					// With no problems, askFirst decides whether the user is asked or the task is
					// simply saved.
					if (askFirst) 
					{
						message = message + "Do you want to save the changes made to the task '" + task.Name + "'?";
						result = SaveTask.Show(this, message, mode);
					} 
					else 
					{
						result = SaveTask.Option.Save;
					}
					break;
				case ProblemStringBuilder.SeverityLevel.Warning:
					// Warnings are always shown and asked about, even when askFirst is false.
					message = string.Format("{0}{1}\r\n\r\nDo you want to save the changes made to the task '{2}'?", 
						message, problems, task.Name);
					result = SaveTask.Show(this, message, mode );
					break;
				case ProblemStringBuilder.SeverityLevel.Error:
					message = string.Format("{0}Problems found in task {1}\r\n\r\n{2}?", message, task.Name, problems);
					// Save is removed from the offered options, so a task with errors cannot be
					// saved. Example: Save|Discard|Cancel gives a dialog with only Discard and
					// Cancel.
					result = SaveTask.Show(this, message, mode & ~SaveTask.Option.Save );
					break;
			}
			try 
			{
				switch (result)
				{
					case SaveTask.Option.Save:
						this.task.Save();
						this.taskList1.RescanTask(task, false);
						break;
					case SaveTask.Option.Keep:
						break;
					case SaveTask.Option.Discard:
						// Discard reloads the file, replacing task, step and mdGetter with fresh
						// values.
						this.LoadTask( task.Path );
						break;
					case SaveTask.Option.Cancel:
						break;
					case SaveTask.Option.None:
					default:
						// None means the dialog returned nothing usable; the throw goes to the
						// catch below and becomes Cancel.
						throw new ApplicationException("Incorrect DialogResult returned from TaskSave");
				}
				return result;
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex), "Unable to save task");
				// Any failure, including a failed Save, is reported as Cancel, so the calling
				// action stops and the edits stay in memory.
				return SaveTask.Option.Cancel;
			}
		}

		#endregion

		#region GUI helpers

		private void EnableTaskActions(bool enable)
		{
			this.mnuViewLogfile.Enabled = this.mnuViewTask.Enabled = enable;
			// Enabling or disabling panLongListButtons affects every button inside that panel at
			// once.
			this.mnuFileTest.Enabled = this.mnuFileScript.Enabled = this.mnuFileRun.Enabled = this.mnuFileDelete.Enabled = this.panLongListButtons.Enabled  = enable;
		}

		private void GetTaskFrom(Connector.Controls.ctrlWizardControlBase ctrl) 
		{
			// A tab without a wizard control leaves the shared state unchanged.
			if (ctrl == null) return;
			this.mdGetter = ctrl.MdGetter;
			this.step = ctrl.Step;
			this.task = ctrl.Task;
		}

		private void EmptyCurrentTab() 
		{
			// Clears the references of the control on this.tab, so a hidden control no longer
			// holds the task.
			if (tab == null) return;
			Connector.Controls.ctrlWizardControlBase ctrl = tab.Controls[0] as Zendavan.Rets.Connector.Controls.ctrlWizardControlBase;
			ctrl.Task = null;
			ctrl.Step = null;
			ctrl.MdGetter = null;
		}

		/// <summary>
		/// Shows a script generated for the currently loaded task
		/// </summary>
		private void GenerateScript()
		{
			// The "since" value is chosen like this: null for a non-incremental task; the fixed
			// IncrementalSince when IncrementalUseSince is set; otherwise the last modification
			// found on an earlier run, if one was recorded (later than DateTime.MinValue). Dates
			// use the sortable "s" pattern yyyy-MM-ddTHH:mm:ss.
			Zendavan.Rets.Connector.Scripting.JSBuilder bldr = new Zendavan.Rets.Connector.Scripting.JSBuilder( task, 
				!task.Incremental? null
					: task.IncrementalUseSince ? task.IncrementalSince.ToString("s")
					: (task.LastFoundModification > DateTime.MinValue ? task.LastFoundModification.ToString("s")
					: null));
			string txt = bldr.ToString();
			SaveFileDialog save = new SaveFileDialog();
			save.InitialDirectory = task.BaseFolder;
			// The suggested file is named after the task, with a .js extension.
			save.FileName = Path.GetFileNameWithoutExtension(task.Name) + ".js";
			save.Filter = "JScript files|*.js|All files|*";
			save.FilterIndex = 1;
			if (save.ShowDialog() == DialogResult.OK) 
			{
				using (StreamWriter sw = File.CreateText(save.FileName)) 
				{
					sw.Write(txt);
				}
			} 
			else 
			{
				// Cancelling the save dialog shows the script in a text window instead of writing
				// it.
				Zendavan.Rets.Connector.RichTextForm.Show(txt, task.Name, "JScript" );
			}
		}

		private void RunTask(bool test, string incrementalSince) 
		{
			// Keep lets the run go ahead without saving; Cancel stops it.
			if (SaveTaskIfDirty(true, SaveTask.Option.Save | SaveTask.Option.Keep
				| SaveTask.Option.Cancel ) == SaveTask.Option.Cancel) return;
			// Action codes for the scheduler: ' ' for a normal run, 'T' for a test, 'R' to resume.
			char action = ' ';
			if (test)
			{
				action = 'T';
			}
			else if (task.IsReadyForResume(false))
			{
				switch (MessageBox.Show("The task has previously failed and can be resumed. " +
					"\r\n\r\nResuming task, especially one that failed after loading significant amount of data, may save a lot of time and bandwidth."+
					"\r\n\r\nDo you want to resume the previous run?", "Resumable task", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
				{
					case DialogResult.No:
						break;
					case DialogResult.Yes:
						action = 'R';
						break;
					case DialogResult.Cancel:
						return;
				}
			}
            // The scheduler runs the task by name; progress comes back through
            // ctrlScheduler_TaskStatusChanged.
            ctrlScheduler.RunTask(task.Name, action);
        }


        private void runner_RequestTimedOut(object sender, RequestTimedOutEventArgs e)
        {
            TimeoutRetryForm dlg = new TimeoutRetryForm();

            // Unless the user confirms, the event args are left unchanged.
            if (dlg.ShowDialog(e) != DialogResult.OK)
            {
                return;
            }

            e.Retry = true;
            // A retry uses the timeout the user entered in the dialog.
            e.Timeout = dlg.Timeout;
        }

        private void ctrlScheduler_TaskStatusChanged(object sender, SchedulerCtrl.TaskStatusChangedEventArgs e)
        {
			MenuItem cancel = new MenuItem("Cancel", new EventHandler(CancelRunningTask));
            // Scheduler events can arrive on another thread; the handler runs itself again on the
            // UI thread and returns.
            if (this.InvokeRequired)
            {
                this.Invoke(
                    new EventHandler<SchedulerCtrl.TaskStatusChangedEventArgs>( ctrlScheduler_TaskStatusChanged ),
                    sender, e
                    );
                return;
            }
            switch (e.Change)
            {
                case SchedulerCtrl.TaskStatus.Started:
                    // Each running task gets a running-menu entry tagged with its name and holding
                    // a Cancel item. CancelRunningTask reads that tag to know which task to abort.
                    MenuItem parent = new MenuItem(e.Task);
                    parent.Tag = e.Task;
                    cancel.Click += new EventHandler(CancelRunningTask);
                    parent.MenuItems.Add(cancel);
                    this.mnuTaskRunning.MenuItems.Add(parent);
                    // Run and test are disabled only when the started task is the selected one.
                    this.EnableRunTaskGui(!(taskList1.SelectedTask == e.Task));
                    this.ShowStatus(e.Message);
                    taskList1.ShowTaskStatus(e.Task, e.Status);
                    break;
                case SchedulerCtrl.TaskStatus.Progress:
                    this.ShowStatus(e.Message);
                    break;
                case SchedulerCtrl.TaskStatus.Finished:
                    // The finished task's list entry is refreshed from its file, with the result
                    // reported.
                    this.Invoke(new RescanTaskDelegate(taskList1.RescanTask), Task.FilePath(e.Task), true);
                    if (taskList1.SelectedTask == e.Task)
                    {
                        this.EnableRunTaskGui(true);
                    }
                    // Matching entries are collected first and removed afterwards, so the menu is
                    // not changed while it is being enumerated.
                    List<MenuItem> deleteCandidates = new List<MenuItem>();
                    foreach (MenuItem item in this.mnuTaskRunning.MenuItems)
                    {
                        string tag = item.Tag as string;
                        if (tag != null && tag == e.Task)
                        {
                            deleteCandidates.Add(item);
                        }
                    }
                    foreach (MenuItem del in deleteCandidates)
                    {
                        this.mnuTaskRunning.MenuItems.Remove(del);
                    }
                    this.ShowStatus("");
                    taskList1.ShowTaskStatus(e.Task, e.Status);
                    break;
                case SchedulerCtrl.TaskStatus.Log:
                    // Log events open a viewer titled after the task; e.Status is passed in the
                    // viewer's file-name slot.
                    LogViewer.Show(e.Message, "Log: " + e.Task, e.Status, DateTime.Now);
                    break;
            }
        }

        private void CancelRunningTask(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            // The task name is in the Tag of the Cancel item's parent entry; any other tag is
            // ignored.
            string fileName = item.Parent.Tag as string;
            if (fileName != null)
            {
                ctrlScheduler.AbortTask(fileName);
            }
            // The item is disabled so the abort cannot be requested twice; the entry itself goes
            // away when the Finished status arrives.
            item.Enabled = false;
        }

		#endregion

		#region IStatusView methods: Show Status, Show Error Status, Show WarningStatus

		/// <summary>
		/// Shows a regular status message in the status bar
		/// </summary>
		public void ShowStatus(string message)
		{
			// All three IStatusView methods write to the same status panel, with no separate
			// styling for errors or warnings.
			this.ShowInStatusBar( message );
		}

		/// <summary>
		/// Shows an error message in the status bar
		/// </summary>
		public void ShowErrorStatus(string message)
		{
			this.ShowInStatusBar( message );
		}

		/// <summary> Shows a warning in the status bar </summary>
		public void ShowWarningStatus(string message)
		{
			this.ShowInStatusBar( message );
		}

		private delegate void ShowInStatusBarDelegate(string message);

		private void ShowInStatusBar(string message)
		{
			// Callers may be on worker threads, so the text is written on the UI thread.
			if (barStatus.InvokeRequired) 
			{
				this.Invoke( new ShowInStatusBarDelegate( ShowInStatusBar ), message );
				return;
			}
			sbpStatus.Text = message;
		}

		/// <summary> Shows the license agreement </summary>
		private void mnuHelpLicense_Click(object sender, EventArgs e)
		{
			ShowLicenseAgreement();
		}

		/// <summary>
		/// Shows the license agreement
		/// </summary>
		public static void ShowLicenseAgreement()
		{
			try 
			{
				RichTextForm form;
			    // The RTF file is read from the folder of the running assembly. The stream is
			    // closed once the RichTextForm has been built.
			    using (Stream stream = File.OpenRead(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
			        "AlmeLio RETS Connector License Agreement.rtf")))
			    {
			        form = new RichTextForm(stream, "AlmeLio RETS Connector License Agreement", "");
			    }
				form.WordWrap = true;
				// The form is enlarged to at least 600 by 800 pixels but never shrunk.
				if (form.Width < 600) form.Width = 600;
				if (form.Height < 800) form.Height = 800;
				form.Show();
			}
			catch (Exception ex) 
			{
				MessageBox.Show("Unable to show the License Agreement.\r\n"+ex.Message);
			}
		}

		#endregion

        private void mnuTaskCopy_Click(object sender, EventArgs e)
        {
            // Opens the import dialog with the current task's name, or null when no task is
            // loaded.
            new DialogImportTask(this, task?.Name).ShowDialog();
        }

        private void mnuTaskRename_Click(object sender, System.EventArgs e)
		{
			try 
			{
				// Renaming saves the task, so only a loaded, clean task can be renamed.
				if (task != null && !task.IsDirty) 
				{
					WarnAboutLegacyTaskModification();
					string oldname;
					string newname = oldname = task.Name;
					// The prompt repeats while the user enters a name that differs from the old
					// one and whose task file already exists; once the name differs, the prompt
					// adds an "already exists" line. Example: renaming "A" to "B" while B exists
					// asks again; entering "C" ends the loop. Cancel returns null.
					while ((newname = CYLATRA.Utils.PromptBox.GetReply("", 
						(oldname == newname ? "":
							"Task " + newname + " already exists.\r\n"
						)
						+ "Rename task '" + task.Name + "' to:", newname, "Rename Task"))
						!= null && oldname != newname && File.Exists(Task.FilePath(newname)));
					// Cancel, or keeping the same name, changes nothing.
					if (newname != null && oldname != newname)
					{
						task.Name = newname;
						// The task is saved under its new name before the old file is recycled, so
						// a failed save leaves the old file in place.
						task.Save();
						Recycler.Recycle(Task.FilePath(oldname));
						ctrlScheduler.LoadNewTask();
						taskList1.RescanTasks( false );
						taskList1.SelectedTask = newname;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unable to rename task:\r\n" + ExceptionHandler.ExceptionInfo(ex), 
					"Error renaming a task", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// After a failure, the form reloads from what is on disk and selects whatever task
				// the list now selects.
				UnloadTask();
				taskList1.RescanTasks( false );
				SelectTask( Task.FilePath( taskList1.SelectedTask ) );
			}
		}

		#region License info

		/// <summary>
		/// Changes the base folder for this user
		/// </summary>
		private void mnuSettingsBasefolder_Click(object sender, System.EventArgs e)
		{
			try 
			{
				FolderBrowserDialog dlg = new FolderBrowserDialog();
				// A null setting is replaced by an empty path, so the dialog starts with no folder
				// selected.
				dlg.SelectedPath = Zendavan.Rets.Connector.Properties.Settings.Default.BaseFolder ?? "";
				if (dlg.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				if (!Directory.Exists(dlg.SelectedPath)) 
				{
					// A folder typed into the dialog that does not exist yet is created before it
					// is stored.
					Directory.CreateDirectory(dlg.SelectedPath);
				}
				Zendavan.Rets.Connector.Properties.Settings.Default.BaseFolder = dlg.SelectedPath;
				Zendavan.Rets.Connector.Properties.Settings.Default.Save();
				//Set default folder to this new base
				Environment.CurrentDirectory = dlg.SelectedPath;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ExceptionHandler.ExceptionInfo(ex), "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

        private void menuSettingsEmailcfg_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the settings XML with the program the shell associates with the file.
                System.Diagnostics.Process.Start(Path.Combine(Task.SettingsFolder, "EmailSettings.xml"));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to show the email configuration file: \r\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

		/// <summary>
		/// Opens the new version of the Scheduler Monitor
		/// </summary>
		private void mnuViewMonitor_Click(object sender, EventArgs e)
		{
			try 
			{
				// The monitor is started from the same folder as this assembly.
				System.Diagnostics.Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "RetsConnectorMonitor.exe") );
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unable to start the Scheduler Monitor: \r\n" + ex.Message,
					"Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#endregion
	
		#region Server menu

		/// <summary>
		/// Registers the server into the server list
		/// </summary>
		private void mnuTaskRegServer_Click(object sender, EventArgs e)
		{
			try 
			{
				// The server record is built from the task's connection details with an empty
				// password.
				RetsServerInfo server = new RetsServerInfo((IDEScoder)null);
				server.Name = task.ServerName;
				server.Url = task.LoginUrl; 
				server.RetsVersion = task.RetsVersion;
				server.UserName = task.UserName;
				server.Password = "";
				server.Offset = task.ServerSupportsOffset;
				server.QueryTimeOffset = task.ServerQueryTimeOffset;
				server.UserAgent = task.UserAgent;
				server.UserAgentPassword = task.UserAgentPassword;
				server.Payload = task.PayloadName;
				// An existing matching server is only reported; nothing is added.
				RetsServerInfo existing = RetsServerInfo.List.FindServer( server );
				if (existing!=null) 
				{
					MessageBox.Show("Task's server is already registered as " 
						+ existing.Name, "Server already registered",
						MessageBoxButtons.OK, MessageBoxIcon.Information );
				} 
				else if (RetsServerInfo.List.CanAdd(true))
				{
					string name = server.Name;
					int index = 0;
					// A free name is found by adding a counter. Example: if "Srv" is taken, "Srv -
					// 1" is tried, then "Srv - 2", and so on.
					while (RetsServerInfo.List.FindServer( name ) != null)
					{
						name = string.Format("{0} - {1}", server.Name, ++index);
					}
					server.Name = name;
					ServerSettings dlg = new ServerSettings();
				    dlg.SetServerInfo(server);
                    dlg.UpdateUserAgent();
					// Closing the settings dialog without OK adds nothing.
					if (dlg.ShowDialog() != DialogResult.OK) return;

					dlg.GetServerInfo(server);
					// The edited server details are applied to the tasks that use them before the
					// server is added to the list.
					SpreadServerChangesForm.Process(dlg, server, this);
					RetsServerInfo.List.Add( server );
				}
                    
			}
			catch (Exception ex)
			{
				MessageBox.Show( this, ExceptionHandler.ExceptionInfo(ex), "Unable to register a server",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void mnuTaskStealPwd_Click(object sender, EventArgs e)
		{
		}

		private void mnuToolsExtrafeatures_Click(object sender, EventArgs e)
		{
			try
			{
				Zendavan.Rets.UserAuth.AppUser.Current.RequestFeatureUpgrade();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unable to show the Update Request form.\r\n" + ex.Message);
			}
		}
		
		#endregion

		#region Help menu: Home Call

		/// <summary>
		/// Asks the scheduler service to check client's registration
		/// </summary>
		private void mnuCheckRegistration_Click(object sender, EventArgs e)
		{
			bool allow;
			try 
			{
				// HomeCall goes through the scheduler control. An exception is traced and counts
				// as a failed check, as a false result does.
				allow = this.ctrlScheduler.HomeCall();
				NewVersionAlert.Alert(false);
			}
			catch (Exception ex) 
			{
				CYLATRA.Utils.Diagnostics.Trace(GetType(), "Unable to check registration: {0}", ex.Message);
				allow = false;
			}
			if (!allow) MessageBox.Show("Unable to check registration. Please make sure the RetsConnectorScheduler service is running.", "Registration check failed",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void mnuCheckComm_Click(object sender, EventArgs e)
		{
			ctrlScheduler.CheckHomecallConnection();
		}

		private void mnuSettingsCheckNewVersions_Click(object sender, EventArgs e)
		{
			NewVersionAlert.Alert( true );
		}

		private void mnuSettingsPersonalInfo_Click(object sender, System.EventArgs e)
		{
			new UserInfoForm().ShowDialog();
		}

		private void mnuDebugInfo_Click(object sender, EventArgs e)
		{
			new TraceSettings().ShowDialog();
		}

		#endregion
	
		#region RetsMetadata.IMetadataBrowserAssigner IMetadataBrowserAssigner.Tasks

		/// <summary>
		/// Returns a list of current tasks that reference the information
		/// about the server. This function operates at the protocol level.
		/// </summary>
		public IEnumerable<Task> Tasks()
		{
			// Scans the working folder for *.fir files lazily, each time the result is enumerated.
			foreach (string path in Directory.GetFiles(Task.WorkingFolder, "*.fir"))
			{
				// The path comparison ignores case. For the loaded task, the in-memory instance
				// (with any unsaved edits) is returned instead of a fresh copy from disk.
				if (task != null && string.Compare(path, task.Path, true)==0) 
				{
					yield return task;
				} 
				else 
				{
					Task current = null;
					try 
					{
						current = Task.LoadFrom(path);
					}
					catch (UnauthorizedAccessException)
					{
					}
					catch (Exception)
					{
						throw;
					}
					if (current != null) 
					{
						yield return current;
					}
				}
			}
		}

		/// <summary>
		/// Returns a list of current tasks that reference the information
		/// about the server. This function operates at the server level
		/// and will determine all tasks assigned to the server name
		/// If there is a task that refrences a server at the protocol
		/// level but is not attached to a server, it will be returned
		/// as a match.
		/// </summary>
		public IEnumerable<Task> Tasks(RetsServerInfo server, string url, string username, 
			string useragent, string payload)
		{
			foreach (Task tt in this.Tasks())
			{
				// A task whose ServerName matches is always included. Otherwise login URL, user
				// name, user agent and payload must all match, ignoring case.
				if (tt == null) continue;
				if (tt.ServerName == server.Name) //if name matches, this assignment must be kept
				{
					yield return tt;

				} 
				else if (string.Compare(tt.LoginUrl, url, true) == 0 
					&& string.Compare(tt.UserName, username, true) == 0 
					&& string.Compare(tt.UserAgent, useragent, true) == 0 
					&& string.Compare(tt.PayloadName, payload, true) == 0) 
				{
					yield return tt;
				}
			}
		}

		/// <summary>
		/// Returns a list of current task names that reference the information
		/// about the server. This function operates at the protocol level.
		/// </summary>
		public IEnumerable<string> TaskNames(RetsServerInfo server, string url, string username, 
			string useragent, string payload)
		{
			// Yields just the names of the tasks that Tasks(server, ...) matches.
			foreach (Connector.Task task in this.Tasks( server, url, username, useragent, payload ))
			{
				yield return task.Name;
			}
		}

		#endregion

		#region RetsMetadata.IMetadataBrowserAssigner IMetadataBrowserAssigner.Assign, HandleCache

		/// <summary>
		/// Assigns the server to the task and caches/saves everything as necessary
		/// for this assignment change.
		/// </summary>
		public bool Assign(Task task, RetsServerInfo server) 
		{
            // Returns false without changing anything when either argument is null.
            if (task == null || server == null)
                return false;
			bool wasDirty = task.IsDirty;
			task.ServerName = server.Name;
			task.LoginUrl = server.Url;
			task.UserName = server.UserName;
			task.Password = server.Password;
			task.RetsVersion = server.RetsVersion;
			task.PayloadName = server.Payload;
			task.ServerSupportsOffset = server.Offset;
			task.SetUserAgent( server.UserAgent, server.UserAgentPassword );
			// A task that was clean is saved at once so it stays clean; one that already had
			// unsaved edits is left dirty, with the new server details added to those edits.
			if (wasDirty == false) task.Save();

			return true;
		}

		/// <summary>
		/// Is called when a server was assigned to a task. If the server
		/// uses the same protocol details as the cached username and
		/// password, then that cached metadata bit is deleted. It will
		/// be up to the program to obtain updated metadata.
		/// </summary>
		public bool HandleCache( RetsServerInfo server )
		{
			// If the cached getter's password differs from the server's, that cache entry is
			// removed so the next request builds a new one. The method always returns true.
			MetadataGetter item = MetadataGetter.Get(server, false);
			if (item.Password != server.Password) 
			{
				MetadataGetter.Remove( item );
			}
			return true;
		}

		#endregion
	}
}
