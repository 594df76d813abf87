using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Changes the <i>CheckedState</i> of the clicked cell, if that cells 
	/// is of type <see cref="ICellCheckBox">ICellCheckBox</see>.
	/// </summary>
	public class BehaviorCheckBox : BehaviorGroup
	{
		bool m_WasSelected;
		bool    m_AutoChangeAllSelected;

		/// <summary>
		/// Create an instance of BehaviorCheckBox with the given
		/// value for {see AutoChangeAllSelected}.
		/// </summary>
		public BehaviorCheckBox (bool AutoChangeAllSelected)
		{
			m_AutoChangeAllSelected = AutoChangeAllSelected;
		}

		public override void OnMouseDown(PositionMouseEventArgs e)
		{
			base.OnMouseDown (e);
			// Records whether the row was already selected before this click.
			m_WasSelected = e.DataView.Selection.Contains (e.Position.Row);
		}

		public override void OnMouseUp(PositionMouseEventArgs e)
		{
			base.OnMouseUp (e);
			ToggleChecked(e);
			// Stops the grid from clearing the selection, so a click that toggles one checkbox can
			// also apply to all selected rows.
			e.SkipDeselect = true;
		}

		public override void OnClick(PositionEventArgs e)
		{
			base.OnClick (e);
		}

		public override void OnKeyPress(PositionKeyPressEventArgs e)
		{
			base.OnKeyPress (e);
			if (e.KeyPressEventArgs.KeyChar == ' ')
			{
				ToggleChecked(e);
			}
		}
		#region helpers
		private void ToggleChecked (PositionEventArgs e)
		{
			ICellCheckBox cb = e.Cell as ICellCheckBox;
			if (cb == null)
			{
				return;
			}

			// Cells whose status disables checking are left untouched, including the selected-row
			// propagation.
			if (cb.GetCheckBoxStatus(e.Position).CheckEnable)
			{
				bool newValue = !cb.GetCheckedValue (e.Position);
				cb.SetCheckedValue (e.Position, newValue);
				e.Cell.Invalidate(e.Position);

				// Every selected row in the same column gets the clicked cell's new value rather
				// than being toggled, so mixed rows all end up equal.
				if (AutoChangeAllSelected)
				{
					int[] selected = e.DataView.Selection.Selected;
					foreach (int r in selected)
					{
						Position pos = new Position(r, e.Position.Column);
						// The clicked cell is skipped because it was already set above.
						if (e.Position == pos)
						{
							continue;
						}
						ICell cell = e.DataView.GetCell(pos);
						// Cells in other rows that don't implement ICellCheckBox are ignored, and
						// their CheckEnable status is not checked.
						if (cell != null && (object) cell != (object) this && cell is ICellCheckBox)
						{
							((ICellCheckBox) cell).SetCheckedValue (pos, newValue);
							cell.Invalidate(pos);
						}
					}
				}
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// Get or sets whether or not changes to the CheckState of a single cell
		/// affects the other selected cells as well.
		/// </summary>
		/// <remarks>
		/// If <i>true</i>, changes of all selected cells will affected.
		/// </remarks>
		public bool AutoChangeAllSelected
		{
			get { return m_AutoChangeAllSelected; }
			set { m_AutoChangeAllSelected = value; }
		}
		#endregion
	}
}
