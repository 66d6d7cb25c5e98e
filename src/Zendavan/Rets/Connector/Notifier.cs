/*
 * Runs the notifications that follow a task run, a program launch and an email, for one outcome.
 * The constructor maps the TaskStatus to a matching Launcher and Emailer pair. Any status not
 * listed gets base instances whose Enabled stays false, so they do nothing. Notify runs the
 * launcher before the emailer and returns false if either fails. InjectData fills the placeholders
 * in both the email templates and the launch command.
 */
using System;
using System.Net.Mail;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Notifier - general class to notify by launching program and emailing
	/// </summary>
	public class Notifier
	{

		protected Launcher MyLauncher;
		protected Emailer MyEmailer;
        protected Task MyTask;
		protected TaskStatus Stat;
        

		public Notifier(Task task, TaskStatus stat)
		{
            MyTask = task;
			Stat=stat;
			switch(stat)
			{
				case TaskStatus.Success:
					MyLauncher=new LauncherForSuccess(task);
					MyEmailer=new EmailerForSuccess(task);
					break;
				case TaskStatus.Failed:
					MyLauncher=new LauncherForFailure(task);
					MyEmailer=new EmailerForFailure(task);
					break;
                case TaskStatus.FailureWithMd:
                    MyLauncher = new LauncherForFailedMetadata(task);
                    MyEmailer = new EmailerForFailedMetadata(task);
                    break;
				case TaskStatus.SuccesWithMd:
					MyLauncher=new LauncherForSuccessMetadata(task);
					MyEmailer=new EmailerForSuccessMetadata(task);
					break;
                // MDchange uses the same pair as FailureWithMd.
                case TaskStatus.MDchange:
					MyLauncher=new LauncherForFailedMetadata(task);
					MyEmailer=new EmailerForFailedMetadata(task);
					break;
				default:
					MyLauncher=new Launcher(task);
					MyEmailer=new Emailer(task);
					break;
			}
			
		}

        public bool Notify(Log log, string logFilename, string info, DateTime runTime, string serverTime)
		{
            bool success = true;
            if (!MyLauncher.Execute(log, logFilename, info, runTime, serverTime))
            {   //need to make a new EmailerForFailure if not the final success case and not when the launcher itself has crashed
                // Only for Success, a failed launch swaps the success email for the failure email;
                // the swap persists for later Notify calls on this instance.
                if (Stat == TaskStatus.Success)
                    MyEmailer = new EmailerForFailure(MyTask);
                success = false;
            }
            // The email goes out even when the launch failed.
            if (!MyEmailer.Notify(log, logFilename, info, runTime, serverTime))
                success = false;
			return success;
		}

        public static string InjectData(string format, Task task, Log log, string logFilename, 
            string info, DateTime runTime, string serverTime)
        {
            try
            {
                string timeSpent = (DateTime.Now - runTime).ToString();
                // Truncate fractions
                int idxDot = timeSpent.IndexOf('.', timeSpent.IndexOf(':'));
                // The dot search starts at the first colon so a day separator is kept:
                // "1.02:03:04.5470000" becomes "1.02:03:04". With no fraction, IndexOf gives -1
                // and the text stays whole.
                if (idxDot > 0) timeSpent = timeSpent.Substring(0, idxDot);
                // Each placeholder becomes a positional slot. If anything throws, such as a stray
                // brace in the template or a LoginUrl that Uri cannot parse, the raw template is
                // returned with nothing filled. {LOG} is the Log object itself, formatted by
                // string.Format.
                return string.Format(format
                    .Replace("{TASKNAME}", "{0}")
                    .Replace("{LOGFILE}", "{1}")
                    .Replace("{INFO}", "{2}")
                    .Replace("{LOG}", "{3}")
                    .Replace("{CLIENTTIME}", "{4}")
                    .Replace("{SERVERTIME}", "{5}")
                    .Replace("{TIMESPENT}", "{6}")
                    .Replace("{SERVER}", "{7}")
                    .Replace("{SERVERURL}", "{8}")
                    .Replace("{SERVERHOST}", "{9}")
                    .Replace("{USER}", "{10}")
                    .Replace("{DATESTAMP}", "{11}")
                    .Replace("{TIMESTAMP}", "{12}")
                    .Replace("{RESULTSFOLDER}", "{13}")
                    , task.Name, logFilename, info, log, runTime, serverTime
                    , timeSpent
                    , task.ServerName, task.LoginUrl, new Uri(task.LoginUrl).Host, task.UserName
                    , runTime.ToString("yyyyMMdd"), runTime.ToString("HHmm")
                    , task.BaseFolder);
            }
            catch (Exception) { return format; }
        }
    }
}
