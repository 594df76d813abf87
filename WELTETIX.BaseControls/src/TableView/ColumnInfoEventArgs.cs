/*
 * Holds, read-only, the ColumnInfo passed to its constructor.
 */
using System;

namespace WELTETIX.BaseControls.TableView
{
	public class ColumnInfoEventArgs : EventArgs
	{
		private ColumnInfo m_ColumnInfo;
		
		public ColumnInfoEventArgs (ColumnInfo columnInfo)
		{
			m_ColumnInfo = columnInfo;
		}
		
		public ColumnInfo ColumnInfo
		{
			get {
				return m_ColumnInfo;
			}
		}
	}
}
