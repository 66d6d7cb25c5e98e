using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Browser
{
	/// <summary>
	/// IVirtualCellsProvider provides data to the MetadataGridVew when it runs in VirtualMode
	/// </summary>
	public interface IVirtualCellsProvider
	{
		/// <summary>
		/// Rows the grid adds when this provider is set; read only at that moment, so a later
		/// change needs the provider assigned again.
		/// </summary>
		int VirtualRowsCount {get;}

		/// <summary>
		/// Returns the value of a cell
		/// </summary>
		/// <param name="rowindex"></param>
		/// <param name="columnindex"></param>
		/// <param name="grid"></param>
		/// <returns></returns>
		object GetCellValue(int rowindex, int columnindex, MetadataGridView grid);

		/// <summary>
		/// Specifies the grid lines sort object, used when the user sorts the grid .
		/// </summary>
		IMdGridViewSorter Sorter {get;set;}

		/// <summary>
		/// Sorts the lines when the user sorts the grid.
		/// </summary>
		/// <param name="columnindex"></param>
		void SortLines(int columnindex);

		/// <summary>
		/// Returns the current sorting order for a column header.
		/// Used by the grid.
		/// </summary>
		/// <param name="columnindex"></param>
		/// <returns></returns>
		SortOrder SortDirection(int columnindex);

	}

	
}
