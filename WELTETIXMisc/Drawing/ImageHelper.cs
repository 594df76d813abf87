using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace WELTETIX.Misc.Drawing
{
	public static class ImageHelper
	{
		/// <summary>
		/// Draws the whole image stretched to rect without the half-transparent edges GDI+ gives a
		/// stretched image (its edge pixels are mirrored instead of blended with nothing).
		/// </summary>
		public static void PragmaticStretch(Graphics g, Image image, Rectangle rect)
		{
			using (ImageAttributes attributes = new ImageAttributes())
				PragmaticStretch(g, image, rect, GraphicsUnit.Pixel, attributes);
		}

		public static void PragmaticStretch(Graphics g, Image image, Rectangle rect, GraphicsUnit unit, ImageAttributes attributes)
		{
			attributes.SetWrapMode(WrapMode.TileFlipXY);
			g.DrawImage(image, rect, 0, 0, image.Width, image.Height, unit, attributes);
		}

		/// <summary>
		/// A new image, pixel by pixel a * (1 - factor) + b * factor, in a's size. With one of the
		/// images missing, a copy of the other.
		/// </summary>
		public static Image AlphaBlend(Image a, Image b, double factor)
		{
			if (a == null || b == null)
				return a != null ? new Bitmap(a) : b != null ? new Bitmap(b) : null;
			Bitmap result = new Bitmap(a);
			using (Bitmap other = new Bitmap(b, a.Size))
			{
				for (int y = 0; y < result.Height; y++)
					for (int x = 0; x < result.Width; x++)
					{
						Color p = result.GetPixel(x, y), q = other.GetPixel(x, y);
						result.SetPixel(x, y, Color.FromArgb(Mix(p.A, q.A, factor), Mix(p.R, q.R, factor), Mix(p.G, q.G, factor), Mix(p.B, q.B, factor)));
					}
			}
			return result;
		}

		private static int Mix(int p, int q, double factor)
		{
			return (int)(p * (1 - factor) + q * factor + 0.5);
		}
	}
}
