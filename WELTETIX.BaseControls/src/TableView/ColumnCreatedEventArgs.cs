/*
 * Carries the data for the column-creation events: the base class holds the mapping name, property
 * descriptor, list and column style, which can't be changed after construction.
 * ColumnCreatingEventArgs adds settable header cell, data cell, ColumnInfo and flags that handlers
 * can fill in. ColumnCreatedEventArgs is built from a finished ColumnCreatingEventArgs and copies
 * those values into read-only properties. So the creating args must be filled before the created
 * args are built from them.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace WELTETIX.BaseControls.TableView
{
	public class ColumnCreationEventArgsBase : EventArgs
	{
		private string m_MappingName;
		private PropertyDescriptor m_Desc;
		private IList m_List;
		private GalrozaColumnStyle m_Style;
		
		public ColumnCreationEventArgsBase (string MappingName, PropertyDescriptor Desc, IList List, GalrozaColumnStyle Style)
		{
			m_MappingName = MappingName;
			m_Desc = Desc;
			m_List = List;
			m_Style = Style;
		}
		
		public string MappingName
		{
			get {
				return m_MappingName;
			}
		}
		
		public PropertyDescriptor PropertyDescriptor
		{
			get {
				return m_Desc;
			}
		}
		
		public IList List
		{
			get {
				return m_List;
			}
		}
		
		public GalrozaColumnStyle GalrozaColumnStyle
		{
			get {
				return m_Style;
			}
		}
	}
	/// <summary>
	/// This class has <see cref="WELTETIX.BaseControls.TableView.ICell"/> and <see cref="WELTETIX.BaseControls.TableView.ColumnInfo"/> defined as member variables.
	/// </summary>
	public class ColumnCreatedEventArgs : ColumnCreationEventArgsBase
	{
		private ICell m_HeaderCell;
		private ICell m_DataCell;
		private ColumnInfo m_ColumnInfo;
		
		/// <summary>
		/// Copies the cell and ColumnInfo references as they stand now, so later changes to the
		/// creating args are not seen here.
		/// </summary>
		public ColumnCreatedEventArgs (ColumnCreatingEventArgs CreatingArgs) : base (CreatingArgs.MappingName, CreatingArgs.PropertyDescriptor, CreatingArgs.List, CreatingArgs.GalrozaColumnStyle)
		{
			m_HeaderCell = CreatingArgs.HeaderCell;
			m_DataCell = CreatingArgs.DataCell;
			m_ColumnInfo = CreatingArgs.ColumnInfo;
		}
		
		public ICell HeaderCell
		{
			get {
				return m_HeaderCell;
			}
		}
		
		public ICell DataCell
		{
			get {
				return m_DataCell;
			}
		}
		
		public ColumnInfo ColumnInfo
		{
			get {
				return m_ColumnInfo;
			}
		}

	}
	public class ColumnCreatingEventArgs : ColumnCreationEventArgsBase
	{
		/// <summary>
		/// NotHandled and Default share the value 0, so a bitwise test can't tell them apart. The
		/// other members are single bits (1, 2, 4, 8) that can be combined, e.g. Handled |
		/// NoDataCell gives 5.
		/// </summary>
		[System.Flags]
		public enum CreatingFlags
		{
			NotHandled,
			Handled,
			Skip,
			Default = NotHandled,
			NoDataCell = 4,
			NoHeaderCell = 8
		}
		private ICell m_HeaderCell;
		private ICell m_DataCell;
		private ColumnInfo m_ColumnInfo;
		/// <summary>
		/// Starts at 0, which is NotHandled, until a handler sets it.
		/// </summary>
		private CreatingFlags m_Flags;
		
		public ColumnCreatingEventArgs (string MappingName, PropertyDescriptor Desc, IList List, GalrozaColumnStyle Style) : base (MappingName, Desc, List, Style)
		{
		}
		
		public ICell HeaderCell
		{
			get {
				return m_HeaderCell;
			}
			set {
				m_HeaderCell = value;
			}
		}
		
		public ICell DataCell
		{
			get {
				return m_DataCell;
			}
			set {
				m_DataCell = value;
			}
		}
		
		public ColumnInfo ColumnInfo
		{
			get {
				return m_ColumnInfo;
			}
			set {
				m_ColumnInfo = value;
			}
		}

		public CreatingFlags CreatingFlag
		{
			get {
				return m_Flags;
			}
			set {
				m_Flags = value;
			}
		}
	}
}
