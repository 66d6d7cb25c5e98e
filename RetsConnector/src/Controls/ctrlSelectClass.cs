/*
 * A wizard page control that fills a tree with the resources and classes from the metadata
 * getter's result, keeps a status label and a load button in line with the getter's state, and on
 * Next builds or renames the task step. Setting MdGetter moves the Progress and Finished handlers
 * to the new getter. Those handlers queue ShowMetadata on the UI thread. ShowMetadata rebuilds the
 * tree only when the metadata object has changed, then reselects the current step's class. The
 * name box follows DefaultName until the user edits it, tracked through defaultName.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using CYLATRA;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Wizard page that picks the resource and class a search downloads, from the server's
    /// metadata (shown once the metadata getter has it), and names the search. Next creates the
    /// search step for the chosen class; a step already made for that class is kept.
    /// </summary>
    public class ctrlSelectClass : ctrlWizardControlBase
    {
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.TreeView tvClasses;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        /// <summary>
        /// The metadata object the tree was last built from. It is compared by reference, so
        /// repeated progress events do not clear and refill the tree and lose the selection.
        /// </summary>
        private METADATA shown;
        /// <summary>
        /// The last name filled in automatically. While txtName still equals it, picking another
        /// class replaces the name. It starts empty, so an empty box counts as untouched.
        /// </summary>
        private string defaultName = "";

        public ctrlSelectClass()
        {
            InitializeComponent();
        }

        public override IMetadataGetter MdGetter
        {
            get
            {
                return base.MdGetter;
            }
            set
            {
                // The handlers are detached from the old getter so its later events no longer
                // reach this page.
                if (base.MdGetter != null)
                {
                    base.MdGetter.Progress -= new MetadataGetterProgressDelegate(mdGetter_Progress);
                    base.MdGetter.Finished -= new MetadataGetterFinishedDelegate(mdGetter_Finished);
                }
                base.MdGetter = value;
                if (value != null)
                {
                    value.Progress += new MetadataGetterProgressDelegate(mdGetter_Progress);
                    value.Finished += new MetadataGetterFinishedDelegate(mdGetter_Finished);
                }
                // Refreshes at once, because the new getter may already have finished and will
                // raise no further events.
                ShowMetadata();
            }
        }

        public override TaskStep Step
        {
            get
            {
                return base.Step;
            }
            set
            {
                base.Step = value;
                if (step != null)
                {
                    // defaultName is left unchanged, so a loaded name survives later class picks
                    // unless it happens to equal defaultName.
                    txtName.Text = step.Name;
                    // Finds no match if the tree is not filled yet. ShowMetadata reselects the
                    // class after it builds the tree.
                    SelectClass(step.Metadata);
                }
                else
                {
                    // Both are cleared, so the next class picked fills in its default name.
                    txtName.Text = defaultName = "";
                    tvClasses.SelectedNode = null;
                }
            }
        }

        public override bool BeforeNext()
        {
            if (MdGetter == null || MdGetter.Metadata == null)
            {
                MessageBox.Show("The server's metadata is not loaded yet. The classes to download from are listed once it is.", "Metadata not available");
                return false;
            }
            // Only class nodes carry a Class tag, so selecting a resource node gives null and is
            // rejected like no selection.
            Class cls = tvClasses.SelectedNode == null ? null : tvClasses.SelectedNode.Tag as Class;
            if (cls == null)
            {
                MessageBox.Show("Please select the class of data to download.", "Class not selected");
                return false;
            }
            string name = txtName.Text.Trim();
            // An empty or all-space name falls back to the generated default.
            if (name.Length == 0)
                name = DefaultName(cls);
            // A step is kept only when its class is the same object as the selected node's class.
            // A loaded step matched by names from another copy of the metadata is therefore
            // replaced by a new step.
            if (step == null || !object.ReferenceEquals(step.Metadata, cls))
                step = new TaskStep(name, cls, task);
            else
                step.Name = name;
            return base.BeforeNext();
        }

        /// <summary>
        /// Resource and class, numbered when another search of the task has that name already.
        /// </summary>
        private string DefaultName(Class cls)
        {
            // For example, resource ID "Property" and class name "RES" give "Property RES".
            string name = cls.Parent.ResourceID + " " + cls.ClassName;
            string unique = name;
            // Tries "Property RES", then "Property RES 2", "Property RES 3" and so on until no
            // other step of the task has that name. The step being edited is excluded from the
            // check. With no task, the plain name is returned.
            for (int i = 2; task != null && task.Exists(s => s != step && s.Name == unique); i++)
                unique = name + " " + i;
            return unique;
        }

        private void ShowMetadata()
        {
            IMetadataGetter getter = MdGetter;
            METADATA md = getter == null ? null : getter.Metadata;
            // Hidden unless the getter failed or has not started, the two cases that set it
            // visible below.
            btnLoad.Visible = false;
            if (getter == null)
            {
                lblStatus.Text = "No metadata getter available";
            }
            else if (md != null)
            {
                lblStatus.Text = "Select the class of data the search downloads";
            }
            else
            {
                switch (getter.Status)
                {
                    case MetadataGetterStatus.Working:
                        lblStatus.Text = "Loading metadata: " + getter.LastProgressMessage;
                        break;
                    case MetadataGetterStatus.Failed:
                        lblStatus.Text = "Metadata is not available: "
                            + (getter.Error != null ? getter.Error.Message : getter.LastProgressMessage);
                        btnLoad.Text = "Try again";
                        btnLoad.Visible = true;
                        break;
                    default:
                        lblStatus.Text = "Metadata retrieval has not yet started";
                        btnLoad.Text = "Load metadata";
                        btnLoad.Visible = true;
                        break;
                }
            }
            // The status is echoed to the hosting form only if that form implements IStatusView.
            // There is none while the control is not on a form.
            IStatusView status = FindForm() as IStatusView;
            if (status != null)
                status.ShowStatus(lblStatus.Text);
            if (md != shown)
            {
                shown = md;
                // BeginUpdate and EndUpdate hold off repainting while the nodes are cleared and
                // refilled.
                tvClasses.BeginUpdate();
                tvClasses.Nodes.Clear();
                if (md != null)
                {
                    foreach (Resource resource in md.System.ResourceList)
                    {
                        // Node text is the ID plus " - " and the visible name, or the ID alone
                        // when the visible name is empty.
                        TreeNode resNode = new TreeNode(resource.ResourceID
                            + (string.IsNullOrEmpty(resource.VisibleName) ? "" : " - " + resource.VisibleName));
                        foreach (Class cls in resource.ClassList)
                        {
                            TreeNode clsNode = new TreeNode(cls.ClassName
                                + (string.IsNullOrEmpty(cls.VisibleName) ? "" : " - " + cls.VisibleName));
                            // Only class nodes get a Tag. BeforeNext, SelectClass and
                            // tvClasses_AfterSelect rely on this to tell them from resource nodes.
                            clsNode.Tag = cls;
                            resNode.Nodes.Add(clsNode);
                        }
                        tvClasses.Nodes.Add(resNode);
                    }
                    tvClasses.ExpandAll();
                }
                tvClasses.EndUpdate();
                // Clearing the nodes dropped the selection, so the step's class is selected again
                // in the new tree.
                if (step != null)
                    SelectClass(step.Metadata);
            }
        }

        private void SelectClass(Class cls)
        {
            foreach (TreeNode resNode in tvClasses.Nodes)
            {
                foreach (TreeNode clsNode in resNode.Nodes)
                {
                    // A loaded step's class may come from another copy of the same metadata.
                    Class c = clsNode.Tag as Class;
                    if (cls != null && c.ClassName == cls.ClassName && c.Parent.ResourceID == cls.Parent.ResourceID)
                    {
                        tvClasses.SelectedNode = clsNode;
                        return;
                    }
                }
            }
        }

        private void mdGetter_Progress(IMetadataGetter sender, TextEventArgs e)
        {
            // The getter may raise this on the worker thread that btnLoad starts. BeginInvoke runs
            // ShowMetadata on the UI thread and needs a window handle. The sender check ignores a
            // getter that has since been replaced.
            if (sender == MdGetter && IsHandleCreated)
                BeginInvoke(new MethodInvoker(ShowMetadata));
        }

        private void mdGetter_Finished(IMetadataGetter sender, EventArgs e)
        {
            if (sender == MdGetter && IsHandleCreated)
                BeginInvoke(new MethodInvoker(ShowMetadata));
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            IMetadataGetter getter = MdGetter;
            if (getter != null)
            {
                // A failed getter is rerun, any other is run. The background thread keeps the page
                // responsive and does not keep the process alive on exit.
                Thread t = new Thread(getter.Status == MetadataGetterStatus.Failed ? new ThreadStart(getter.Rerun) : new ThreadStart(getter.Run));
                t.IsBackground = true;
                t.Start();
                // Hidden right away. ShowMetadata shows it again if the run fails.
                btnLoad.Visible = false;
            }
        }

        private void tvClasses_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A resource node or no node gives null, which leaves the name alone.
            Class cls = e.Node == null ? null : e.Node.Tag as Class;
            // The name follows the class until the user types his own.
            if (cls != null && txtName.Text == defaultName)
                txtName.Text = defaultName = DefaultName(cls);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnLoad = new System.Windows.Forms.Button();
            this.tvClasses = new System.Windows.Forms.TreeView();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.Location = new System.Drawing.Point(8, 6);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(203, 30);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "Metadata retrieval has not yet started";
            // 
            // btnLoad
            // 
            this.btnLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLoad.Location = new System.Drawing.Point(217, 6);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(83, 23);
            this.btnLoad.TabIndex = 1;
            this.btnLoad.Text = "Load metadata";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Visible = false;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // tvClasses
            // 
            this.tvClasses.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvClasses.HideSelection = false;
            this.tvClasses.Location = new System.Drawing.Point(8, 39);
            this.tvClasses.Name = "tvClasses";
            this.tvClasses.Size = new System.Drawing.Size(291, 186);
            this.tvClasses.TabIndex = 2;
            this.tvClasses.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvClasses_AfterSelect);
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(8, 237);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(70, 13);
            this.lblName.TabIndex = 3;
            this.lblName.Text = "Search name";
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(84, 234);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(215, 20);
            this.txtName.TabIndex = 4;
            // 
            // ctrlSelectClass
            // 
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.tvClasses);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.lblStatus);
            this.Name = "ctrlSelectClass";
            this.Size = new System.Drawing.Size(307, 263);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
