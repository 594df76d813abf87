/*
 * Holds, read-only, the int column and sort direction given to its constructor.
 */
using System.ComponentModel;

namespace WELTETIX.BaseControls.TableView
{
	public class SortingEventArgs : System.EventArgs
	{
		private int m_Column;
		private ListSortDirection m_SortDirection;
		
		public SortingEventArgs (int Column, ListSortDirection SortDirection)
		{
			m_Column = Column;
			m_SortDirection = SortDirection;
		}
		
		public int Column
		{
			get {
				return m_Column;
			}
		}
		
		public ListSortDirection SortDirection
		{
			get {
				return m_SortDirection;
			}
		}

	}

}
