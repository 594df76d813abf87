namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Layout and user rights of one table column. Index is its place in the view's Columns (the
	/// data column); the display order is kept by the collection.
	/// </summary>
	public class ColumnInfo
	{
		private ITableView m_TableView;
		private int m_Width = 150;
		private int m_MinWidth = 10;
		private bool m_Hideable = true;
		private bool m_Moveable = true;
		private bool m_Resizeable = true;
		private bool m_Sortable = true;
		private bool m_Visible = true;
		private AutoSizeMode m_AutoSizeMode = AutoSizeMode.Off;
		private string m_ID;
		private object m_PrivateTag;

		public ColumnInfo()
		{
		}

		public ColumnInfo(ITableView TableView)
		{
			m_TableView = TableView;
		}

		public ITableView TableView
		{
			get { return m_TableView; }
			set { m_TableView = value; }
		}

		/// <summary>
		/// -1 while the column belongs to no view.
		/// </summary>
		public int Index
		{
			get { return (m_TableView != null) ? ((System.Collections.IList)m_TableView.Columns).IndexOf(this) : -1; }
		}

		public int Width
		{
			get { return m_Width; }
			set
			{
				m_Width = value;
				OnChanged();
			}
		}

		public int MinWidth
		{
			get { return m_MinWidth; }
			set { m_MinWidth = value; }
		}

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
				m_Visible = value;
				OnChanged();
			}
		}

		public bool Hideable
		{
			get { return m_Hideable; }
			set { m_Hideable = value; }
		}

		public bool Moveable
		{
			get { return m_Moveable; }
			set { m_Moveable = value; }
		}

		public bool Resizeable
		{
			get { return m_Resizeable; }
			set { m_Resizeable = value; }
		}

		public bool Sortable
		{
			get { return m_Sortable; }
			set { m_Sortable = value; }
		}

		public AutoSizeMode AutoSizeMode
		{
			get { return m_AutoSizeMode; }
			set { m_AutoSizeMode = value; }
		}

		/// <summary>
		/// Names the column in stored list settings.
		/// </summary>
		public string ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		/// <summary>
		/// Free for the view's own use (GalrozaTableView keeps the property descriptor here).
		/// </summary>
		public object PrivateTag
		{
			get { return m_PrivateTag; }
			set { m_PrivateTag = value; }
		}

		private void OnChanged()
		{
			TableViewBase view = m_TableView as TableViewBase;
			if (view != null)
			{
				view.OnColumnsChanged();
			}
		}
	}
}
