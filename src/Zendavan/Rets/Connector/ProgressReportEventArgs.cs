using System;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Carries one progress notification for a named task; the status says how far that task has
    /// got and the message gives the text to show.
    /// </summary>
    public class ProgressReportEventArgs : EventArgs
    {
        /// <summary>
        /// This is a name for the task that this progress report is about. The task may have substeps, which
        /// will be reported in toher events, but the name of the step is the name of the server operation.
        /// </summary>
        public string Task { get; }

        public string Message { get; }

        public TaskStatus Status { get; }

        public ProgressReportEventArgs(string task, string message, TaskStatus status)
        {
            Task = task;
            Message = message;
            Status = status;
        }
    }
}
