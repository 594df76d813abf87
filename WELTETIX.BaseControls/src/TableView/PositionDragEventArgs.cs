using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.Position"/>, <see cref="WELTETIX.BaseControls.TableView.ICell"/>, <see cref="System.Windows.Forms.DragEventArgs"/> and <see cref="System.Windows.Forms.DragDropEffects"/> defined as member variables.
	/// </summary>
	public class PositionDragEventArgs : PositionEventArgs
	{
		private DragEventArgs m_DragArgs;
		/// <summary>
		/// The constructor never sets this, so it holds its type's default until a handler assigns
		/// it.
		/// </summary>
		private DragDropFeedback m_DragDropFeedback;
		
		public PositionDragEventArgs (Position Position, ICell Cell, DragEventArgs DragArgs) : base (Position, Cell)
		{
			m_DragArgs = DragArgs;
		}
		
		public DragEventArgs DragEventArgs
		{
			get {
				return m_DragArgs;
			}
			// A handler can replace the wrapped drag data.
			set {
				m_DragArgs = value;
			}
		}
		
		public DragDropFeedback DragDropFeedback
		{
			get {
				return m_DragDropFeedback;
			}
			set {
				m_DragDropFeedback = value;
			}
		}

	}
}
