using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zendavan.Rets.Connector.Controls;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Puts to the user the fields of a search that the metadata no longer has as they were:
    /// the search's field list in correction mode, where they are shown in red and other
    /// fields can be ticked instead. OK removes them from the search.
    /// </summary>
    public class MDSFormField : MDSFormBase
    {
        private List<TaskField> fields;
        private ctrlSelectFields ctrlFields;

        public MDSFormField()
            : base()
        {
            InitializeComponent();
        }

        public override TaskStep Step
        {
            get { return base.Step; }
            set
            {
                base.Step = value;
                ctrlFields.Task = value.Task;
                ctrlFields.Step = value;
                ShowInfo();
            }
        }

        /// <summary>
        /// The fields the metadata no longer has as the search knew them.
        /// </summary>
        public List<TaskField> Fields
        {
            get { return fields; }
            set
            {
                fields = value;
                ShowInfo();
            }
        }

        private void ShowInfo()
        {
            if (Step == null || fields == null)
                return;
            List<string> names = new List<string>();
            foreach (TaskField field in fields)
                names.Add(field.Name(Step.Task.FieldNameToUse, false));
            this.Info = string.Format("The {0} metadata has changed: fields {1} of the {2} search are no longer there as they were, "
                + "so their data cannot be downloaded and they are removed from the search. "
                + "You may tick other fields to download instead, or remove the whole search.",
                Step.Metadata.ClassName, string.Join(", ", names.ToArray()), Step.Name);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (ctrlFields.BeforeNext())
                base.btnOK_Click();
        }

        private void InitializeComponent()
        {
            this.ctrlFields = new ctrlSelectFields();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // ctrlFields
            // 
            this.ctrlFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ctrlFields.CorrectionMode = true;
            this.ctrlFields.Location = new Point(12, 72);
            this.ctrlFields.Name = "ctrlFields";
            this.ctrlFields.Size = new Size(546, 276);
            this.ctrlFields.TabIndex = 1;
            // 
            // MDSFormField
            // 
            this.Controls.Add(this.ctrlFields);
            this.helper.SetHelpKeyword(this, "19_ErrorsDuetoMetadataChanges.htm");
            this.helper.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Name = "MDSFormField";
            this.helper.SetShowHelp(this, true);
            this.Text = "Metadata changed: data fields";
            this.ResumeLayout(false);
        }
    }
}
