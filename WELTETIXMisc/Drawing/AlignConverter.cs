using System.Drawing;

namespace WELTETIX.Misc.Drawing
{
	/// <summary>
	/// Converts between ContentAlignment and the StringFormat pair Alignment/LineAlignment.
	/// </summary>
	public static class AlignConverter
	{
		public static ContentAlignment GetContentAlignment(StringAlignment horizontal, StringAlignment vertical)
		{
			// ContentAlignment is 1, 2, 4 for the top row, shifted by 4 bits per row.
			return (ContentAlignment)((1 << (int)horizontal) << (4 * (int)vertical));
		}

		public static StringAlignment GetHorizontalStringAlignment(ContentAlignment align)
		{
			if (ObjectAlign.IsLeft(align))
				return StringAlignment.Near;
			return ObjectAlign.IsRight(align) ? StringAlignment.Far : StringAlignment.Center;
		}

		public static StringAlignment GetVerticalStringAlignment(ContentAlignment align)
		{
			if (ObjectAlign.IsTop(align))
				return StringAlignment.Near;
			return ObjectAlign.IsBottom(align) ? StringAlignment.Far : StringAlignment.Center;
		}
	}
}
