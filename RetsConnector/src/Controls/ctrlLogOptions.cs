/*
 * Binds a wizard page's logging, performance-counter and metadata-storage controls to the current
 * Task. Assigning Task loads the controls from the task. After that, each checkbox and radio
 * handler writes its change straight into task, and each file selector's Validated handler copies
 * its file name. Turning on an output whose file name is empty opens that selector's dialog, and
 * BeforeNext won't advance while file logging is on without a name.
 */
using System;
using System.Windows.Forms;
using Zendavan.Rets.Connector;
using CYLATRA.Utils;
using CYLATRA.Utils.Forms;
using Zendavan.Rets.Connector.Controls;

namespace Zendavan.Rets.Connector.Controls
{
    public partial class ctrlLogOptions : ctrlWizardControlBase
    {
        public ctrlLogOptions()
        {
            InitializeComponent();
        }

        public override Task Task
        {
            get
            {
                return base.Task;
            }
            set
            {
                // The base setter runs first because the lines below read the new value through
                // task. Setting the controls also fires their change handlers, which write the
                // same values back into task.
                base.Task = value;
                if (task != null)
                {
                    // File names are set before their checkboxes. A checkbox whose value changes
                    // fires its handler, which opens a file dialog only when the name is still
                    // empty.
                    fsLogFile.FileName = task.LogFileName;
                    fsLogFile.InitialDirectory = task.BaseFolder;
                    chkLogFile.Checked = task.UseLogFile;
                    rdLogFileOverwrite.Checked = task.LogFileOptions == FileWriteOptions.Overwrite;
                    rdLogFileAppend.Checked = task.LogFileOptions == FileWriteOptions.Append;
                    rdLogFileUnique.Checked = task.LogFileOptions == FileWriteOptions.UniqueFilename;

                    fsPerfMonFile.FileName = task.PerfMonFilename;
                    chkPerfInLog.Checked = task.PerfMonToLog;
                    chkPerfInFile.Checked = task.PerfMonToFile;
                    rdPerfTask.Checked = task.PerfMonOneLine;
                    rdPerfSteps.Checked = !task.PerfMonOneLine;

                    fsMetadataFile.FileName = task.MdFileName;
                    fsMetadataFile.InitialDirectory = task.BaseFolder;
                    chkSaveMd.Checked = task.SaveMetadata;
                }  
            }
        }

        public override bool BeforeNext()
        {
            // Keeps the wizard on this page while file logging is on with no file name, and opens
            // the file dialog so a name can be chosen.
            if (chkLogFile.Checked && string.IsNullOrEmpty(fsLogFile.FileName))
            {
                MessageBox.Show("Log file name must not be empty");
                fsLogFile.ShowDialog();
                return false;
            }
            return base.BeforeNext();
        }

        private void chkLogFile_CheckedChanged(object sender, EventArgs e)
        {
            // One checkbox value sets the task flag and enables or disables the file selector and
            // the three write-mode buttons together.
            task.UseLogFile = fsLogFile.Enabled = rdLogFileOverwrite.Enabled = rdLogFileAppend.Enabled = rdLogFileUnique.Enabled = chkLogFile.Checked;
            if (chkLogFile.Checked && string.IsNullOrEmpty(fsLogFile.FileName))
            {
                fsLogFile.ShowDialog();
            }
        }

        private void rdLogFileOptions_CheckedChanged(object sender, EventArgs e)
        {
            // All three buttons share this handler. It checks which button is checked rather than
            // using the sender, so it gives the same result whether it runs for the button losing
            // its check or the one gaining it.
            if (rdLogFileOverwrite.Checked)
                task.LogFileOptions = FileWriteOptions.Overwrite;
            if (rdLogFileAppend.Checked)
                task.LogFileOptions = FileWriteOptions.Append;
            if (rdLogFileUnique.Checked)
                task.LogFileOptions = FileWriteOptions.UniqueFilename;
        }

        private void chkSaveMd_CheckedChanged(object sender, EventArgs e)
        {
            task.SaveMetadata = fsMetadataFile.Enabled = chkSaveMd.Checked;
            if (chkSaveMd.Checked && string.IsNullOrEmpty(fsMetadataFile.FileName))
            {
                fsMetadataFile.ShowDialog();
            }
        }

        private void fsMetadataFile_Validated(object sender, EventArgs e)
        {
            if (task != null)
            {
                // The name is read back after it is stored, so the selector shows the value
                // exactly as the task holds it.
                task.MdFileName = fsMetadataFile.FileName;
                fsMetadataFile.FileName = task.MdFileName;
            }
        }

        private void fsLogFile_Validated(object sender, EventArgs e)
        {
            if (task != null)
            {
                task.LogFileName = fsLogFile.FileName;
                fsLogFile.FileName = task.LogFileName;
            }
        }

        private void chkPerfInLog_CheckedChanged(object sender, EventArgs e)
        {
            task.PerfMonToLog = chkPerfInLog.Checked;
        }

        private void chkPerfInFile_CheckedChanged(object sender, EventArgs e)
        {
            task.PerfMonToFile = fsPerfMonFile.Enabled = rdPerfSteps.Enabled = rdPerfTask.Enabled = chkPerfInFile.Checked;
            if (chkPerfInFile.Checked && string.IsNullOrEmpty(fsPerfMonFile.FileName))
            {
                fsPerfMonFile.ShowDialog();
            }

        }

        private void PerfMonOptionChanged(object sender, EventArgs e)
        {
            // Only rdPerfTask has this handler. It still runs when rdPerfSteps is picked, because
            // both buttons sit in the same panel and checking one unchecks the other.
            task.PerfMonOneLine = rdPerfTask.Checked;
        }

        private void fsPerfMonFile_Validated(object sender, EventArgs e)
        {
            if (task != null)
            {
                task.PerfMonFilename = fsPerfMonFile.FileName;
                fsPerfMonFile.FileName = task.PerfMonFilename;
            }
        }
    }
}
