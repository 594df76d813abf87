using System.Windows.Forms;

namespace WELTETIX.BaseControls.GCellView
{
	/// <summary>
	/// A drag over or a drop on a cell; handlers may change the feedback shown.
	/// </summary>
	public class IndexDragEventArgs : IndexEventArgs
	{
		private DragDropFeedback  m_DragDropFeedback;
		private DragEventArgs     m_DragArgs;

		public IndexDragEventArgs( int Index, IGCell Cell, DragDropFeedback Feedback, DragEventArgs DragArgs ) : base( Index, Cell )
		{
			m_DragDropFeedback = Feedback;
			m_DragArgs = DragArgs;
		}

		public DragDropFeedback DragDropFeedback
		{
			get
			{
				return m_DragDropFeedback;
			}

			set
			{
				m_DragDropFeedback = value;
			}
		}

		public DragEventArgs DragEventArgs
		{
			get
			{
				return m_DragArgs;
			}
		}
	}
}
