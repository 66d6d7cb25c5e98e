using System;
using System.Diagnostics;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Launcher class for launching custom programs
	/// </summary>
	public class Launcher
	{
        protected Task  MyTask;
        protected TaskStatus        Stat;
        protected bool Enabled;
        protected string Command = "";

        public Launcher(Task task)
		{
            MyTask = task;
		}

        public bool Execute(Log log, string logFileName, string info, DateTime runTime, string serverTime)
        {
            if (!Enabled)
                return true;
            if (string.IsNullOrEmpty(Command)) // Shouldn't check. Task without a command can be run if triggered by a scheduler.
                return true;
            try
            {
                string cmdLine = Notifier.InjectData(Command, MyTask, log, logFileName, info, runTime, serverTime).Trim();
                string cmd, parm;
                // Indexing the first character assumes the trimmed command is not empty; an
                // exception there is caught below and reported as a launch failure.
                if (cmdLine[0] == '"')
                {
                    // Wrapped in double-quotes. Surely is the file part.
                    int closeQuote = cmdLine.IndexOf('"', 1);
                    // closeQuote == 1 means an empty pair of quotes, and -1 means no closing
                    // quote. Both fall back to using the whole line as the program.
                    if (closeQuote > 1) // not "" and not " (string length > 1)
                    {
                        cmd = cmdLine.Substring(1, closeQuote - 1);
                        parm = cmdLine.Substring(closeQuote + 1).Trim();
                    }
                    else
                    {
                        cmd = cmdLine;
                        parm = "";
                    }
                }
                else 
                {
                    // Shortcut.SeparateProgramAndParameters() doesn't work with URLs and .Net 2.0 doesn't expose 
                    // API for parsing command lines right way, so just separate on the first space.
                    // This will fail if space was in the file name
                    string[] words = cmdLine.Split(new char[]{' '}, 2);
                    if (words.Length == 1)
                    {
                        cmd = cmdLine;
                        parm = "";
                    }
                    else
                    {
                        cmd = words[0];
                        parm = words[1].Trim();
                    }
                }
                // Process.Start may return null when no new process starts; using accepts null,
                // and the handle is disposed without waiting.
                using (Process.Start(cmd, parm))
                { }
                return true;
            }
            catch (Exception x)
            {
                if (log != null)
                    log.WriteLine("Unable to launch program \"{0}\": {1}", Command, x.Message);
                return false;
            }
        }
	}

	/// <summary>
	/// LauncherForSuccess - launcher for success cases
	/// </summary>
	public class LauncherForSuccess : Launcher
	{
		public LauncherForSuccess(Task task) : base(task)
		{
			Command=task.LaunchOnSuccess;
			Stat=TaskStatus.Success;
			Enabled=task.UseLaunchOnSuccess;
		}
	}

	/// <summary>
	/// LauncherForSuccessMetadata - launcher for success with metadata change cases
	/// </summary>
	public class LauncherForSuccessMetadata : Launcher
	{
		public LauncherForSuccessMetadata(Task task) : base(task)
		{
			Command=task.LaunchMetadataSuccess;
			Stat=TaskStatus.SuccesWithMd;
			Enabled=task.UseLaunchMetadataSuccess;
		}
	}

	/// <summary>
	/// LauncherForFailure - launcher for failure cases
	/// </summary>
	public class LauncherForFailure : Launcher
	{
		public LauncherForFailure(Task task) : base(task)
		{
			Command=task.LaunchOnFailure;
			Stat=TaskStatus.Failed;
			Enabled=task.UseLaunchOnFailure;
		}
	}

	/// <summary>
	/// LauncherForFailedMetadata - launcher for failure by metadata changes cases
	/// </summary>
	public class LauncherForFailedMetadata : Launcher
	{
		public LauncherForFailedMetadata(Task task) : base(task)
		{
			Command=task.LaunchOnMetadata;
			Stat=TaskStatus.FailureWithMd;
			Enabled=task.UseLaunchOnMetadata;
		}
	}
}
