using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CALVOLIX.NamedPipe;
using Zendavan.Rets.Connector;
using Xunit;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>
    /// The Scheduler service as the README starts it (mono-service, MONO_IOMAP=all), with the
    /// home-call stand-in on the address of its configuration and two tasks of its own in the task
    /// folder: one scheduled daily and weekly, one disabled. Stopped with SIGTERM afterwards.
    /// </summary>
    public class SchedulerFixture : RetsServerFixture, IDisposable
    {
        public static readonly string TaskFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zendavan", "ConnectorTasks");
        readonly string prefix = "scheduler-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string lockFile = Path.Combine(Path.GetTempPath(), "rcs-" + Guid.NewGuid().ToString("N") + ".lock");
        readonly Process homeCall, service;

        public string Scheduled { get { return prefix + "-scheduled"; } }
        public string Disabled { get { return prefix + "-disabled"; } }
        /// <summary>The Scheduled task's next run: its weekly time, two hours from now.</summary>
        public DateTime NextRun { get; }

        public SchedulerFixture()
        {
            DateTime now = DateTime.Now;
            NextRun = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddHours(2);
            SaveTask(Scheduled, true, t => {
                t.AddScheduledTime(Frequency.daily, NextRun.AddHours(1).AddDays(-10), 5);
                t.AddScheduledTime(Frequency.weekly, NextRun.AddDays(-14), 5);
            });
            SaveTask(Disabled, false, t => t.AddScheduledTime(Frequency.daily, NextRun.AddDays(-10), 5));

            // The configuration's address; an instance already there (the same stand-in) serves as well.
            homeCall = Start("python3", "\"" + Path.Combine(RepoRoot, "stubs", "HomeCall", "home_call_server.py") + "\" --port 6104");
            homeCall.StandardOutput.ReadLineAsync().Wait(TimeSpan.FromSeconds(10));

            service = Start("mono-service", "--no-daemon -l:" + lockFile + " \"" + Path.Combine(RepoRoot, "bin", "RetsConnectorScheduler.exe") + "\"");
            service.OutputDataReceived += (s, e) => { };
            service.BeginOutputReadLine();
            try {
                // Ready once it has loaded the tasks: its heartbeat (TCK) starts after that.
                using (var probe = new SchedulerListener())
                    probe.WaitFor(m => m[0] == "TCK");
            } catch (Exception) {
                ((IDisposable)this).Dispose();
                throw;
            }
        }

        public void SaveTask(string name, bool enabled, Action<Task> schedule)
        {
            var task = new Task(name, LoginUrl, User, Password) { Enabled = enabled };
            schedule(task);
            Directory.CreateDirectory(TaskFolder);
            task.Save(Path.Combine(TaskFolder, name + ".fir"));
        }

        static Process Start(string program, string arguments)
        {
            var start = new ProcessStartInfo(program, arguments) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process p = Process.Start(start);
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            return p;
        }

        void IDisposable.Dispose()
        {
            try {
                Process.Start("kill", "-TERM " + service.Id).WaitForExit();
                // Stopping tells each listener good-bye; one that went away unannounced costs a 5 s time-out.
                if (!service.WaitForExit(60000)) service.Kill();
            } catch (InvalidOperationException) {
            }
            File.Delete(lockFile);
            try { homeCall.Kill(); } catch (InvalidOperationException) { }
            foreach (string file in Directory.GetFiles(TaskFolder, prefix + "*"))
                File.Delete(file);
            Dispose();
        }
    }

    /// <summary>A pipe client of the Scheduler, as the Monitor and the Runner are: it registers and keeps every message.</summary>
    public class SchedulerListener : IDisposable
    {
        readonly BroadcastListener listener = new BroadcastListener("RetsConnectorScheduler");
        readonly List<string[]> received = new List<string[]>();

        public SchedulerListener()
        {
            listener.InfoAvailable += (s, e) => { lock (received) { received.Add(Pipe.Decode(e.message)); Monitor.PulseAll(received); } };
            // The pipe is there once the service has started.
            for (DateTime end = DateTime.Now.AddSeconds(60); ; Thread.Sleep(500))
                try {
                    listener.Connect();
                    break;
                } catch (Exception) {
                    if (DateTime.Now > end) throw;
                }
            // Registered once greeted: a command that overtook the registration would be answered to nobody.
            WaitFor(m => m[0] == "HI!");
        }

        /// <summary>Sends a command the way the Runner does: the listener's name after a tab.</summary>
        public void Send(string command) { listener.Write(command + "\t" + listener.Name); }

        /// <summary>The first message received (in any order: the pipe hands them over on several threads) that matches.</summary>
        public string[] WaitFor(Func<string[], bool> match, int seconds = 30)
        {
            lock (received) {
                for (DateTime end = DateTime.Now.AddSeconds(seconds); ; ) {
                    string[] found = received.FirstOrDefault(match);
                    if (found != null) return found;
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(received, left))
                        throw new TimeoutException("no such message; received: " + string.Join(" / ", received.Select(m => string.Join("|", m))));
                }
            }
        }

        public List<string[]> Received { get { lock (received) return received.ToList(); } }

        public void Dispose() { listener.Close(); }
    }

    public class SchedulerTests : IClassFixture<SchedulerFixture>
    {
        readonly SchedulerFixture scheduler;

        public SchedulerTests(SchedulerFixture scheduler) { this.scheduler = scheduler; }

        [Fact]
        public void RegisteredListenerGetsTheGreetingAndTheTaskList()
        {
            using (var listener = new SchedulerListener()) {
                int enabled = int.Parse(listener.WaitFor(m => m[0] == "HI!")[1]);
                string[] task = listener.WaitFor(m => m[0] == "1ST" && m[1] == scheduler.Scheduled);
                Assert.Equal(new[] { "1ST", scheduler.Scheduled, scheduler.NextRun.ToString(), TaskStatus.New.ToString() }, task);
                Assert.Equal("RetsConnectorScheduler", listener.WaitFor(m => m[0] == "VER")[1]);
                Assert.Equal("False", listener.WaitFor(m => m[0] == "USR")[2]);   // the lease is not alive
                listener.WaitFor(m => m[0] == "USF");
                Assert.Equal("Dead", listener.WaitFor(m => m[0] == "FLG")[1]);
                // one 1ST for each enabled task; the disabled one is not listed
                Thread.Sleep(1000);
                Assert.Equal(enabled, listener.Received.Count(m => m[0] == "1ST"));
                Assert.DoesNotContain(listener.Received, m => m.Contains(scheduler.Disabled));
            }
        }

        [Fact]
        public void RunRequestIsRefusedWhileTheLeaseIsDead()
        {
            using (var listener = new SchedulerListener()) {
                listener.Send("R " + scheduler.Scheduled);
                listener.WaitFor(m => m[0] == "TRD" && m[1] == scheduler.Scheduled);
                listener.Send("R " + Path.Combine(SchedulerFixture.TaskFolder, scheduler.Scheduled + ".fir"));
                Thread.Sleep(1000);
                Assert.Equal(2, listener.Received.Count(m => m[0] == "TRD" && m[1] == scheduler.Scheduled));
                Assert.DoesNotContain(listener.Received, m => m[0] == "RUN");
            }
        }

        [Fact]
        public void StatusAnswersForAKnownTaskAndFalForAnUnknownOne()
        {
            using (var listener = new SchedulerListener()) {
                listener.Send("S scheduler-no-such-task");
                listener.Send("S " + scheduler.Scheduled);
                Assert.Equal(new[] { "STA", scheduler.Scheduled, TaskStatus.New.ToString() },
                    listener.WaitFor(m => m[0] == "STA"));
                Assert.Equal(new[] { "FAL", "scheduler-no-such-task", "Task does not exist" },
                    listener.WaitFor(m => m[0] == "FAL"));
            }
        }

        [Fact]
        public void ReloadedTaskIsAddedWithTheNextRunOfItsSchedule()
        {
            // Every three hours from a start 50 minutes past: the next of those times from now on.
            string name = scheduler.Scheduled.Replace("-scheduled", "-reloaded");
            DateTime now = DateTime.Now, start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes(50).AddDays(-1);
            DateTime next = start;
            while (next < now.AddMinutes(-5)) next = next.AddHours(3);
            scheduler.SaveTask(name, true, t => t.AddScheduledTime(Frequency.a3hrs, start, 5));

            using (var listener = new SchedulerListener()) {
                listener.Send("N");
                Assert.Equal(new[] { "ADD", name, next.ToString(), TaskStatus.New.ToString() },
                    listener.WaitFor(m => m[0] == "ADD" && m[1] == name));
            }
        }
    }
}
