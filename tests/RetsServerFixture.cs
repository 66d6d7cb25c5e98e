/*
 * Runs the Python RETS server script as a child process on port 0 and takes the login URL from its
 * first line of standard output. BaseUrl is derived from that URL. Dispose kills the process, and
 * the constructor calls Dispose itself when startup fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace RetsConnector.Tests
{
    /// <summary>
    /// Starts the RETS stand-in (stubs/RetsServer/rets_server.py) on a free port for the tests of a
    /// class and stops it after them. Use it as IClassFixture&lt;RetsServerFixture&gt;, or derive and
    /// pass the stand-in's options (e.g. "--max-rows", "5").
    /// </summary>
    public class RetsServerFixture : IDisposable
    {
        public const string User = "demo";
        public const string Password = "demo";

        readonly Process process;

        public RetsServerFixture() : this(new string[0]) { }

        /// <summary>
        /// Extra options are appended after the port, user and password arguments.
        /// </summary>
        protected RetsServerFixture(string[] options)
        {
            RepoRoot = FindRepoRoot();
            var start = new ProcessStartInfo("python3") {
                Arguments = "\"" + Path.Combine(RepoRoot, "stubs", "RetsServer", "rets_server.py") + "\" --port 0 "
                    + "--user " + User + " --password " + Password + " " + string.Join(" ", options),
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            process = Process.Start(start);
            // Standard error is forwarded with a prefix and read asynchronously, so the child's
            // error output never blocks it.
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("rets_server: " + e.Data); };
            process.BeginErrorReadLine();
            var read = process.StandardOutput.ReadLineAsync();
            // Waits up to 30 seconds for the first line. A null line means standard output closed
            // before the server printed anything.
            if (!read.Wait(TimeSpan.FromSeconds(30)) || read.Result == null) {
                Dispose();
                throw new InvalidOperationException("The RETS stand-in did not start");
            }
            Match m = Regex.Match(read.Result, @"listening on (http://\S+/rets/login)");
            if (!m.Success) {
                Dispose();
                throw new InvalidOperationException("Unexpected first line from the RETS stand-in: " + read.Result);
            }
            LoginUrl = m.Groups[1].Value;
            BaseUrl = LoginUrl.Substring(0, LoginUrl.Length - "/rets/login".Length);
        }

        /// <summary>The folder holding RetsConnector.sln.</summary>
        public string RepoRoot { get; }

        public string LoginUrl { get; }

        /// <summary>http://127.0.0.1:port</summary>
        public string BaseUrl { get; }

        public static string FindRepoRoot()
        {
            // Starts at the folder of the test assembly and walks up until a folder holds
            // RetsConnector.sln.
            string dir = Path.GetDirectoryName(new Uri(typeof(RetsServerFixture).Assembly.CodeBase).LocalPath);
            while (dir != null && !File.Exists(Path.Combine(dir, "RetsConnector.sln")))
                dir = Path.GetDirectoryName(dir);
            // The loop ends with null once it passes the file system root without finding the
            // solution file.
            return dir ?? throw new InvalidOperationException("RetsConnector.sln not found above the test assembly");
        }

        public void Dispose()
        {
            // HasExited and Kill can throw InvalidOperationException. It is ignored, so the
            // process handle is still released below.
            try {
                if (!process.HasExited) {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            } catch (InvalidOperationException) {
            }
            process.Dispose();
        }
    }
}
