/*
 * Tests how server definitions are stored, limited, copied, compared and tried. Lists are built on
 * in-memory repositories, while the user's settings are changed and then put back. A changed
 * server is offered to the task files that use it, through a dialog a timer answers. A login is
 * tried with the settings control's values against the RETS server the class fixture runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zendavan.Rets.Client;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.ServerInfo;
using Zendavan.Rets.UserAuth;
using Xunit;
using Settings = Zendavan.Rets.Connector.Properties.Settings;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>
    /// Server definitions (job 6): the list kept through its repositories, the free version's
    /// limit, a changed server offered to its tasks, and the settings control's values used to log in.
    /// </summary>
    public class ServerDefinitionTests : IClassFixture<RetsServerFixture>
    {
        readonly RetsServerFixture server;

        public ServerDefinitionTests(RetsServerFixture server) { this.server = server; }

        /// <summary>Stands for the machine's list the scheduler keeps (AppUser).</summary>
        class MachineList : IRetsServerInfoRepository
        {
            /// <summary>
            /// In-memory list; Save replaces it with a copy of what is passed.
            /// </summary>
            public List<string> Data = new List<string>();
            public void Save(IEnumerable<string> data) { Data = data.ToList(); }
            public IEnumerable<string> Load() { return Data; }
            /// <summary>
            /// No coder is given.
            /// </summary>
            public IDEScoder Coder { get { return null; } }
        }

        RetsServerInfo Define(string name, string password)
        {
            // The other fields are empty strings, and the version is RETS/1.7.2.
            return new RetsServerInfo(name, server.LoginUrl, RetsServerFixture.User, password, "", "", "RETS/1.7.2", "");
        }

        [Fact]
        public void SavedServerIsReadBackWithItsPasswordAfterARestart()
        {
            var before = new StringCollection();
            // Add changes the user's persistent settings, so the saved server list is copied here
            // and written back and saved in finally.
            before.AddRange(Settings.Default.Servers.Cast<string>().ToArray());
            try
            {
                var machine = new MachineList();
                // Only the machine repository is set; the user's settings receive the definition,
                // as the next lines check.
                var list = new RetsServerInfo.InfoList { globalRepository = machine };
                list.Add(Define("server-saved", "secret-pwd"));

                // The user's settings hold the definition with the password encrypted; the
                // machine's list holds none.
                string stored = Settings.Default.Servers.Cast<string>().Single(s => s.StartsWith("server-saved\t"));
                Assert.DoesNotContain("secret-pwd", stored);
                Assert.DoesNotContain("secret-pwd", string.Join("\n", machine.Data));

                // Reload drops the in-memory settings and reads the saved ones, as a restart
                // would, so the definition must already have been saved by Add.
                Settings.Default.Reload();
                var again = new RetsServerInfo.InfoList { globalRepository = machine };
                again.Load();
                RetsServerInfo read = again.FindServer("server-saved");
                Assert.Equal(server.LoginUrl, read.Url);
                Assert.Equal(RetsServerFixture.User, read.UserName);
                // The password is decrypted when the list loads.
                Assert.Equal("secret-pwd", read.Password);
                Assert.Equal("RETS/1.7.2", read.RetsVersion);
            }
            finally
            {
                Settings.Default.Servers = before;
                Settings.Default.Save();
            }
        }

        [Fact]
        public void FreeUserCannotDefineAThirdServer()
        {
            // Precondition: the running user is on the free version.
            Assert.False(AppUser.Current.IsAllowed(UserPrivilege.PaidUser));
            var list = new RetsServerInfo.InfoList { globalRepository = new MachineList(), localRepository = new MachineList() };
            list.Add(Define("server-one", "demo"));
            list.Add(Define("server-two", "demo"));

            // With two servers defined, adding is refused while changing an existing server stays
            // allowed.
            Assert.False(list.CanAdd(false));
            Assert.True(list.CanModify(false));
            // The third Add throws and leaves the list as it was.
            Assert.Throws<ServerLimitException>(() => list.Add(Define("server-three", "demo")));
            Assert.Equal(new[] { "server-one", "server-two" }, list.Select(s => s.Name));
        }

        static Task TaskOn(string name, RetsServerInfo s)
        {
            // The task copies the server's name, URL, credentials, version and user agent.
            var task = new Task(name, s.Url, s.UserName, s.Password) { ServerName = s.Name, RetsVersion = s.RetsVersion };
            task.SetUserAgent(s.UserAgent, s.UserAgentPassword);
            return task;
        }

        /// <summary>
        /// Runs the action; a SpreadServerChangesForm it shows gets its offered task names read and
        /// OK clicked. Returns those names, or null when no such form was shown.
        /// </summary>
        static List<string> AnswerSpreadForm(Action action)
        {
            // Stays null unless the form was seen.
            List<string> offered = null;
            // A Windows Forms timer ticks on this thread, including inside the modal loop the
            // action starts.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => {
                    SpreadServerChangesForm form = Application.OpenForms.OfType<SpreadServerChangesForm>().FirstOrDefault(f => f.Visible);
                    if (form != null)
                    {
                        // Stopped first so the form is handled only once.
                        timer.Stop();
                        offered = ((CheckedListBox)form.Controls.Find("lstTasks", true)[0]).Items.Cast<string>().ToList();
                        ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
                    }
                };
                timer.Start();
                MainWindowForms.KeepingUiErrors(action);
            }
            return offered;
        }

        [Fact]
        public void ChangedServerIsSpreadToTheTasksThatUseIt()
        {
            RetsServerInfo info = Define("server-spread", "old-pwd");
            // Both task files are deleted in finally.
            string stale = Path.Combine(Task.WorkingFolder, "server-stale.fir"), current = Path.Combine(Task.WorkingFolder, "server-current.fir");
            try
            {
                TaskOn("server-stale", info).Save(stale);
                using (var dlg = new ServerSettings())
                using (var unchanged = new ServerSettings())
                using (var main = new MainForm())
                {
                    // The window is only the dialogs' owner here: its task list, never shown,
                    // would read the changed task file from its watcher's thread meanwhile.
                    MainWindowForms.Stop((TaskList)main.Controls.Find("taskList1", true).Single());
                    // SetServerInfo fills the dialog; only the password is changed, and
                    // GetServerInfo writes it back into info.
                    dlg.SetServerInfo(info);
                    ((RetsClientSettingsControl)dlg.Controls.Find("settings", true)[0]).Password = "new-pwd";
                    dlg.GetServerInfo(info);
                    // Saved after the change, so this task matches the server.
                    TaskOn("server-current", info).Save(current);

                    // Only the task that differs from the changed server is offered, and it takes
                    // the new password into its file.
                    Assert.Equal(new[] { "server-stale" }, AnswerSpreadForm(() => SpreadServerChangesForm.Process(dlg, info, main)));
                    // The stale file now holds the new password.
                    Assert.Equal("new-pwd", Task.LoadFrom(stale).Password);

                    // A dialog closed without changes offers nothing.
                    unchanged.SetServerInfo(info);
                    // Null means no form was shown.
                    Assert.Null(AnswerSpreadForm(() => SpreadServerChangesForm.Process(unchanged, info, main)));
                }
            }
            finally
            {
                File.Delete(stale);
                File.Delete(current);
            }
        }

        [Fact]
        public void CopyOfAServerWithItsOwnCoderKeepsThePasswords()
        {
            // A server with a DES coder of its own; the copy constructor must still read back both
            // passwords.
            var own = new RetsServerInfo(new DEScoder("copy-key-for-tests", "copy-iv"))
                { Name = "server-copy", Url = server.LoginUrl, Password = "copy-pwd", UserAgentPassword = "copy-ua" };
            var copy = new RetsServerInfo(own);
            Assert.Equal("copy-pwd", copy.Password);
            Assert.Equal("copy-ua", copy.UserAgentPassword);
        }

        [Fact]
        public void RetsVersionsCompareByNumberThenByLength()
        {
            // The RETS/ prefix is optional and parts compare as numbers; when the leading parts
            // are equal the longer version is greater, so 1.7 is below 1.7.2.
            Assert.Equal(-1, RetsServerInfo.CompareRetsVersions("RETS/1.5", "RETS/1.7"));
            Assert.Equal(1, RetsServerInfo.CompareRetsVersions("RETS/1.8", "1.7.2"));
            Assert.Equal(-1, RetsServerInfo.CompareRetsVersions("1.7", "RETS/1.7.2"));
            Assert.Equal(0, RetsServerInfo.CompareRetsVersions("RETS/1.7.2", "1.7.2"));
        }

        [Fact]
        public void SettingsControlValuesLogIntoTheServer()
        {
            var control = new RetsClientSettingsControl();
            RetsServerInfo info = Define("server-test", RetsServerFixture.Password);
            // Set takes the URL, the server info and the user-agent password.
            control.Set(info.Url, info, info.UserAgentPassword);
            string message, log;

            // On success the message is Success and the log lists the login's capabilities,
            // including the search URL under the fixture's base URL.
            bool ok = RetsServerInfo.TestConnection(control.LoginUrl, control,
                new ClientUserAgent(control.UserAgent, control.UserAgentPassword), "RETS/1.7.2", out message, out log);
            Assert.True(ok, message + log);
            Assert.Equal("Success", message);
            Assert.Contains("Search=" + server.BaseUrl + "/rets/search", log);

            // A wrong password gives HTTP 401 and an authorization failure in the log.
            control.Password = "wrong";
            ok = RetsServerInfo.TestConnection(control.LoginUrl, control,
                new ClientUserAgent(control.UserAgent, control.UserAgentPassword), "RETS/1.7.2", out message, out log);
            Assert.False(ok);
            Assert.Equal("Failed: Server returned HTTP error 401: Unauthorized", message);
            Assert.Contains("Authorization failed", log);
        }
    }
}
