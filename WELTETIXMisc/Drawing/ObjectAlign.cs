using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.Misc.Drawing
{
	/// <summary>
	/// Places sizes inside rectangles by a ContentAlignment or StringFormat.
	/// </summary>
	public static class ObjectAlign
	{
		private const ContentAlignment Left = ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft;
		private const ContentAlignment Right = ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight;
		private const ContentAlignment Top = ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight;
		private const ContentAlignment Bottom = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight;

		public static bool IsLeft(ContentAlignment a) { return (a & Left) != 0; }
		public static bool IsRight(ContentAlignment a) { return (a & Right) != 0; }
		public static bool IsTop(ContentAlignment a) { return (a & Top) != 0; }
		public static bool IsBottom(ContentAlignment a) { return (a & Bottom) != 0; }

		public static bool IsLeft(StringFormat f) { return f.Alignment == StringAlignment.Near; }
		public static bool IsRight(StringFormat f) { return f.Alignment == StringAlignment.Far; }
		public static bool IsTop(StringFormat f) { return f.LineAlignment == StringAlignment.Near; }
		public static bool IsBottom(StringFormat f) { return f.LineAlignment == StringAlignment.Far; }

		/// <summary>
		/// Where an object of the given size goes inside rect.
		/// </summary>
		public static Point Align(ContentAlignment align, Size size, Rectangle rect)
		{
			int x = IsLeft(align) ? rect.Left : IsRight(align) ? rect.Right - size.Width : rect.Left + (rect.Width - size.Width) / 2;
			int y = IsTop(align) ? rect.Top : IsBottom(align) ? rect.Bottom - size.Height : rect.Top + (rect.Height - size.Height) / 2;
			return new Point(x, y);
		}

		public static Rectangle AlignRect(ContentAlignment align, Size size, Rectangle rect)
		{
			return new Rectangle(Align(align, size, rect), size);
		}

		public static ContentAlignment StringFormatToContentAlignment(StringFormat f)
		{
			return AlignConverter.GetContentAlignment(f.Alignment, f.LineAlignment);
		}

		public static void ContentAlignmentToStringFormat(ContentAlignment align, StringFormat f)
		{
			f.Alignment = AlignConverter.GetHorizontalStringAlignment(align);
			f.LineAlignment = AlignConverter.GetVerticalStringAlignment(align);
		}

		public static HorizontalAlignment ConvertAlign(ContentAlignment align)
		{
			return IsLeft(align) ? HorizontalAlignment.Left : IsRight(align) ? HorizontalAlignment.Right : HorizontalAlignment.Center;
		}

		/// <summary>
		/// size scaled to the largest size with its aspect ratio that fits into bounds.
		/// </summary>
		public static Size FillWithRatio(Size size, Size bounds)
		{
			if (size.Width <= 0 || size.Height <= 0)
				return Size.Empty;
			double scale = Math.Min((double)bounds.Width / size.Width, (double)bounds.Height / size.Height);
			return new Size((int)(size.Width * scale), (int)(size.Height * scale));
		}

		/// <summary>
		/// size scaled as by FillWithRatio and centred in bounds.
		/// </summary>
		public static Rectangle FillWithRatio(Size size, Rectangle bounds)
		{
			return AlignRect(ContentAlignment.MiddleCenter, FillWithRatio(size, bounds.Size), bounds);
		}

		/// <summary>
		/// The location that moves rect inside the working area of the screen it is on.
		/// </summary>
		public static Point MoveToScreenBounds(Rectangle rect)
		{
			return DrawingHelper.MoveInto(rect, Screen.GetWorkingArea(rect)).Location;
		}
	}
}
