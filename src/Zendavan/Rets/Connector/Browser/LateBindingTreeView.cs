using System.ComponentModel;
using System.Windows.Forms;



namespace Zendavan.Rets.Connector.Browser
{
	/// <summary>
	/// Customized TreeView that supports late bound nodes
	/// </summary>
	public class LateBindingTreeView : TreeView
	{
		private IContainer components;
				
		public LateBindingTreeView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Binding runs before the children are drawn, so Bind can fill or replace the node's
		/// children on each expand; a node that should bind only once must track that itself.
		/// </summary>
		private void MetadataTreeCtrl_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// bind the late bound node
			ILateBindingNode lateNode = e.Node as ILateBindingNode;

			if (lateNode != null)
				lateNode.Bind();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.HideSelection = false;
			this.PathSeparator = ":";
			this.BeforeExpand += new TreeViewCancelEventHandler(this.MetadataTreeCtrl_BeforeExpand);
			this.ResumeLayout(false);
		}
	}


	/// <summary>
	/// Represents a LateBinding Node.
	/// This node must implement a bind method that is called when the node is shown.
	/// </summary>
	public interface ILateBindingNode
	{
		/// <summary>
		/// Called on every expand of the node, not only the first.
		/// </summary>
		void Bind();
	}
}
