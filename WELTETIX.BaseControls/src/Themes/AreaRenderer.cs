/*
 * Fills a destination rectangle for a themed control in one of several ways, all scaled by an
 * opacity factor: an image drawn at native size, tiled, stretched or sliced into a composite
 * image, a solid colour, a rotated linear, reflected or multi-colour gradient, a frame, or a
 * filled and outlined rectangle, ellipse or rounded rectangle. Draw picks the helper from the
 * style; when the RoundedCorners flag is set, it first clips to a rounded path and then re-enters
 * itself with the flag cleared. A texture brush and a composite image are cached on first use and
 * discarded when the image changes. One static colour matrix and attribute pair is shared by every
 * instance to apply image opacity.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.Serialization;

using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.Util;
using WELTETIX.Misc.Windows.Forms;

namespace WELTETIX.BaseControls.Themes {
	[ThemeType(typeof(IAreaRenderer))]
	public class AreaRenderer : RendererBase, IAreaRenderer {
		#region Static members
		/// <summary>
		/// Starts as the identity matrix; GetAlphaAttributes changes only its alpha scale element,
		/// and every instance shares it.
		/// </summary>
		static ColorMatrix m_ColorMatrix = new ColorMatrix();
		static ImageAttributes m_AlphaAttributes = new ImageAttributes();
		#endregion
		#region Private members
		/// <summary>
		/// A new renderer draws a composite image until another style is chosen.
		/// </summary>
		private AreaRendererStyle m_Style	= AreaRendererStyle.CompositeImage;
		private Color m_Color				= SystemColors.Window;
		private Color m_AlternateColor		= SystemColors.Window;
		private Image m_Image				= null;
		private CompositeImage.Modes m_BorderResizeMode = CompositeImage.Modes.Tiled;
		private CompositeImage.Modes m_CenterResizeMode	= CompositeImage.Modes.Tiled;
		private CompositeImage m_CompositeImage			= null;
		private float m_Angle				= 0;
		private int m_nRadius				= 0;
		private TextureBrush m_TextureBrush	= null;
		/// <summary>
		/// Returned by ShapeBorder, so callers set its width and colour on this pen directly.
		/// </summary>
		private Pen m_ShapeBorder			= new Pen(SystemColors.Window);
		private System.Drawing.Size m_ShapeSize	= Size.Empty;
		private ColorBlend m_ColorBlend		= null;
		#endregion
		#region Constructors & Destructors
		public AreaRenderer() {
			// Inset alignment keeps the pen's stroke inside the shape's bounds rather than centred
			// on its edge.
			m_ShapeBorder.Alignment = PenAlignment.Inset;
		}

		/// <summary>
		/// The fields this overload does not set keep their initialiser defaults, such as a zero
		/// radius and no image.
		/// </summary>
		public AreaRenderer(AreaRendererStyle style, Color color, Color altColor, float angle) {
			m_Style				= style;
			m_Color				= color;
			m_AlternateColor	= altColor;
			m_Angle				= angle;
			m_ShapeBorder.Alignment = PenAlignment.Inset;
		}

		public AreaRenderer(AreaRenderer other)
			: base(other) {
			m_Style					= other.m_Style;
			m_Color					= other.m_Color;
			m_AlternateColor		= other.m_AlternateColor;
			m_Image					= other.m_Image;
			m_CompositeImage		= null;
			m_BorderResizeMode		= other.m_BorderResizeMode;
			m_CenterResizeMode		= other.m_CenterResizeMode;
			m_Angle					= other.m_Angle;
			m_nRadius				= other.m_nRadius;
			m_ShapeSize				= other.m_ShapeSize;
			// The texture brush is cloned because each instance disposes its own. The composite
			// image is rebuilt lazily per instance, and the colour blend is shared by reference.
			m_TextureBrush			= other.m_TextureBrush != null ? (TextureBrush)other.m_TextureBrush.Clone() : null;
			m_ColorBlend			= other.m_ColorBlend;
			// Cloned so that changing one renderer's border pen leaves the source renderer's pen
			// untouched.
			m_ShapeBorder			= (Pen)other.m_ShapeBorder.Clone();
		}
		#endregion
		#region IDisposable Members
		/// <summary>
		/// The finalizer passes false, so it only marks the object disposed and does not touch
		/// managed objects such as the texture brush.
		/// </summary>
		~AreaRenderer() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		bool m_bDisposed = false;
		/// <summary>
		/// The flag makes repeated Dispose calls harmless; only the cached texture brush is
		/// released here.
		/// </summary>
		void Dispose(bool bDisposing) {
			if (!m_bDisposed) {
				if (bDisposing) {
					if (m_TextureBrush != null) {
						m_TextureBrush.Dispose();
					}
				}
				m_bDisposed = true;
			}
		}
		#endregion
		#region Draw methods
		/// <summary>
		/// The RoundedCorners flag is tested before the switch because the switch matches exact
		/// style values; a value such as RoundedCorners combined with SolidColor is routed through
		/// DrawRoundedCorners, which strips the flag and calls back here.
		/// </summary>
		public void Draw(PaintEventArgs e, Rectangle rcDest, double opacity) {
			if ((m_Style & AreaRendererStyle.RoundedCorners) != 0) {
				DrawRoundedCorners(e, rcDest, opacity);
				return;
			}
			// A style value with no case here draws nothing.
			switch (m_Style) {
				case AreaRendererStyle.None:
					break;
				case AreaRendererStyle.NormalImage:
					DrawNormalImage(e, rcDest, opacity);
					break;
				case AreaRendererStyle.TiledImage:
					DrawTiledImage(e, rcDest, opacity);
					break;
				case AreaRendererStyle.StretchedImage:
					DrawStretchedImage(e, rcDest, opacity);
					break;
				case AreaRendererStyle.CompositeImage:
					DrawCompositeImage(e, rcDest, opacity);
					break;
				case AreaRendererStyle.SolidColor:
					DrawSolidColor(e, rcDest, opacity);
					break;
				case AreaRendererStyle.LinearGradient:
					DrawLinearGradient(e, rcDest, opacity);
					break;
				case AreaRendererStyle.ColorBlend:
					DrawColorBlend(e, rcDest, opacity);
					break;
				case AreaRendererStyle.Frame:
					DrawFrame(e, rcDest, opacity);
					break;
				case AreaRendererStyle.Rectangle:
					DrawRectangle(e, rcDest, opacity);
					break;
				case AreaRendererStyle.Ellipse:
					DrawEllipse(e, rcDest, opacity);
					break;
				case AreaRendererStyle.Border:
					DrawBorder(e, rcDest, opacity);
					break;
				case AreaRendererStyle.RoundedRectangle:
					DrawRoundedRectangle(e, rcDest, opacity);
					break;
				// These gradient style names all use the same two-colour rotated gradient as
				// LinearGradient.
				case AreaRendererStyle.Gradient:
				case AreaRendererStyle.VerticalGradientTwoColors:
				case AreaRendererStyle.DefinedGradientVertical:
				case AreaRendererStyle.hsv_v:
				case AreaRendererStyle.FourColorShadedGradient:
					DrawLinearGradient(e, rcDest, opacity);
					break;
				case AreaRendererStyle.GradientReflected:
					DrawGradientReflected(e, rcDest, opacity);
					break;
				case AreaRendererStyle.DefinedBitmap:
					DrawStretchedImage(e, rcDest, opacity);
					break;
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// A normal image is drawn at its own size whatever the destination, so it reports that it
		/// cannot resize; every other style fills the destination.
		/// </summary>
		public override ResizeOptions ResizeOptions {
			get {
				if (Style == AreaRendererStyle.NormalImage) {
					return ResizeOptions.None;
				} else {
					return ResizeOptions.Full;
				}
			}
		}

		/// <summary>
		/// Without an image there is no natural size, so the base class decides.
		/// </summary>
		public override Size OriginalSize {
			get {
				if (m_Image != null) {
					return m_Image.Size;
				} else {
					return base.OriginalSize;
				}
			}
		}

		public object Clone() {
			return new AreaRenderer(this);
		}

		/// <summary>
		/// Returns style of renderer.
		/// </summary>
		public AreaRendererStyle Style {
			get { return m_Style; }
			set { m_Style = value; }
		}

		/// <summary>
		/// Returns the main color.
		/// </summary>
		public Color Color {
			get { return m_Color; }
			set { m_Color = value; }
		}

		/// <summary>
		/// Returns the alternate color.
		/// </summary>
		public Color AlternateColor {
			get { return m_AlternateColor; }
			set { m_AlternateColor = value; }
		}

		/// <summary>
		/// Gets/Sets ColorBlend object.
		/// </summary>
		public ColorBlend ColorBlend {
			get { return m_ColorBlend; }
			set { m_ColorBlend = value; }
		}

		/// <summary>
		/// Gets/Sets Image object.
		/// </summary>
		public Image Image {
			get { return m_Image; }
			set {
				// The old cached brush and composite image are disposed first so the next draw
				// rebuilds them from the new image.
				InvalidateCache();
				m_Image = value;
			}
		}

		/// <summary>
		/// Gets/Sets resize mode for borders.
		/// </summary>
		public CompositeImage.Modes BorderResizeMode {
			get { return m_BorderResizeMode; }
			set { m_BorderResizeMode = value; }
		}

		/// <summary>
		/// Gets/Sets resize mode for center.
		/// </summary>
		public CompositeImage.Modes CenterResizeMode {
			get { return m_CenterResizeMode; }
			set { m_CenterResizeMode = value; }
		}

		/// <summary>
		/// Gets/Sets angle for linear gradient.
		/// </summary>
		public float Angle {
			get { return m_Angle; }
			set { m_Angle = value; }
		}

		/// <summary>
		/// Gets/Sets radius for rounded rectangle.
		/// </summary>
		public int Radius {
			get { return m_nRadius; }
			set { m_nRadius = value; }
		}

		/// <summary>
		/// Gets/Sets size of shape.
		/// </summary>
		public System.Drawing.Size ShapeSize {
			get { return m_ShapeSize; }
			set { m_ShapeSize = value; }
		}

		/// <summary>
		/// Gets shape border.
		/// </summary>
		public Pen ShapeBorder {
			get { return m_ShapeBorder; }
		}
		#endregion
		#region Rendering helper Methods
		/// <summary>
		/// The image keeps its native size and starts at the top-left of rcDest; the rest of rcDest
		/// is not used.
		/// </summary>
		void DrawNormalImage(PaintEventArgs e, Rectangle rcDest, double opacity) {
			if (m_Image == null) return;
			Rectangle rcSource = new Rectangle(rcDest.Location, m_Image.Size);
			if (opacity == 1) {
				e.Graphics.DrawImage(m_Image, rcSource);
			} else {
				// This overload reads the whole image as the pixel source rectangle so the alpha
				// attributes can be applied.
				e.Graphics.DrawImage(m_Image, rcSource, 0, 0, rcSource.Width, rcSource.Height, GraphicsUnit.Pixel, GetAlphaAttributes(opacity));
			}
		}

		void DrawStretchedImage(PaintEventArgs e, Rectangle rcDest, double opacity) {
			if (m_Image == null) return;
			if (opacity != 1) {
				DrawAlpha(e.Graphics, m_Image, rcDest, opacity);
			} else {
				ImageHelper.PragmaticStretch(e.Graphics, m_Image, rcDest);
			}
		}

		void DrawTiledImage(PaintEventArgs e, Rectangle rcDest, double opacity) {
			if (m_Image == null) return;
			// The brush is built on the first tiled draw and reused by later ones until
			// InvalidateCache clears it.
			if (m_TextureBrush == null) {
				if (opacity != 1) {
					m_TextureBrush = new TextureBrush(m_Image, new Rectangle(Point.Empty, m_Image.Size), GetAlphaAttributes(opacity));
				} else {
					m_TextureBrush = new TextureBrush(m_Image);
				}
			}
			// Resetting first stops translations from piling up across calls; the translation then
			// anchors the first tile at rcDest's top-left instead of at the graphics origin.
			m_TextureBrush.ResetTransform();
			m_TextureBrush.TranslateTransform(rcDest.X, rcDest.Y);
			e.Graphics.FillRectangle(m_TextureBrush, rcDest);
		}

		void DrawCompositeImage(PaintEventArgs e, Rectangle rcDest, double opacity) {
			// The composite is built from a bitmap copy of the image cut by the current margins,
			// or left empty when there is no image.
			if (m_CompositeImage == null) {
				if (m_Image != null) {
					m_CompositeImage = new CompositeImage(new System.Drawing.Bitmap(m_Image),
						Margins.Left, Margins.Top, Margins.Right, Margins.Bottom);
				} else {
					m_CompositeImage = new CompositeImage();
				}
			}
			// Resize modes are copied on every draw, so changing them takes effect without
			// rebuilding the composite.
			m_CompositeImage.BorderResizeMode = m_BorderResizeMode;
			m_CompositeImage.CenterResizeMode = m_CenterResizeMode;
			m_CompositeImage.DrawImage(e.Graphics, rcDest, opacity);
		}

		void DrawSolidColor(PaintEventArgs e, Rectangle rcDest, double opacity) {
			// Alpha is scaled as in MultiplyOpacity, e.g. alpha 255 at opacity 0.4 gives 102.
			Brush br = new SolidBrush(Color.FromArgb((int)(opacity * Color.A), Color));
			e.Graphics.FillRectangle(br, rcDest);
			br.Dispose();
		}

		void DrawRectangle(PaintEventArgs e, Rectangle rcDest, double opacity) {
			Graphics gr = e.Graphics;
			System.Drawing.Printing.Margins margins = Margins;
			rcDest = DrawingHelper.Deflate(rcDest, margins);

			// Only a colour equal to Color.Empty skips the fill; a fully transparent colour built
			// with Color.FromArgb is still painted.
			if (m_Color != Color.Empty) {
				// The fill shrinks by the pen width on each side, e.g. a 100 by 50 area with a
				// 2-pixel border is filled as 96 by 46.
				int nInflate = (int)(-m_ShapeBorder.Width);
				Rectangle rcAdd = Rectangle.Inflate(rcDest, nInflate, nInflate);

				Brush br = new SolidBrush(MultiplyOpacity(m_Color, opacity));
				gr.FillRectangle(br, rcAdd);
				br.Dispose();
			}

			// The outline needs both margins and a border colour, since the pen colour defaults to
			// the window colour rather than empty.
			if (margins != null && m_ShapeBorder.Color != Color.Empty) {
				// A clone is changed so the stored pen keeps its full-opacity colour for later
				// draws.
				Pen pn = (Pen)m_ShapeBorder.Clone();
				pn.Color = MultiplyOpacity(pn.Color, opacity);
				// GDI+ strokes a rectangle's right and bottom edges at X+Width and Y+Height, so
				// the outline uses a rectangle deflated once more.
				rcDest = DrawingHelper.Deflate(rcDest, 0, 0, 1, 1);
				gr.DrawRectangle(pn, rcDest);
				pn.Dispose();
			}
		}

		void DrawEllipse(PaintEventArgs e, Rectangle rcDest, double opacity) {
			Graphics gr = e.Graphics;
			System.Drawing.Printing.Margins margins = Margins;
			rcDest = DrawingHelper.Deflate(rcDest, margins);

			// Unlike DrawRectangle, the ellipse fill is not shrunk by the pen width.
			if (m_Color != Color.Empty) {
				Brush br = new SolidBrush(MultiplyOpacity(m_Color, opacity));
				gr.FillEllipse(br, rcDest);
				br.Dispose();
			}

			if (margins != null && m_ShapeBorder.Color != Color.Empty) {
				Pen pn = (Pen)m_ShapeBorder.Clone();
				pn.Color = MultiplyOpacity(pn.Color, opacity);
				rcDest = DrawingHelper.Deflate(rcDest, 0, 0, 1, 1);
				gr.DrawEllipse(pn, rcDest);
				pn.Dispose();
			}
		}

		void DrawRoundedRectangle(PaintEventArgs e, Rectangle rcDest, double opacity) {
			Graphics gr = e.Graphics;
			System.Drawing.Printing.Margins margins = Margins;
			rcDest = DrawingHelper.Deflate(rcDest, margins);
			// The fill path uses the margin-deflated rectangle; the outline path is rebuilt below
			// from a slightly smaller rectangle.
			GraphicsPath path = GraphicsHelper.GetRoundedRectanglePath(rcDest, m_nRadius);

			if (m_Color != Color.Empty) {
				Brush br = new SolidBrush(MultiplyOpacity(m_Color, opacity));
				gr.FillPath(br, path);
				br.Dispose();
			}

			if (margins != null && m_ShapeBorder.Color != Color.Empty) {
				Pen pn = (Pen)m_ShapeBorder.Clone();
				pn.Color = MultiplyOpacity(pn.Color, opacity);
				path = GraphicsHelper.GetRoundedRectanglePath(DrawingHelper.Deflate(rcDest, 0, 0, 1, 1), m_nRadius);
				gr.DrawPath(pn, path);
				pn.Dispose();
			}
		}

		void DrawBorder(PaintEventArgs e, Rectangle rcDest, double opacity) {
		}

		void DrawFrame(PaintEventArgs e, Rectangle rcDest, double opacity) {
			System.Drawing.Printing.Margins margins = Margins;
			Graphics gr = e.Graphics;
			// The alternate colour fills the inner area inside the margins, and the main colour
			// paints the four margin strips around it.
			if (m_AlternateColor != Color.Empty) {
				int nAlpha = (int)(opacity * m_AlternateColor.A);
				Rectangle rcAdd = DrawingHelper.Deflate(rcDest, margins);

				Brush br = new SolidBrush(Color.FromArgb(nAlpha, m_AlternateColor));
				gr.FillRectangle(br, rcAdd);
				br.Dispose();
			}

			// Without margins the strips have no widths, so only the inner fill is drawn.
			if (margins == null || m_Color == Color.Empty) {
				return;
			}

			int nColorAlpha = (int)(opacity * m_Color.A);
			Brush br2 = new SolidBrush(Color.FromArgb(nColorAlpha, m_Color));
			int x1 = rcDest.Left;
			int y1 = rcDest.Top;
			int x2 = rcDest.Right;
			int y2 = rcDest.Bottom;

			// left part
			gr.FillRectangle(br2, x1, y1, margins.Left, y2 - y1);
			// top part
			gr.FillRectangle(br2, x1, y1, x2 - x1, margins.Top);
			// right part
			gr.FillRectangle(br2, x2 - margins.Right, y1, margins.Right, y2 - y1);
			// bottom part
			gr.FillRectangle(br2, x1, y2 - margins.Bottom, x2 - x1, margins.Bottom);
			br2.Dispose();
		}

		System.Drawing.Drawing2D.LinearGradientBrush GetLinearGradientBrush(Rectangle rcDest, double opacity) {
			// The brush rectangle comes from rcDest and the angle through OuterRect and is then
			// grown by one pixel; a linear gradient brush repeats outside its rectangle, so the
			// extra pixel keeps the wrapped opposite colour off the filled edges.
			Rectangle rc = DrawingHelper.OuterRect(rcDest, m_Angle, false);
			rc = DrawingHelper.Inflate(rc, 1);
			// The gradient always runs left to right from Color to AlternateColor, and a non-zero
			// angle then rotates the brush.
			System.Drawing.Drawing2D.LinearGradientBrush br = new LinearGradientBrush(rc, MultiplyOpacity(Color, opacity), MultiplyOpacity(AlternateColor, opacity), LinearGradientMode.Horizontal);
			if (m_Angle != 0) {
				PointF center = new Point(rcDest.Left + rcDest.Width / 2, rcDest.Top + rcDest.Height / 2);
				Matrix matrix = new Matrix();
				// Rotating by the negated angle about rcDest's centre turns positive angles
				// counter-clockwise on screen, because the y axis points down.
				matrix.RotateAt(-m_Angle, center);
				br.Transform = matrix;
			}
			return br;
		}

		void DrawLinearGradient(PaintEventArgs e, Rectangle rcDest, double opacity) {
			System.Drawing.Drawing2D.LinearGradientBrush br = GetLinearGradientBrush(rcDest, opacity);
			e.Graphics.FillRectangle(br, rcDest);
			br.Dispose();
		}

		void DrawGradientReflected(PaintEventArgs e, Rectangle rcDest, double opacity) {
			// The main colour at both ends, the alternate colour in the middle.
			System.Drawing.Drawing2D.LinearGradientBrush br = GetLinearGradientBrush(rcDest, opacity);
			br.SetBlendTriangularShape(0.5f);
			e.Graphics.FillRectangle(br, rcDest);
			br.Dispose();
		}

		void DrawRoundedCorners(PaintEventArgs e, Rectangle rcDest, double opacity) {
			// A zero or negative radius falls back to half the shorter side, e.g. an 80 by 40 area
			// gets a radius of 20, so the short ends become semicircles.
			int nRadius = m_nRadius > 0 ? m_nRadius : Math.Min(rcDest.Width, rcDest.Height) / 2;
			GraphicsPath path = GraphicsHelper.GetRoundedRectanglePath(rcDest, nRadius);
			// The existing clip is saved and restored so the rounded clip does not affect later
			// painting.
			Region oldClip = e.Graphics.Clip;
			e.Graphics.SetClip(path, CombineMode.Intersect);
			AreaRendererStyle style = m_Style;
			// The flag is cleared before calling Draw again, because with it still set Draw would
			// route back here without end; the full style is put back afterwards.
			m_Style = style & ~AreaRendererStyle.RoundedCorners;
			Draw(e, rcDest, opacity);
			m_Style = style;
			e.Graphics.Clip = oldClip;
			path.Dispose();
		}

		void DrawColorBlend(PaintEventArgs e, Rectangle rcDest, double opacity) {
			System.Drawing.Drawing2D.LinearGradientBrush br = GetLinearGradientBrush(rcDest, opacity);
			if (m_ColorBlend != null) {
				// A new blend receives the opacity-scaled colours so the stored blend, which
				// clones share by reference, keeps its original colours.
				ColorBlend blend = new ColorBlend(m_ColorBlend.Colors.Length);
				for (int i = 0; i < m_ColorBlend.Colors.Length; i++) {
					blend.Colors[i] = MultiplyOpacity(m_ColorBlend.Colors[i], opacity);
				}
				// Positions are reused as they are; only colours depend on opacity.
				blend.Positions = m_ColorBlend.Positions;
				br.InterpolationColors = blend;
			}
			// With no stored blend this paints the plain two-colour gradient.
			e.Graphics.FillRectangle(br, rcDest);
			br.Dispose();
		}

		void DrawAlpha(Graphics gr, Image img, Rectangle rc, double opacity) {
			ImageHelper.PragmaticStretch(gr, img, rc, GraphicsUnit.Pixel, GetAlphaAttributes(opacity));
		}

		/// <summary>
		/// Matrix33 scales each pixel's alpha, e.g. opacity 0.5 halves it. The returned object is
		/// the shared static instance, so its setting is replaced by the next call from any
		/// renderer.
		/// </summary>
		ImageAttributes GetAlphaAttributes(double opacity) {
			m_ColorMatrix.Matrix33 = (float)opacity;
			m_AlphaAttributes.SetColorMatrix(m_ColorMatrix);
			return m_AlphaAttributes;
		}

		/// <summary>
		/// Both cached objects are disposed and cleared so the next tiled or composite draw
		/// rebuilds them.
		/// </summary>
		void InvalidateCache() {
			if (m_TextureBrush != null) {
				m_TextureBrush.Dispose();
				m_TextureBrush = null;
			}
			if (m_CompositeImage != null) {
				m_CompositeImage.Dispose();
				m_CompositeImage = null;
			}
		}

		/// <summary>
		/// Multiplies color by opacity.
		/// </summary>
		/// <param name="c">Color.</param>
		/// <param name="opacity">Opacity.</param>
		/// <returns>New color.</returns>
		static Color MultiplyOpacity(Color c, double opacity) {
			// The cast truncates, e.g. alpha 255 at opacity 0.3 gives 76, and opacity 1 keeps the
			// alpha unchanged.
			return Color.FromArgb((int)(opacity * c.A), c);
		}
		#endregion
	}
}
