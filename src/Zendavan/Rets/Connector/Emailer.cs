/*
 * Sends one SMTP notification email per task outcome, using the shared settings in Task.EmailData.
 * The base class holds the sending logic. Each subclass constructor picks, for one outcome, the
 * task's enable flag and recipient list and the settings' subject and body templates. Notify
 * expands both templates through Notifier.InjectData and sends a single message. It returns false
 * only when something throws; a disabled emailer, an empty address or unconfigured SMTP settings
 * all count as success.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Emailer class for emailing crashes and messages
	/// </summary>
	public class Emailer
	{

		protected string   Address;
		protected string   SubjectFmt;
		protected string   BodyFmt;
		protected bool     Enabled;
		protected Task  MyTask;
		protected TaskStatus Stat;
        protected EmailSettings Settings;

		public Emailer(Task task)
		{
			MyTask=task;
            // Loaded here, before any subclass constructor body runs, because those bodies read
            // their templates from Settings.
            Settings = Task.EmailData;
		}

        public bool Notify(Log log, string logFileName, string info, DateTime runTime, string serverTime)
        {
            // The base class leaves Enabled false, so a plain Emailer never sends.
            if (!Enabled)
                return true;
            if (string.IsNullOrEmpty(Address))
                return true;
            string subj = "";
            try
            {
                if (EmailSetting.EmailConfigured)
                {
                    subj = Notifier.InjectData(SubjectFmt, MyTask, log, logFileName, info, runTime, serverTime);
                    string body = Notifier.InjectData(BodyFmt, MyTask, log, logFileName, info, runTime, serverTime);
                    // Semicolons become commas because this MailMessage constructor takes its
                    // recipients as one comma-separated string, so a semicolon-separated list
                    // still reaches every address.
                    MailMessage mailMessage = new MailMessage(Settings.SmtpSender, Address.Replace(';', ','), subj, body);
                    SmtpClient smtpClient = new SmtpClient(Settings.SmtpHost, Settings.SmtpPort);
                    smtpClient.EnableSsl = Settings.SmtpSsl;
                    // Without a user name, no credentials are set on the client.
                    if (!string.IsNullOrEmpty(Settings.SmtpUserName))
                        smtpClient.Credentials = new NetworkCredential(Settings.SmtpUserName, Settings.SmtpPassword);
                    smtpClient.Send(mailMessage);
                    return true;
                }
                // Missing SMTP settings are logged but still return true, so they never fail the
                // notification.
                if (log != null)
                    log.WriteLine("Unable to send email. The email server is not configured.");
                return true;
            }
            catch (SmtpException x)
            {
                if (log != null)
                    log.WriteLine("Unable to send email to " + Address + ": " + x.Message);
                // Only SMTP failures also go to the Windows event log, under the "Rets Connector"
                // source, with the subject already expanded.
                EventLog.WriteEntry("Rets Connector", string.Format(
                    "Unable to send email.\r\nTask Name: {0}\r\nSmtp Host: {1}\r\nAddress: {2}\r\nSubject: {3}\r\nException: {4}",
                    MyTask.Name, Settings.SmtpHost, Address, subj, x.ToString()), 
                    EventLogEntryType.Error);
                return false;
            }
            catch (Exception x)
            {
                if (log != null)
                    log.WriteLine("Unable to send email to {0}: {1}", Address, x.Message);
                return false;
            }
        }
    }

	/// <summary>
	/// EmailerForSuccess - emailer for success cases
	/// </summary>
	public class EmailerForSuccess : Emailer
	{
		public EmailerForSuccess(Task task) : base(task)
		{
			Stat=TaskStatus.Success;
			// Enabled and Address come from the task; Notify sends nothing when either is off or
			// empty.
			Enabled=task.UseEmailSuccess;
			Address=task.EmailSuccess;
			SubjectFmt=Settings.SuccessEmailSubject;
			BodyFmt=Settings.SuccessEmailBody;
		}
	}

	/// <summary>
	/// EmailerForFailedMetadata - emailer for fail with metadata change cases
	/// </summary>
	public class EmailerForFailedMetadata : Emailer
	{
		public EmailerForFailedMetadata(Task task) : base(task)
		{
			Stat=TaskStatus.MDchange;
			Enabled=task.UseEmailMetadata;
			Address=task.EmailMetadata;
			SubjectFmt=Settings.MetadataEmailSubject;
			BodyFmt=Settings.MetadataEmailBody;
		}
	}

	/// <summary>
	/// EmailerForFailure - emailer for failure cases
	/// </summary>
	public class EmailerForFailure : Emailer
	{
		public EmailerForFailure(Task task) : base(task)
		{
			Stat=TaskStatus.Failed;
			Enabled=task.UseEmailFailure;
			Address=task.EmailFailure;
			SubjectFmt=Settings.FailureEmailSubject;
			BodyFmt=Settings.FailureEmailBody;
		}
	}

	/// <summary>
	/// EmailerForSuccessMetadata - emailer for success with metadata change cases
	/// </summary>
	public class EmailerForSuccessMetadata : Emailer
	{
		public EmailerForSuccessMetadata (Task task) : base(task)
		{
			Stat=TaskStatus.MDchange;
			Enabled=task.UseEmailMetadataSuccess;
			Address=task.EmailMetadataSuccess;
			SubjectFmt=Settings.MetadataSuccessEmailSubject;
			BodyFmt=Settings.MetadataSuccessEmailBody;
		}
	}
}
