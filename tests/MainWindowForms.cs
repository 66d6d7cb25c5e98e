using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
                action();
            }
            return others;
        }
    }
}
