/*
 * Defines a cell with a plain VisualBase look that cannot be selected.
 */
namespace WELTETIX.BaseControls.TableView
{
	public class FillCell : CellBase
	{
		public FillCell()
		{
			Visual = new VisualBase();
			Behaviors.Add(new BehaviorUnSelectable());
		}

		public FillCell(FillCell Source) : base(Source)
		{
		}
	}
}
