/*
 * Event data that asks for a cell's context menu items: ContextMenuItems stays null until a
 * handler sets it, and the cancelable variant also carries the MouseEventArgs it was built with,
 * so a handler can read button and position.
 */
using System.Windows.Forms;

namespace WELTETIX.BaseControls.GCellView
{
	/// <summary>
	/// Asks for the context menu items of a cell; handlers set ContextMenuItems.
	/// </summary>
	public class IndexContextMenuItemsEventArgs : IndexEventArgs
	{
		private GalrozaMenuItemList m_Items;

		public IndexContextMenuItemsEventArgs( int Index, IGCell Cell ) : base( Index, Cell )
		{
		}

		public GalrozaMenuItemList ContextMenuItems
		{
			get
			{
				return m_Items;
			}

			set
			{
				m_Items = value;
			}
		}
	}

	/// <summary>
	/// Derives from IndexCancelEventArgs, so it also has Cancel; its ContextMenuItems is a separate
	/// field, not shared with the class above.
	/// </summary>
	public class IndexContextMenuItemsCancelEventArgs : IndexCancelEventArgs
	{
		private GalrozaMenuItemList m_Items;
		private MouseEventArgs      m_MouseArgs;

		public IndexContextMenuItemsCancelEventArgs( int Index, IGCell Cell, MouseEventArgs MouseArgs ) : base( Index, Cell )
		{
			m_MouseArgs = MouseArgs;
		}

		public GalrozaMenuItemList ContextMenuItems
		{
			get
			{
				return m_Items;
			}

			set
			{
				m_Items = value;
			}
		}

		public MouseEventArgs MouseEventArgs
		{
			get
			{
				return m_MouseArgs;
			}
		}
	}
}
