/*
 * Shows the steps of a task in a list box and mediates between that list and the surrounding UI.
 * The Step property and Refresh rebuild the list from step.Task, and the selected step is reported
 * through StepChanged. Moving to a different step first asks the nearest enclosing
 * ctrlWizardControlBase, via BeforeNext, whether the current step may be left. The new and delete
 * buttons raise AddStepClicked and DeleteStepClicked for the owner to change the task, then
 * rebuild the list and choose which row to select.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Summary description for ctrlSteps.
    /// </summary>
    public class ctrlSteps : System.Windows.Forms.UserControl
    {
        // UI elements
        private System.Windows.Forms.ListBox lstSteps;
        private Button btnDeleteStep;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The step currently shown as selected; its Task supplies every item that Refresh puts in
        /// the list.
        /// </summary>
        private TaskStep step = null;

        public ctrlSteps()
        {
            InitializeComponent();
        }

        #region TaskStep

        // TaskSteps managed within Task.
        public TaskStep Step
        {
            get { return step; }
            set
            {
                if (value == null)
                {
                    lstSteps.Items.Clear();
                    step = value;
                }
                else
                {
                    step = value;
                    // Refresh(-1) rebuilds the items without selecting a row, so the next line's
                    // SelectedItem assignment decides the selection.
                    Refresh(-1);                // default to first step
                    lstSteps.SelectedItem = step;
                }
            }
        }

        public event StepChangedDelegate StepChanged;
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstSteps = new System.Windows.Forms.ListBox();
            this.btnDeleteStep = new System.Windows.Forms.Button();
            Button btnNewStep = new Button();
            GroupBox groupBox1 = new GroupBox();
            groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnNewStep
            //
            btnNewStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))); 
            btnNewStep.Location = new System.Drawing.Point(6, 336);
            btnNewStep.Name = "btnNewStep";
            btnNewStep.Size = new System.Drawing.Size(77, 23);
            btnNewStep.TabIndex = 0;
            btnNewStep.Text = "New Search Wizard";
            btnNewStep.UseVisualStyleBackColor = true;
            btnNewStep.Click += new System.EventHandler(this.btnNewStep_Click);
            // 
            // groupBox1
            // 
            groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))); 
            groupBox1.Controls.Add(this.lstSteps);
            groupBox1.Location = new System.Drawing.Point(3, 3);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(183, 333);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "Search";
            // 
            // lstSteps
            // 
            this.lstSteps.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lstSteps.FormattingEnabled = true;
            this.lstSteps.IntegralHeight = false;
            this.lstSteps.Location = new System.Drawing.Point(3, 16);
            this.lstSteps.Name = "lstSteps";
            this.lstSteps.Size = new System.Drawing.Size(177, 314);
            this.lstSteps.TabIndex = 1;
            this.lstSteps.SelectedIndexChanged += new System.EventHandler(this.lstSteps_SelectedIndexChanged);
            // 
            // btnDeleteStep
            // 
            this.btnDeleteStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDeleteStep.Location = new System.Drawing.Point(98, 336);
            this.btnDeleteStep.Name = "btnDeleteStep";
            this.btnDeleteStep.Size = new System.Drawing.Size(85, 23);
            this.btnDeleteStep.TabIndex = 0;
            this.btnDeleteStep.Text = "Delete Search";
            this.btnDeleteStep.UseVisualStyleBackColor = true;
            this.btnDeleteStep.Click += new System.EventHandler(this.btnDeleteStep_Click);
            // 
            // ctrlSteps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox1);
            this.Controls.Add(btnNewStep);
            this.Controls.Add(this.btnDeleteStep);
            this.Name = "ctrlSteps";
            this.Size = new System.Drawing.Size(189, 359);
            groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void lstSteps_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Index below zero means the previously held step is not in the rebuilt list, so the
            // change is accepted without consulting the wizard.
            int stepItemIndex = lstSteps.FindString(step.ToString());
            TaskStep newStep = lstSteps.SelectedItem as TaskStep;
            if (newStep == step || stepItemIndex < 0)
            {
                step = newStep;
                if (StepChanged != null)
                    StepChanged(this, new StepEventArgs(step));
            }
            else
            {
                // Before allowing a new Step to be selected, give containing WizardControl an opportunity to finalize changes to the current Step
                Control container = Parent;
                ctrlWizardControlBase wizard = container as ctrlWizardControlBase;
                // Walks up the parent chain until an ancestor is a ctrlWizardControlBase or the
                // top is reached.
                while (container != null && wizard == null)
                {
                    wizard = (container = container.Parent) as ctrlWizardControlBase;
                }
                // A false BeforeNext puts the selection back, which re-enters this handler with
                // newStep equal to step.
                if (wizard != null && !wizard.BeforeNext())
                {
                    // wizard decided to stay on current step
                    lstSteps.SelectedItem = step;
                }
                else
                {
                    step = newStep;
                    if (StepChanged != null)
                        StepChanged(this, new StepEventArgs(step));
                }
            }
        }

        public event DeleteStepClickedDelegate DeleteStepClicked;
        private void btnDeleteStep_Click(object sender, System.EventArgs e)
        {
            // disallow deleting last remaining step
            if (this.lstSteps.Items.Count > 1)
            {
                if (lstSteps.SelectedItems.Count > 0 && DeleteStepClicked != null)
                {
                    // The row is captured before the event because the handler may remove the step
                    // and shift the rows.
                    int deleteRow = lstSteps.SelectedIndices[0];
                    DeleteStepClicked(this, new StepEventArgs(lstSteps.SelectedItem as TaskStep));
                    // Selects the row above the deleted one, e.g. deleting row 2 selects row 1;
                    // deleting row 0 keeps row 0.
                    if (deleteRow > 0)
                        --deleteRow;
                    Refresh(deleteRow);
                }
            }
            else
            {
                MessageBox.Show("Cannot remove last search from the Task");
            }
        }

        public event AddStepClickedDelegate AddStepClicked;
        private void btnNewStep_Click(object sender, System.EventArgs e)
        {
            if (AddStepClicked != null)
            {
                if (step != null && step.Task != null)
                {
                    // The old count is the index a newly appended step will get, e.g. 3 steps
                    // means the new one is at index 3.
                    int newTaskStep = step.Task.Count;
                    AddStepClicked(this, new EventArgs());
                    // If the count did not grow, the list is left as it is.
                    if (newTaskStep < step.Task.Count)
                        // a new step was started, so select the new step
                        Refresh(newTaskStep);
                }
                else
                {
                    AddStepClicked(this, new EventArgs());
                    Refresh(0);
                }
            }
        }

        private void Refresh(int index)
        {
            lstSteps.Items.Clear();
            foreach (TaskStep s in step.Task)
            {
                lstSteps.Items.Add(s);
            }
            // Out-of-range or negative indexes rebuild the list but leave no row selected.
            if (index >= 0 && lstSteps.Items.Count > index)
            {
                lstSteps.SelectedItem = lstSteps.Items[index];
            }
        }

        public void RefreshList()
        {
            // Keeps the current row after rebuilding; with nothing selected, SelectedIndex is -1
            // and no row is selected.
            Refresh(lstSteps.SelectedIndex);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
