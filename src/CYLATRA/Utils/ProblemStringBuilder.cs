/*
 * Extends the indented builder so that each added line also records a severity, keeping the
 * highest level seen, plus a one-way cancelled flag set by Cancel.
 */
using System;

namespace CYLATRA.Utils
{
    public class ProblemStringBuilder : IndentedStringBuilder
    {
        public enum SeverityLevel
        {
            OK = 0,
            Warning = 1,
            Error = 2,
            // Names used by the connector for "nothing reported".
            None = OK,
            Unknown = OK
        }

        private bool cancelled;
        private SeverityLevel severity;

        public ProblemStringBuilder()
        {
            severity = SeverityLevel.OK;
        }

        /// <summary>
        /// Get the current highest Severity level
        /// </summary>
        public SeverityLevel Severity
        {
            get { return severity; }
            // Only ever raises the level, so Warning followed by Message stays Warning.
            private set
            {
                if ((int)value > (int)severity) severity = value;
            }
        }

        public void Add(SeverityLevel severity, string format, params object[] data)
        {
            Severity = severity;
            // An empty or null format still raises the severity but writes no line.
            if (!string.IsNullOrEmpty(format)) Line(format, data);
        }

        public void Exception(Exception ex)
        {
            OpenGroup(@"Exception");
            // The exception is formatted through its ToString. A null one formats as empty, so
            // nothing is written and the header is dropped on close.
            Error(@"{0}", ex);
            CloseGroup();
        }

        public void Error(string format, params object[] data)
        {
            Add(SeverityLevel.Error, format, data);
        }

        public void Warning(string format, params object[] data)
        {
            Add(SeverityLevel.Warning, format, data);
        }

        public void Message(string format, params object[] data)
        {
            Add(SeverityLevel.OK, format, data);
        }

        public void Cancel(string format, params object[] data)
        {
            Error(format, data);
            // The error is recorded before the flag is set, and nothing clears the flag
            // afterwards.
            cancelled = true;
        }

        public bool Cancelled { get { return cancelled; } }
    }
}
