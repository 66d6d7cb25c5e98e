using System;
using System.IO;
using System.Diagnostics;

namespace CYLATRA.Utils
{
    /// <summary>
    /// A static utility class
    /// </summary>
    public static class Diagnostics
    {
        /// <summary>
        /// Log program event
        /// </summary>
        /// <param name="eventSource">event source (usually the application name)</param>
        /// <param name="message">exception message</param>
        /// <param name="logType">event type</param>
        /// <returns>true if the log is recorded</returns>
        public static bool LogWinEvent(string eventSource, string message, EventLogEntryType logType)
        {
            // Creating a source can fail without enough rights. Any failure in this block,
            // including the write, ends as a false return rather than an exception.
            try
            {
                if (!EventLog.SourceExists(eventSource))
                {
                    EventLog.CreateEventSource(eventSource, "Application");
                }

                // The source must be registered before writing. A newly created source goes into
                // the "Application" log.
                new EventLog() { Source = eventSource }.WriteEntry(message, logType);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Log an Exception
        /// </summary>
        /// <param name="eventSource">event source (usually the application name)</param>
        /// <param name="message">additional message</param>
        /// <param name="ex">exception</param>
        /// <param name="logType">event type</param>
        /// <returns></returns>
        public static bool LogWinEvent(string eventSource, string message, Exception ex, EventLogEntryType logType)
        {
            // A blank line separates the message from the exception text, and a null message
            // leaves only the exception text. ex must not be null, since ExceptionInfo reads it
            // outside the try of the called overload.
            if (message != null) message += "\r\n\r\n";
            else message = "";
            return LogWinEvent(eventSource, message + ExceptionHandler.ExceptionInfo(ex), logType);
        }

        /// <summary>
        /// Log an Exception
        /// </summary>
        /// <param name="eventSource">event source (usually the application name)</param>
        /// <param name="ex">exception</param>
        /// <param name="logType">event type</param>
        /// <returns></returns>
        public static bool LogWinEvent(string eventSource, Exception ex, EventLogEntryType logType)
        {
            return LogWinEvent(eventSource, ExceptionHandler.ExceptionInfo(ex), logType);
        }

        /// <summary>
        /// Log an Exception
        /// </summary>
        /// <param name="eventSource">event source (usually the application name)</param>
        /// <param name="ex">exception</param>
        /// <returns></returns>
        public static bool LogWinEvent(string eventSource, Exception ex)
        {
            return LogWinEvent(eventSource, ExceptionHandler.ExceptionInfo(ex), EventLogEntryType.Error);
        }

        /// <summary>
        /// Log information
        /// </summary>
        /// <param name="eventSource">event source (usually the application name)</param>
        /// <param name="message">error message</param>
        /// <returns></returns>
        public static bool LogWinEvent(string eventSource, string message)
        {
            return LogWinEvent(eventSource, message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Log an Exception
        /// </summary>
        /// <param name="eventSource">event source (usually the application name)</param>
        /// <param name="message">additional message</param>
        /// <param name="ex">exception</param>
        /// <returns></returns>
        public static bool LogWinEvent(string eventSource, string message, Exception ex)
        {
            return LogWinEvent(eventSource, message, ex, EventLogEntryType.Error);
        }

        /// <summary>
        /// the current tracing filename is used to determine if we are tracing or not
        /// </summary>
        public static string TraceFileName { get; private set; }

        /// <summary>
        /// Returns true if we are tracing
        /// </summary>
        static bool Tracing { get { return TraceFileName != null; } }

        /// <summary>
        /// Start or Stop tracing to file
        /// </summary>
        /// <param name="filename">trace filename (or null to stop)</param>
        /// <param name="errorEventSource">if defined, any error event will be logged (you should only use it when open the file may fail, see TraceConfigWatcher)</param>
        /// <returns>true if we are now tracing</returns>
        public static bool SetTracing(string filename, string errorEventSource = null)
        {
            // Asking for the current file again, or for null while already stopped, does nothing,
            // so the started and finished markers are never written twice.
            if (filename == TraceFileName) return Tracing;

            try
            {
                // One timestamp is shared by the "started" line in the new file and the "finished"
                // line in the old one.
                string ts = DateTime.Now.ToString(@"yyyy/MM/dd HH:mm");
                string old = TraceFileName;

                if (filename != null)
                {
                    try
                    {
                        // The new file is written first. If that fails, tracing stops altogether
                        // (TraceFileName becomes null) and the old file gets no "finished" marker.
                        File.AppendAllText(filename, "\r\n" + ts + " - Tracing started\r\n");
                    }
                    catch (Exception ex)
                    {
                        // This is logged only when a source was given. The rethrow lands in the
                        // outer catch, so the caller just gets false.
                        if (errorEventSource != null)
                        {
                            LogWinEvent(errorEventSource, ex);
                        }
                        TraceFileName = null;
                        throw;
                    }
                }

                // The switch happens before the old file is closed, so a failure while writing the
                // finished marker still leaves the new file active.
                TraceFileName = filename;
                if ((TraceFileName != old) && (old != null))
                    File.AppendAllText(old, ts + " - Tracing finished\r\n");
            }
            catch (Exception)
            { }
            // True when a trace file is set after the call. False when tracing was stopped or the
            // new file could not be written.
            return Tracing;
        }

        /// <summary>
        /// Do tracing (formated)
        /// </summary>
        /// <param name="author">Authoring object</param>
        /// <param name="form">Trace format</param>
        /// <param name="args">parameters</param>
        /// <returns>true if the trace was recorded</returns>
        public static bool Trace(object author, string form, params object[] args)
        {
            try
            {
                // A null form or a bad format item makes the call return false with nothing
                // written.
                string s = string.Format(form, args);

                // CRLF is turned into LF first, so splitting on both characters does not leave an
                // empty line between each \r and \n.
                s = s.Replace("\r\n", "\n");
                // may be there are some CRLF in there so split the whole thing and output line by line
                string[] sss = s.Split('\r', '\n');

                // Example prefix: "14:03:07.125 - MyTool: ". With no author the prefix ends in a
                // single blank.
                string ts = DateTime.Now.ToString(@"HH:mm:ss.fff - ") + (author != null ? string.Format(@"{0}: ", author) : @" ");

                foreach (string ss in sss)
                {
                    string all = ts + ss.TrimEnd('\r', '\n');

                    // Each line opens and appends to the file separately, so a failure part way
                    // leaves the earlier lines written and returns false. The Trace listeners get
                    // the line whether or not file tracing is on.
                    if (TraceFileName != null) File.AppendAllText(TraceFileName, all + "\r\n");
                    System.Diagnostics.Trace.WriteLine(all);
                    // Continuation lines get "   ... " instead of the timestamp, so one call reads
                    // as one entry.
                    ts = @"   ... ";
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Trace to type
        /// </summary>
        /// <param name="type">Type to output</param>
        /// <param name="form">Trace format</param>
        /// <param name="args">parameters</param>
        /// <returns></returns>
        public static bool Trace(Type type, string form, params object[] args)
        {
            // type must not be null. Only its short name, without the namespace, is used as the
            // author.
            return Trace(type.Name, form, args);
        }

        /// <summary>
        /// Enhanced trace a simple string
        /// </summary>
        /// <param name="author">Authoring object</param>
        /// <param name="args">string to trace</param>
        /// <returns>true if the trace was recorded</returns>
        public static bool Trace(object author, object args)
        {
            // Passing args through "{0}" keeps any braces in it from being read as format items.
            return Trace(author, @"{0}", args);
        }

        /// <summary>
        /// Trace to type
        /// </summary>
        /// <param name="type">Type to output</param>
        /// <param name="args">parameters</param>
        /// <returns>true if the trace was recorded</returns>
        public static bool Trace(Type type, object args)
        {
            return Trace(type.Name, args);
        }

        /// <summary>
        /// A <see cref="FileSystemWatcher"/> object to watch configuration change
        /// </summary>
        public class TraceConfigWatcher : IDisposable
        {
            /// <summary>
            /// Watches only this one file name in its directory. Changes to other files there raise
            /// nothing.
            /// </summary>
            readonly FileSystemWatcher fw;
            readonly string cfgTagName;
            readonly string errorEventSource;

            /// <summary>
            /// Watch a configuration file in order to change the tracing
            /// file name. The configuration file should finish with the
            /// tag we are looking for like this (backticks replace the
            /// double quote):
            /// <para>cfgTagName + @" " + @"+" + @" " + @"D:\MyLog.log"</para>
            /// <para>all tabulations are replace by blanks so don't try the
            /// rage, it won't work.</para>
            /// <para>To stop the tracing, check <see cref="SetTracing(string, string)"/></para>
            /// </summary>
            /// <param name="cfgFileName">configuration file name</param>
            /// <param name="cfgTagName">tag to look for in the configuration file</param>
            /// <param name="errorEventSource">if defined, any error event will be logged (use if needed, see <see cref="SetTracing(string, string)"/>)</param>
            public TraceConfigWatcher(string cfgFileName, string cfgTagName, string errorEventSource)
            {
                // Any failure here, such as a bad path or a missing directory, leaves the watcher
                // inert and tracing unchanged.
                try
                {
                    this.cfgTagName = cfgTagName;
                    this.errorEventSource = errorEventSource;
                    fw = new FileSystemWatcher(
                        Path.GetDirectoryName(cfgFileName),
                        Path.GetFileName(cfgFileName))
                    {
                        EnableRaisingEvents = true
                    };
                    // Deleted is handled too, so removing the file re-reads it, finds no tag and
                    // stops tracing.
                    fw.Changed += SetTracing;
                    fw.Created += SetTracing;
                    fw.Deleted += SetTracing;
                    // Applies the current file content at once, since the watcher only reports
                    // later changes.
                    SetTracing(cfgFileName);
                }
                catch (Exception)
                { }
            }

            private void SetTracing(object sender, FileSystemEventArgs e)
            {
                SetTracing(e.FullPath);
            }

            private void SetTracing(string cfgPath)
            {
                // Stays null when the file is missing, unreadable or has no matching line, and a
                // null here stops tracing.
                string traceFileName = null;

                try
                {
                    foreach (string line in File.ReadAllLines(cfgPath))
                    {
                        // The split allows at most 3 parts, so a path with blanks stays whole.
                        // Example: "Trace + C:\My Logs\a.log" gives "Trace", "+", "C:\My
                        // Logs\a.log".
                        var words = line.Replace('\t', ' ').Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                        // The tag compares without case, and the first matching line wins.
                        if ((words.Length >= 3) && words[0].Trim().Equals(cfgTagName, StringComparison.InvariantCultureIgnoreCase) && (words[1].Trim() == @"+") && (words[2].Trim().Length > 0))
                        {
                            traceFileName = words[2].Trim();
                            break;
                        }
                    }
                }
                catch (Exception)
                { }
                // This is called even after a read error, so an unreadable file turns tracing off.
                Diagnostics.SetTracing(traceFileName, errorEventSource);
            }

            /// <summary>
            /// Dispose the object
            /// also stop the tracing (wath yoy may not want
            /// but it is very unlikely)
            /// </summary>
            public void Dispose()
            {
                // fw is null when the constructor failed early.
                if (fw != null)
                {
                    fw.Changed -= SetTracing;
                    fw.Created -= SetTracing;
                    fw.Deleted -= SetTracing;
                }
                // Disposing always stops tracing, even if the current file was set by other code.
                // The cast selects the string overload rather than the event handler.
                SetTracing((string)null);
            }
        }
    }
}
