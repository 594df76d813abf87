using System;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	public class PositionEventArgs : EventArgs
	{
		private Position m_Position;
		private ICell m_Cell;
		
		public PositionEventArgs (Position Position, ICell Cell)
		{
			m_Position = Position;
			m_Cell = Cell;
		}
		
		/// <summary>
		/// Read through the current Cell, so it throws when Cell is null.
		/// </summary>
		public IDataView DataView
		{
			get {
				return m_Cell.DataView;
			}
		}
		
		public ICell Cell
		{
			get {
				return m_Cell;
			}
			// Handlers may swap the cell; DataView then follows the new cell.
			set {
				m_Cell = value;
			}
		}
		
		/// <summary>
		/// Position is fixed at construction, unlike Cell.
		/// </summary>
		public Position Position
		{
			get {
				return m_Position;
			}
		}

	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.Position"/> and <see cref="WELTETIX.BaseControls.TableView.ICell"/> defines as member variables.
	/// </summary>
	public class PositionContextMenuEventArgs : PositionEventArgs
	{
		private GalrozaMenuItemList m_ContextMenu;
		
		public PositionContextMenuEventArgs (Position Position, ICell Cell, GalrozaMenuItemList ContextMenu) : base (Position, Cell)
		{
			m_ContextMenu = ContextMenu;
		}
		
		/// <summary>
		/// Settable, so a handler can replace the menu list before it is used.
		/// </summary>
		public GalrozaMenuItemList ContextMenu
		{
			get {
				return m_ContextMenu;
			}
			set {
				m_ContextMenu = value;
			}
		}

	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.Position"/>, <see cref="WELTETIX.BaseControls.TableView.ICell"/>, <see cref="System.Windows.Forms.MouseEventArgs"/>, and <see cref="System.Boolean"/> defined as member variables.
	/// </summary>
	public class PositionMouseEventArgs : PositionEventArgs
	{
		private MouseEventArgs m_MouseArgs;
		/// <summary>
		/// The constructor never sets this, so it stays false unless a handler sets it.
		/// </summary>
		private bool m_SkipDeselect;
		
		public PositionMouseEventArgs (Position Position, ICell Cell, MouseEventArgs MouseArgs) : base (Position, Cell)
		{
			m_MouseArgs = MouseArgs;
		}
		
		public MouseEventArgs MouseEventArgs
		{
			get {
				return m_MouseArgs;
			}
			// A handler can replace the wrapped mouse data.
			set {
				m_MouseArgs = value;
			}
		}
		
		public bool SkipDeselect
		{
			get {
				return m_SkipDeselect;
			}
			set {
				m_SkipDeselect = value;
			}
		}

	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.Position"/>, <see cref="WELTETIX.BaseControls.TableView.ICell"/>, <see cref="System.Windows.Forms.KeyEventArgs"/> defined as member variables.
	/// </summary>
	public class PositionKeyEventArgs : PositionEventArgs
	{
		private KeyEventArgs m_KeyArgs;
		
		public PositionKeyEventArgs (Position Position, ICell Cell, KeyEventArgs KeyArgs) : base (Position, Cell)
		{
			m_KeyArgs = KeyArgs;
		}
		
		public KeyEventArgs KeyEventArgs
		{
			get {
				return m_KeyArgs;
			}
			set {
				// A handler can replace the wrapped key data.
				m_KeyArgs = value;
			}
		}

	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.Position"/>, <see cref="WELTETIX.BaseControls.TableView.ICell"/>, <see cref="System.Windows.Forms.KeyPressEventArgs"/> defined as member variables.
	/// </summary>
	public class PositionKeyPressEventArgs : PositionEventArgs
	{
		private KeyPressEventArgs m_KeyPressArgs;
		
		public PositionKeyPressEventArgs (Position Position, ICell Cell, KeyPressEventArgs KeyPressArgs) : base (Position, Cell)
		{
			m_KeyPressArgs = KeyPressArgs;
		}
		
		public KeyPressEventArgs KeyPressEventArgs
		{
			get {
				return m_KeyPressArgs;
			}
			set {
				// A handler can replace the wrapped key-press data.
				m_KeyPressArgs = value;
			}
		}

	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.Position"/>, <see cref="WELTETIX.BaseControls.TableView.ICell"/>, <see cref="System.Windows.Forms.KeyPressEventArgs"/>, and <see cref="System.Boolean"/> defined as member variables.
	/// </summary>
	public class PositionKeyPressCancelEventArgs : PositionKeyPressEventArgs
	{
		/// <summary>
		/// The constructor never sets this, so it starts false until a handler cancels.
		/// </summary>
		private bool m_bCancel;
		
		public PositionKeyPressCancelEventArgs (Position Position, ICell Cell, KeyPressEventArgs KeyPressArgs) : base (Position, Cell, KeyPressArgs)
		{
		}
		
		public bool Cancel
		{
			get {
				return m_bCancel;
			}
			set {
				m_bCancel = value;
			}
		}

	}
	/// <summary>
	/// This class has <see cref="System.Object"/> and <see cref="System.Boolean"/> defined as member variables.
	/// </summary>
	public class ValidatingEventArgs : System.ComponentModel.CancelEventArgs
	{
		private object m_NewValue;
		
		/// <summary>
		/// Starts uncanceled; a handler sets Cancel to reject NewValue.
		/// </summary>
		public ValidatingEventArgs (object NewValue) : base (false)
		{
			m_NewValue = NewValue;
		}
		
		public object NewValue
		{
			get {
				return m_NewValue;
			}
			// Writable, so a handler can substitute a different value instead of only accepting or
			// rejecting it.
			set {
				m_NewValue = value;
			}
		}

	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.ICell"/> and <see cref="System.Object"/> defined as member variables.
	/// </summary>
	public class ValidatingCellEventArgs : ValidatingEventArgs
	{
		private ICell m_Cell;
		
		/// <summary>
		/// Unlike NewValue, the cell is fixed at construction.
		/// </summary>
		public ValidatingCellEventArgs (ICell Cell, object NewValue) : base (NewValue)
		{
			m_Cell = Cell;
		}
		
		public ICell Cell
		{
			get {
				return m_Cell;
			}
		}
	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.ICell"/> defined as member variable.
	/// </summary>
	public class CellEventArgs : EventArgs
	{
		private ICell m_Cell;
		
		public CellEventArgs (ICell Cell)
		{
			m_Cell = Cell;
		}
		
		public ICell Cell
		{
			get {
				return m_Cell;
			}
			// A handler can point the event at a different cell.
			set {
				m_Cell = value;
			}
		}

	}

}
