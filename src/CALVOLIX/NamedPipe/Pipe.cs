/*
 * Wraps one named-pipe server that accepts one writer at a time, reads every line the writer sends
 * until it disconnects, and raises InfoAvailable once per line. The static Write is the sending
 * side: it opens a short-lived client connection to a pipe by name, writes one line and closes,
 * which ends the reader's loop for that connection. ReadData re-arms the wait after each
 * connection, so the constructor starts a listening cycle that runs until Close disposes the
 * stream. Encode and Decode are separate helpers that pack several strings into one line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using CYLATRA.Utils;

namespace CALVOLIX.NamedPipe {
    public class Pipe {
        /// <summary>
        /// Encode and Decode split on space-tab-space. Because Encode escapes every tab in the
        /// data, a separator can only come from the join.
        /// </summary>
        private static readonly string[] MessageDelimiter = { " \t " };

        #region Sender's Half: writing

        // encode to allow embedded newlines, tabs
        public static string Encode(params string[] data) {
            // '|' is escaped first so that later escapes are not escaped again: "a\tb" becomes
            // "a|tb" and a literal "|t" becomes "|bt". When the caller passes an array, that array
            // is rewritten in place.
            for (int i = 0; i < data.Length; i++)
                data[i] = data[i]
                    .Replace("|", "|b")
                    .Replace("\t", "|t")
                    .Replace("\r", "|r")
                    .Replace("\n", "|n");
            return String.Join(MessageDelimiter[0], data);
        }

        // decode all those tabs
        public static string[] Decode(string msg) {
            // Unescapes in reverse order with '|b' last, so "|bt" survives the '|t' step unchanged
            // and only then becomes "|t".
            string[] data = msg.Split(MessageDelimiter, StringSplitOptions.None);
            for (int i = 0; i < data.Length; i++)
                data[i] = data[i]
                    .Replace("|n", "\n")
                    .Replace("|r", "\r")
                    .Replace("|t", "\t")
                    .Replace("|b", "|");
            return data;
        }

        /// <summary>
        /// Each call is one connection carrying one line, and the listening side delivers it only
        /// after this using block closes the stream. Every exception is traced and rethrown to the
        /// caller.
        /// </summary>
        public static void Write(string pipe, string msg) {
            try {
                Diagnostics.Trace(pipe, "Writer writing {0} chars: {1}", msg.Length, msg);
                using (NamedPipeClientStream npcs = new NamedPipeClientStream(".",  pipe,
                        PipeDirection.InOut, PipeOptions.None, 
                        System.Security.Principal.TokenImpersonationLevel.Identification, HandleInheritability.None)) {
                    // Throws a TimeoutException if no server instance is waiting within five
                    // seconds, for example while the single instance is busy with another writer.
                    npcs.Connect(5000);
                    using (StreamWriter writer = new StreamWriter(npcs)) {
                        writer.WriteLine(msg);
                        writer.Flush();
                    }
                }
            } catch (Exception e) {
                Diagnostics.Trace(pipe, e);
                throw;
            }
        }
        #endregion

        #region Writable Class
        /// <summary>
        /// this class defines a piped stream you can write to by making an associated client,
        /// calling Write with the pipe name
        /// </summary>
        public class PipeEventArgs : EventArgs {
            public readonly string message;
            public PipeEventArgs(string message) {
                this.message = message;
            }
        }

        public class PipeAbortedArgs : EventArgs {
            public readonly Exception exception;
            public PipeAbortedArgs(Exception exception) {
                this.exception = exception;
           }
        }

        public delegate void InfoAvailableHandler(object sender, PipeEventArgs e);

        public delegate void PipeAbortedHandler(object sender, PipeAbortedArgs e);

        public event InfoAvailableHandler InfoAvailable;

        public event PipeAbortedHandler PipeAborted;
        #endregion

        #region Reader's Half: Listening
        private NamedPipeServerStream pipe;
        StreamReader reader;

        public string Name { get; }

        /// <summary>
        /// The handler is attached before the wait starts, so no line can arrive without a
        /// subscriber.
        /// </summary>
        public Pipe(string name, InfoAvailableHandler onInfoAvailable) {
            this.Name = name;
            Debug("starting new pipe");
            if (onInfoAvailable != null)
                this.InfoAvailable += onInfoAvailable;
            // Mono has no pipe access rules (a pipe with a PipeSecurity throws there): it opens without.
            PipeSecurity security = null;
            // On Windows the pipe grants read and write access to everyone, so processes running
            // under other accounts can connect as writers.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
                security = new PipeSecurity();
                security.AddAccessRule(new PipeAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            }
            // Only one server instance per name is allowed, so a second Pipe with a name still in
            // use throws here.
            pipe = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous, 4096, 4096, security);
            reader = new StreamReader(pipe);
            this.IsClosed = false;
            // Starts the accept, read and re-accept cycle, with ReadData called back once for each
            // connection.
            pipe.BeginWaitForConnection(ReadData, pipe);
        }

        // collect what a connected writer sends, then hand it to the subscribers
        private void ReadData(IAsyncResult listener) {
            // Lines are collected first and delivered after the pipe is re-armed, so a slow
            // subscriber does not delay the next writer's connection.
            try {
                List<string> received = new List<string>();
                try {
                    // A Close during the wait surfaces here as an ObjectDisposedException.
                    pipe.EndWaitForConnection(listener);
                    string line;
                    // ReadLine returns null when the writer closes its end, which Pipe.Write does
                    // after one line.
                    while ((line = reader.ReadLine()) != null) {
                        received.Add(line);
                        Debug("NamedPipe received data: {0}", line);
                    }
                    // Disconnect frees the single instance before the next wait, and the same
                    // StreamReader is reused across connections.
                    pipe.Disconnect();
                    pipe.BeginWaitForConnection(ReadData, pipe);
                } catch (ObjectDisposedException) {
                    // After a Close the wait is not re-armed, so the cycle ends here, while lines
                    // already read are still delivered.
                    Debug("NamedPipeListener is closed");
                    this.IsClosed = true;
                } catch (IOException e) {
                    // A broken connection discards the reader's buffered text and re-arms the
                    // wait, keeping lines read before the break.
                    Debug("NamedPipe connection lost: {0}", e);
                    if (pipe.IsConnected)
                        pipe.Disconnect();
                    reader.DiscardBufferedData();
                    pipe.BeginWaitForConnection(ReadData, pipe);
                }
                // Each message has its own catch, so a subscriber that throws does not stop
                // delivery of the remaining lines.
                foreach (string message in received)
                    try {
                        InfoAvailable?.Invoke(this, new PipeEventArgs(message));
                    } catch (Exception e) {
                        Debug("Data processing failed: {0}", e);
                    }
            } catch (Exception e) {
                Debug("NamedPipeListener failed: {0}", e);
            }
        }

        /// <summary>
        /// we may want to dynamically close a pipe stream, so we will ignore anything that came after
        /// </summary>
        public void Close() {
            // Disposing the stream makes the pending wait end in ReadData's
            // ObjectDisposedException branch.
            pipe?.Close();
            reader?.Close();
            this.IsClosed = true;
        }

        public bool IsClosed { get; private set; }

        #endregion

        public override string ToString() {
            return Name;
        }

        public void Debug(string form, params object[] args) {
            Diagnostics.Trace(this, form, args);
        }
    }

}
