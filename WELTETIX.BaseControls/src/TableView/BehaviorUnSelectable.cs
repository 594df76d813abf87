namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Keeps the cell from taking the focus (header and fill cells).
	/// </summary>
	public class BehaviorUnSelectable : BehaviorGroup
	{
		public override bool CanReceiveFocus
		{
			get { return false; }
		}
	}
}
