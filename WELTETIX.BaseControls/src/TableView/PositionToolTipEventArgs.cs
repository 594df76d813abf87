namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Carries the tooltip text of a cell; handlers may replace it before it is shown.
	/// </summary>
	public class PositionToolTipEventArgs : PositionEventArgs
	{
		private string m_ToolTipText;

		public PositionToolTipEventArgs(Position Position, ICell Cell, string ToolTipText) : base(Position, Cell)
		{
			m_ToolTipText = ToolTipText;
		}

		public string ToolTipText
		{
			get { return m_ToolTipText; }
			set { m_ToolTipText = value; }
		}
	}
}
