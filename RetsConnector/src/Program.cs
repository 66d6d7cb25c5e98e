/*
 * Starts the Windows Forms connector app and reports how long the session lasted. It runs a
 * one-time migration of per-user settings from another install folder and warns about active debug
 * tracing. It then requires acceptable user info, sets the help location and working directory,
 * and runs the main form. Any exception during startup or the message loop is written to the event
 * log and shown, returning 1. The finally block always records session length in minutes in the
 * audit store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;
using System.Configuration;
using static CYLATRA.Utils.Diagnostics;
using Zendavan.Rets.UserAuth;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.Audit;
using System.Security;
using System.Runtime.ExceptionServices;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
    public static class Program
    {
        /// <summary>
        /// Assigned in Main just before the main form runs, so any read before that sees null.
        /// </summary>
        public static string HelpFileLocation;
        public static MainForm mainForm;

        [STAThread]
        public static int Main(string[] args)
        {
            // Exceptions on the UI thread then propagate out of Application.Run rather than going
            // to the default error dialog, so the catch below in Main handles them too.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            // Captured first so the audited session length includes the startup dialogs.
            var startTime = DateTime.Now;
            try
            {
                #region Initialize Windows App Stuff
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                #endregion

                #region Upgrade settings for new version
                // Upgraded is false in a fresh settings file, so this block runs once per user
                // settings location.
                if (!Zendavan.Rets.Connector.Properties.Settings.Default.Upgraded)
                {
                    try
                    {
                        string currentUserConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
                        if (!File.Exists(currentUserConfig))
                        {
                            // Climbs from user.config to its version folder, then to the app
                            // folder, then to the root that holds sibling "RetsConnector.*"
                            // folders; the null-conditionals give null if the path is too shallow.
                            DirectoryInfo configRoot = new DirectoryInfo(currentUserConfig).Parent?.Parent?.Parent;
                            // Picks the most recently written user.config among other versions,
                            // because orderby is descending; null when no other copy exists.
                            FileInfo oldUserConfig = configRoot == null ? null :
                                                     (from f in configRoot.GetDirectories("RetsConnector.*").SelectMany(d => d.GetDirectories()).SelectMany(d => d.GetFiles("user.config"))
                                                      where f.FullName != currentUserConfig
                                                      orderby f.LastWriteTime descending
                                                      select f).FirstOrDefault();
                            if (oldUserConfig != null)
                            {
                                // The current version folder may not exist yet, and CopyTo does
                                // not overwrite, which is why the existence check above matters.
                                Directory.CreateDirectory(Path.GetDirectoryName(currentUserConfig));
                                oldUserConfig.CopyTo(currentUserConfig);
                                // Reloads so the copied values are in memory; otherwise the Save
                                // below would write defaults over the copied file.
                                Zendavan.Rets.Connector.Properties.Settings.Default.Reload();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore failure to upgrade
                    }

                    // Set even when migration failed, so it is not retried on every start.
                    Zendavan.Rets.Connector.Properties.Settings.Default.Upgraded = true;
                    Zendavan.Rets.Connector.Properties.Settings.Default.Save();
                }
                #endregion

                #region Install Trace Listener
                string[] tracingParts = TraceSettings.TracingParts();
                // A null result means nothing is in debug mode and no prompt is shown.
                if (tracingParts != null)
                {
                    if (MessageBox.Show("Some parts of the RETS Connector suite (" + String.Join(",", tracingParts) + ") are in debugging mode. In this mode, lots of data is collected in log files, which may lead to disk space problems. \r\n\r\nDo you want to review the debug trace settings?", "Debug tracing is active", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        new TraceSettings().ShowDialog();
                    }
                }
                new TraceConfigWatcher(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Zendavan\RetsConnector\Tracing.cfg"), "Connector", "Rets Connector");

                #endregion

                // If the user cancels the info form, the main form never opens, yet the finally
                // block still audits the session.
                if (!EnsureAcceptableUserInfo())
                    return 1;

                HelpFileLocation = HelpSupport.HelpFileLocation("RetsConnector");
                // Relative file paths opened later resolve against the base folder.
                Environment.CurrentDirectory = BaseFolder;

                Application.Run(new MainForm());
                return 0;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Rets Connector", string.Format("RetsConnector failed to start:\r\n {0}", ex));
                MessageBox.Show(ex.Info(), "RetsConnector Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
            finally
            {
                try
                {
                    // Minutes are rounded with Math.Round's default to-even mode; for example, 90
                    // seconds gives 1.5 → 2, and 30 seconds gives 0.5 → 0.
                    UserData user = new UserData(WindowsIdentity.GetCurrent().Name,
                        new Column<UserColumn>(UserColumn.UserID, WindowsIdentity.GetCurrent().Name),
                        new Column<UserColumn>(UserColumn.SessionLength, (int)Math.Round((DateTime.Now - startTime).TotalMinutes)));

                    // Errors here are only logged, so they never replace Main's return value.
                    Zendavan.Rets.Connector.Audit.Auditor.Get().Add(user);
                }
                catch (Exception ex)
                {
                    //Note: Adding user data to the audit db is a best effort, so there should be not exceptions thrown
                    EventLog.WriteEntry("Rets Connector", "Unable to add User Data to Audit Data system. Error Message: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Ensure the user has acceptable info.
        /// </summary>
        private static bool EnsureAcceptableUserInfo()
        {
            // Short-circuits, so the form is shown only when the current info is not acceptable;
            // the result is true if the info is acceptable or the user pressed OK.
            return AppUser.Current.UserInfo.IsAcceptable || new UserInfoForm().ShowDialog() == DialogResult.OK;
        }

        #region Properties

        /// <summary>
        /// The folder in which files are saved and loaded by default.
        /// </summary>
        static string BaseFolder
        {
            get
            {
                string folder = Zendavan.Rets.Connector.Properties.Settings.Default.BaseFolder;
                // Falls back to the Personal (Documents) folder when the setting is empty or names
                // a folder that no longer exists.
                if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // A relative setting becomes absolute against the current directory at the moment
                // of the call.
                return Path.GetFullPath(folder);
            }
        }

        #endregion
    }
}
