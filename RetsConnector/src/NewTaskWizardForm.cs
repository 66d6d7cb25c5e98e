/*
 * Runs a multi-page wizard that creates a new download task or edits an existing one, showing one
 * page control at a time inside the content panel. The constructor picks a ten-page list for a new
 * task or a five-page list for an existing one. GoToStep shows a page, hands it the shared
 * metadata getter, task and task step, and relabels or hides the three navigation buttons. On Next
 * the page validates itself, then the form reads the three objects back before moving on, so each
 * page sees what earlier pages changed. Going below the first page or past the last one ends the
 * dialog with Cancel or OK.
 */
using System;
using System.Windows.Forms;
using Zendavan.Rets.Connector.Controls;
using CYLATRA;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector
{
    public partial class NewTaskWizardForm : Form, IStatusView
    {
        /// <summary>
        /// Index into steps of the page now shown; the Next and Back handlers adjust it further
        /// when a page is skipped.
        /// </summary>
        private int stepNumber;
        private StepDescription[] steps;
        private Task task;
        private TaskStep taskStep;
        private IMetadataGetter mdGetter;

        /// <summary>
        /// Optional extra action run on Next after the page accepts its input and before its
        /// objects are read back.
        /// </summary>
        private delegate void Button1Clicked(Object sender, EventArgs e);

        /// <summary>
        /// One wizard page: its control, its caption for the title bar, and labels for button3,
        /// button2 and button1 (left to right in the navigation panel); a null label hides that
        /// button.
        /// </summary>
        private class StepDescription
        {
            public ctrlWizardControlBase control;
            public string button3;
            public string button2;
            public string button1;
            public string name;
            public Button1Clicked method1;

            public StepDescription(ctrlWizardControlBase control,
                string button3, string button2, string button1,
                string name, Button1Clicked method1)
            {
                this.control = control;
                this.button1 = button1;
                this.button2 = button2;
                this.button3 = button3;
                this.name = name;
                this.method1 = method1;
            }

            public StepDescription(ctrlWizardControlBase control,
                string button3, string button2, string button1, string name)
                : this(control, button3, button2, button1, name, null) { }

            /// <summary>
            /// Shorthand constructors fill in the usual Cancel, Back and Next labels.
            /// </summary>
            public StepDescription(ctrlWizardControlBase control, string name,
                Button1Clicked method1)
                : this(control, "Cancel", "Back", "Next", name, method1) { }

            public StepDescription(ctrlWizardControlBase control, string name)
                : this(control, "Cancel", "Back", "Next", name, null) { }
        }

        public NewTaskWizardForm(Task task, IMetadataGetter mdGetter)
        {
            InitializeComponent();

            helper.HelpNamespace = Program.HelpFileLocation;

            this.task = task;
            this.mdGetter = mdGetter;

            // A null task means a new one: its first page has no button3 and shows Cancel on
            // button2, and its last page offers Discard and Done; an existing task gets only the
            // five download-setting pages.
            if (task == null)
            {
                steps = new StepDescription[] {
                    new StepDescription(ctrlNewTask1, null, "Cancel", "Next", "Create New Task"),
                    new StepDescription(ctrlSelectClass1, "Select Class to Download"),
                    new StepDescription(ctrlSearchCriteria1, "Enter Search Criteria"),
                    new StepDescription(ctrlSelectFields1, "Select Fields to Download"),
                    new StepDescription(ctrlDataFormat1, "Data Format Options"),
                    new StepDescription(ctrlSelectMedia1, "Select Media"),
                    new StepDescription(ctrlLogOptions1, "Log File Options"),
                    new StepDescription(ctrlNotificationOptions1, "Notification Options"),
                    new StepDescription(ctrlScheduleSettings1, "Scheduled Download Settings"),
                    new StepDescription(ctrlConfirmTask1, "Discard", "Back", "Done", "Task Setup is complete")
                    };
            }
            else
            {
                steps = new StepDescription[] {
                    new StepDescription(ctrlSelectClass1, "Select Class to Download"),
                    new StepDescription(ctrlSearchCriteria1, "Enter Search Criteria"),
                    new StepDescription(ctrlSelectFields1, "Select Fields to Download"),
                    new StepDescription(ctrlDataFormat1, "Data Format Options"),
                    new StepDescription(ctrlSelectMedia1, "Select Media")
                    };
            }

            // Hide all controls, so the first one can be shown
            // from the GoToStep method:
            foreach (UserControl c in steps[0].control.Parent.Controls)
            {
                c.Hide();
                // Docking every page to fill lets them all share the panel's full area, so their
                // designer positions do not matter.
                c.Dock = DockStyle.Fill;
                c.BorderStyle = BorderStyle.None;
            }
        }

        /// <summary>
        /// Read by the caller after the dialog closes; they hold the objects copied back from the
        /// last page that accepted Next.
        /// </summary>
        public Task Task { get { return task; } }
        public TaskStep Step { get { return taskStep; } }

        /// <summary>
        /// The constructor hides every page, so the first one appears only here.
        /// </summary>
        private void NewTaskWizardForm_Load(object sender, EventArgs e)
        {
            GoToStep(0);
        }

        // Hide current step and show the one with specified number.
        // When no step is available with specified number, dialog
        // result is set to "OK" if number is too high or to "Cancel"
        // when it's too low.
        private void GoToStep(int number)
        {
            stepNumber = number;
            if (number < 0)
            {
                DialogResult = DialogResult.Cancel;
                this.Hide();
                return;
            }

            if (number < steps.Length)
            {
                StepDescription sd = steps[stepNumber];
                // For page index 2 of a new task the title reads "New task: Step 3 of 10 - Enter
                // Search Criteria".
                Text = string.Format(
                    "{3}: Step {0} of {1} - {2}",
                        stepNumber + 1,
                        steps.Length,
                        sd.name,
                        task == null ? "New task" : task.Name);

                foreach (StepDescription s in steps)
                {
                    s.control.Hide();
                }

                // The page receives the current shared objects each time it is shown, so returning
                // with Back shows what later pages may have changed.
                sd.control.MdGetter = mdGetter;
                sd.control.Task = task;
                sd.control.Step = taskStep;
                sd.control.Show();

                // Copies the page's help keyword to the form so help requested on the form opens
                // that page's topic.
                helper.SetHelpKeyword(this, helper.GetHelpKeyword(sd.control));

                if (sd.button1 != null)
                {
                    button1.Text = sd.button1;
                    button1.Show();
                }
                else
                    button1.Hide();

                if (sd.button2 != null)
                {
                    button2.Text = sd.button2;
                    button2.Show();
                }
                else
                    button2.Hide();

                if (sd.button3 != null)
                {
                    button3.Text = sd.button3;
                    button3.Show();
                }
                else
                    button3.Hide();
            }
            else
            {
                // Reached from the last page's Next, e.g. Done on page index 9 calls GoToStep(10)
                // in a new-task wizard.
                DialogResult = DialogResult.OK;
                this.Hide();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                StepDescription sd = steps[stepNumber];
                // BeforeNext lets the page refuse to advance, keeping it shown with nothing copied
                // back.
                if (sd.control.BeforeNext())
                {
                    if (sd.method1 != null)
                        sd.method1(sender, e);

                    // Copy modified objects from control
                    // to our local variables:
                    mdGetter = sd.control.MdGetter;
                    task = sd.control.Task;
                    taskStep = sd.control.Step;

                    // When the step loads no data, the data format page after field selection is
                    // skipped, in both lists. The indexes are positions in the new-task step list:
                    // 5 media, 6 log options. Reordering the list breaks these checks.
                    if (sd.control == ctrlSelectFields1 && !taskStep.LoadData)
                    {
                        // Example: leaving the field page at index 3 with LoadData false raises
                        // the index to 4, so GoToStep receives 5 and the media page follows.
                        stepNumber++;
                    }
                    else if (stepNumber == 5)
                    {
                        // Leaving the media page adds the configured step to the task; in the
                        // five-page list index 5 is past the end, so this branch does not run
                        // there.
                        task.Add(taskStep);
                    }
                    GoToStep(stepNumber + 1);
                }
            }
            catch (Exception x)
            {
                // An exception from a page or from navigation is shown as text in a message box
                // instead of propagating, and the cursor is then restored.
                MessageBox.Show(x.ToString());
            }
            Cursor = Cursors.Default;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // Mirrors the skip on Next: from media at index 5 with LoadData false the index
                // drops to 4, so GoToStep gets 3 and the field page is shown again.
                if (steps[stepNumber].control == ctrlSelectMedia1 && !taskStep.LoadData)
                {
                    stepNumber--;
                }
                // Backing out of the log page undoes the Add made when leaving media, so moving
                // forward again does not add the same step twice.
                if (stepNumber == 6 && task.Count > 0)
                {
                    task.RemoveAt(task.Count - 1);
                }
                // From the first page this calls GoToStep(-1), which cancels the dialog; the
                // new-task first page labels this button Cancel.
                GoToStep(stepNumber - 1);
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
            Cursor = Cursors.Default;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Same outcome as going back past the first page; Discard on the last new-task page
            // also lands here.
            DialogResult = DialogResult.Cancel;
            this.Hide();
        }

        #region IStatusView Members

        /// <summary>
        /// All three status methods write the message to the status bar in the same way, with no
        /// distinction by severity.
        /// </summary>
        public void ShowStatus(string message)
        {
            barStatus.Text = message;
        }

        public void ShowErrorStatus(string message)
        {
            barStatus.Text = message;
        }

        public void ShowWarningStatus(string message)
        {
            barStatus.Text = message;
        }

        #endregion



    }
}
