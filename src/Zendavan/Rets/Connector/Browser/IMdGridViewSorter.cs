using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Browser
{
	/// <summary>
	/// The sort state of a cells provider. The browser's history keeps a saved copy for each
	/// visited node and loads it back when the node is shown again.
	/// </summary>
	public interface IMdGridViewSorter
	{
		/// <summary>
		/// Order of the sorted column.
		/// </summary>
		SortOrder Direction {get;}

		/// <summary>
		/// Returns a copy of the present state, which later sorting does not change.
		/// </summary>
		IMdGridViewSorter Save();

		/// <summary>
		/// Takes the state of a saved sorter; true when that changed the order, so the lines
		/// need sorting again.
		/// </summary>
		bool Load(IMdGridViewSorter sorter);
	}
}
