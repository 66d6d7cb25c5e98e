using System.ComponentModel;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Base of every page of the New Task wizard and of every task tab in the main window. The
    /// owner hands the page the task, its current search step and the metadata getter, asks
    /// BeforeNext before it leaves the page, and reads the three back, since a page may create
    /// them (the first wizard pages do).
    /// </summary>
    public class ctrlWizardControlBase : UserControl
    {
        protected Task task;
        protected TaskStep step;
        private IMetadataGetter mdGetter;

        public ctrlWizardControlBase()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            // The pages without a size of their own (ctrlSearchCriteria, ctrlSelectMedia,
            // ctrlTabStepControlBase) are laid out for this one.
            this.Size = new System.Drawing.Size(484, 391);
        }

        [DefaultValue(null)]
        public virtual Task Task
        {
            get { return task; }
            set { task = value; }
        }

        [DefaultValue(null)]
        public virtual TaskStep Step
        {
            get { return step; }
            set { step = value; }
        }

        [DefaultValue(null)]
        public virtual IMetadataGetter MdGetter
        {
            get { return mdGetter; }
            set { mdGetter = value; }
        }

        /// <summary>
        /// Called before the page is left (Next, another tab, another search, saving). Returns
        /// false to keep the user on the page; a page without checks lets him go.
        /// </summary>
        public virtual bool BeforeNext()
        {
            return true;
        }

        /// <summary>
        /// Called when the task's run results were reloaded from its file; a page showing them
        /// refreshes its labels.
        /// </summary>
        public virtual bool RefreshRunResults()
        {
            return true;
        }
    }
}
