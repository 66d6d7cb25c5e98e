/*
 * Drives the program's Windows Forms windows inside xUnit tests. MainWindowUi runs each body on an
 * STA thread of its own and pumps messages until a condition holds. It answers dialogs with a
 * timer that also ticks inside modal loops, and it reaches private fields and handlers by
 * reflection. MainWindowTests use these helpers on the task list, task files, import and export,
 * trace settings and personal details, and put shared files and settings back afterwards.
 * SchedulerCtrlTests point the control at a pipe name of their own and play the service's side
 * with a Broadcaster, checking the commands it receives and the messages the window shows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALVOLIX.NamedPipe;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.Audit;
using Zendavan.Rets.Connector.Scripting;
using Zendavan.Rets.UserAuth;
using Xunit;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>Runs windows in a test as the program's UI thread does, and answers their dialogs.</summary>
    static class MainWindowUi
    {
        /// <summary>Runs the body on a thread of its own with a message loop, as the program's UI thread.</summary>
        public static void Run(Action body)
        {
            // Holds an exception from the UI thread so it can be rethrown on the test thread,
            // where xUnit sees it.
            Exception error = null;
            var thread = new Thread(() => {
                try {
                    MainWindowForms.KeepingUiErrors(() => {
                        // Forms the body opened on this thread are disposed even when it throws,
                        // so no window outlives the test.
                        try { body(); }
                        finally { foreach (Form f in Open<Form>()) f.Dispose(); }
                    });
                }
                catch (Exception e) { error = e; }
            });
            // Windows Forms windows and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // As a background thread it cannot keep the test process alive if it hangs past the
            // timeout.
            thread.IsBackground = true;
            thread.Start();
            // Waits at most two minutes (120000 ms) for the body to finish.
            Assert.True(thread.Join(120000), "the UI thread did not finish");
            // The caught exception becomes the InnerException, so its stack trace is kept.
            if (error != null) throw new Exception("On the UI thread: " + error.Message, error);
        }

        /// <summary>Lets the window work until the condition holds.</summary>
        public static void Pump(Func<bool> until, string what)
        {
            // Gives up after 20 seconds with a TimeoutException that names what was awaited.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!until()) {
                if (DateTime.Now > end) throw new TimeoutException("waited in vain for " + what);
                // DoEvents runs the pending messages of this thread, so timers and handlers can
                // make the condition come true; the 10 ms sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Acts on each window that opens while the returned object lives (modal ones included:
        /// the timer ticks in their message loop too).
        /// </summary>
        public static IDisposable Answer(Func<Form, bool> match, Action<Form> act)
        {
            // Forms already acted on, so each window gets act at most once even though the timer
            // keeps ticking while it stays open.
            var handled = new HashSet<Form>();
            // A Windows Forms timer ticks on the thread whose message loop runs, so Answer must be
            // called on the UI thread and act runs there; it checks every 50 ms.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                // A form counts only while visible; a form not yet shown is left for a later tick,
                // and handled.Add comes last so a form is marked only once it matches.
                foreach (Form f in Open<Form>())
                    if (f.Visible && match(f) && handled.Add(f)) act(f);
            };
            timer.Start();
            // Disposing the returned timer stops the answers, so a using block limits them to the
            // calls inside it.
            return timer;
        }

        /// <summary>The open windows of this thread (other tests may have theirs open meanwhile).</summary>
        public static T[] Open<T>() where T : Form
        {
            // A form whose handle belongs to another thread has InvokeRequired true and is left
            // out.
            return Application.OpenForms.OfType<T>().Where(f => !f.InvokeRequired).ToArray();
        }

        /// <summary>
        /// Matched by type name rather than by type.
        /// </summary>
        public static bool IsMessageBox(Form f) { return f.GetType().Name == "MessageBoxForm"; }

        /// <summary>The text of a message box (Mono's MessageBoxForm keeps it in msgbox_text).</summary>
        public static string MessageText(Form f)
        {
            // Reads the private instance field by reflection.
            return (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        /// <summary>
        /// Searches all descendants and takes the first match; if none is found, indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true)[0]; }

        public static Button ButtonNamed(Control parent, string text)
        {
            // Matches the caption, taking the first button in depth-first order; First throws when
            // none matches.
            return All(parent).OfType<Button>().First(b => b.Text == text);
        }

        public static IEnumerable<Control> All(Control parent)
        {
            // Pre-order walk: each control comes before its own children.
            foreach (Control c in parent.Controls) {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        public static object Field(object o, string name)
        {
            // Reads a private instance field by reflection, such as a form's control or its loaded
            // task.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static void Invoke(object o, string handler)
        {
            // Calls a private event handler as a click would, with a null sender and
            // EventArgs.Empty.
            o.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }
    }

    /// <summary>
    /// The main window's jobs (RetsConnector): the task list, the task commands, the
    /// Scheduler's client side, settings and the debug trace settings. Tasks made here are named
    /// main-... and removed afterwards; the machine's shared files they touch are put back. Mono's
    /// Windows Forms crash with windows on two threads at once, so these run alone.
    /// </summary>
    [Collection(MainWindowForms.Name)]
    public class MainWindowTests
    {
        /// <summary>
        /// Login URL of every task made here; the task list's host column and the generated script
        /// show it.
        /// </summary>
        const string LoginUrl = "http://127.0.0.1:6107/rets/login";


        static Task NewTask(string name)
        {
            // Tasks are built with this RETS version; everything else comes from the constructor.
            return new Task(name, LoginUrl, RetsServerFixture.User, RetsServerFixture.Password) { RetsVersion = "RETS/1.7.2" };
        }

        /// <summary>
        /// Reads a task file. Task lists of the tests stop their watchers when disposed
        /// (MainWindowForms.StopWithDispose): none reads the file at the same moment.
        /// </summary>
        static Task Load(string name)
        {
            return Task.LoadFrom(Task.FilePath(name));
        }

        static void Remove(params string[] names)
        {
            // File.Delete does nothing for a missing file, so names that were never created can be
            // passed.
            foreach (string name in names) File.Delete(Task.FilePath(name));
        }

        /// <summary>
        /// Six hex characters of a new Guid keep the names of repeated runs apart.
        /// </summary>
        static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void SaveTaskOffersTheGivenChoicesAndClosingItCancels()
        {
            MainWindowUi.Run(() => {
                string[] offered = null;
                // Records the dialog's button captions, sorted, and then picks Discard changes.
                using (MainWindowUi.Answer(f => f is SaveTask, f => {
                    offered = MainWindowUi.All(f).OfType<Button>().Select(b => b.Text).OrderBy(t => t).ToArray();
                    MainWindowUi.ButtonNamed(f, "Discard changes").PerformClick();
                }))
                    Assert.Equal(SaveTask.Option.Discard, SaveTask.Show(null, "Save task?",
                        SaveTask.Option.Save | SaveTask.Option.Discard | SaveTask.Option.Cancel));
                // One button for each flag passed, with these captions.
                Assert.Equal(new[] { "Cancel", "Discard changes", "Save" }, offered);

                // The main window takes None for a failure; a window closed without a choice
                // cancels what was about to happen instead.
                using (MainWindowUi.Answer(f => f is SaveTask, f => f.Close()))
                    Assert.Equal(SaveTask.Option.Cancel, SaveTask.Show(null, "Save task?", SaveTask.Option.Keep | SaveTask.Option.Cancel));
            });
        }

        [Fact]
        public void TaskListListsTheFolderAndDeleteSelectsTheTaskBefore()
        {
            // A folder of its own in the temp folder, so the list shows exactly these three tasks.
            string dir = Path.Combine(Path.GetTempPath(), Unique("main-list"));
            Directory.CreateDirectory(dir);
            // The folder is removed recursively even when the UI thread failed.
            try {
                foreach (string name in new[] { "main-a", "main-b", "main-c" })
                    NewTask(name).Save(Path.Combine(dir, name + ".fir"));
                MainWindowUi.Run(() => {
                    var form = new Form();
                    var list = MainWindowForms.StopWithDispose(new TaskList { Dock = DockStyle.Fill });
                    form.Controls.Add(list);
                    list.WorkingFolder = dir;
                    form.Show();
                    ListView view = MainWindowUi.Find<ListView>(list, "lstTasks");
                    // The items arrive only while messages are pumped, so the test waits for them
                    // before reading.
                    MainWindowUi.Pump(() => view.Items.Count == 3, "three tasks listed");
                    Assert.Equal(new[] { "main-a", "main-b", "main-c" }, view.Items.Cast<ListViewItem>().Select(i => i.Text));
                    // The third column of main-c shows the host of its login URL.
                    Assert.Equal("127.0.0.1", view.Items[2].SubItems[2].Text);

                    list.SelectedTask = "main-c";
                    MainWindowUi.Pump(() => list.SelectedTask == "main-c", "main-c selected");
                    list.DeleteCurrentTask();
                    // Deleting removes the file and moves the selection to the task listed before
                    // it, main-b here.
                    Assert.False(File.Exists(Path.Combine(dir, "main-c.fir")));
                    Assert.Equal("main-b", list.SelectedTask);
                    Assert.Equal(new[] { "main-a", "main-b" }, view.Items.Cast<ListViewItem>().Select(i => i.Text));
                    form.Close();
                });
            } finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void MainWindowListsATaskShowsItsLogScriptsItAndRenamesIt()
        {
            string name = Unique("main-main"), renamed = name + "-renamed";
            string log = Path.Combine(Path.GetTempPath(), name + ".log");
            // A two-line log that the viewer must show.
            File.WriteAllText(log, "Running task \"" + name + "\"\nTask finished\n");
            Task task = NewTask(name);
            // LastLogName points the task at that log, which the view-logfile handler opens.
            task.LastLogName = log;
            task.Save();
            try {
                MainWindowUi.Run(() => {
                    var main = new MainForm();
                    main.Show();
                    var list = MainWindowForms.StopWithDispose((TaskList)MainWindowUi.Field(main, "taskList1"));
                    // The selection is set again on each pass, since the list may not contain the
                    // task yet the first time.
                    MainWindowUi.Pump(() => { list.SelectedTask = name; return list.SelectedTask == name; }, "the task listed and selected");
                    // Reads the window's private task field until the selected task has been
                    // loaded into it.
                    MainWindowUi.Pump(() => (MainWindowUi.Field(main, "task") as Task)?.Name == name, "the task loaded");

                    // Handlers are called by name through reflection, as their menu items would
                    // call them.
                    MainWindowUi.Invoke(main, "mnuViewLogfile_Click");
                    LogViewer viewer = MainWindowUi.Open<LogViewer>().Single();
                    Assert.Equal(name + " (Log)", viewer.Text);
                    Assert.Contains("Task finished", MainWindowUi.All(viewer).OfType<RichTextBox>().Single().Text);

                    // Without a file chosen for it, the script is shown instead.
                    var messages = new List<string>();
                    // One answerer records message boxes and the other cancels the dialog form;
                    // the empty list checked below shows that no message box came up.
                    using (MainWindowUi.Answer(MainWindowUi.IsMessageBox, f => { messages.Add(MainWindowUi.MessageText(f)); f.Close(); }))
                    using (MainWindowUi.Answer(f => f.GetType().Name == "DialogForm", f => MainWindowUi.ButtonNamed(f, "Cancel").PerformClick()))
                        MainWindowUi.Invoke(main, "btGenerateScript_Clicked");
                    Assert.Empty(messages);
                    // The log viewer opened above is left out, leaving the script window.
                    RichTextForm script = MainWindowUi.Open<RichTextForm>().Single(f => !(f is LogViewer));
                    string js = MainWindowUi.All(script).OfType<RichTextBox>().Single().Text;
                    // The script echoes the task name and logs in with the task's login URL.
                    Assert.Contains("WScript.Echo(\"Running script \"+\"" + name + "\");", js);
                    Assert.Contains("if(client.Login(\"" + LoginUrl + "\",username,password)) {", js);

                    // The task's server is in no server list: renaming it warns first.
                    using (MainWindowUi.Answer(MainWindowUi.IsMessageBox, f => { messages.Add(MainWindowUi.MessageText(f)); f.Close(); }))
                    using (MainWindowUi.Answer(f => f is CYLATRA.Utils.PromptBox, f => {
                        // Types the new name into the prompt's only text box and confirms it.
                        MainWindowUi.All(f).OfType<TextBox>().Single().Text = renamed;
                        MainWindowUi.ButtonNamed(f, "OK").PerformClick();
                    }))
                        MainWindowUi.Invoke(main, "mnuTaskRename_Click");
                    Assert.StartsWith("Your task uses a server which you do not have in your server definitions.", messages.Single());
                    // The rename moves the file and rewrites the name stored inside it.
                    Assert.True(File.Exists(Task.FilePath(renamed)));
                    Assert.False(File.Exists(Task.FilePath(name)));
                    Assert.Equal(renamed, Load(renamed).Name);
                    MainWindowUi.Pump(() => list.SelectedTask == renamed, "the renamed task selected");
                    main.Close();
                });
            } finally {
                // Deletes both names, since a failed step may leave either one.
                Remove(name, renamed);
                File.Delete(log);
            }
        }

        [Fact]
        public void ExportedTaskImportsUnderANewNameAndCopyRefusesATakenName()
        {
            string name = Unique("main-exp"), imported = name + "-imported", copy = "Copy of " + imported;
            // Export target in the temp folder, named after the task.
            string dir = Path.Combine(Path.GetTempPath(), name);
            // Saved to the working folder, so the task appears in the export list.
            NewTask(name).Save();
            try {
                MainWindowUi.Run(() => {
                    var messages = new List<string>();
                    // Every message box inside this block is recorded and closed.
                    using (MainWindowUi.Answer(MainWindowUi.IsMessageBox, f => { messages.Add(MainWindowUi.MessageText(f)); f.Close(); })) {
                        var export = new DialogExportTasks();
                        export.Show();
                        CheckedListBox tasks = MainWindowUi.Find<CheckedListBox>(export, "lstTasks");
                        // Checks the task at its position in the list.
                        tasks.SetItemChecked(tasks.Items.IndexOf(name), true);
                        MainWindowUi.Find<TextBox>(export, "txtFolder").Text = dir;
                        MainWindowUi.ButtonNamed(export, "Export").PerformClick();
                        Assert.Equal(DialogResult.OK, export.DialogResult);
                        // The last message is the export's confirmation.
                        Assert.Equal("1 task(s) exported to " + dir, messages.Last());
                        Assert.True(File.Exists(Path.Combine(dir, name + ".fir")));
                        export.Close();

                        var import = new DialogImportTask(null);
                        import.Show();
                        MainWindowUi.Find<TextBox>(import, "txtSource").Text = Path.Combine(dir, name + ".fir");
                        MainWindowUi.Find<TextBox>(import, "txtName").Text = imported;
                        MainWindowUi.ButtonNamed(import, "OK").PerformClick();
                        Assert.Equal(DialogResult.OK, import.DialogResult);
                        import.Close();
                        Task back = Load(imported);
                        Assert.Equal(imported, back.Name);
                        Assert.Equal(LoginUrl, back.LoginUrl);

                        // Copy offers "Copy of <name>"; a second copy under that name is refused
                        // and the first copy stays as it was.
                        for (int i = 0; i < 2; i++) {
                            // With the second argument, the dialog starts with the name "Copy of "
                            // plus the task's name.
                            var copying = new DialogImportTask(null, imported);
                            copying.Show();
                            Assert.Equal(copy, MainWindowUi.Find<TextBox>(copying, "txtName").Text);
                            MainWindowUi.ButtonNamed(copying, "OK").PerformClick();
                            // The first pass saves the copy; the second finds the name taken and
                            // leaves DialogResult None, so the dialog stays open.
                            Assert.Equal(i == 0 ? DialogResult.OK : DialogResult.None, copying.DialogResult);
                            copying.Close();
                        }
                        // The first message came from the export, so a count of two means the
                        // refusal arrived.
                        MainWindowUi.Pump(() => messages.Count == 2, "the refusal");
                        Assert.Equal("Task " + copy + " already exists. Please choose another name.", messages[1]);
                        Assert.Equal(copy, Load(copy).Name);
                    }
                });
            } finally {
                Remove(name, imported, copy);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TraceSettingsWritesTheLinesTheWatcherReads()
        {
            // The config file is shared by the machine, so its text is kept here and written back
            // in finally; null records that it did not exist.
            string cfg = TraceSettings.ConfigFile;
            string saved = File.Exists(cfg) ? File.ReadAllText(cfg) : null;
            string trace = Path.Combine(Path.GetTempPath(), Unique("main-trace") + ".log");
            try {
                Directory.CreateDirectory(Path.GetDirectoryName(cfg));
                // A tab and extra spaces around + check how freely lines are parsed, and the
                // Monitor line has no file.
                File.WriteAllLines(cfg, new[] { "# kept as it is", "Connector\t+  " + trace, "Runner - " + trace + ".runner", "Monitor +" });
                // Only a tag with "+" and a file traces: a "-" line or a missing file does not.
                Assert.Equal(new[] { "Connector" }, TraceSettings.TracingParts());

                MainWindowUi.Run(() => {
                    var form = new TraceSettings();
                    form.Show();
                    // The form reads the same file: Connector is checked, and Runner's file name
                    // shows even though Runner is off.
                    Assert.True(MainWindowUi.Find<CheckBox>(form, "chkConnector").Checked);
                    Assert.Equal(trace + ".runner", MainWindowUi.Find<TextBox>(form, "txtRunner").Text);
                    MainWindowUi.Find<CheckBox>(form, "chkConnector").Checked = false;
                    MainWindowUi.Find<CheckBox>(form, "chkRunner").Checked = true;
                    MainWindowUi.ButtonNamed(form, "OK").PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    form.Close();
                });
                // The file is rewritten with one space around each sign, the comment is kept, and
                // the Monitor line without a file is dropped.
                Assert.Equal(new[] { "# kept as it is", "Connector - " + trace, "Runner + " + trace + ".runner" }, File.ReadAllLines(cfg));
                Assert.Equal(new[] { "Runner" }, TraceSettings.TracingParts());
                // A watcher for Runner takes the Runner line's file as the trace file.
                using (new CYLATRA.Utils.Diagnostics.TraceConfigWatcher(cfg, "Runner", null))
                    Assert.Equal(trace + ".runner", CYLATRA.Utils.Diagnostics.TraceFileName);
            } finally {
                if (saved == null) File.Delete(cfg); else File.WriteAllText(cfg, saved);
                File.Delete(trace);
                File.Delete(trace + ".runner");
            }
        }

        [Fact]
        public void PersonalInfoIsKeptOnlyOnceAcceptable()
        {
            UserInfo info = AppUser.Current.UserInfo;
            // The current user's details are shared state, put back in finally.
            string saved = info.Code;
            try {
                info.Code = "earlier details";
                MainWindowUi.Run(() => {
                    var messages = new List<string>();
                    using (MainWindowUi.Answer(MainWindowUi.IsMessageBox, f => { messages.Add(MainWindowUi.MessageText(f)); f.Close(); })) {
                        var form = new UserInfoForm();
                        form.Show();
                        TextBox details = MainWindowUi.All(form).OfType<TextBox>().Single();
                        Assert.Equal("earlier details", details.Text);
                        // Whitespace only is refused: a message appears, the dialog stays open and
                        // the stored details stay unchanged.
                        details.Text = "  ";
                        MainWindowUi.ButtonNamed(form, "OK").PerformClick();
                        MainWindowUi.Pump(() => messages.Count == 1, "the refusal");
                        Assert.Equal(DialogResult.None, form.DialogResult);
                        Assert.Equal("earlier details", AppUser.Current.UserInfo.Code);

                        details.Text = "A. Tester, Example Co, tester@example.com";
                        // Text that is not blank is accepted, stored and reported as acceptable.
                        MainWindowUi.ButtonNamed(form, "OK").PerformClick();
                        Assert.Equal(DialogResult.OK, form.DialogResult);
                        form.Close();
                    }
                });
                Assert.Equal("A. Tester, Example Co, tester@example.com", AppUser.Current.UserInfo.Code);
                Assert.True(AppUser.Current.UserInfo.IsAcceptable);
            } finally { AppUser.Current.UserInfo.Code = saved; }
        }
    }

    /// <summary>
    /// The main window's side of the Scheduler's pipe (SchedulerCtrl), against a broadcaster that
    /// answers as the Scheduler does while the home-call lease is dead. The pipe gets a name of its
    /// own, so a Scheduler running on this machine is not disturbed.
    /// </summary>
    [Collection(MainWindowForms.Name)]
    public class SchedulerCtrlTests : IDisposable
    {
        /// <summary>
        /// The control's private static pipe name, replaced in each test.
        /// </summary>
        static readonly FieldInfo SchedulerPipe = typeof(SchedulerCtrl).GetField("schedulerPipe", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// xUnit makes a new instance for each test, so the name is captured before every test and
        /// Dispose puts it back after it.
        /// </summary>
        readonly object savedPipe = SchedulerPipe.GetValue(null);

        public void Dispose() { SchedulerPipe.SetValue(null, savedPipe); }

        static string UseOwnPipe()
        {
            // Eight hex characters of a new Guid.
            string name = "i7sched" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SchedulerPipe.SetValue(null, name);
            return name;
        }

        static void Notify(Broadcaster scheduler, string listener, string code, params string[] args)
        {
            // Encodes the code followed by its arguments and writes only to the listener that sent
            // the command.
            scheduler.Write(listener, Pipe.Encode(new[] { code }.Concat(args).ToArray()));
        }

        [Fact]
        public void RunCancelAndHomeCallReachTheSchedulerAndItsAnswersShow()
        {
            string pipe = UseOwnPipe();
            var heard = new BlockingCollection<string>();
            using (var scheduler = new Broadcaster(pipe)) {
                // Managing events with cause Unknown carry commands from clients; the others are
                // skipped.
                scheduler.Managing += (s, e) => {
                    if (e.cause != Broadcaster.ManagingAction.Unknown) return;
                    heard.Add(e.message);
                    // A run command such as RTmain-task is answered with TRD and the text after
                    // its first two characters, and the control shows this as a refusal.
                    if (e.message[0] == 'R')
                        Notify(scheduler, e.listener, "TRD", e.message.Substring(2));
                    // A home call gets HCL and then FLG carrying a failed ConnectionError's data.
                    if (e.message[0] == 'H') {
                        Notify(scheduler, e.listener, "HCL", "");
                        Notify(scheduler, e.listener, "FLG", new ConnectionError(ConnectionError.Result.Failed, "refused by the stand-in").Data("Failed"));
                    }
                };
                MainWindowUi.Run(() => {
                    var form = new Form();
                    var ctrl = new SchedulerCtrl();
                    form.Controls.Add(ctrl);
                    var changes = new List<SchedulerCtrl.TaskStatusChangedEventArgs>();
                    ctrl.TaskStatusChanged += (s, e) => changes.Add(e);
                    form.Show();
                    var messages = new List<string>();
                    using (MainWindowUi.Answer(f => f.GetType().Name == "MessageBoxForm", f => { messages.Add(MainWindowUi.MessageText(f)); f.Close(); })) {
                        // The 'T' argument travels as the second character of the command.
                        ctrl.RunTask("main-task", 'T');
                        Assert.True(heard.TryTake(out string command, 10000));
                        Assert.Equal("RTmain-task", command);
                        MainWindowUi.Pump(() => messages.Count == 1, "the refusal");
                        Assert.StartsWith("The RetsConnectorScheduler service refused to run task 'main-task'.", messages[0]);

                        // What the service broadcasts about a run reaches the window's events.
                        string[][] broadcast = { new[] { "RUN", "main-task" }, new[] { "PGS", "main-task", "Step 1" }, new[] { "FIN", "main-task", "Success" } };
                        foreach (string[] message in broadcast) {
                            int before = changes.Count;
                            // Write without a listener goes to every listener, as the service's
                            // broadcasts do.
                            scheduler.Write(Pipe.Encode(message));
                            // The count is taken before writing, so the wait ends only on this
                            // message's event.
                            MainWindowUi.Pump(() => changes.Count > before, message[0]);
                        }
                        Assert.Equal(new[] { SchedulerCtrl.TaskStatus.Started, SchedulerCtrl.TaskStatus.Progress, SchedulerCtrl.TaskStatus.Finished },
                            changes.Select(c => c.Change).ToArray());
                        Assert.Equal("main-task: Step 1", changes[1].Message);
                        // The task list reads the run's results back only on "finished".
                        Assert.Equal("finished", changes[2].Status);

                        // An abort is sent as K followed by the task name.
                        ctrl.AbortTask("main-task");
                        Assert.True(heard.TryTake(out command, 10000));
                        Assert.Equal("Kmain-task", command);

                        // HomeCall returns true here even though the answer is a failure, which
                        // shows up as the second message box.
                        Assert.True(ctrl.HomeCall());
                        MainWindowUi.Pump(() => messages.Count == 2, "the home call's refusal");
                        Assert.Equal("Checking the registration failed:\r\nrefused by the stand-in", messages[1]);
                    }
                    form.Close();
                });
            }
        }

        [Fact]
        public void CheckCommunicationWithoutTheServiceSaysItIsNotInstalled()
        {
            MainWindowUi.Run(() => {
                // Shown with null and false; the label reports that the service is missing.
                var form = new ConnectionCheckerForm(null, false);
                form.Show();
                Assert.StartsWith("RETS Connector Scheduler service is not installed.", MainWindowUi.Find<Label>(form, "lblTopText").Text);
            });
        }

        [Fact]
        public void WithoutTheSchedulerARunSaysSoAndAReloadIsLeftOut()
        {
            // No Broadcaster listens on the new pipe, so nothing answers.
            UseOwnPipe();
            MainWindowUi.Run(() => {
                var ctrl = new SchedulerCtrl();
                // Called after every new, imported or renamed task: it must not fail them.
                ctrl.LoadNewTask();
                // RunTask throws ApplicationException instead of showing a message box.
                var error = Assert.Throws<ApplicationException>(() => ctrl.RunTask("main-task", ' '));
                Assert.Equal("Unable to reach the RetsConnectorScheduler service. Please make sure the RetsConnectorScheduler service is running.", error.Message);
                // Disposed while still on the UI thread.
                ctrl.Dispose();
            });
        }
    }
}
