/*
 * Mirrors each logged line to an optional file and to an in-memory buffer, so the text written so
 * far can be read back through ToString. The constructor opens the file only when a name is given,
 * and each WriteLine overload writes to whichever writers are still set. Dispose releases both
 * writers and clears them.
 */
using System;
using System.IO;
using System.Text;

namespace Zendavan.Rets.Connector {
    public class Log : IDisposable {
        private StreamWriter file;
        private StreamWriter memory;
        private bool disposed = false;

        public Log(string filename, FileMode mode) {
            // A null or empty name keeps only the in-memory copy.
            if (!String.IsNullOrEmpty(filename)) {
                file = new StreamWriter(File.Open(filename, mode, FileAccess.Write));
            }
            memory = new StreamWriter(new MemoryStream());
        } //.ctor

        public void WriteLine(string format, params object[] arg) {
            if (file != null)
                file.WriteLine(format, arg);
            if (memory != null)
                memory.WriteLine(format, arg);
        } //WriteLine

        public void WriteLine(string text) {
            if (file != null)
                file.WriteLine(text);
            if (memory != null)
                memory.WriteLine(text);
        } //WriteLine

        public void WriteLine() {
            if (file != null)
                file.WriteLine();
            if (memory != null)
                memory.WriteLine();
        } //WriteLine

        public override string ToString() {
            if (memory == null) {
                return base.ToString();
            } else {
                // Flushing first pushes text still held in the writer into the stream.
                memory.Flush();
                // GetBuffer returns the whole backing array, including unused zero-filled
                // capacity, so trailing nulls are trimmed off.
                return Encoding.ASCII.GetString((memory.BaseStream as MemoryStream).GetBuffer()).Trim('\0');
            } //END IF
        } //ToString

        public void Close() {
            if (file != null)
                file.Close();
            if (memory != null)
                memory.Close();
        } //Close

        // Implement IDisposable.
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        } //Dispose

        /// <summary>
        /// The disposed flag makes repeat calls no-ops; nulling the fields turns later WriteLine
        /// calls into no-ops and makes ToString return the base result.
        /// </summary>
        private void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    if (file != null) {
                        file.Dispose();
                        file = null;
                    } //END IF
                    if (memory != null) {
                        memory.Dispose();
                        memory = null;
                    } //END IF
                } //END IF
                disposed = true;
            } //END IF
        } //Dispose
    } //END CLASS
} //END NAMESPACE
