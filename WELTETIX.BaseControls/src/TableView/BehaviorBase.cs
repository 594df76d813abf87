using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Standard behaviour of data cells: starts editing on the actions named by the cell's
	/// Data.StartEditMode.
	/// </summary>
	public class BehaviorBase : BehaviorGroup
	{
		/// <summary>
		/// Whether the row under the last mouse press already had the focus before the press.
		/// </summary>
		private bool m_RowWasFocused;

		public override void OnMouseDown(PositionMouseEventArgs e)
		{
			base.OnMouseDown(e);
			// The view calls the cell before it moves the focus, so this still sees the old focus.
			m_RowWasFocused = (e.DataView.FocusCellPosition.Row == e.Position.Row);
		}

		public override void OnClick(PositionEventArgs e)
		{
			base.OnClick(e);
			if (IsMode(e, StartEditMode.SingleClick) || (IsMode(e, StartEditMode.RowClick) && m_RowWasFocused))
			{
				e.Cell.StartEdit(e.Position, null);
			}
		}

		public override void OnDoubleClick(PositionEventArgs e)
		{
			base.OnDoubleClick(e);
			if (IsMode(e, StartEditMode.DoubleClick))
			{
				e.Cell.StartEdit(e.Position, null);
			}
		}

		public override void OnKeyDown(PositionKeyEventArgs e)
		{
			base.OnKeyDown(e);
			Keys key = e.KeyEventArgs.KeyData;
			if (((key == Keys.F2) && IsMode(e, StartEditMode.F2Key))
				|| ((key == Keys.Enter) && IsMode(e, StartEditMode.Enter)))
			{
				if (e.Cell.EnableEdit)
				{
					e.Cell.StartEdit(e.Position, null);
					e.KeyEventArgs.Handled = true;
				}
			}
		}

		public override void OnKeyPress(PositionKeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// AnyKey: a typed character starts the edit and becomes its first character.
			char c = e.KeyPressEventArgs.KeyChar;
			if ((c >= ' ') && IsMode(e, StartEditMode.AnyKey) && e.Cell.EnableEdit)
			{
				e.Cell.StartEdit(e.Position, c.ToString());
				e.KeyPressEventArgs.Handled = true;
			}
		}

		public override void OnFocusEntered(PositionEventArgs e)
		{
			base.OnFocusEntered(e);
			if (IsMode(e, StartEditMode.Focus))
			{
				e.Cell.StartEdit(e.Position, null);
			}
		}

		private static bool IsMode(PositionEventArgs e, StartEditMode Mode)
		{
			IData data = e.Cell.Data;
			return (data != null) && ((data.StartEditMode & Mode) == Mode);
		}
	}
}
