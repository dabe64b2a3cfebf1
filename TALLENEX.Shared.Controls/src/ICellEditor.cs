/*
 * Contract for building a cell editor for one column, named by key, of a given grid row.
 */
namespace TALLENEX.Shared.Controls
{
	public interface ICellEditor
	{
		void CreateColumnCellEditor(Infragistics.Win.UltraWinGrid.UltraGridRow row, string columnKey);
	}
}
