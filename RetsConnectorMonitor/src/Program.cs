/*
 * Starts the RETS Connector monitor window as a single instance per session. A new process first
 * tries to hand its request to an already running monitor over a named pipe keyed by session id,
 * and exits if that write succeeds. Otherwise it opens that pipe itself, claims a named mutex and
 * runs the ServiceMonitor form until it closes. Later "ACT" messages on the pipe bring the form
 * forward, and unhandled exceptions are logged as Windows events before the application exits.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Zendavan.Rets.Connector.Monitor
{
	static class Program
	{
        /// <summary>
        /// Appending the session id gives each logon session its own pipe name, e.g. session 2
        /// yields RetsConnectorServiceMonitor_2.
        /// </summary>
        private static string activatorName = string.Format ("RetsConnectorServiceMonitor_{0}", System.Diagnostics.Process.GetCurrentProcess ().SessionId);
        private static CALVOLIX.NamedPipe.Pipe activator = null;
        private static ServiceMonitor form = null;

        [STAThread]
		private static void Main(string[] args)
		{
            new CYLATRA.Utils.Diagnostics.TraceConfigWatcher (System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), @"Zendavan\RetsConnector\Tracing.cfg"),
                "Monitor", "Rets Connector Monitor");

			try
			{
				Application.ThreadException += new ThreadExceptionEventHandler (Application_ThreadException);
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler (CurrentDomain_UnhandledException);
				Application.SetUnhandledExceptionMode (UnhandledExceptionMode.CatchException);

				CYLATRA.Utils.Diagnostics.Trace ("Monitor", "Started");

                // ACT asks a running monitor to show itself; /minimized or -minimized, in any
                // letter case, changes it to MIN, which the listener ignores.
                string msg = "ACT";
                foreach ( string a in args )
                {
                    string arg = a.ToLower ();
                    if ( arg == "/minimized" || arg == "-minimized" )
                    {
                        msg = "MIN";
                    }
                }

                // A successful write means another monitor in this session is listening, so this
                // process leaves; a failed write is the normal first-start path and falls through
                // to the catch.
                CALVOLIX.NamedPipe.Pipe.Write (activatorName, msg);
                CYLATRA.Utils.Diagnostics.Trace ("Main", "Found a MonitorActivator pipe. Closing.");
                return;
			}
            catch ( Exception e )
            {
                CYLATRA.Utils.Diagnostics.Trace ("Main", "Failed to write to the MonitorActivator pipe: {0}", e.Message);
            }

			try
			{
                //Start a pipe for Activation
                activator = new CALVOLIX.NamedPipe.Pipe (activatorName, activator_InfoAvailable);

                bool createdNew = false;
                //Now try to get the exclusive mutex, and if another instance
                //of this program is already running, exit immediately.
                System.Threading.Mutex instancelimit = new Mutex (true, "RetsConnectorMonitor", out createdNew);
                if ( !createdNew )
                {
                    CYLATRA.Utils.Diagnostics.Trace ("Main", "Failed to get the mutex. Another Monitor seems to be running. Closing.");
                    MessageBox.Show ("Only one RETS Connector Monitor may be running at a time.");
                    return;
                }

                System.Windows.Forms.Application.EnableVisualStyles ();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault (false);
                form = new ServiceMonitor (args);
                System.Windows.Forms.Application.Run (form);

                // Keeps the mutex referenced until Run returns, so it cannot be collected and
                // released while the form is open.
                GC.KeepAlive (instancelimit);
			}
			catch (Exception ex)
			{
				CYLATRA.Utils.Diagnostics.LogWinEvent ("Rets Connector Monitor", ex);
				MessageBox.Show ("RETS Connector Monitor failed: " + CYLATRA.Utils.ExceptionHandler.ExceptionInfo(ex));
				// Rethrows after logging and reporting, so the failure is not swallowed.
				throw;
			}
            finally
            {
                if ( activator != null )
                {
                    activator.Close ();
                }
            }
		}


		private static void CurrentDomain_UnhandledException (object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				CYLATRA.Utils.Diagnostics.LogWinEvent ("Rets Connector Monitor", e.ExceptionObject.ToString ());
				MessageBox.Show (((Exception) e.ExceptionObject).Message, "RetsConnector Monitor failed and has to close");
			}
			finally
			{
				// Exit sits in finally so the application closes even if logging or the message
				// box throws.
				Application.Exit ();
			}
		}



		private static void Application_ThreadException (object sender, ThreadExceptionEventArgs e)
		{
			try
			{
				CYLATRA.Utils.Diagnostics.LogWinEvent ("Rets Connector Monitor", e.Exception.ToString ());
				MessageBox.Show (e.Exception.Message, "RetsConnector Monitor failed and has to close");
			}
			finally
			{
				Application.Exit ();
			}
		}

        private static void activator_InfoAvailable ( object sender, CALVOLIX.NamedPipe.Pipe.PipeEventArgs e )
        {
            // Only ACT triggers activation; Invoke runs ShowAndActivate on the form's UI thread
            // and blocks until it finishes.
            if ( form != null && e.message == "ACT" )
            {
                form.Invoke ( new ServiceMonitor.ShowAndActivateDelegate ( form.ShowAndActivate ) );
            }
        }
    }
}
