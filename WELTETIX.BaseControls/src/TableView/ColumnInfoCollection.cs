using System.Collections;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// The columns of a table view in data order. It also keeps the order in which the columns
	/// are shown: a column inserted is shown last, and moving a column changes only that order.
	/// </summary>
	public class ColumnInfoCollection : CollectionBase
	{
		private TableViewBase m_Owner;
		private ArrayList m_DisplayOrder = new ArrayList();

		public ColumnInfoCollection(TableViewBase Owner)
		{
			m_Owner = Owner;
		}

		public ColumnInfo this[int Index]
		{
			get { return (ColumnInfo)List[Index]; }
		}

		public void Insert(int Index, ColumnInfo[] Columns)
		{
			foreach (ColumnInfo Column in Columns)
			{
				List.Insert(Index++, Column);
			}
		}

		/// <summary>
		/// All columns, hidden ones included, in the order they are shown.
		/// </summary>
		internal ArrayList DisplayOrder
		{
			get { return m_DisplayOrder; }
		}

		protected override void OnInsertComplete(int Index, object Value)
		{
			m_DisplayOrder.Add(Value);
			m_Owner.OnColumnsChanged();
		}

		protected override void OnRemoveComplete(int Index, object Value)
		{
			m_DisplayOrder.Remove(Value);
			m_Owner.OnColumnsChanged();
		}

		protected override void OnClearComplete()
		{
			m_DisplayOrder.Clear();
			m_Owner.OnColumnsChanged();
		}
	}
}
