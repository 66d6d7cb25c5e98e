/*
 * Tests that drive NewTaskWizardForm page by page against the RETS server fixture. Page finds a
 * page by control name and requires it to be the visible one; Next clicks the forward button and
 * pumps pending messages. The first fact names a task, picks the fixture's server, chooses class
 * RES, adds ListPrice at 400000 and up, checks three fields and sets the output file. It then
 * requires no dialog messages and an OK result, runs the saved task, and compares the output with
 * listings.csv. The second fact starts the wizard from a prepared task and a metadata getter and
 * checks that turning off data loading moves from the fields page to the media page. The current
 * directory is switched to the temp folder for each fact and restored in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.Controls;
using Zendavan.Rets.Metadata;
using Xunit;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>
    /// The New Task wizard driven page by page against the RETS stand-in, as a user clicks it
    /// through: Done saves a task that the runner runs to the rows its criterion selects.
    /// </summary>
    [Collection(MainWindowForms.Name)]
    public class TaskWizardTests : IClassFixture<RegisteredServerFixture>, IDisposable
    {
        readonly RegisteredServerFixture server;
        readonly string dir = Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"));
        readonly string name = "wizard-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Captured before the constructor changes the current directory, so Dispose can restore
        /// it.
        /// </summary>
        readonly string cwd = Environment.CurrentDirectory;

        public TaskWizardTests(RegisteredServerFixture server)
        {
            this.server = server;
            Directory.CreateDirectory(dir);
            // The main window works in the results folder; new tasks keep their files there.
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = cwd;
            File.Delete(Task.FilePath(name));
            Directory.Delete(dir, true);
        }

        static Control Page(Form wizard, string page)
        {
            Control control = MainWindowForms.Find<Control>(wizard, page);
            // A fact fails with the expected page's name whenever a different page is showing,
            // which catches a skipped or stalled page.
            Assert.True(control.Visible, page + " is not the page shown");
            return control;
        }

        static void Next(Form wizard)
        {
            MainWindowForms.Find<Button>(wizard, "button1").PerformClick();
            // DoEvents runs messages queued by the click before the next page is looked up.
            Application.DoEvents();
        }

        [Fact]
        public void WizardSavesATaskTheRunnerRuns()
        {
            using (var wizard = new NewTaskWizardForm(null, null))
            {
                // Answering runs the steps and returns the messages that appeared; the list must
                // be empty, meaning no dialog came up during the run.
                List<string> messages = MainWindowForms.Answering(() => {
                    wizard.Show();
                    Control page = Page(wizard, "ctrlNewTask1");
                    MainWindowForms.Find<TextBox>(page, "txtName").Text = name;
                    ComboBox servers = MainWindowForms.Find<ComboBox>(page, "cmbServer");
                    // The fixture registered its server, so exactly one entry must carry its login
                    // URL.
                    servers.SelectedItem = servers.Items.Cast<object>().Single(s => ((RetsServerInfo)s).Url == server.LoginUrl);
                    Next(wizard);

                    page = Page(wizard, "ctrlSelectClass1");
                    TreeView classes = MainWindowForms.Find<TreeView>(page, "tvClasses");
                    // The class tree is filled from the server, so messages are pumped until the
                    // first nodes appear.
                    MainWindowForms.PumpUntil(() => classes.Nodes.Count > 0, "the stand-in's classes");
                    // RES is chosen among the children of the tree's first root node by the start
                    // of its text.
                    classes.SelectedNode = classes.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("RES"));
                    Next(wizard);

                    page = Page(wizard, "ctrlSearchCriteria1");
                    Class res = wizard.Step.Metadata;
                    MainWindowForms.Find<ctrlFieldList>(page, "lstFields").SelectField(res.Field("ListPrice"));
                    // The operation combo box sits inside the number criterion control, so the
                    // search starts from critNumber, found anywhere under the page.
                    MainWindowForms.Find<ComboBox>(page.Controls.Find("critNumber", true)[0], "cmbOperation").SelectedItem = Operations.Name(Operations.Code.GE);
                    TextBox value = MainWindowForms.Find<TextBox>(page, "txtValue1");
                    value.Text = "400000";
                    MainWindowForms.Leave(value);
                    MainWindowForms.Find<Button>(page, "btnAddToCriteria").PerformClick();
                    Next(wizard);

                    page = Page(wizard, "ctrlSelectFields1");
                    foreach (ListViewItem item in MainWindowForms.Find<ListView>(page, "lstFields").Items)
                        item.Checked = new[] { "Listing ID", "List Price", "City" }.Contains(item.Text);
                    Next(wizard);

                    page = Page(wizard, "ctrlDataFormat1");
                    var output = MainWindowForms.Find<CYLATRA.Utils.FileSelector>(page, "fsOutputFile");
                    output.FileName = Path.Combine(dir, "listings.txt");
                    // The leave handling lets the file selector take up the typed name.
                    MainWindowForms.Leave(output);
                    Next(wizard);

                    // These pages are passed without changes; Next on the confirmation page ends
                    // the wizard with an OK result.
                    foreach (string next in new[] { "ctrlSelectMedia1", "ctrlLogOptions1", "ctrlNotificationOptions1", "ctrlScheduleSettings1", "ctrlConfirmTask1" })
                    {
                        Page(wizard, next);
                        Next(wizard);
                    }
                });
                Assert.Empty(messages);
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
            }

            Task saved = Task.LoadFrom(Task.FilePath(name));
            Assert.Equal(TaskStatus.Success, new TaskRunner(saved).Run());
            string[] lines = File.ReadAllLines(Path.Combine(dir, "listings.txt"));
            string[] csv = File.ReadAllLines(Path.Combine(server.RepoRoot, "stubs", "RetsServer", "data", "listings.csv"));
            Func<string, string[]> split = l => Regex.Split(l, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(v => v.Trim('"')).ToArray();
            // In each CSV row, column 0 is the class, and columns 1, 4 and 8 hold the three chosen
            // fields; they are joined by tabs in the runner's output.
            Assert.Equal(csv.Skip(1).Select(split).Where(r => r[0] == "RES" && int.Parse(r[4]) >= 400000).Select(r => r[1] + "\t" + r[4] + "\t" + r[8]), lines);
        }

        [Fact]
        public void NewSearchWithoutDataGoesFromFieldsToMedia()
        {
            Class res = RETSMetadata.From(new StringReader(MetadataTests.StandInMetadata()), new List<string>()).System.Resource("Property").Class("RES");
            var task = new Task(name, server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password);
            task.AddStep(new TaskStep("RES", res, task));
            // The getter is built and run before the wizard opens, so the wizard starts on the
            // class page, as the first Page check requires.
            var getter = Zendavan.Rets.Connector.MetadataGetter.Get(server.LoginUrl, task, task.RetsVersion, task.PayloadName, false);
            getter.Run();
            using (var wizard = new NewTaskWizardForm(task, getter))
            {
                List<string> messages = MainWindowForms.Answering(() => {
                    wizard.Show();
                    TreeView classes = MainWindowForms.Find<TreeView>(Page(wizard, "ctrlSelectClass1"), "tvClasses");
                    classes.SelectedNode = classes.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("LND"));
                    Next(wizard);
                    Control page = Page(wizard, "ctrlSearchCriteria1");
                    MainWindowForms.Find<ctrlFieldList>(page, "lstFields").SelectField(wizard.Step.Metadata.Field("Waterfront"));
                    // Yes is chosen with no operation picked, and the query is expected as
                    // Waterfront equal to 1.
                    MainWindowForms.Find<RadioButton>(page, "rdYes").Checked = true;
                    MainWindowForms.Find<Button>(page, "btnAddToCriteria").PerformClick();
                    Next(wizard);
                    // With data loading off, the wizard is expected to skip the data format page,
                    // and the step's LoadData reads false.
                    MainWindowForms.Find<CheckBox>(Page(wizard, "ctrlSelectFields1"), "chkLoadData").Checked = false;
                    Next(wizard);
                    // The data format page is skipped; the media are chosen before the search is added.
                    Page(wizard, "ctrlSelectMedia1");
                });
                Assert.Empty(messages);
                Assert.False(wizard.Step.LoadData);
                Assert.Equal("(Waterfront=1)", wizard.Step.QueriesString(null, FieldNameOption.System));
            }
        }
    }
}
