/*
 * Base Windows Forms tree node that keeps its owning MetadataBrowser and gives subclasses default
 * labels, paths and titles, leaving LeftText and Show for each subclass to supply.
 */
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Browser
{
	public abstract class BrowserNode: TreeNode
	{
		protected MetadataBrowser browser;

		public abstract string LeftText {get;}
		public abstract void Show();

		public virtual string RightText {get {return "RETS Connector";}}

		public virtual string ClickedPath(MetadataGridView sender, MetadataGridViewCellEventArgs e)
		{ return FullPath; }

		public virtual string MdTitle(TreeNode node)
		{return node.Name;}

		public virtual string[] ListsAfter {get {return null;}}

		public BrowserNode(MetadataBrowser browser): base()
		{
			this.browser = browser;
		}
		
		public BrowserNode(string name, MetadataBrowser browser): base(name)
		{
			// The TreeNode(string) base constructor sets only Text, so Name is assigned here to
			// match it.
			this.Name = name;
			this.browser = browser;
		}
	}
}
