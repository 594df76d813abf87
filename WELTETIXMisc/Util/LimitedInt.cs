using System;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// An int kept between Minimum and Maximum; ValueChanged is raised when it changes.
	/// </summary>
	public class LimitedInt
	{
		public event EventHandler ValueChanged;

		public int Minimum
		{
			get { return m_Minimum; }
			set { m_Minimum = value; Value = m_Value; }
		}

		public int Maximum
		{
			get { return m_Maximum; }
			set { m_Maximum = value; Value = m_Value; }
		}

		public int Value
		{
			get { return m_Value; }
			set
			{
				int v = Math.Max(m_Minimum, Math.Min(m_Maximum, value));
				if (v == m_Value)
					return;
				m_Value = v;
				if (ValueChanged != null)
					ValueChanged(this, EventArgs.Empty);
			}
		}

		private int m_Minimum = int.MinValue;
		private int m_Maximum = int.MaxValue;
		private int m_Value;
	}
}
