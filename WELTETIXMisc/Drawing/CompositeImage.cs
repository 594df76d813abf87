using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace WELTETIX.Misc.Drawing
{
	/// <summary>
	/// An image cut into nine parts by the border widths: the corners are drawn at their size, the
	/// edges and the centre stretched or tiled to fill the destination. With no image nothing is
	/// drawn.
	/// </summary>
	public class CompositeImage : IDisposable
	{
		public enum Modes
		{
			Stretch,
			Tiled
		}

		public CompositeImage()
		{
		}

		/// <summary>
		/// The image becomes owned by this object and is disposed with it.
		/// </summary>
		public CompositeImage(Bitmap image, int left, int top, int right, int bottom)
		{
			m_Image = image;
			m_Left = left;
			m_Top = top;
			m_Right = right;
			m_Bottom = bottom;
		}

		public Modes BorderResizeMode
		{
			get { return m_BorderResizeMode; }
			set { m_BorderResizeMode = value; }
		}

		public Modes CenterResizeMode
		{
			get { return m_CenterResizeMode; }
			set { m_CenterResizeMode = value; }
		}

		public void DrawImage(Graphics g, Rectangle dest, double opacity)
		{
			if (m_Image == null || dest.Width <= 0 || dest.Height <= 0)
				return;
			int[] sx = Cuts(0, m_Image.Width, m_Left, m_Right);
			int[] sy = Cuts(0, m_Image.Height, m_Top, m_Bottom);
			int[] dx = Cuts(dest.Left, dest.Width, m_Left, m_Right);
			int[] dy = Cuts(dest.Top, dest.Height, m_Top, m_Bottom);
			using (ImageAttributes attributes = new ImageAttributes())
			{
				if (opacity < 1)
				{
					ColorMatrix matrix = new ColorMatrix();
					matrix.Matrix33 = (float)opacity;
					attributes.SetColorMatrix(matrix);
				}
				attributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
				for (int row = 0; row < 3; row++)
					for (int col = 0; col < 3; col++)
					{
						Rectangle s = Rectangle.FromLTRB(sx[col], sy[row], sx[col + 1], sy[row + 1]);
						Rectangle d = Rectangle.FromLTRB(dx[col], dy[row], dx[col + 1], dy[row + 1]);
						Modes mode = row == 1 && col == 1 ? m_CenterResizeMode : m_BorderResizeMode;
						DrawPart(g, s, d, mode == Modes.Tiled && (row == 1 || col == 1), attributes);
					}
			}
		}

		public void Dispose()
		{
			if (m_Image != null)
			{
				m_Image.Dispose();
				m_Image = null;
			}
		}

		/// <summary>
		/// The four x (or y) positions that cut a span into its near border, middle and far border;
		/// borders wider than the span share it by their proportion.
		/// </summary>
		private static int[] Cuts(int start, int length, int near, int far)
		{
			if (near + far > length)
			{
				near = near + far == 0 ? 0 : length * near / (near + far);
				far = length - near;
			}
			return new int[] { start, start + near, start + length - far, start + length };
		}

		private void DrawPart(Graphics g, Rectangle s, Rectangle d, bool tiled, ImageAttributes attributes)
		{
			if (s.Width <= 0 || s.Height <= 0 || d.Width <= 0 || d.Height <= 0)
				return;
			if (!tiled)
			{
				g.DrawImage(m_Image, d, s.X, s.Y, s.Width, s.Height, GraphicsUnit.Pixel, attributes);
				return;
			}
			for (int y = d.Top; y < d.Bottom; y += s.Height)
				for (int x = d.Left; x < d.Right; x += s.Width)
				{
					// The last tile in a row or column is cut to what is left.
					int w = Math.Min(s.Width, d.Right - x), h = Math.Min(s.Height, d.Bottom - y);
					g.DrawImage(m_Image, new Rectangle(x, y, w, h), s.X, s.Y, w, h, GraphicsUnit.Pixel, attributes);
				}
		}

		private Bitmap m_Image;
		private int m_Left, m_Top, m_Right, m_Bottom;
		private Modes m_BorderResizeMode = Modes.Stretch;
		private Modes m_CenterResizeMode = Modes.Stretch;
	}
}
