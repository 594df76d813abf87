using System;

namespace WELTETIX.Misc.Util
{
	public delegate void DataObjectEventHandler(object sender, DataObjectEventArgs e);

	/// <summary>
	/// Asks a handler for the data object of the selected items; Tag tells what was hit.
	/// </summary>
	public class DataObjectEventArgs : EventArgs
	{
		public DataObjectEventArgs(int[] selected)
		{
			m_Selected = selected;
		}

		public int[] Selected
		{
			get { return m_Selected; }
		}

		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public object DataObject
		{
			get { return m_DataObject; }
			set { m_DataObject = value; }
		}

		private readonly int[] m_Selected;
		private object m_Tag;
		private object m_DataObject;
	}
}
