/*
 * Keeps a list of listener pipe names that join and leave by writing control lines to this
 * object's own pipe, and fans messages out to them. Incoming lines arrive through the Pipe
 * callback in pipe_InfoAvailable: a leading '+' adds the named sender, '-' drops it, and anything
 * else is only reported. Write copies the list under the lock and sends a '+'-prefixed line to
 * each copied entry through Pipe.Write, counting failures per listener and dropping one after five
 * in a row. The Managing event reports each add, drop, failed write and unknown line. Close shuts
 * the pipe first and then sends '-' to every listener still known.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CYLATRA.Utils;

namespace CALVOLIX.NamedPipe {
    /// <summary>
    /// Manange Delivery of messages to anyone who want's them.
    /// </summary>
    public class Broadcaster : IDisposable {

        /// <summary>
        /// One registered receiver: name is the pipe name passed to Pipe.Write, errors counts
        /// consecutive failed writes, and debugging is only stored and read back through the
        /// Debugging methods.
        /// </summary>
        private class Listener {
            public string name;
            public Int32 errors;
            public bool debugging;

            public Listener(string name) {
                this.name = name;
                this.errors = 0;
            }

            public override string ToString() {
                return name;
            }
        }

        /// <summary>
        /// The list is also its own lock object for the add, remove, send and close paths.
        /// </summary>
        private List<Listener> listeners = new List<Listener>();

        /// <summary>
        /// same as BroadcastListener.Name (!), but actually the key to use when writing to someone specific
        /// </summary>
        public string Name {
            get { return pipe.Name; }
        }

        public int ListenerCount {
            get {
                lock (listeners)
                    return listeners.Count;
            }
        }

        private Pipe pipe;
   
        /// <summary>
        /// new instance of a broadcaster. NOTE: names must not conflict with earlier generations!
        /// </summary>
        /// <param name="name"></param>
        public Broadcaster(string name) {
            // make a place to hear messages
            pipe = new Pipe(name, pipe_InfoAvailable);
        }

        /// <summary>
        /// Parses one line sent to this broadcaster's pipe, taking the first character as the
        /// control. Without a tab, the source is everything after that character, so
        /// "+Client12at..." registers "Client12at...". An empty line throws at the index, and the
        /// Pipe's per-message catch logs it.
        /// </summary>
        private void pipe_InfoAvailable(object sender, Pipe.PipeEventArgs e) {
            char control = e.message[0];
            string source;
            string message;

            // With a tab, the source is the text after the last tab and the message is the text
            // before it: for "?x\tabc" the source is "abc" and the message is "?x".
            if (e.message.Contains("\t")) {
                int delim = e.message.LastIndexOf('\t');
                source = e.message.Substring(delim + 1);
                message = e.message.Substring(0, delim);
            } else {
                source = e.message.Substring(1);
                message = e.message;
            }

            // A repeated registration adds a second entry with the same name, and each entry is
            // written to separately.
            if (control == '+') {
                // new listener told us to add to list
                lock (listeners)
                    listeners.Add(new Listener(source));
                if (Managing != null)
                    Managing(this, new ManagingEventArgs(source, ManagingAction.Added, source));
            } else if (control == '-') {
                // listener told us to drop them from the list
                Listener drop = null;
                lock (listeners) {
                    foreach (Listener listener in listeners) {
                        if (listener.name == source) {
                            drop = listener;
                            break;
                        }
                    }
                }
                // An unknown name is ignored and raises no event. The entry is removed without
                // writing back, because the listener itself asked to leave.
                if (drop != null) {
                    Remove(drop, false);
                    if (Managing != null)
                        Managing(this, new ManagingEventArgs(source, ManagingAction.Removed, source));
                }
            } else {
                // ignore
                if (Managing != null)
                    Managing(this, new ManagingEventArgs(source, ManagingAction.Unknown, message));
            }
        }

        /// <summary>
        /// this method is what we are here for. It sends to all that desire it.
        /// </summary>
        /// <param name="message"></param>
        public void Write(string message) {
            // do not lock listeners while sending - writing to pipe can take a while, and blocking will deny service till then
            List<Listener> sending = new List<Listener>();
            // The snapshot is taken under the lock and the sends happen outside it, so a listener
            // that joins or leaves during a slow write does not change the list being iterated.
            lock (listeners)
                foreach (Listener listener in listeners)
                    sending.Add(listener);
            foreach (Listener listener in sending)
                Write(listener, message);
        }

        /// <summary>
        /// Sends to the first entry with this name while holding the lock for the whole write,
        /// which can wait up to five seconds in Pipe.Write's connect. An unknown name sends
        /// nothing. A removal inside the private Write re-enters the same lock, which Monitor
        /// allows on one thread.
        /// </summary>
        public void Write(string listener, string message) {
            lock (listeners) {
                foreach (Listener target in listeners) {
                    if (target.name == listener) {
                        Write(target, message);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// BroadcastListener looks for the '+' prefix and strips it before raising its own event.
        /// </summary>
        private void Write(Listener listener, string message) {
            try {
                Debug("Writing to {0}: {1}", listener, message);
                Pipe.Write(listener.name, "+" + message);
                Debug("Writtten to {0}: {1}", listener, message);
                // Any success resets the count, so only consecutive failures lead to removal.
                listener.errors = 0;
            } catch (Exception e) {
                Debug("Write failed. Listener {0} had {1} errors.\r\n{2}", listener, listener.errors, e);
                if (Managing != null) {
                    Debug("Reporting write failure");
                    Managing(this, new ManagingEventArgs(listener.name, ManagingAction.Failed, e.Message));
                }
                // The count is raised before the check: the fifth failure in a row takes errors
                // from 4 to 5 and drops the listener, after Managing has already reported that
                // failure. A dropped listener is sent no '-'.
                if (++listener.errors >= 5) {
                    lock (listeners) {
                        listeners.Remove(listener);
                        Debug("Removed listener {0}: too many errors", listener);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the flag of the first entry with this name, or false when none matches.
        /// </summary>
        public bool Debugging(string listener) {
            foreach (Listener target in listeners) {
                if (target.name == listener)
                    return target.debugging;
            }
            return false;
        }

        public void Debugging(string listener, bool enable) {
            foreach (Listener target in listeners) {
                if (target.name == listener)
                    target.debugging = enable;
            }
        }

        public enum ManagingAction { Added, Failed, Removed, Unknown }

        public class ManagingEventArgs : EventArgs {
            public readonly string listener;
            public readonly ManagingAction cause;
            public readonly string message;

            public ManagingEventArgs(string listener, ManagingAction cause, string message) {
                this.listener = listener;
                this.cause = cause;
                this.message = message;
            }
        }

        public delegate void ManagingHandler(object sender, ManagingEventArgs e);

        public event ManagingHandler Managing;

        public void Debug(string msg, params object[] args) {
            String.Concat("Dbg\t", String.Format(msg, args));
        }

        /// <summary>
        /// The own pipe is closed first so that no further registrations are read while listeners
        /// are being told to go.
        /// </summary>
        public void Close() {
            Debug("Closing");
            pipe.Close();
            Debug("Closed me");
            // shutdown all listeners we know about
            List<Listener> closing = new List<Listener>();
            // Remove runs over a copy because it takes entries out of the list being iterated. It
            // re-enters this lock, and each '-' is written while the lock is held. An unreachable
            // listener costs one failed connect, is logged, and the loop goes on.
            lock (listeners) {
                foreach (Listener listener in listeners)
                    closing.Add(listener);
                foreach (Listener listener in closing)
                    Remove(listener, true);
            }
            Debug("Closed all");
        }

        /// <summary>
        /// The entry leaves the list before any write, so it is gone even if the '-' notification
        /// fails; that failure is only logged.
        /// </summary>
        private void Remove(Listener listener, bool notify) {
            Debug("Removing listener {0}", listener);
            if (listener != null)
                try {
                    lock (listeners)
                        listeners.Remove(listener);
                    if (notify) {
                        Debug("Nofying listener {0}", listener);
                        Pipe.Write(listener.name, "-");
                    }
                    Debug("Listener {0} removed", listener);
                } catch (Exception e) {
                    Debug("Listener removal failed:\r\n{0}", e);
                }
        }

        private bool disposed = false;
        private void CheckIfDisposed() {
            if (this.disposed == true)
                throw new ObjectDisposedException("Broadcaster");
        }

        public void Dispose() {
            this.Dispose(true);
        }

        /// <summary>
        /// Close runs at most once, and later Dispose calls do nothing.
        /// </summary>
        private void Dispose(bool disposing) {
            if (this.disposed == false) {
                this.Close();
            }
            this.disposed = true;
        }
    }
}
