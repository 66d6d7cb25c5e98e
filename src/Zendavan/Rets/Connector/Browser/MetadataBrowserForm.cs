using System.Drawing;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Browser {
    /// <summary>
    /// Window of the metadata browser. It holds the main window's task list for the plug-ins,
    /// which reach it through FindForm() when a server change touches tasks.
    /// </summary>
    public class MetadataBrowserForm : Form, ITaskServerAssignerProvider {
        private readonly ITaskServerAssigner taskServerAssigner;
        private MetadataBrowser browser;

        public MetadataBrowserForm(ITaskServerAssigner taskServerAssigner) {
            this.taskServerAssigner = taskServerAssigner;
            InitializeComponent();
        }

        public ITaskServerAssigner TaskServerAssigner {
            get { return taskServerAssigner; }
        }

        private void InitializeComponent() {
            browser = new MetadataBrowser();
            SuspendLayout();
            // browser
            browser.Dock = DockStyle.Fill;
            browser.Location = new Point(0, 0);
            browser.Name = "browser";
            browser.Size = new Size(755, 547);
            browser.TabIndex = 0;
            // MetadataBrowserForm
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(755, 547);
            Controls.Add(browser);
            Name = "MetadataBrowserForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Metadata Browser";
            ResumeLayout(false);
        }
    }
}
