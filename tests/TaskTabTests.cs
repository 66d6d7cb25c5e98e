/*
 * Tests that drive the task detail tabs on a shown form and check that their changes reach the
 * saved task. The first fact builds and saves a task with one RES step, then passes it through
 * each tab via OnTab. OnTab sets Task, then Step, clears MdGetter, applies the fact's change and
 * requires BeforeNext to return true. After every tab has run, the task must be dirty, and each
 * change must read back once the task is saved and loaded again from Task.FilePath(name). The
 * second fact only hands two tasks to the schedule tab and checks their schedules are left as
 * built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.Controls;
using Zendavan.Rets.Metadata;
using Xunit;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>
    /// The task detail tabs, filled the way the main window fills them (task, then search): a
    /// change made on each tab goes into the task, and is there when the saved task is read back.
    /// </summary>
    [Collection(MainWindowForms.Name)]
    public class TaskTabTests : IDisposable
    {
        static readonly Class Res = RETSMetadata.From(new StringReader(MetadataTests.StandInMetadata()), new List<string>())
            .System.Resource("Property").Class("RES");
        readonly string dir = Path.Combine(Path.GetTempPath(), "tabs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Task.FilePath takes only the name, so a random eight-character suffix keeps the task
        /// files of separate facts from colliding.
        /// </summary>
        readonly string name = "tabs-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public TaskTabTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // The task file is located by Task.FilePath(name) and is deleted on its own, apart
            // from the temp folder.
            File.Delete(Task.FilePath(name));
            Directory.Delete(dir, true);
        }

        static void OnTab(ctrlWizardControlBase tab, Task task, Action<Control> change)
        {
            using (var form = new Form { ClientSize = new System.Drawing.Size(660, 450) })
            {
                tab.Dock = DockStyle.Fill;
                form.Controls.Add(tab);
                form.Show();
                tab.Task = task;
                tab.Step = task[0];
                // Task is set before Step, as the main window fills them; the tabs run with no
                // metadata getter.
                tab.MdGetter = null;
                change(tab);
                // Every change must pass BeforeNext, or the fact fails on the tab that refused it.
                Assert.True(tab.BeforeNext());
            }
        }

        [Fact]
        public void EachTabWritesItsChangeIntoTheTask()
        {
            var task = new Task(name, "http://127.0.0.1/rets/login", "demo", "demo") { BaseFolder = dir, FieldNameToUse = FieldNameOption.System };
            var step = new TaskStep("RES", Res, task);
            task.AddStep(step);
            step.FieldsAdd(Res.Field("ListingID"));
            step.AddCriterion(new Criterion(Res, "ListPrice", Operations.Code.GE, new[] { "400000" }, step));
            step.DataFileName = Path.Combine(dir, "data.txt");
            // Saved once before the tabs run; the later Save without a path writes to the same
            // Task.FilePath(name) that is read back.
            task.Save();

            OnTab(new ctrlTaskInfoPlus(), task, tab => MainWindowForms.Find<TextBox>(tab, "txtDescription").Text = "changed on General");
            OnTab(new ctrlSearchCriteriaPlus(), task, tab => {
                MainWindowForms.Find<ctrlFieldList>(tab, "lstFields").SelectField(Res.Field("Bedrooms"));
                TextBox value = MainWindowForms.Find<TextBox>(tab, "txtValue1");
                value.Text = "3";
                MainWindowForms.Leave(value);
                // The Bedrooms criterion with value 3 is expected to follow the existing ListPrice
                // criterion in the query string.
                MainWindowForms.Find<Button>(tab, "btnAddToCriteria").PerformClick();
            });
            OnTab(new ctrlSelectFieldsPlus(), task, tab =>
                MainWindowForms.Find<ListView>(tab, "lstFields").Items.Cast<ListViewItem>().Single(i => i.Text == "Bedrooms").Checked = true);
            // Choosing the XML radio button reads back as Xml_Standard.
            OnTab(new ctrlDataFormatPlus(), task, tab => MainWindowForms.Find<RadioButton>(tab, "rdDataXml").Checked = true);
            OnTab(new ctrlSelectMediaPlus(), task, tab => {
                MainWindowForms.Find<Control>(tab, "txtMediaFileNames").Text = Path.Combine(dir, "{ListingID}-{index}.jpg");
                // The "all media" choice reads back as Photo with indexes "*".
                MainWindowForms.Find<RadioButton>(tab, "rdMediaAll").Checked = true;
            });
            OnTab(new ctrlLogOptions(), task, tab => MainWindowForms.Find<CheckBox>(tab, "chkPerfInLog").Checked = true);
            OnTab(new ctrlNotificationOptions(), task, tab => {
                MainWindowForms.Find<CheckBox>(tab, "chkEmailFailure").Checked = true;
                MainWindowForms.Find<TextBox>(tab, "txtEmailFailure").Text = "tabs@example.com";
            });
            // Enabling scheduling is expected both to set Enabled and to leave exactly one
            // schedule entry.
            OnTab(new ctrlScheduleSettings(), task, tab => MainWindowForms.Find<CheckBox>(tab, "chkEnableScheduling").Checked = true);

            Assert.True(task.IsDirty);
            task.Save();
            Task read = Task.LoadFrom(Task.FilePath(name));
            TaskStep search = read[0];
            Assert.Equal("changed on General", read.Description);
            Assert.Equal("(ListPrice=400000+),(Bedrooms=3)", search.QueriesString(null, FieldNameOption.System));
            Assert.Equal("ListingID,Bedrooms", TaskStep.MakeString(search.Fields, FieldNameOption.System));
            Assert.Equal(SearchOutputFormat.Xml_Standard, search.OutFormat);
            Assert.Equal(new[] { "Photo *" }, search.Media.Select(m => m.MetadataObjectName + " " + m.MediaIndexes));
            Assert.True(read.PerfMonToLog);
            Assert.True(read.UseEmailFailure);
            Assert.Equal("tabs@example.com", read.EmailFailure);
            Assert.True(read.Enabled);
            Assert.Single(read.Schedule);
        }

        [Fact]
        public void ShowingTheScheduleTabLeavesTheTaskAsItWas()
        {
            var unscheduled = new Task(name, "http://127.0.0.1/rets/login", "demo", "demo") { BaseFolder = dir };
            unscheduled.AddStep(new TaskStep("RES", Res, unscheduled));
            var weekly = new Task(name + "w", "http://127.0.0.1/rets/login", "demo", "demo") { BaseFolder = dir, Enabled = true };
            weekly.AddStep(new TaskStep("RES", Res, weekly));
            DateTime at = new DateTime(2024, 3, 6, 14, 30, 0);   // a Wednesday
            // One weekly entry with 10 as its last argument; Slate reads that 10 back below.
            weekly.AddScheduledTime(Frequency.weekly, at, 10);

            using (var form = new Form { ClientSize = new System.Drawing.Size(660, 450) })
            {
                var tab = new ctrlScheduleSettings { Dock = DockStyle.Fill };
                form.Controls.Add(tab);
                form.Show();
                // The tab is given an unscheduled task first and then a scheduled one; neither
                // task's schedule may change from being shown.
                tab.Task = unscheduled;
                tab.Task = weekly;
            }
            // Only showing the tasks: nothing is added to or changed in their schedules.
            Assert.Empty(unscheduled.Schedule);
            Assert.Equal(10, weekly.Schedule[0].Slate);
            Assert.Equal(at, weekly.Schedule[0].Time);
        }
    }
}
