/*
 * Event argument types that carry a cell index, the cell object and an optional point relative to
 * the cell. The mouse and key variants also carry the WinForms MouseEventArgs or KeyEventArgs of
 * the input. The cancel variants derive from IndexCancelEventArgs and build it from the index and
 * cell only. Cell and the wrapped input arguments can be replaced by handlers, while Index and
 * CellPoint are fixed at construction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.GCellView
{
	public class IndexEventArgs : EventArgs
	{
		private int       m_Index;
		private IGCell    m_Cell;
		private Point	  m_CellPoint;
		
		/// <summary>
		/// Point.Empty for CellPoint means the caller supplied no cell-relative point.
		/// </summary>
		public IndexEventArgs( int Index, IGCell Cell ) : this( Index, Cell, Point.Empty )
		{
		}
		
		public IndexEventArgs( int Index, IGCell Cell, Point CellPoint )
		{
			m_Index = Index;
			m_Cell  = Cell;
			m_CellPoint = CellPoint;
		}
		
		public int Index
		{
			get
			{
				return m_Index;
			}
		}
		
		public IGCell Cell
		{
			get
			{
				return m_Cell;
			}
			
			set
			{
				m_Cell = value;
			}
		}
		
		public Point CellPoint
		{
			get
			{
				return m_CellPoint;
			}
		}
	}
	
	public class IndexMouseEventArgs : IndexEventArgs
	{
		private MouseEventArgs    m_MouseArgs;
		
		/// <summary>
		/// Like the base class, this uses Point.Empty when no cell point is given.
		/// </summary>
		public IndexMouseEventArgs( int Index, IGCell Cell, MouseEventArgs MouseArgs ) : this( Index, Cell, Point.Empty, MouseArgs )
		{
		}
		
		public IndexMouseEventArgs( int Index, IGCell Cell, Point CellPoint, MouseEventArgs MouseArgs ) : base( Index, Cell, CellPoint )
		{
			m_MouseArgs = MouseArgs;
		}
		
		public MouseEventArgs MouseEventArgs
		{
			get
			{
				return m_MouseArgs;
			}
			
			set
			{
				m_MouseArgs = value;
			}
		}
	}

	public class IndexMouseCancelEventArgs : IndexCancelEventArgs
	{
		private MouseEventArgs    m_MouseArgs;
		
		/// <summary>
		/// Unlike IndexMouseEventArgs, this offers no constructor that takes a cell point.
		/// </summary>
		public IndexMouseCancelEventArgs( int Index, IGCell Cell, MouseEventArgs MouseArgs ) : base( Index, Cell )
		{
			m_MouseArgs = MouseArgs;
		}
		
		public MouseEventArgs MouseEventArgs
		{
			get
			{
				return m_MouseArgs;
			}
			
			set
			{
				m_MouseArgs = value;
			}
		}
	}

	public class IndexKeyEventArgs : IndexEventArgs
	{
		private KeyEventArgs    m_KeyArgs;
		
		/// <summary>
		/// This always leaves CellPoint as Point.Empty.
		/// </summary>
		public IndexKeyEventArgs( int Index, IGCell Cell, KeyEventArgs KeyArgs ) : base( Index, Cell )
		{
			m_KeyArgs = KeyArgs;
		}
		
		public KeyEventArgs KeyEventArgs
		{
			get
			{
				return m_KeyArgs;
			}

			set
			{
				m_KeyArgs = value;
			}
		}
	}

	public class IndexKeyCancelEventArgs : IndexCancelEventArgs
	{
		private KeyEventArgs    m_KeyArgs;
		
		public IndexKeyCancelEventArgs( int Index, IGCell Cell, KeyEventArgs KeyArgs ) : base( Index, Cell )
		{
			m_KeyArgs = KeyArgs;
		}
		
		public KeyEventArgs KeyEventArgs
		{
			get
			{
				return m_KeyArgs;
			}

			set
			{
				m_KeyArgs = value;
			}
		}
	}
}
