using System;
using System.Drawing;
using System.Drawing.Printing;

namespace WELTETIX.Misc.Drawing
{
	public static class DrawingHelper
	{
		public static Rectangle Deflate(Rectangle rect, Margins m)
		{
			return Deflate(rect, m.Left, m.Top, m.Right, m.Bottom);
		}

		public static Rectangle Deflate(Rectangle rect, int left, int top, int right, int bottom)
		{
			return Rectangle.FromLTRB(rect.Left + left, rect.Top + top, rect.Right - right, rect.Bottom - bottom);
		}

		public static Rectangle Inflate(Rectangle rect, int n)
		{
			return Rectangle.Inflate(rect, n, n);
		}

		/// <summary>
		/// As Rectangle.Inflate: width grows by 2 * x, height by 2 * y.
		/// </summary>
		public static Size Inflate(Size size, int x, int y)
		{
			return new Size(size.Width + 2 * x, size.Height + 2 * y);
		}

		public static Size Inflate(Size size, Margins m)
		{
			return new Size(size.Width + m.Left + m.Right, size.Height + m.Top + m.Bottom);
		}

		public static bool IsEmpty(Margins m)
		{
			return m == null || m.Left == 0 && m.Top == 0 && m.Right == 0 && m.Bottom == 0;
		}

		/// <summary>
		/// rect moved (not resized) so that it lies inside bounds as far as it can; a rect larger
		/// than bounds keeps its top left corner inside.
		/// </summary>
		public static Rectangle MoveInto(Rectangle rect, Rectangle bounds)
		{
			int x = Math.Max(bounds.Left, Math.Min(rect.Left, bounds.Right - rect.Width));
			int y = Math.Max(bounds.Top, Math.Min(rect.Top, bounds.Bottom - rect.Height));
			return new Rectangle(x, y, rect.Width, rect.Height);
		}

		/// <summary>
		/// The bounds of rect turned by angle degrees about its centre. The flag is set by no
		/// caller and has no effect.
		/// </summary>
		public static Rectangle OuterRect(Rectangle rect, float angle, bool reserved)
		{
			double a = angle * Math.PI / 180;
			double cos = Math.Abs(Math.Cos(a)), sin = Math.Abs(Math.Sin(a));
			double w = rect.Width * cos + rect.Height * sin;
			double h = rect.Width * sin + rect.Height * cos;
			double cx = rect.Left + rect.Width / 2.0, cy = rect.Top + rect.Height / 2.0;
			return Rectangle.FromLTRB((int)Math.Floor(cx - w / 2), (int)Math.Floor(cy - h / 2), (int)Math.Ceiling(cx + w / 2), (int)Math.Ceiling(cy + h / 2));
		}
	}
}
