/*
 * Mouse behaviors for table-view cells: a button cell that is redrawn on press and release, and a
 * sort cell that sets the view's sort column and direction on click.
 */
using System.ComponentModel;
using WELTETIX.BaseControls;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Invalidates the cell after the base handler on both press and release, so it repaints in its
	/// new state.
	/// </summary>
	public class BehaviorButton : BehaviorGroup
	{
		public BehaviorButton()
		{
		}

		public override void OnMouseDown(PositionMouseEventArgs e)
		{
			base.OnMouseDown (e);

			e.DataView.InvalidateCell(e.Position);
		}

		public override void OnMouseUp(PositionMouseEventArgs e)
		{
			base.OnMouseUp (e);

			e.DataView.InvalidateCell(e.Position);
		}
	}

	public class BehaviorSort : BehaviorButton
	{
		public BehaviorSort()
		{
		}

		public override void OnClick(PositionEventArgs e)
		{
			base.OnClick (e);

			ITableView dataView = e.DataView as ITableView;

			if (dataView == null) return;

			// Clicking the column already sorted flips its direction; any other column starts
			// ascending.
			if (dataView.SortingColumn == e.Position.Column)
			{
				dataView.SetSorting(e.Position.Column, 
					dataView.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending);
			}
			else
			{
				dataView.SetSorting(e.Position.Column, ListSortDirection.Ascending);
			}
		}
	}
}
