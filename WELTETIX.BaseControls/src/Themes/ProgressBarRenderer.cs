/*
 * Draws a progress bar as a background image, a foreground filled in proportion to the value, and
 * optional centred text. The filled rectangle is the background rectangle inset by BarMargins,
 * with its width scaled to the value, and DrawingMode chooses how the foreground image fills it.
 * Two modes draw from a cached bitmap of the foreground rendered at the bar's height.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(IGalrozaProgressBarRenderer))]
	public class ProgressBarRenderer : RendererBase, IGalrozaProgressBarRenderer
	{
		private Image m_imgFgdAdjusted;
		private ImageRenderer m_irTile = new ImageRenderer();
		private ImageRenderer m_irBgd = new ImageRenderer();
		private ImageRenderer m_irFgd = new ImageRenderer();
		private TextRenderer m_TextRenderer = new TextRenderer();
		private Margins m_BarMargins = new Margins(0, 0, 0, 0);
		private ModeType m_DrawingMode = ModeType.Tile;

		public ProgressBarRenderer()
		{
			m_TextRenderer.Align = ContentAlignment.MiddleCenter;
		}

		public void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state,
			double opacity, int min, int max, int val, string text)
		{
			m_irBgd.Draw(e, rcDest, state, opacity);

			Rectangle rcFgd = DrawingHelper.Deflate(rcDest, m_BarMargins);

			int cMax = max - min;
			// The product is taken in long so that large widths times values cannot overflow int.
			// Width 200, min 0, max 50 and val 20 give 80, and an empty or inverted range gives 0.
			int width = cMax > 0 ? (int)((long)rcFgd.Width * (val - min) / cMax) : 0;
			rcFgd.Width = width;

			switch (DrawingMode)
			{
				case ModeType.StretchToValue:
					m_irFgd.Draw(e, rcFgd, state, opacity);
					break;

				case ModeType.StretchToControl:
					e.Graphics.SetClip(rcFgd);
					m_irFgd.Draw(e, rcDest, state, opacity);
					e.Graphics.ResetClip();
					break;

				case ModeType.TileToRange:
					DrawStretchedToControl(e, rcFgd, state, opacity, val - min, cMax);
					break;

				case ModeType.Tile:
					DrawTiledBar(e, rcFgd, state, opacity);
					break;
			}

			if (text != null && text != string.Empty)
			{
				// The font size in points is half the control height, so 20 pixels gives 10, and
				// the font is only recreated when that size changes.
				float size = (float)rcDest.Height * 0.5f;
				if (m_TextRenderer.Font == null || m_TextRenderer.Font.Size != size)
				{
					m_TextRenderer.Font = new Font("Arial", size, FontStyle.Bold);
				}
				m_TextRenderer.Draw(e, rcDest, state, opacity, text);
			}
		}

		public override Size OriginalSize
		{
			get
			{
				Image image = (m_irBgd != null) ? m_irBgd.Image : null;
				if (image == null)
				{
					return base.OriginalSize;
				}
				return image.Size;
			}
		}

		#region Properties

		public TextRenderer Text
		{
			get { return m_TextRenderer; }
		}

		public ImageRenderer Background
		{
			get { return m_irBgd; }
		}

		public ImageRenderer Foreground
		{
			get { return m_irFgd; }
		}

		public Margins BarMargins
		{
			get { return m_BarMargins; }
			set { m_BarMargins = value; }
		}

		public ModeType DrawingMode
		{
			get { return m_DrawingMode; }
			// Clearing the cached bitmap makes the next draw rebuild it.
			set { m_DrawingMode = value; m_imgFgdAdjusted = null; }
		}

		#endregion

		#region Implementation

		private Image GetAdjustedFgdImage(ControlState state, int nHeight)
		{
			Image imgFgd = m_irFgd.GetImage(state);
			if (imgFgd == null)
			{
				return null;
			}
			// The cache is not keyed by state, so it is rebuilt only when it is missing or when a
			// positive height differs. Building it also leaves the foreground renderer set to
			// CompositeImage.
			if (m_imgFgdAdjusted == null ||
				(m_imgFgdAdjusted.Height != nHeight && nHeight > 0))
			{
				m_imgFgdAdjusted = new Bitmap(imgFgd.Width, nHeight);
				Graphics g = Graphics.FromImage(m_imgFgdAdjusted);
				PaintEventArgs e = new PaintEventArgs(g,
					new Rectangle(0, 0, imgFgd.Width, nHeight));
				m_irFgd.Style = AreaRendererStyle.CompositeImage;
				m_irFgd.Draw(e, e.ClipRectangle, state, 1);
			}
			return m_imgFgdAdjusted;
		}

		private void DrawTiledBar(PaintEventArgs e, Rectangle rc, ControlState state, double opacity)
		{
			Image image = GetAdjustedFgdImage(state, rc.Height);
			if (image == null)
			{
				return;
			}
			int width = image.Width;
			// The width is rounded up to whole tiles: 30 pixels with an 8-pixel image gives 4
			// tiles, 32 pixels wide.
			int n = (width > 0) ? (rc.Width + width - 1) / width : 0;
			rc.Width = image.Width * n;

			m_irTile.SetImage(state, image);
			m_irTile.Style = AreaRendererStyle.TiledImage;
			m_irTile.Draw(e, rc, state, opacity);
		}

		private void DrawStretchedToControl(PaintEventArgs e, Rectangle rc, ControlState state, double opacity, int val, int range)
		{
			if (val <= 0)
			{
				return;
			}

			Image imgSource = GetAdjustedFgdImage(state, rc.Height);
			if (imgSource == null)
			{
				return;
			}

			// The bitmap holds val copies of the source side by side, for example 20 copies of a
			// 6-pixel image in 120 pixels, and is then stretched into the filled width.
			Brush hatch = new TextureBrush(imgSource);
			Image image = new Bitmap(imgSource.Width * val, imgSource.Height);
			Graphics g = Graphics.FromImage(image);
			g.FillRectangle(hatch, 0, 0, image.Width, image.Height);
			g.Dispose();
			hatch.Dispose();

			m_irTile.SetImage(state, image);
			m_irTile.Style = AreaRendererStyle.StretchedImage;
			m_irTile.Draw(e, rc, state, opacity);
			image.Dispose();
		}

		#endregion

		public enum ModeType
		{
			StretchToControl,
			StretchToValue,
			Tile,
			TileToRange
		}
	}
}
