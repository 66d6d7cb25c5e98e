/*
 * Tests named-pipe messaging: a Pipe server passes each received message to a callback, Encode and
 * Decode pack fields into one message, and a Broadcaster exchanges messages both ways with
 * BroadcastListener clients. Messages arrive on pipe threads, so every test collects them in a
 * BlockingQueue. Take on that queue waits up to ten seconds, so a lost message fails the test with
 * a TimeoutException instead of hanging it. Pipe names get a random suffix so that repeated or
 * parallel runs never share a pipe. One test swaps the server's private reader by reflection to
 * make a single read fail.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALVOLIX.NamedPipe;
using Xunit;

namespace RetsConnector.Tests
{
    public class PipeTests
    {
        /// <summary>
        /// Eight hex characters of a fresh Guid follow the prefix, so "pipe" becomes a name such as
        /// "pipe3f9a0c1b".
        /// </summary>
        static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void WrittenMessageArrivesEncodedFieldsIntact()
        {
            var got = new BlockingQueue();
            string name = Unique("pipe");
            // The callback runs on the pipe's thread and only queues the message; the asserts run
            // on the test thread.
            var pipe = new Pipe(name, (s, e) => got.Add(e.message));
            try {
                // The second field holds a tab, a vertical bar and a CRLF, so the assert checks
                // that separator-like characters survive Encode and Decode unchanged.
                Pipe.Write(name, Pipe.Encode("RUN", "a\tb|c\r\nd"));
                string[] fields = Pipe.Decode(got.Take());
                Assert.Equal(new[] { "RUN", "a\tb|c\r\nd" }, fields);
                // the server pipe listens again after a writer has gone
                Pipe.Write(name, "second");
                // This arrives only if the server took a new connection after the first writer
                // closed.
                Assert.Equal("second", got.Take());
            } finally { pipe.Close(); }
        }

        [Fact]
        public void BroadcasterReachesRegisteredListenerAndHearsItsCommands()
        {
            var heard = new BlockingQueue();
            var managed = new BlockingQueue();
            var listened = new BlockingQueue();
            using (var broadcaster = new Broadcaster(Unique("bc")))
            using (var listener = new BroadcastListener(broadcaster.Name)) {
                // Registrations go to managed and every other cause goes to heard, each as
                // "cause:message", so the asserts can wait on the two kinds separately.
                broadcaster.Managing += (s, e) => (e.cause == Broadcaster.ManagingAction.Added ? managed : heard).Add(e.cause + ":" + e.message);
                listener.InfoAvailable += (s, e) => listened.Add(e.message);
                listener.Connect();
                Assert.StartsWith("Added:Client", managed.Take());
                Assert.Equal(1, broadcaster.ListenerCount);

                broadcaster.Write("HI!\tthere");
                Assert.Equal("HI!\tthere", listened.Take());

                // A command is sent the way listeners send it: the listener's name after a tab.
                // The broadcaster reports it with that name removed, as "Unknown:S\tTask one".
                listener.Write("S\tTask one\t" + listener.Name);
                Assert.Equal("Unknown:S\tTask one", heard.Take());

                listener.Close();
                // Closing the listener must unregister it, so the count drops back to zero.
                Assert.StartsWith("Removed:", heard.Take());
                Assert.Equal(0, broadcaster.ListenerCount);
            }
        }

        [Fact]
        public void ListenerKeepsListeningAfterAReadFails()
        {
            var got = new BlockingQueue();
            string name = Unique("pipe");
            var pipe = new Pipe(name, (s, e) => got.Add(e.message));
            try {
                // The next read on the server side fails once, as a lost connection does.
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                var server = (System.IO.Stream)typeof(Pipe).GetField("pipe", flags).GetValue(pipe);
                // Wrapping the server stream in FailsOnce makes the next read throw while the
                // connection itself stays usable.
                typeof(Pipe).GetField("reader", flags).SetValue(pipe, new System.IO.StreamReader(new FailsOnce(server)));
                Pipe.Write(name, "lost");
                // The pause lets the server hit the failed read and begin listening again before
                // the next write. The "lost" message is never asserted.
                Thread.Sleep(500);
                Pipe.Write(name, "after");
                // "after" must be the first message taken, so the failure dropped "lost" without
                // stopping the listener.
                Assert.Equal("after", got.Take());
            } finally { pipe.Close(); }
        }

        /// <summary>Throws an IOException on the first read, then reads the wrapped stream.</summary>
        class FailsOnce : System.IO.Stream
        {
            readonly System.IO.Stream inner;
            /// <summary>
            /// Starts false. The first Read sets it and throws; every later Read goes to the
            /// wrapped stream.
            /// </summary>
            bool failed;
            public FailsOnce(System.IO.Stream inner) { this.inner = inner; }
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (!failed) { failed = true; throw new System.IO.IOException("connection lost"); }
                return inner.Read(buffer, offset, count);
            }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            /// <summary>
            /// Only reading is supported; the length, position, seek and write members throw
            /// NotSupportedException.
            /// </summary>
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, System.IO.SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        /// <summary>Hands what a pipe thread receives to the test thread, with a time limit.</summary>
        class BlockingQueue
        {
            readonly Queue<string> items = new Queue<string>();
            /// <summary>
            /// PulseAll wakes any thread blocked in Take.
            /// </summary>
            public void Add(string item) { lock (items) { items.Enqueue(item); Monitor.PulseAll(items); } }
            public string Take()
            {
                lock (items) {
                    // The count is checked again after each wake-up, so a pulse that finds the
                    // queue empty simply waits again.
                    while (items.Count == 0)
                        if (!Monitor.Wait(items, 10000)) throw new TimeoutException("nothing arrived");
                    return items.Dequeue();
                }
            }
        }
    }
}
