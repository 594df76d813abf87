namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Position event that a handler can cancel; it starts uncancelled.
	/// </summary>
	public class PositionCancelEventArgs : PositionEventArgs
	{
		private bool m_Cancel;

		public PositionCancelEventArgs(Position Position, ICell Cell) : base(Position, Cell)
		{
		}

		public bool Cancel
		{
			get { return m_Cancel; }
			set { m_Cancel = value; }
		}
	}
}
