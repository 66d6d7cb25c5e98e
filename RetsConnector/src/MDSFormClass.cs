using System;
using System.Drawing;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Puts to the user a search whose resource or class the metadata no longer has: he picks
    /// the class the search downloads instead (OK), or removes the search.
    /// </summary>
    public class MDSFormClass : MDSFormBase
    {
        private TreeView tvClasses;

        public MDSFormClass()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the classes of the metadata for the search that downloaded class clsName of
        /// resource resName.
        /// </summary>
        public void SetStep(TaskStep step, METADATA md, string resName, string clsName)
        {
            this.Step = step;
            this.Info = string.Format("Class {1} of resource {0}, which the {2} search downloads, is not in the metadata. "
                + "Select the class the search downloads instead, or remove the search.", resName, clsName, step.Name);
            tvClasses.Nodes.Clear();
            foreach (Resource resource in md.System.ResourceList)
            {
                TreeNode resNode = new TreeNode(resource.ResourceID);
                foreach (Class cls in resource.ClassList)
                {
                    TreeNode clsNode = new TreeNode(cls.ClassName
                        + (string.IsNullOrEmpty(cls.VisibleName) ? "" : " - " + cls.VisibleName));
                    clsNode.Tag = cls;
                    resNode.Nodes.Add(clsNode);
                }
                tvClasses.Nodes.Add(resNode);
                if (resource.ResourceID == resName)
                    resNode.Expand();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Class cls = tvClasses.SelectedNode == null ? null : tvClasses.SelectedNode.Tag as Class;
            if (cls == null)
            {
                MessageBox.Show("Please select the class the search downloads.", "Class not selected");
                return;
            }
            // The search keeps its criteria and fields; they are checked against the new class
            // next.
            Step.SetMetadataClass(cls);
            base.btnOK_Click();
        }

        private void InitializeComponent()
        {
            this.tvClasses = new TreeView();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // tvClasses
            // 
            this.tvClasses.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tvClasses.HideSelection = false;
            this.tvClasses.Location = new Point(12, 72);
            this.tvClasses.Name = "tvClasses";
            this.tvClasses.Size = new Size(546, 276);
            this.tvClasses.TabIndex = 1;
            // 
            // MDSFormClass
            // 
            this.Controls.Add(this.tvClasses);
            this.helper.SetHelpKeyword(this, "19_ErrorsDuetoMetadataChanges.htm");
            this.helper.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Name = "MDSFormClass";
            this.helper.SetShowHelp(this, true);
            this.Text = "Metadata changed: class";
            this.ResumeLayout(false);
        }
    }
}
