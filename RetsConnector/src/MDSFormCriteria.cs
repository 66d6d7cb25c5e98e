using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zendavan.Rets.Connector.Controls;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Puts to the user the criteria of a search whose fields the metadata no longer has as
    /// they were: the search's criteria in correction mode, where such a criterion is marked
    /// for removal until another field is picked for it and it is updated. OK removes the
    /// criteria still marked.
    /// </summary>
    public class MDSFormCriteria : MDSFormBase
    {
        private ctrlSearchCriteria ctrlCriteria;

        public MDSFormCriteria()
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
                ctrlCriteria.Task = value.Task;
                ctrlCriteria.Step = value;
                List<string> names = new List<string>();
                AddMissing(names, value.Criteria);
                this.Info = string.Format("The {0} metadata has changed: fields {1} used in the criteria of the {2} search are no longer there as they were. "
                    + "Select such a criterion, pick the field to use instead from the list and click Update; the criteria left are removed. "
                    + "You may also remove the whole search.",
                    value.Metadata.ClassName, string.Join(", ", names.ToArray()), value.Name);
            }
        }

        private void AddMissing(List<string> names, IEnumerable<Criterion> criteria)
        {
            foreach (Criterion c in criteria)
            {
                if (c.TaskField != null && c.Field == null)
                    names.Add(c.FieldName(Step.Task.FieldNameToUse));
                AddMissing(names, c.Subs);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (ctrlCriteria.BeforeNext())
                base.btnOK_Click();
        }

        private void InitializeComponent()
        {
            this.ctrlCriteria = new ctrlSearchCriteria();
            // Grown before the layout is suspended, so the buttons move down with the bottom.
            this.ClientSize = new Size(571, 470);
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // ctrlCriteria
            // 
            this.ctrlCriteria.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ctrlCriteria.CorrectionMode = true;
            this.ctrlCriteria.Location = new Point(12, 72);
            this.ctrlCriteria.Name = "ctrlCriteria";
            this.ctrlCriteria.Size = new Size(546, 356);
            this.ctrlCriteria.TabIndex = 1;
            // 
            // MDSFormCriteria
            // 
            this.Controls.Add(this.ctrlCriteria);
            this.helper.SetHelpKeyword(this, "19_ErrorsDuetoMetadataChanges.htm");
            this.helper.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Name = "MDSFormCriteria";
            this.helper.SetShowHelp(this, true);
            this.Text = "Metadata changed: search criteria";
            this.ResumeLayout(false);
        }
    }
}
