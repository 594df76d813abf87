/*
 * Supplies tooltip text for the cell at a given Position.
 */
namespace WELTETIX.BaseControls.TableView
{
	public interface ICellToolTip
	{
		string GetToolTipText(Position p_Position);
	}
}
