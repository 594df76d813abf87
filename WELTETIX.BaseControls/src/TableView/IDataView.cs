/*
 * Declares what a cell can ask of its host view: selection, attached controls, mouse-down and
 * focus positions, cursor and focus changes. It also offers invalidation, cell lookup, point and
 * rectangle conversions, context menus, tooltip text and edit notifications.
 */
using System.Windows.Forms;
using WELTETIX.Misc.Util;

namespace WELTETIX.BaseControls.TableView
{
	public interface IDataView
	{
		ISelection Selection{ get; }
		AttachedControlsList AttachedControls{ get; }

		Position MouseDownPosition{ get; }
		Position FocusCellPosition{ get; }
		Cursor Cursor { get; set; }
		bool SetFocusCell(Position FocusPos);
		bool SetFocusOnCells();

		void InvalidateHeader();
		void InvalidateDataRows();
		void InvalidateCell(Position Pos);

		ICell GetCell(Position Pos);
		System.Drawing.Point PointClientToAbsolute(System.Drawing.Point Relativ);
		
		/// <summary>
		/// Position and display position are separate coordinates, and these two methods convert
		/// each into the other.
		/// </summary>
		Position DisplayPositionFromPosition(Position Pos);
		Position PositionFromDisplayPosition(Position DisplayPos);
		Position DisplayPositionAtPoint(System.Drawing.Point ClientPoint);
		
		System.Drawing.Rectangle DisplayPositionToDisplayRect(Position Pos);
		
		GalrozaMenuItemList GetDataViewContextMenus();
		string ToolTipText { set; }
		void OnGetToolTipText(PositionToolTipEventArgs Args);
		void OnEditStarting(PositionCancelEventArgs e);
		void OnEditEnded(PositionCancelEventArgs e);
	}
}
