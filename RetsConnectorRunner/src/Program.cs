/*
 * Runs tasks named on the command line or typed one per line, and folds each task's outcome into a
 * single exit code. Each task goes to the scheduler Windows service over a named pipe when that
 * service is running and the pipe connects; otherwise it runs in this process through TaskRunner.
 * On the scheduler path, RunTaskScheduler sends a run request and polls a shared isRunning flag,
 * while listener_InfoAvailable reads pipe messages and updates isRunning, timeCounter and
 * currentTaskName. Every outcome passes through EvaluateStatus, which updates res, and Run turns
 * res into the printed summary and the exit code. Progress lines overwrite one another through
 * TemporaryLine.
 */
using System;
using System.IO;
using System.ServiceProcess;

using static CYLATRA.Utils.Diagnostics;

using CALVOLIX.NamedPipe;

using Zendavan.Rets.Connector;

namespace Zendavan.Rets.Connector.Runner {
    class Program {
        /// <summary>
        /// Running outcome over all tasks: 0 none yet, 2 all succeeded, -1 all failed, 1 mixed, -2
        /// runner failure. Only EvaluateStatus and Run's catch write it.
        /// </summary>
        int res;
        /// <summary>
        /// Set by an empty argument list or by /interactive. Run reads it only after every
        /// command-line argument is processed, so /interactive anywhere in the list takes effect
        /// after the last one.
        /// </summary>
        bool interactive;

        static int Main(string[] args) {
            // Constructed before any task runs, with the tracing configuration path under the
            // common application data folder. The instance is not stored.
            new TraceConfigWatcher(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zendavan\\RetsConnector\\Tracing.cfg"),
                "Runner", "Rets Connector Runner");
            return new Program().Run(args);
        }

        /// <summary>
        /// Created on the first SchedulerAvailable call and reused after that.
        /// </summary>
        private ServiceController ctrlService;
        /// <summary>
        /// Pipe to the scheduler, created once by SchedulerAvailable. It is closed after each task
        /// and at the end of Run, and reconnected by SchedulerAvailable when IsConnected is false.
        /// </summary>
        private BroadcastListener listener;
        /// <summary>
        /// Seconds since the last PGS or STA message for the current task. RunTaskScheduler gives
        /// up once it passes 30.
        /// </summary>
        int timeCounter = 0;
        /// <summary>
        /// Shared between RunTaskScheduler's wait loop and listener_InfoAvailable. The loop ends
        /// once a FIN, TRD or FAL message clears it.
        /// </summary>
        bool isRunning;
        string currentTaskName = "";

        int Run(string[] args) {
            try {
                if (args.Length == 0) {
                    ShowHelp();
                    // The next line continues this text, so together they read "Entering the
                    // Interactive mode...".
                    Console.Write("\n\n\nEntering the ");
                    interactive = true;
                }
                else {
                    foreach(string arg in args) ProcessArg(arg);
                }
                if (interactive) {
                    Console.WriteLine("Interactive mode. Input one task name per line.\n");
                    Console.Write(": ");
                    string i;
                    // Stops on a blank line or at end of input, where ReadLine returns null.
                    while (!string.IsNullOrEmpty(i = Console.ReadLine())) {
                        ProcessArg(i);
                        Console.WriteLine();
                        Console.Write(": ");
                    }
                }
            }
            catch (Exception exc) {
                LogWinEvent("Rets Connector Runner", exc);
                Trace("Runner", "{0}", exc);
                // Marks the whole run as failed. EvaluateStatus leaves -2 unchanged.
                res = -2;
            }
            finally {
                if (listener != null) listener.Close();
            }
            Console.WriteLine(
                (res == 0 ? "No tasks requested" :
                (res == 1 ? "Some tasks succeeded" :
                (res == 2 ? "All tasks succeeded" :
                (res == -1 ? "All tasks failed" :
                (res == -2 ? "Runner failed" :
                    "Unexpected result code"))))));
            // "All succeeded" maps to exit code 0, the same code as "no tasks requested". Other
            // codes pass through, so a mixed run exits with 1.
            return (res == 2 ? 0 : res);
        }

        void ProcessArg(string arg) {
            // Arguments starting with '/' or '-' are switches and everything else is a task; an
            // existing file is a task even when its absolute path starts with '/'. An empty
            // string would throw on arg[0]. Interactive input never reaches here empty, because
            // a blank line ends the loop.
            if ("/-".IndexOf(arg[0]) >= 0 && !File.Exists(arg)) {
                // The switch name is matched case-insensitively, so -HELP, /Help and /help are the
                // same.
                switch (arg.Substring(1).ToLower()) {
                    case "help": case "?":
                        ShowHelp();
                        break;
                    case "interactive":
                        if (interactive) Console.WriteLine("Interactive mode is already on\n");
                        else interactive = true;
                        break;
                    default:
                        Console.WriteLine("Unexpected parameter " + arg);
                        Console.WriteLine();
                        break;
                }
            }
            else RunTask(arg);
            return;
        }

        void RunTask(string arg) {
            try {
                // Passing true prints why the scheduler can't be used before the task falls back
                // to running in this process.
                if (SchedulerAvailable(true))
                    RunTaskScheduler(arg);
                else
                    RunTaskLocal(arg);
            }
            catch (Exception e) {
                Console.WriteLine("Task Failed. " + e.Message);
                EvaluateStatus(-1);
            }
            finally {
                // Closes the pipe after each task. The next task's SchedulerAvailable call
                // reconnects it if IsConnected is false.
                if (listener != null) listener.Close();
            }
            return;
        }

        /// <summary>
        /// Folds one outcome into res, where -1 means failure and any other value means success.
        /// Failure moves 0 to -1 and 2 to 1; success moves 0 to 2 and -1 to 1; 1 and -2 stay as
        /// they are. For example, a success then a failure gives 0 -&gt; 2 -&gt; 1. Returns the
        /// argument unchanged.
        /// </summary>
        int EvaluateStatus(int arg) {
            if (arg == -1) {
                res = (res == 0 ? -1 : (res == -1 ? -1 : (res == 1 ? 1 : (res == 2 ? 1 : -2))));
            }
            else {
                res = (res == 0 ? 2 : (res == -1 ? 1 : (res == 1 ? 1 : (res == 2 ? 2 : -2))));
            }
            return arg;
        }

        /// <summary>
        /// Only Succeeded and SucceededWithChanges count as success. MetadataChanged and any status
        /// not listed count as failure.
        /// </summary>
        int EvaluateStatus(TaskStatus status) {
            switch (status) {
                case TaskStatus.Succeeded:
                    Console.WriteLine("\nTask succeeded.\n");
                    return EvaluateStatus(0);
                case TaskStatus.SucceededWithChanges:
                    Console.WriteLine("\nTask succeeded. Please modify it to reflect changed metadata\n");
                    return EvaluateStatus(0);
                case TaskStatus.Failed:
                    Console.WriteLine("\nTask failed.\n");
                    return EvaluateStatus(-1);
                case TaskStatus.FailedWithChanges:
                    Console.WriteLine("\nTask failed. Please modify it to reflect changed metadata\n");
                    return EvaluateStatus(-1);
                case TaskStatus.MetadataChanged:
                    Console.WriteLine("\nMetadata changed.\n");
                    return EvaluateStatus(-1);

                default:
                    Console.WriteLine("\nTask misbehaved [{0}].\n", status);
                    return EvaluateStatus(-1);
            }
        }

        /// <summary>
        /// Attached to TaskRunner.ProgressReport for tasks run in this process.
        /// </summary>
        void runner_ProgressReport(object sender, ProgressReportEventArgs e) {
            ShowProgress(e.Message);
        }

        void ShowProgress(string message) {
            Console.Write(TemporaryLine(message));
            return;
        }

        /// <summary>
        /// Prefixes the task name, giving text such as "Task Daily: finished".
        /// </summary>
        void ShowProgress(string task, string message) {
            ShowProgress(string.Format("Task {0}: {1}", task, message));
            return;
        }

        static string TemporaryLine(string message) {
            // Pads or cuts to one less than the window width so the line never wraps and the
            // trailing \r brings the next progress line back over it. With width 79, a
            // 100-character message keeps 76 characters plus "...". Redirected output, or a
            // terminal that reports no width, takes 80 columns.
            int width = (Console.IsOutputRedirected || Console.WindowWidth <= 0 ? 80 : Console.WindowWidth) - 1;

            // Keeps only the text before the first newline and turns \r and \t into spaces, so the
            // \r appended at the end is the only carriage return.
            int index = message.IndexOf('\n');
            if (index >= 0) message = message.Substring(0, index);
            message = message.Replace('\r', ' ').Replace('\t', ' ');

            // Appending width spaces and then cutting to width pads a short message to exactly
            // width characters.
            if (message.Length > width)
                message = message.Substring(0, width - 3) + "...";
            else
                message = (message + new string(' ', width)).Substring(0, width);

            return message + "\r";
        }

        void RunTaskLocal(string arg) {
            string path = arg;
            try {
                // A name that is not an existing file is resolved through Task.FilePath and then
                // checked again.
                if (!File.Exists(path)) path = Task.FilePath(path);
                if (!File.Exists(path)) {
                    Console.WriteLine("Cannot find task " + arg + "\n");
                    EvaluateStatus(-1);
                    return;
                }

                TaskRunner runner = new TaskRunner(Task.LoadFrom(path));
                runner.ProgressReport += new ProgressReportDelegate(runner_ProgressReport);
                // The TaskStatus returned by Run decides success or failure through the TaskStatus
                // overload of EvaluateStatus.
                EvaluateStatus(runner.Run());
            }
            catch (Exception e) {
                Console.WriteLine("\n" + e.Message + "\n");
                EvaluateStatus(-1);
            }
            return;
        }


        /// <summary>
        /// Handles one scheduler message. Pipe.Decode splits it into a three-letter code, a task
        /// name and, for some codes, a detail. Messages about other tasks are ignored. Any
        /// exception, such as a missing field or an unknown status name, is traced and dropped.
        /// </summary>
        void listener_InfoAvailable(object sender, Pipe.PipeEventArgs e) {
            try {
                string[] info = Pipe.Decode(e.message);
                switch (info[0]) {
                    case "RUN":
                        // RUN is matched case-insensitively against the requested name or its file
                        // name without extension. The scheduler's spelling then replaces
                        // currentTaskName, because later codes compare with ==, which is
                        // case-sensitive. For example, a request for C:\Tasks\Daily.xml matches
                        // RUN "daily", and later messages must then say "daily".
                        if (currentTaskName.Equals(info[1], StringComparison.InvariantCultureIgnoreCase)
                            || Path.GetFileNameWithoutExtension(currentTaskName).Equals(info[1], StringComparison.InvariantCultureIgnoreCase)) {
                            currentTaskName = info[1];
                            ShowProgress("Started in Scheduler");
                            isRunning = true;
                        }
                        break;
                    case "PGS":
                        if (currentTaskName == info[1]) {
                            // Progress resets the timeout counter, so a task that keeps reporting
                            // never times out.
                            timeCounter = 0;
                            ShowProgress(info[2]);
                            isRunning = true;
                        }
                        break;
                    case "FIN":
                        if (currentTaskName == info[1]) {
                            ShowProgress(info[1], "finished");
                            // info[2] is a TaskStatus member name. If it does not parse, the
                            // exception is caught below and isRunning stays set until the timeout
                            // ends the wait.
                            EvaluateStatus((TaskStatus)Enum.Parse(typeof(TaskStatus), info[2]));
                            isRunning = false;
                        }
                        break;
                    // TRD and FAL both print the detail and count a failure.
                    case "TRD":
                        if (currentTaskName == info[1]) {
                            ShowProgress(info[1], info[2]);
                            EvaluateStatus(-1);
                            Console.WriteLine();
                            isRunning = false;
                        }
                        break;
                    case "STA":
                        if (currentTaskName == info[1]) {
                            // Status replies only keep the task alive against the timeout.
                            timeCounter = 0;
                        }
                        break;
                    case "FAL":
                        if (currentTaskName == info[1]) {
                            ShowProgress(info[1], info[2]);
                            EvaluateStatus(-1);
                            Console.WriteLine();
                            isRunning = false;
                        }
                        break;
                    // These codes are received and ignored.
                    case "TCK":
                        break;

                    case "HI!":
                        break;

                    case "TIM":
                        break;
                }
            }
            catch (Exception exc) {
                Trace(this.GetType(), exc);
            }
        }

        void listener_PipeAborted(object sender, Pipe.PipeAbortedArgs e) {
            // isRunning is not cleared here, so a waiting RunTaskScheduler ends through its
            // timeout.
            Console.WriteLine("Connection to schedular service lost, Pipe Aborted: " + e.exception.Message);
        }

        bool WriteToScheduler(string message) {       
            if (listener == null) return false;
            // Every message carries the listener's Name after a tab, for example "R
            // C:\Tasks\Daily.xml", then a tab and that name.
            listener.Write(message + "\t" + listener.Name);
            return true;
        }

        bool ManageTask(string command, string taskPath) {
            // Only the first letter of the command is sent, so "Run" becomes "R" and "Stat"
            // becomes "S", followed by a space and the path. A null listener passes this check and
            // is refused by WriteToScheduler.
            if (listener != null && !listener.IsConnected) return false;

            return WriteToScheduler(string.Format("{0}{1}", command[0], " " + taskPath));
        }

        bool SchedulerAvailable(bool showWhyNot) {
            try {
                if (ctrlService == null) {
                    ctrlService = new ServiceController();
                    ctrlService.ServiceName = "RETS Connector Scheduler";
                }
                // Refresh makes Status reflect the service's current state rather than a value
                // read on an earlier call.
                ctrlService.Refresh();
                if (ctrlService.Status != ServiceControllerStatus.Running) {
                    if (showWhyNot) Console.WriteLine("RETS Connector Scheduler Service is not running.");
                    return false;
                }
            }
            catch (Exception e) {
                if (showWhyNot) Console.WriteLine("Unable to use RETS Connector Scheduler service. " + e.Message);
                return false;
            }

            try {
                if (listener == null) {
                    // Handlers are attached only when the listener is first created, so
                    // reconnecting does not register them twice.
                    listener = new BroadcastListener("RetsConnectorScheduler");
                    listener.InfoAvailable += new Pipe.InfoAvailableHandler(listener_InfoAvailable);
                    listener.PipeAborted += new Pipe.PipeAbortedHandler(listener_PipeAborted);
                }
                if (!listener.IsConnected) { 
                    listener.Connect();
                }
                return true;
            }
            catch (Exception e) {
                if (showWhyNot)
                    Console.WriteLine("Unable to use scheduler communication pipes. Message: " + e.Message);
                listener.Close();
                return false;
            }
        }

        void RunTaskScheduler(string arg) {
            try {
                currentTaskName = arg;
                // An existing file is sent as a full path so it does not depend on this process's
                // working directory. currentTaskName keeps the argument as given, for matching the
                // RUN message.
                if (File.Exists(arg)) {
                    arg = Path.GetFullPath(arg);
                }
                if (ManageTask("Run", arg)) {
                    isRunning = true;
                    timeCounter = 0;
                    // Polls once a second. timeCounter rises by one on each pass and is reset by
                    // PGS and STA messages. With no reset, a Stat request goes out at counts 0, 5,
                    // ..., 30, and the timeout fires on the 32nd pass, when the count read is 31.
                    while (isRunning) {
                        System.Threading.Thread.Sleep(1000);
                        // Checked again after the sleep, because a FIN, TRD or FAL message may
                        // have arrived during it.
                        if (isRunning) {
                            if (timeCounter > 30) {
                                Console.WriteLine("Scheduler timed out after 30 seconds.");
                                EvaluateStatus(-1);
                                break;
                            }
                            else if (timeCounter % 5 == 0) ManageTask("Stat", currentTaskName);
                        }
                        timeCounter++;
                    }
                    Console.WriteLine();
                }
                else
                    EvaluateStatus(-1);
            }
            finally {
                // Clears the shared state so that messages for this task arriving after it ends no
                // longer update anything.
                timeCounter = 0;
                currentTaskName = null;
                isRunning = false;
            }
            return;
        }

        /// <summary>
        /// Printed for /help and /?, and when Run gets no arguments.
        /// </summary>
        void ShowHelp() {
            Console.WriteLine(@"
RETSConnectorRunner runs RetsConnector tasks in a batch.

Call the RetsConnectorRunner with any number of parameters. 
These parameters may be:
filename         the task in named file will be run
task name        the named task will be run
/help, or /?     this help will be shown
/interactive     requests an interactive mode

If an interactive mode was requested, the RetsConnectorRunner will process all
command-line arguments and then wait for more arguments to be typed one per 
line. Each such argument will be processed as if it has been used in the 
command line. A blank line (just Enter key) will finish the processing.

The RetsConnectorRunner returns one of following statuses:
 1   some tasks succeeded while some failed
 0   all tasks succeeded or no tasks were requested
-1   all requested tasks failed
");
            return;
        }
    }
}
