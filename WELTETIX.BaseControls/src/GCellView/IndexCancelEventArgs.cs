/*
 * Cell event data built on IndexEventArgs, which takes the cell's index and the cell. One class
 * adds a writable Cancel flag, and one carries the KeyPressEventArgs it was built with. The last
 * combines both by deriving from the key press class.
 */
using System.Windows.Forms;

namespace WELTETIX.BaseControls.GCellView
{
	public class IndexCancelEventArgs : IndexEventArgs
	{
		/// <summary>
		/// False until a handler sets it; nothing in these classes resets it.
		/// </summary>
		private bool m_Cancel;

		public IndexCancelEventArgs( int Index, IGCell Cell ) : base( Index, Cell )
		{
		}

		public bool Cancel
		{
			get
			{
				return m_Cancel;
			}

			set
			{
				m_Cancel = value;
			}
		}
	}

	public class IndexKeyPressEventArgs : IndexEventArgs
	{
		private KeyPressEventArgs    m_KeyPressArgs;

		public IndexKeyPressEventArgs( int Index, IGCell Cell, KeyPressEventArgs KeyPressArgs ) : base( Index, Cell )
		{
			m_KeyPressArgs = KeyPressArgs;
		}

		public KeyPressEventArgs KeyPressEventArgs
		{
			get
			{
				return m_KeyPressArgs;
			}
		}
	}

	public class IndexKeyPressCancelEventArgs : IndexKeyPressEventArgs
	{
		private bool m_Cancel;

		public IndexKeyPressCancelEventArgs( int Index, IGCell Cell, KeyPressEventArgs KeyPressArgs ) : base( Index, Cell, KeyPressArgs )
		{
		}

		public bool Cancel
		{
			get
			{
				return m_Cancel;
			}

			set
			{
				m_Cancel = value;
			}
		}
	}
}
