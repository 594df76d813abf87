using System;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// A range from Start to End, both included. The default value is Empty, which contains
	/// nothing.
	/// </summary>
	[Serializable]
	public struct Range<T> where T : IComparable<T>
	{
		public Range(T start, T end)
		{
			m_Start = start;
			m_End = end;
			m_NotEmpty = true;
		}

		public static Range<T> Empty
		{
			get { return new Range<T>(); }
		}

		public T Start
		{
			get { return m_Start; }
		}

		public T End
		{
			get { return m_End; }
		}

		public bool IsEmpty
		{
			get { return !m_NotEmpty; }
		}

		public bool Contains(T value)
		{
			return m_NotEmpty && m_Start.CompareTo(value) <= 0 && m_End.CompareTo(value) >= 0;
		}

		/// <summary>
		/// The part both ranges hold, or Empty when they do not overlap.
		/// </summary>
		public Range<T> Intersect(Range<T> other)
		{
			if (IsEmpty || other.IsEmpty)
				return Empty;
			T start = m_Start.CompareTo(other.m_Start) >= 0 ? m_Start : other.m_Start;
			T end = m_End.CompareTo(other.m_End) <= 0 ? m_End : other.m_End;
			return start.CompareTo(end) > 0 ? Empty : new Range<T>(start, end);
		}

		public override string ToString()
		{
			return IsEmpty ? "[]" : "[" + m_Start + ", " + m_End + "]";
		}

		private readonly T m_Start;
		private readonly T m_End;
		private readonly bool m_NotEmpty;
	}
}
