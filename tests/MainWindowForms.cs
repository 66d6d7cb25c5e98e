using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Zendavan.Rets.Connector;
using Xunit;

// The tests share the machine's data (task folder, server list, AppUser.cod) and the Scheduler's
// pipe name, and Mono's Windows Forms breaks with windows on two threads: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RetsConnector.Tests
{
    /// <summary>
    /// The tests that drive the main window's task forms run one at a time, after the others: they
    /// share the machine's server list (RetsServerInfo.List) and the task folder.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class MainWindowForms
    {
        public const string Name = "Main window task forms";

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>What leaving the control does: its Validated handlers run.</summary>
        public static void Leave(Control control)
        {
            typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        public static void PumpUntil(Func<bool> done, string what)
        {
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A TaskList's Dispose leaves its folder watcher running and its Application.Idle handler
        /// subscribed (on Mono one event for the windows of every thread): the list would go on
        /// reading the task files that later tests write, and selecting its rows from their
        /// threads. Both are stopped when the list is disposed.
        /// </summary>
        public static TaskList StopWithDispose(TaskList list)
        {
            list.Disposed += (s, e) => Stop(list);
            return list;
        }

        /// <summary>Stops the list's watcher and Idle handler now (see StopWithDispose).</summary>
        public static void Stop(TaskList list)
        {
            Application.Idle -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), list,
                typeof(TaskList).GetMethod("Application_Idle", BindingFlags.NonPublic | BindingFlags.Instance));
            ((FileSystemWatcher)typeof(TaskList).GetField("watcher", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list))?.Dispose();
        }

        /// <summary>
        /// Runs the action with the exceptions thrown in the windows' handlers (a timer's tick, a
        /// button's click) kept: the first is thrown afterwards. Without a ThreadException handler
        /// Mono's Windows Forms print such an exception and call Application.Exit, which closes the
        /// windows of every thread and leaves a quit message that ends a later test's dialog at once.
        /// </summary>
        public static void KeepingUiErrors(Action action)
        {
            Exception error = null;
            System.Threading.ThreadExceptionEventHandler keep = (s, e) => { if (error == null) error = e.Exception; };
            Application.ThreadException += keep;
            try { action(); }
            finally { Application.ThreadException -= keep; }
            if (error != null) throw new Exception("In a window's handler: " + error.Message, error);
        }

        /// <summary>
        /// Runs the action; each modal dialog it opens goes to the first answer that takes it (the
        /// answer clicks the dialog's buttons). Any other dialog, a message box, is closed; the texts
        /// of those are returned, so a test can tell an unexpected question from a quiet run.
        /// </summary>
        public static List<string> Answering(Action action, params Func<Form, bool>[] answers)
        {
            var others = new List<string>();
            var answered = new HashSet<Form>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !answered.Contains(f)).ToList())
                    {
                        answered.Add(form);
                        if (!answers.Any(answer => answer(form)))
                        {
                            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            others.Add(text != null ? (string)text.GetValue(form) : form.Text);
                            form.Close();
                        }
                    }
                };
                timer.Start();
                KeepingUiErrors(action);
            }
            return others;
        }
    }
}
