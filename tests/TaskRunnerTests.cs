/*
 * Tests that run whole tasks against the RETS server fixture and check what they write.
 * RegisteredServerFixture swaps RetsServerInfo's global and local repositories for in-memory ones,
 * registers the fixture's server, and copies the global list into AppUser's serialized servers; on
 * dispose it restores all of these. TaskRunnerTests builds each task in a per-instance temp folder
 * and reloads it through its .fir file before running it with TaskRunner. Outputs are compared
 * with listings.csv from the repository's data folder, filtered to class RES at ListPrice 400000
 * and up. One fact also runs the command-line runner under Mono to check its exit codes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.ServerInfo;
using Zendavan.Rets.Metadata;
using Zendavan.Rets.UserAuth;
using Xunit;
using Xunit.Abstractions;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>
    /// The RETS stand-in registered as the machine's one server, the way the scheduler keeps the
    /// list (AppUser's global list), so that tasks on it may run; the list and where it is kept
    /// are put back afterwards.
    /// </summary>
    public class RegisteredServerFixture : RetsServerFixture, IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the list and
        /// serialized servers as they were before the swap, for Dispose to put back.
        /// </summary>
        readonly string savedServers = AppUser.Current.SerializedServers;
        readonly IRetsServerInfoRepository savedGlobal = RetsServerInfo.List.globalRepository, savedLocal = RetsServerInfo.List.localRepository;

        /// <summary>
        /// Keeps saved lines in memory only: Save replaces the whole list, Load returns it, and
        /// Coder is null.
        /// </summary>
        class Repository : IRetsServerInfoRepository
        {
            public List<string> Data = new List<string>();
            public void Save(IEnumerable<string> data) { Data = data.ToList(); }
            public IEnumerable<string> Load() { return Data; }
            public IDEScoder Coder { get { return null; } }
        }

        public RegisteredServerFixture()
        {
            var global = new Repository();
            RetsServerInfo.InfoList list = RetsServerInfo.List;
            list.globalRepository = global;
            list.localRepository = new Repository();
            // Load runs after both repositories are swapped, so the list is read from the empty
            // in-memory stores before the fixture's server is added.
            list.Load();
            list.Add(new RetsServerInfo("Stand-in", LoginUrl, User, Password, "", "", "RETS/1.7.2", ""));
            // global.Data changes only through Save, so this joins, one per line, whatever the
            // list saved to the global repository.
            AppUser.Current.SerializedServers = string.Join("\n", global.Data);
        }

        /// <summary>
        /// The explicit interface implementation restores the repositories and the serialized
        /// servers, then reloads the list from the restored stores. The unqualified Dispose call
        /// resolves to an accessible Dispose method rather than this explicit implementation, so it
        /// does not recurse.
        /// </summary>
        void IDisposable.Dispose()
        {
            RetsServerInfo.List.globalRepository = savedGlobal;
            RetsServerInfo.List.localRepository = savedLocal;
            AppUser.Current.SerializedServers = savedServers;
            RetsServerInfo.List.Load();
            Dispose();
        }
    }

    public class TaskRunnerTests : IClassFixture<RegisteredServerFixture>, IDisposable
    {
        readonly RegisteredServerFixture server;
        /// <summary>
        /// A new GUID per test class instance gives each fact its own folder, removed recursively
        /// in Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "tasks-" + Guid.NewGuid().ToString("N"));
        static readonly Class Res = RETSMetadata.From(new StringReader(MetadataTests.StandInMetadata()), new List<string>())
            .System.Resource("Property").Class("RES");

        readonly ITestOutputHelper output;

        public TaskRunnerTests(RegisteredServerFixture server, ITestOutputHelper output)
        {
            this.server = server;
            this.output = output;
            Directory.CreateDirectory(dir);
        }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>The stand-in's listings of class RES priced 400000 or more, in file order.</summary>
        List<Dictionary<string, string>> Expected()
        {
            string[] lines = File.ReadAllLines(Path.Combine(server.RepoRoot, "stubs", "RetsServer", "data", "listings.csv"));
            // The regex splits on commas followed by an even number of quotes up to the line's
            // end, that is, commas outside quoted values; quotes are then trimmed. For example,
            // a,"b,c",d gives a, b,c and d.
            Func<string, string[]> split = l => Regex.Split(l, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(v => v.Trim('"')).ToArray();
            string[] names = split(lines[0]);
            // The header row supplies the keys, so every data row becomes a column-name-to-value
            // dictionary; the filter matches the criterion that NewTask gives each task, and file
            // order is kept.
            return lines.Skip(1).Select(l => names.Zip(split(l), (n, v) => new { n, v }).ToDictionary(p => p.n, p => p.v))
                .Where(r => r["Class"] == "RES" && int.Parse(r["ListPrice"]) >= 400000).ToList();
        }

        /// <summary>A task made as the main window makes it: one step over RES, ListPrice 400000 and up.</summary>
        Task NewTask(string name, SearchOutputFormat format, params string[] fields)
        {
            // The task's folder is the temp folder, and UseLogFile with the log name below lets
            // facts read what the run logged.
            var task = new Task(name, server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password) {
                ServerName = "Stand-in", RetsVersion = "RETS/1.7.2", BaseFolder = dir, UseLogFile = true,
            };
            task.LogFileName = Path.Combine(dir, name + ".log");
            var step = new TaskStep("RES", Res, task);
            task.AddStep(step);
            foreach (string f in fields)
                step.FieldsAdd(Res.Field(f));
            step.AddCriterion(new Criterion(Res, "ListPrice", Operations.Code.GE, new[] { "400000" }, step));
            step.OutFormat = format;
            // The data file is .csv for the Text format and .xml for any other format.
            step.DataFileName = Path.Combine(dir, name + (format == SearchOutputFormat.Text ? ".csv" : ".xml"));
            return task;
        }

        Task SaveAndLoad(Task task)
        {
            // The run works on a copy read back from this .fir file, so only what survives saving
            // is exercised; later assertions reload the same file to read the run's results.
            string path = Path.Combine(dir, task.Name + ".fir");
            task.Save(path);
            return Task.LoadFrom(path);
        }

        [Fact]
        public void TextStepWritesTheSelectedRowsAndNamesMediaByTheTemplate()
        {
            Task task = NewTask("text", SearchOutputFormat.Text, "ListingID", "ListPrice", "City");
            TaskStep step = task[0];
            // With delimiter 1, the expected rows here are comma-separated, while facts that leave
            // the delimiter unset expect tabs.
            step.DataDelimiter = 1;
            step.TextOutputWithHeaders = true;
            step.TextOutputHeaderOption = FieldNameOption.System;
            var photos = new MediaSelection(step) { MediaType = Res.Parent.Object("Photo"), MediaIndexes = "*" };
            // Names are built from the template's {ListingID} and {index}. With MediaIndexes "*",
            // a listing whose PhotoCount is 3 is expected to produce its ListingID followed by
            // -1.jpg, -2.jpg and -3.jpg.
            photos.SetMediaFileNames(Path.Combine(dir, "photos", "{ListingID}-{index}.jpg"), step.Fields, FieldNameOption.System);
            step.Media.Add(photos);

            Assert.Equal(TaskStatus.Success, new TaskRunner(SaveAndLoad(task)).Run());

            var expected = Expected();
            Assert.Equal(new[] { "ListingID,ListPrice,City" }.Concat(expected.Select(r => r["ListingID"] + "," + r["ListPrice"] + "," + r["City"])),
                File.ReadAllLines(step.DataFileName));
            // Both sides are sorted, because Directory.GetFiles gives no defined order.
            Assert.Equal(expected.SelectMany(r => Enumerable.Range(1, int.Parse(r["PhotoCount"])).Select(n => r["ListingID"] + "-" + n + ".jpg")).OrderBy(n => n),
                Directory.GetFiles(Path.Combine(dir, "photos")).Select(Path.GetFileName).OrderBy(n => n));
            Task saved = Task.LoadFrom(Path.Combine(dir, "text.fir"));
            Assert.Equal(TaskStatus.Success, saved.LastStatus);
            Assert.Equal(task.LogFileName, saved.LastLogName);
        }

        [Fact]
        public void XmlStepKeepsTheServersStandardXml()
        {
            Task task = NewTask("xml", SearchOutputFormat.Xml, "ListingID", "City");

            Assert.Equal(TaskStatus.Success, new TaskRunner(SaveAndLoad(task)).Run());

            XDocument xml = XDocument.Load(task[0].DataFileName);
            // The data file is expected to be the server's XML reply, with ReplyCode 0 and
            // ListingID elements in file order.
            Assert.Equal("0", (string)xml.Root.Attribute("ReplyCode"));
            Assert.Equal(Expected().Select(r => r["ListingID"]), xml.Descendants("ListingID").Select(e => e.Value));
        }

        [Fact]
        public void IncrementalRunAsksOnlyForRecordsModifiedSinceTheLastRun()
        {
            Task task = NewTask("incremental", SearchOutputFormat.Text, "ListingID", "ModificationTimestamp");
            task.Incremental = true;
            Task loaded = SaveAndLoad(task);
            Assert.Equal(TaskStatus.Success, new TaskRunner(loaded).Run());
            // With no earlier run there is no lower bound on modification time, so every expected
            // row is written; the line count equals the row count, so there is no header line.
            Assert.Equal(Expected().Count, File.ReadAllLines(task[0].DataFileName).Length);

            // The last modification found is kept in the task, and the next run starts from it.
            // It is found by halving a time span whose ends the queries carry to the second (the
            // "s" format): the time kept may lie within the second after the found modification,
            // and its whole second is what the next run asks for.
            loaded = Task.LoadFrom(Path.Combine(dir, "incremental.fir"));
            DateTime since = loaded.LastFoundModification;
            // The remainder modulo TicksPerSecond is dropped; for example, 12:00:05.7 becomes
            // 12:00:05.
            since = since.AddTicks(-(since.Ticks % TimeSpan.TicksPerSecond));
            DateTime latest = Expected().Max(r => DateTime.Parse(r["ModificationTimestamp"]));
            // The kept time must fall within the 30 seconds up to the latest ModificationTimestamp
            // in the data.
            Assert.InRange(since, latest.AddSeconds(-30), latest);
            Assert.Equal(TaskStatus.Success, new TaskRunner(loaded).Run());

            // The logged query puts the modification criterion, formatted with "s" and a trailing
            // plus for on-or-after, before the task's own ListPrice criterion.
            Assert.Contains("(ModificationTimestamp=" + since.ToString("s") + "+),(ListPrice=400000+)", File.ReadAllText(task.LogFileName));
            // The second run rewrites the data file with only the rows modified at or after that
            // second.
            Assert.Equal(Expected().Where(r => DateTime.Parse(r["ModificationTimestamp"]) >= since).Select(r => r["ListingID"] + "\t" + r["ModificationTimestamp"]),
                File.ReadAllLines(task[0].DataFileName));
        }

        [Fact]
        public void FailedLoginGivesTheFailedStatusAndAResumeFile()
        {
            Task task = NewTask("login", SearchOutputFormat.Text, "ListingID");
            task.Password = "wrong";
            // With AllowResume set, a failed run is expected to leave a resume file named in the
            // saved task.
            task.AllowResume = true;

            Assert.Equal(TaskStatus.Failed, new TaskRunner(SaveAndLoad(task)).Run());

            Task saved = Task.LoadFrom(Path.Combine(dir, "login.fir"));
            Assert.Equal(TaskStatus.Failed, saved.LastStatus);
            Assert.True(File.Exists(saved.ResumeFileName));
            File.Delete(saved.ResumeFileName);
            Assert.Contains("ERROR: UserName or Password rejected by the server.", File.ReadAllText(task.LogFileName));
        }

        int RunRunner(params string[] args)
        {
            string exe = Path.Combine(server.RepoRoot, "bin", "RetsConnectorRunner.exe");
            // Each argument is wrapped in quotes, so a name with spaces, like "no such task",
            // stays a single argument to the runner under Mono.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\""))) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true,
            };
            // MONO_IOMAP=all has Mono tolerate differences in path case and separators.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process runner = Process.Start(start))
            {
                // Closing standard input gives the runner an immediate end of input, so with no
                // arguments it finds no tasks to run.
                runner.StandardInput.Close();
                // What the runner said is shown when a test fails.
                output.WriteLine("runner " + start.Arguments + ":" + Environment.NewLine + runner.StandardOutput.ReadToEnd());
                // Standard output is read to the end before WaitForExit, so a runner that fills
                // the pipe buffer cannot block the wait.
                runner.WaitForExit();
                output.WriteLine("exit code " + runner.ExitCode);
                foreach (string log in Directory.GetFiles(dir, "*.log"))
                    output.WriteLine(log + ":" + Environment.NewLine + File.ReadAllText(log));
                return runner.ExitCode;
            }
        }

        [Fact]
        public void RunnerExitCodeFoldsTheTaskStatuses()
        {
            Task good = NewTask("good", SearchOutputFormat.Text, "ListingID");
            good.Save(Path.Combine(dir, "good.fir"));
            string goodPath = Path.Combine(dir, "good.fir"), missing = "no such task";

            Assert.Equal(0, RunRunner(goodPath));
            Assert.Equal(1, RunRunner(goodPath, missing));
            // Process exit statuses are read as one unsigned byte here, so a code of -1 arrives as
            // 255.
            Assert.Equal(255, RunRunner(missing, missing));   // -1
            Assert.Equal(0, RunRunner());                      // interactive, nothing typed: no tasks
        }

        [Fact]
        public void FailedMediaLocationsKeepEveryDataRow()
        {
            Task task = NewTask("locfail", SearchOutputFormat.Text, "ListingID", "City");
            TaskStep step = task[0];
            // Media locations are stored in the data for photos 1 to 3; every expected row ends
            // with an empty column after City where a location would go.
            step.Media.Add(new MediaSelection(step) { MediaType = Res.Parent.Object("Photo"), MediaIndexes = "1-3",
                Storage = MediaSelection.StorageType.LocationInData });

            // No status is asserted; only the rows written matter here.
            new TaskRunner(SaveAndLoad(task)).Run();

            Assert.Equal(Expected().Select(r => r["ListingID"] + "\t" + r["City"] + "\t"), File.ReadAllLines(step.DataFileName));
        }

        [Fact]
        public void SavingTheTaskAgainKeepsTheFinishTimeOfTheLastRun()
        {
            Task task = NewTask("finish", SearchOutputFormat.Text, "ListingID");
            task.Enabled = true;
            task.AllowResume = true;
            task.ResumeInScheduler = true;
            task.RescheduleForResume = true;
            // A resume delay of 30 minutes; the assertion below expects the next run between 30
            // and 31 minutes after the recorded run time.
            task.RescheduleForResumeTime = 30;
            string path = Path.Combine(dir, "finish.fir"), resumeFile = Path.Combine(dir, "finish.resume");
            task.Save(path);
            // An empty resume file must exist at the path handed to SaveRunResults.
            File.WriteAllText(resumeFile, "");
            DateTime ran = DateTime.Now;
            // The run stores its results in the file; the window's copy of the task is then saved again.
            task.SaveRunResults(ran, "", null, task.LogFileName, TaskStatus.Failed, resumeFile);
            task.Save(path);

            // The minute of slack on the upper bound covers any rounding of the stored time.
            Assert.InRange(Task.LoadFrom(path).NextScheduledTime(), ran.AddMinutes(30), ran.AddMinutes(31));
        }
    }
}
