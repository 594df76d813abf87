/*
 * Holds a start index and a count, with no check on either value.
 */
using System;

namespace WELTETIX.BaseControls.TableView
{
	public class IndexRangeEventArgs : EventArgs
	{
		
		private int m_Start;
		private int m_Count;
		
		public IndexRangeEventArgs (int startIndex, int count)
		{
			m_Start = startIndex;
			m_Count = count;
		}
		
		public int StartIndex
		{
			get {
				return m_Start;
			}
		}
		
		public int Count
		{
			get {
				return m_Count;
			}
		}
		
	}
}
