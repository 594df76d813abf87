/*
 * An immutable value holding four corner radii, listed clockwise from the top left. Equality
 * compares all four fields, Equals accepts only boxed CornerRadius values, and the hash puts each
 * radius at a different byte position.
 */
namespace WELTETIX.Misc.Drawing
{
	/// <summary>
	/// The radius of each corner of a rounded rectangle.
	/// </summary>
	public struct CornerRadius
	{
		/// <summary>
		/// Example: new CornerRadius(4) sets all four corners to 4, so IsUniformRadius is true.
		/// </summary>
		public CornerRadius(int radius)
			: this(radius, radius, radius, radius)
		{
		}

		public CornerRadius(int topLeft, int topRight, int bottomRight, int bottomLeft)
		{
			m_TopLeft = topLeft;
			m_TopRight = topRight;
			m_BottomRight = bottomRight;
			m_BottomLeft = bottomLeft;
		}

		public int TopLeft { get { return m_TopLeft; } }
		public int TopRight { get { return m_TopRight; } }
		public int BottomRight { get { return m_BottomRight; } }
		public int BottomLeft { get { return m_BottomLeft; } }

		public bool IsUniformRadius
		{
			get { return m_TopLeft == m_TopRight && m_TopLeft == m_BottomRight && m_TopLeft == m_BottomLeft; }
		}

		public static bool operator ==(CornerRadius a, CornerRadius b)
		{
			return a.m_TopLeft == b.m_TopLeft && a.m_TopRight == b.m_TopRight
				&& a.m_BottomRight == b.m_BottomRight && a.m_BottomLeft == b.m_BottomLeft;
		}

		public static bool operator !=(CornerRadius a, CornerRadius b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is CornerRadius && this == (CornerRadius)obj;
		}

		public override int GetHashCode()
		{
			// Example: all radii 1 give 1 ^ 256 ^ 65536 ^ 16777216 = 16843009.
			return m_TopLeft ^ (m_TopRight << 8) ^ (m_BottomRight << 16) ^ (m_BottomLeft << 24);
		}

		private readonly int m_TopLeft;
		private readonly int m_TopRight;
		private readonly int m_BottomRight;
		private readonly int m_BottomLeft;
	}
}
