using System.Drawing;
using System.Drawing.Drawing2D;

namespace WELTETIX.Misc.Drawing
{
	public static class GraphicsHelper
	{
		public static GraphicsPath GetRoundedRectanglePath(Rectangle rect, int radius)
		{
			return GetRoundedRectanglePath(rect.X, rect.Y, rect.Width, rect.Height, new CornerRadius(radius));
		}

		public static GraphicsPath GetRoundedRectanglePath(float x, float y, float width, float height, int radius)
		{
			return GetRoundedRectanglePath(x, y, width, height, new CornerRadius(radius));
		}

		/// <summary>
		/// The outline of the rectangle with each corner rounded by its radius; a radius of 0 or
		/// less gives a square corner.
		/// </summary>
		public static GraphicsPath GetRoundedRectanglePath(float x, float y, float width, float height, CornerRadius radius)
		{
			GraphicsPath path = new GraphicsPath();
			float r = x + width, b = y + height;
			Corner(path, x, y, radius.TopLeft, 180);
			Corner(path, r, y, radius.TopRight, 270);
			Corner(path, r, b, radius.BottomRight, 0);
			Corner(path, x, b, radius.BottomLeft, 90);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Adds the corner at (cx, cy) whose arc starts at startAngle (180 top left, then clockwise).
		/// </summary>
		private static void Corner(GraphicsPath path, float cx, float cy, int radius, float startAngle)
		{
			if (radius <= 0)
			{
				path.AddLine(cx, cy, cx, cy);
				return;
			}
			float d = 2 * radius;
			float ax = startAngle == 180 || startAngle == 90 ? cx : cx - d;
			float ay = startAngle == 180 || startAngle == 270 ? cy : cy - d;
			path.AddArc(ax, ay, d, d, startAngle, 90);
		}
	}
}
