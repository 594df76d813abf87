/*
 * Draws a two-tone bevelled frame. The frame is painted once into a small bitmap, which is handed
 * to the base ImageRenderer as a composite image with margins, and only the band outside those
 * margins is painted. Changing any colour or the border size marks the bitmap dirty, and the next
 * Draw rebuilds it before painting.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public class BorderRenderer : ImageRenderer
	{
		Size m_Size = new Size(4, 4);
		Color m_TopLeftOuterColor = Color.FromKnownColor(KnownColor.ControlLight);
		Color m_TopLeftInnerColor = Color.FromKnownColor(KnownColor.ControlLightLight);
		Color m_BottomRightOuterColor = Color.FromKnownColor(KnownColor.ControlDarkDark);
		Color m_BottomRightInnerColor = Color.FromKnownColor(KnownColor.ControlDark);
		bool m_bDirty = true;

		public BorderRenderer()
		{
			// Building the bitmap here means Image and Margins are already set before the first
			// Draw.
			UpdateStyle();
		}

		#region

		public Color TopLeftOuterColor
		{
			get { return m_TopLeftOuterColor; }
			set { m_TopLeftOuterColor = value; m_bDirty = true;}
		}

		public Color TopLeftInnerColor
		{
			get { return m_TopLeftInnerColor; }
			set { m_TopLeftInnerColor = value; m_bDirty = true;}
		}

		public Color BottomRightOuterColor
		{
			get { return m_BottomRightOuterColor; }
			set { m_BottomRightOuterColor = value; m_bDirty = true;}
		}

		public Color BottomRightInnerColor
		{
			get { return m_BottomRightInnerColor; }
			set { m_BottomRightInnerColor = value; m_bDirty = true;}
		}

		public Size BorderSize
		{
			get { return m_Size; }
			set { m_Size = value; m_bDirty = true;}
		}

		#endregion

		public override void Draw(PaintEventArgs e, Rectangle rcDest, 
			ControlState state, double opacity)
		{
			if (m_bDirty)
			{
				UpdateStyle();
			}
			
			Region oldClip = e.Graphics.Clip;
			// Excluding the rectangle deflated by Margins limits the base draw to the border band,
			// and the saved clip is put back afterwards.
			e.Graphics.SetClip(DrawingHelper.Deflate(rcDest, Margins), CombineMode.Exclude);
			base.Draw(e, rcDest, state, opacity);
			e.Graphics.Clip = oldClip;
			oldClip.Dispose();
		}

		private void UpdateStyle()
		{
			int nx = m_Size.Width;
			int ny = m_Size.Height;

			Style = AreaRendererStyle.CompositeImage;

			// For a 4x4 size this gives a 9x9 bitmap with 4-pixel margins. The outer light fill
			// covers pixels 0-7, the inner light lines run along row 1 and column 1 up to 5, the
			// inner dark lines sit at row and column 7, and the outer dark lines at row and column
			// 8.
			Image = new Bitmap(2*nx + 1, 2*ny + 1);
			Margins = new Margins(nx, nx, ny, ny);

			Graphics g = Graphics.FromImage(Image);

			Brush brushOuter = new SolidBrush(m_TopLeftOuterColor);
			g.FillRectangle(brushOuter, 0, 0, 2*nx, 2*ny);

			Pen penLeftInner = new Pen(m_TopLeftInnerColor, 1);
			g.DrawLine(penLeftInner, 1, 1, 2*nx - 3, 1);
			g.DrawLine(penLeftInner, 1, 1, 1, 2*ny - 3);

			Pen penRightInner = new Pen(m_BottomRightInnerColor, 1);
			g.DrawLine(penRightInner, 1, 2*ny - 1, 2*nx - 1, 2*ny - 1);
			g.DrawLine(penRightInner, 2*nx - 1, 1, 2*nx - 1, 2*ny - 1);
		
			Pen penRightOuter = new Pen(m_BottomRightOuterColor, 1);
			g.DrawLine(penRightOuter, 0, 2*ny, 2*nx, 2*ny);
			g.DrawLine(penRightOuter, 2*nx, 0, 2*nx, 2*ny);

			m_bDirty = false;
		}
	}
}
