using System;

namespace WELTETIX.Misc.Util
{
	public struct DateTimeRange
	{
		public DateTimeRange(DateTime start, DateTime end)
		{
			m_Start = start;
			m_End = end;
		}

		public DateTime Start
		{
			get { return m_Start; }
		}

		public DateTime End
		{
			get { return m_End; }
		}

		private readonly DateTime m_Start;
		private readonly DateTime m_End;
	}
}
