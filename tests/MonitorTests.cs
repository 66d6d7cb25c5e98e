/*
 * Tests the Monitor window, ServiceMonitor, against a Broadcaster that plays the Scheduler on a
 * pipe name of its own, set into ServiceMonitor's private static schedulerPipe and restored in
 * Dispose. Each window runs on its own STA thread inside Ui, and every read or click goes through
 * Form.Invoke onto that thread while the test thread polls with Until. The scheduler greets each
 * new listener, queues what listeners send so the test can read their commands, and answers a run
 * request with a refusal. The last test starts the program twice as mono processes and watches the
 * first through Mono's method tracer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALVOLIX.NamedPipe;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.Monitor;
using Xunit;

namespace RetsConnector.Tests
{
    /// <summary>
    /// The Monitor's window against a broadcaster that speaks as the Scheduler does (its messages
    /// encoded as Scheduler.NotificationString encodes them). The pipe gets a name of its own, so
    /// a Scheduler running on this machine is not disturbed. Windows on two threads at once upset
    /// Mono's Windows Forms: these run alone, after the others.
    /// </summary>
    [Collection(Name)]
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class MonitorTests : IDisposable
    {
        /// <summary>
        /// The class is both the collection's definition and its only member, with parallel runs
        /// turned off.
        /// </summary>
        const string Name = "Monitor window";
        static readonly FieldInfo SchedulerPipe = typeof(ServiceMonitor).GetField("schedulerPipe", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Read when each test's instance is built, before UseOwnPipe changes it, and written back
        /// in Dispose.
        /// </summary>
        readonly object savedPipe = SchedulerPipe.GetValue(null);

        public void Dispose() { SchedulerPipe.SetValue(null, savedPipe); }

        static string UseOwnPipe()
        {
            // A fresh name for each test, so neither a Scheduler on this machine nor an earlier
            // test's pipe is met.
            string name = "i6sched" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SchedulerPipe.SetValue(null, name);
            return name;
        }

        /// <summary>
        /// Arguments become text through ToString, so a DateTime is written in the current culture,
        /// the same form the row checks build by joining a DateTime to a string.
        /// </summary>
        static void Notify(Broadcaster scheduler, string listener, string code, params object[] args)
        {
            var fields = new List<string> { code };
            fields.AddRange(args.Select(a => a.ToString()));
            scheduler.Write(listener, Pipe.Encode(fields.ToArray()));
        }

        /// <summary>The Scheduler's greeting, and its refusal of every run (the lease is dead).</summary>
        static Broadcaster StandInScheduler(string name, Queue<string> commands)
        {
            var scheduler = new Broadcaster(name);
            // Added fires when a listener joins, and the greeting goes to it at once; Unknown
            // carries a message a listener sent.
            scheduler.Managing += (s, e) => {
                if (e.cause == Broadcaster.ManagingAction.Added) {
                    Notify(scheduler, e.listener, "HI!", 2);
                    Notify(scheduler, e.listener, "1ST", "monitor-a", new DateTime(2030, 1, 2, 3, 4, 0), TaskStatus.Success);
                    Notify(scheduler, e.listener, "1ST", "monitor-b", new DateTime(2030, 1, 2, 5, 0, 0), TaskStatus.New);
                    Notify(scheduler, e.listener, "VER", "RetsConnectorScheduler", "1.0.0.0");
                    Notify(scheduler, e.listener, "USR", "root", false, "http://127.0.0.1:6104");
                    Notify(scheduler, e.listener, "USF", "/usr/share/Zendavan/RetsConnector");
                    // The first test expects lnkFlag to say that this flag has never been reached.
                    Notify(scheduler, e.listener, "FLG", "Dead", DateTime.MinValue);
                } else if (e.cause == Broadcaster.ManagingAction.Unknown) {
                    // The sender's name follows a "|", so the test can split command from
                    // listener; the lock pairs with the one in Take, which reads on the test
                    // thread.
                    lock (commands) commands.Enqueue(e.message + "|" + e.listener);
                    // A run request such as "R monitor-c" is answered at once with TRD and the
                    // text after the first two characters, here "monitor-c", which the window
                    // shows as Refused.
                    if (e.message.StartsWith("R"))
                        Notify(scheduler, e.listener, "TRD", e.message.Substring(2));
                }
            };
            return scheduler;
        }

        /// <summary>Runs a window with its own message loop, as Application.Run does in a program.</summary>
        sealed class Ui : IDisposable
        {
            public Form Form;
            readonly Thread thread;
            Exception error;

            public Ui(Func<Form> create)
            {
                var shown = new ManualResetEvent(false);
                // The form is made on this thread, so it belongs to it; Form is assigned before
                // Shown can signal, so the constructor sees it set.
                thread = new Thread(() => {
                    try {
                        MainWindowForms.KeepingUiErrors(() => {
                            Form = create();
                            Form.Shown += (s, e) => shown.Set();
                            // KeepingUiErrors gathers handler exceptions of this thread's loop;
                            // one thrown from creating or running the window is stored and
                            // rethrown by Dispose.
                            Application.Run(Form);
                        });
                    } catch (Exception e) { error = e; }
                });
                // Windows Forms needs a single-threaded apartment on a thread that runs a message
                // loop.
                thread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the test process alive if the window never
                // closes.
                thread.IsBackground = true;
                thread.Start();
                Assert.True(shown.WaitOne(20000), "the window did not show");
            }

            /// <summary>
            /// Invoke runs the function on the window's thread and waits for its result.
            /// </summary>
            public T On<T>(Func<T> read) { return (T)Form.Invoke(read); }

            public Control Find(string name) { return On(() => Form.Controls.Find(name, true)[0]); }

            public string Text(string control) { return On(() => Find(control).Text); }

            public string[] Rows()
            {
                var list = (ListView)Find("lvTasks");
                // Each row becomes its subitems joined by ";", name first, so an empty last column
                // leaves a trailing ";".
                return On(() => list.Items.Cast<ListViewItem>()
                    .Select(i => string.Join(";", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());
            }

            /// <summary>
            /// The condition runs on the window's thread every 100 ms, within 20 seconds unless a
            /// test asks for more.
            /// </summary>
            public void Until(Func<bool> condition, string what, int seconds = 20)
            {
                var end = DateTime.Now.AddSeconds(seconds);
                while (!On(condition)) {
                    if (DateTime.Now > end) throw new TimeoutException("never: " + what);
                    Thread.Sleep(100);
                }
            }

            public void Dispose()
            {
                // Close is posted with BeginInvoke so it runs in the window's own loop, ending
                // Application.Run and the thread; an error here, such as a window already gone, is
                // ignored and the Join decides.
                try { Form.BeginInvoke(new MethodInvoker(Form.Close)); } catch (Exception) { }
                // A window left open on its thread would meet the next test's windows.
                Assert.True(thread.Join(10000), "the window did not close");
                if (error != null) throw new Exception("On the window's thread: " + error.Message, error);
            }
        }

        /// <summary>
        /// Polls for up to ten seconds under the same lock the Managing handler takes to enqueue.
        /// </summary>
        static string Take(Queue<string> commands)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (true) {
                lock (commands) if (commands.Count > 0) return commands.Dequeue();
                if (DateTime.Now > end) throw new TimeoutException("no command reached the scheduler");
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ShowsTheSchedulersTasksAndStatesAndAsksForRunAndStop()
        {
            var commands = new Queue<string>();
            string pipe = UseOwnPipe();
            using (var scheduler = StandInScheduler(pipe, commands))
            using (var ui = new Ui(() => new ServiceMonitor(new string[0]))) {
                ui.Until(() => ui.Rows().Length == 2 && ui.Find("lnkFlag").Visible, "greeting shown");
                Assert.Contains("2 scheduled tasks", ui.Text("lblService"));
                Assert.Equal(new[] { "monitor-a;" + new DateTime(2030, 1, 2, 3, 4, 0) + ";Success;", "monitor-b;" + new DateTime(2030, 1, 2, 5, 0, 0) + ";New;" }, ui.Rows());
                Assert.Contains("RetsConnectorScheduler 1.0.0.0", ui.Text("lblInfo"));
                Assert.Contains("lease alive: False", ui.Text("lblInfo"));
                Assert.Contains("never been reached", ui.Text("lnkFlag"));

                // The progress the service broadcasts lands in the task's row (one message at a
                // time: the pipe hands messages over in any order).
                scheduler.Write(Pipe.Encode("TCK", "R", "5"));
                ui.Until(() => ui.Text("lblService").Contains("is running"), "heartbeat shown");
                scheduler.Write(Pipe.Encode("RUN", "monitor-a"));
                ui.Until(() => ui.Rows()[0].EndsWith(";Running;Started"), "run shown");
                scheduler.Write(Pipe.Encode("PGS", "monitor-a", "10 records"));
                ui.Until(() => ui.Rows()[0].EndsWith(";Running;10 records"), "progress shown");
                scheduler.Write(Pipe.Encode("FIN", "monitor-a", "Failed"));
                ui.Until(() => ui.Rows()[0] == "monitor-a;" + new DateTime(2030, 1, 2, 3, 4, 0) + ";Failed;Finished", "end shown");
                scheduler.Write(Pipe.Encode("ADD", "monitor-c", "later", "New"));
                scheduler.Write(Pipe.Encode("REM", "monitor-b"));
                // After ADD and REM the list holds monitor-a and monitor-c, still two rows.
                ui.Until(() => ui.Rows().Length == 2 && ui.Rows()[1].StartsWith("monitor-c;later;New"), "ADD and REM applied");

                // Run the selected task: the command the Scheduler parses, then its refusal.
                var list = (ListView)ui.Find("lvTasks");
                // Row 1 is monitor-c now that monitor-b is gone.
                ui.On(() => list.Items[1].Selected = true);
                ui.On(() => { ((Button)ui.Find("btnRun")).PerformClick(); return 0; });
                string run = Take(commands);
                Assert.Equal("R monitor-c", run.Split('|')[0]);
                // The part after "|" is the name the window listens under; the later replies are
                // sent to it alone.
                string me = run.Split('|')[1];
                Assert.StartsWith("Client", me);
                ui.Until(() => ui.Rows()[1].Contains(";Refused;"), "refusal shown");
                Assert.Contains("refused to run task 'monitor-c'", ui.Text("lblMessage"));

                ui.On(() => { ((Button)ui.Find("btnStop")).PerformClick(); return 0; });
                // A stop request is K followed directly by the task name, with no space, unlike
                // the run request.
                Assert.Equal("Kmonitor-c|" + me, Take(commands));
                Notify(scheduler, me, "ERR", "Task 'monitor-c' is not running");
                ui.Until(() => ui.Text("lblMessage") == "Task 'monitor-c' is not running", "error shown");

                // The log of a run asked for here opens in the main program's LogViewer.
                Notify(scheduler, me, "LOG", "monitor-c", "line one\r\nline two", "Succeeded");
                ui.Until(() => Application.OpenForms.OfType<LogViewer>().Any(f => f.Text == "Log: monitor-c"), "log shown");
                // The LogViewer windows are closed on the window thread so none stays open into a
                // later test.
                ui.On(() => { foreach (var f in Application.OpenForms.OfType<LogViewer>().ToArray()) f.Close(); return 0; });
            }
        }

        [Fact]
        public void SaysWhenTheSchedulerStopsAndJoinsItAgainWhenBack()
        {
            var commands = new Queue<string>();
            string pipe = UseOwnPipe();
            // Not in a using block: the test closes this scheduler itself partway through.
            var scheduler = StandInScheduler(pipe, commands);
            Broadcaster again = null;
            try {
                using (var ui = new Ui(() => new ServiceMonitor(new string[0]))) {
                    ui.Until(() => ui.Rows().Length == 2, "greeting shown");
                    // A stopping service says "-" to its listeners.
                    scheduler.Close();
                    ui.Until(() => ui.Text("lblService").Contains("cannot be reached"), "loss shown");

                    // A new Broadcaster on the same pipe name takes the old one's place; the
                    // window finds it and gets the greeting again within 30 seconds.
                    again = StandInScheduler(pipe, commands);
                    ui.Until(() => ui.Text("lblService").Contains("2 scheduled tasks") && ui.Rows().Length == 2, "joined again", 30);
                }
            } finally {
                again?.Close();
            }
        }

        [Fact]
        public void SecondStartActivatesTheFirst()
        {
            // Two starts of the program, as a user makes them. Their pipes (Unix sockets in the
            // temp folder) get a folder of their own, so they meet no other Monitor or Scheduler
            // on this machine. Mono's tracer reports the first one's ShowAndActivate calls.
            string exe = new Uri(typeof(ServiceMonitor).Assembly.CodeBase).LocalPath;
            // TMPDIR points each started process at this folder, so the pipes' socket files land
            // there.
            string tmp = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(tmp);
            var activated = new ManualResetEvent(false);
            Process first = StartMonitor(tmp, "--trace=M:Zendavan.Rets.Connector.Monitor.ServiceMonitor:ShowAndActivate \"" + exe + "\" /minimized");
            try {
                first.OutputDataReceived += (s, e) => {
                    // The tracer writes an ENTER line to standard output each time ShowAndActivate
                    // is called.
                    if (e.Data != null && e.Data.Contains("ENTER: Zendavan.Rets.Connector.Monitor.ServiceMonitor:ShowAndActivate")) activated.Set();
                };
                first.BeginOutputReadLine();
                // The first start is ready once its pipe's socket file, named with a CoreFxPipe_
                // prefix, shows in the folder; the loop fails if 30 seconds pass or the process
                // ends first.
                for (DateTime end = DateTime.Now.AddSeconds(30); Directory.GetFiles(tmp, "CoreFxPipe_RetsConnectorServiceMonitor_*").Length == 0; Thread.Sleep(200))
                    Assert.True(DateTime.Now < end && !first.HasExited, "the first Monitor did not start");
                Thread.Sleep(1000);
                // A second of quiet shows that a single start does not call ShowAndActivate.
                Assert.False(activated.WaitOne(0));

                Process second = StartMonitor(tmp, "\"" + exe + "\"");
                second.BeginOutputReadLine();
                // The second start must end by itself with exit code 0 while the first keeps
                // running.
                Assert.True(second.WaitForExit(20000), "the second start did not end");
                Assert.Equal(0, second.ExitCode);
                Assert.True(activated.WaitOne(10000), "the first Monitor was not activated");
                Assert.False(first.HasExited);
            } finally {
                // Kill throws InvalidOperationException when the process has already ended, which
                // is ignored here.
                try { first.Kill(); first.WaitForExit(10000); } catch (InvalidOperationException) { }
                Directory.Delete(tmp, true);
            }
        }

        static Process StartMonitor(string tmp, string arguments)
        {
            // Output is redirected so the trace lines can be read; standard error is read and
            // dropped so its buffer never fills.
            var start = new ProcessStartInfo("mono", arguments) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            start.EnvironmentVariables["TMPDIR"] = tmp;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process p = Process.Start(start);
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            return p;
        }
    }
}
