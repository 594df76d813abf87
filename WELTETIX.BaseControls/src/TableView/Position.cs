using System;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// A cell address: Row -1 is the header row; Int32.MinValue in Row or Column addresses no
	/// row or column (the fill cells). Empty has both at Int32.MinValue.
	/// </summary>
	[Serializable]
	public struct Position
	{
		private int m_Row;
		private int m_Column;

		public static readonly Position Empty = new Position(Int32.MinValue, Int32.MinValue);

		public Position(int Row, int Column)
		{
			m_Row = Row;
			m_Column = Column;
		}

		public int Row
		{
			get { return m_Row; }
		}

		public int Column
		{
			get { return m_Column; }
		}

		public bool IsEmpty
		{
			get { return this == Empty; }
		}

		public static bool operator ==(Position A, Position B)
		{
			return (A.m_Row == B.m_Row) && (A.m_Column == B.m_Column);
		}

		public static bool operator !=(Position A, Position B)
		{
			return !(A == B);
		}

		public override bool Equals(object obj)
		{
			return (obj is Position) && ((Position)obj == this);
		}

		public override int GetHashCode()
		{
			return m_Row ^ (m_Column << 16);
		}

		public override string ToString()
		{
			return "(" + m_Row + ", " + m_Column + ")";
		}
	}
}
