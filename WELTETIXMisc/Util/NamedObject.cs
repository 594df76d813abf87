using System.Collections.Generic;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// A value with a display name; ToString gives the name.
	/// </summary>
	public class NamedObject
	{
		public NamedObject(string name, object value)
		{
			m_Name = name;
			m_Value = value;
		}

		public string Name
		{
			get { return m_Name; }
		}

		public object Value
		{
			get { return m_Value; }
		}

		public override string ToString()
		{
			return m_Name;
		}

		private readonly string m_Name;
		private readonly object m_Value;
	}

	public class NamedObjectList : List<NamedObject>
	{
		/// <summary>
		/// Index of the first item whose Value equals value, or -1.
		/// </summary>
		public int IndexOfObject(object value)
		{
			return FindIndex(n => Equals(n.Value, value));
		}
	}
}
