/*
 * Extends IDataView with a column collection, a show-hide column menu, auto-sizing of a display
 * column and one sort column with its direction.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Summary description for ITableView.
	/// </summary>
	public interface ITableView: IDataView
	{
		ColumnInfoCollection Columns{ get; }

		GalrozaMenuItemList GetShowHideColumnMenu();
		
		void AutoSizeDisplayColumn(int DisplayColumn);

		ListSortDirection SortDirection{ get; }
		int SortingColumn{ get; }
		void SetSorting(int Column, ListSortDirection SortDirection);
	}
}
