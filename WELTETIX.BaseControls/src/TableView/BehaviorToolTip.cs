namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Shows the cell's tooltip text (ICellToolTip) while the mouse is over the cell; the view
	/// may change the text through OnGetToolTipText.
	/// </summary>
	public class BehaviorToolTip : BehaviorGroup
	{
		public override void OnMouseEnter(PositionEventArgs e)
		{
			base.OnMouseEnter(e);

			ICellToolTip cell = e.Cell as ICellToolTip;
			string text = (cell != null) ? cell.GetToolTipText(e.Position) : null;

			PositionToolTipEventArgs args = new PositionToolTipEventArgs(e.Position, e.Cell, text);
			e.DataView.OnGetToolTipText(args);
			e.DataView.ToolTipText = args.ToolTipText;
		}

		public override void OnMouseLeave(PositionEventArgs e)
		{
			base.OnMouseLeave(e);
			e.DataView.ToolTipText = null;
		}
	}
}
