using System;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// A span of dates from Start to End, both included. The default value is empty.
	/// </summary>
	public struct DateTimeRange
	{
		public DateTimeRange(DateTime start, DateTime end)
		{
			m_Start = start;
			m_End = end;
			m_NotEmpty = true;
		}

		public DateTime Start
		{
			get { return m_Start; }
		}

		public DateTime End
		{
			get { return m_End; }
		}

		public bool IsEmpty
		{
			get { return !m_NotEmpty; }
		}

		private readonly DateTime m_Start;
		private readonly DateTime m_End;
		private readonly bool m_NotEmpty;
	}
}
