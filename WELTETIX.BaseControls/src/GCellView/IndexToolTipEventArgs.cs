/*
 * Two event argument classes pass an index and a cell to their bases and add a settable tool tip
 * text; one builds on the plain base, the other on the cancelable one.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public class IndexToolTipEventArgs : IndexEventArgs
	{
		string m_ToolTipText;

		public IndexToolTipEventArgs(int Index, IGCell Cell) : base(Index, Cell)
		{
		}

		/// <summary>
		/// Null until a handler assigns it, since the constructor never sets it.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return m_ToolTipText;
			}
			set
			{
				m_ToolTipText = value;
			}
		}
	}

	public class IndexToolTipCancelEventArgs : IndexCancelEventArgs
	{
		string m_ToolTipText;

		public IndexToolTipCancelEventArgs(int Index, IGCell Cell) : base(Index, Cell)
		{
		}

		/// <summary>
		/// Like the plain version, null until a handler assigns it.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return m_ToolTipText;
			}
			set
			{
				m_ToolTipText = value;
			}
		}
	}
}
