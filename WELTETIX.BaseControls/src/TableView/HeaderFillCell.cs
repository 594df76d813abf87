/*
 * A header-styled filler cell that cannot be selected and carries a context-menu behavior whose
 * menu is the owning table's show/hide-column menu.
 */
using System.Windows.Forms;
using WELTETIX.BaseControls.TableView;
using System.Security.Permissions;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Header Fill Cell
	/// </summary>
	public class HeaderFillCell : CellBase, ICellContextMenu
	{
		/// <summary>
		/// Create an instance of HeaderFillCell
		/// </summary>
		public HeaderFillCell()
		{
			Visual = new VisualHeader ();
			Behaviors.Add(new BehaviorContextMenu());
			Behaviors.Add(new BehaviorUnSelectable());
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		public HeaderFillCell (HeaderFillCell Source) : base (Source)
		{
		}

		#region ICellContextMenu Members

		/// <summary>
		/// Returns null when the cell's DataView does not implement ITableView; otherwise the table
		/// itself builds the menu.
		/// </summary>
		public GalrozaMenuItemList GetContextMenu(Position Position)
		{
			ITableView tableView = this.DataView as ITableView;
			if (tableView != null)
			{
				return tableView.GetShowHideColumnMenu ();
			}
			return null;
		}

		#endregion
	}
}
