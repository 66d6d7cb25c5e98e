using System;

namespace CALVOLIX.NamedPipe {

    /// <summary>
    /// Receives broadcasting, but only if it happens after it joins.
    /// Messages broadcast earlier are ignored.
    /// </summary>
    public class BroadcastListener : IDisposable {

        private Pipe pipe;
        private string broadcaster;

        private string name = "(new BroadcastListener)";
        public string Name {
            get { return pipe != null ? pipe.Name : name; }
        }

        public string Broadcaster {
            get { return broadcaster; }
        }

        public bool IsConnected {
            get { return pipe != null; }
        }

        // since we are creating and destroying our reciever, subscribers need a durable relay
        public event Pipe.InfoAvailableHandler InfoAvailable;
        public event Pipe.PipeAbortedHandler PipeAborted;

        public BroadcastListener(string broadcaster) {
            Debug("creating new listener");
            this.broadcaster = broadcaster;
        }

        private object locker = new object();

        private void pipe_InfoAvailable(object sender, Pipe.PipeEventArgs e) {
            // The broadcaster sends a bare "-" only when it closes. The listener raises
            // PipeAborted first, then drops its own pipe. Close also tries to unregister with the
            // closed broadcaster; that error is caught and logged.
            if (String.Compare(e.message, "-", true) == 0) {
                // this is the kiss of death: broadcaster went down ... lose the connection
                if (PipeAborted != null)
                    PipeAborted(this, new Pipe.PipeAbortedArgs(null));
                Close();
            } else {
                // Broadcaster.Write puts '+' in front of every delivery, so this strips it. Any
                // other message is dropped without notice.
                if (e.message[0] == '+' && InfoAvailable != null) {
                    // unmark, since ... well - it came in, didn't it?
                    InfoAvailable(this, new Pipe.PipeEventArgs(e.message.Substring(1)));
                }
            }
        }

        /// <summary>
        /// The broadcaster reads the first character as a command: '+' registers, '-' unregisters,
        /// and anything else is only reported as Unknown.
        /// </summary>
        public void Write(string message) {
            Pipe.Write(this.Broadcaster, message);
        }

        /// <summary>
        /// we have to do some names/connecting stuff, since this is the part that has to identify a valid broadcaster
        /// </summary>
        public void Connect() {
            Debug("connecting");
            lock (locker)
                try {
                    Debug("Closing");
                    // Closing first means a reconnect unregisters the old pipe name before it
                    // registers a new one.
                    Close();

                    // Each connection gets a fresh name from the process id and the clock, e.g.
                    // pid 4120 at day 07, 03:25:09.123 gives "Client4120at07032509123".
                    name = "Client" + System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + "at" + DateTime.Now.ToString("ddhhmmssfff");

                    // our private pipe for talking to broadcaster
                    Debug("creating a pipe");
                    pipe = new Pipe(this.name, pipe_InfoAvailable);

                    // connect it to the broadcaster
                    Debug("registering on {0}", Name);
                    // The broadcaster reads the text after '+' as the name to send to.
                    Pipe.Write(this.broadcaster, "+" + Name);
                    Debug("connected");
                } catch (Exception e) {
                    Debug("failed to connect: {0}", e);
                    // After a failed connect the pipe is closed and null, so IsConnected is false
                    // before the exception is rethrown.
                    if (pipe != null)
                        pipe.Close();
                    pipe = null;
                    Debug("abandoned connect");
                    throw e;
                }
        }

        /// <summary>
        /// at a minimum throw away the pipe - but politely tell the broadcaster we are gone
        /// </summary>
        public void Close() {
            Debug("closing");
             if (pipe != null) {
                try {
                    Debug("unregistering");
                    // If unregistering fails, the error is logged and the pipe is still closed
                    // below.
                    Pipe.Write(this.broadcaster, "-" + pipe.Name);
                    Debug("unregistered");
                } catch (Exception e) {
                    Debug("unregistration failed: {0}", e);
                    CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector", "Error closing BradcastListener", e);
                }
            }
            if (pipe != null) {
                Debug("closing pipe");
                 pipe.Close();
                pipe = null;
            }
            Debug("closed");
        }

        public override string ToString() {
            return Name + " on " + Broadcaster;
        }

        private bool disposed = false;

        private void CheckIfDisposed() {
            if (disposed == true)
                throw new ObjectDisposedException("Broadcaster");
        }

        public void Dispose() {
            Dispose(true);
        }

        private void Dispose(bool disposing) {
            // Close runs only on the first Dispose.
            if (disposed == false)
                Close();
            disposed = true;
        }

        public void Debug(string form, params object[] args) {
            CYLATRA.Utils.Diagnostics.Trace(this, form, args);
        }
    }
}
