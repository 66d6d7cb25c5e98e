using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Summary description for ctrlSelectFieldsPlus.
    /// </summary>
    public class ctrlSelectFieldsPlus : ctrlTabStepControlBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Each instance hands the base class its own new ctrlSelectFields.
        /// </summary>
        public ctrlSelectFieldsPlus()
            : base(new ctrlSelectFields())
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on explicit disposal, never from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Base disposal runs last, after this control's own container is released.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
