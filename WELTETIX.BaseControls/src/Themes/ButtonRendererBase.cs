/*
 * Draws a themed button into a rectangle in this order: the background through the inherited
 * ImageRenderer, a dotted focus rectangle when focused, then the text and the foreground image, so
 * later parts paint over earlier ones. Subclasses decide where the background goes through
 * GetBackgroundImageRectangle. ImageAlign and ContentMargins decide how text and image share the
 * content area.
 */
using System;
using System.Drawing;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public abstract class ButtonRendererBase : ImageRenderer, IButtonRenderer
	{
		// -----------------------------------------------------------
		// Constructor
		// -----------------------------------------------------------
		public ButtonRendererBase()
		{
			// Focus is a black dotted outline with a transparent fill, inset by four pixels on
			// each side of the button rectangle.
			m_ForegroundRenderer.Style = AreaRendererStyle.NormalImage;

			m_FocusRenderer.Margins = new System.Drawing.Printing.Margins(4, 4, 4, 4);
			m_FocusRenderer.Style = AreaRendererStyle.Rectangle;
			m_FocusRenderer.ShapeBorder.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			m_FocusRenderer.ShapeBorder.Color = Color.Black;
			m_FocusRenderer.Color = Color.Transparent;
		}

		// ------------------------------------------------------------
		// Methods
		// ------------------------------------------------------------

		public virtual void Draw(System.Windows.Forms.PaintEventArgs e, Rectangle rc, ControlState state, double opacity, string text, IImageRenderer foreground)
		{
			DrawBackground(e, rc, state, opacity);

			// The content area is the button rectangle shrunk by ContentMargins, while the focus
			// outline still uses the full rectangle. Example: rc from 0,0 to 100,30 with margins
			// of 4 gives 4,4 to 96,26.
			Rectangle rcContent = Rectangle.FromLTRB(
				rc.Left + m_ContentMargins.Left,
				rc.Top + m_ContentMargins.Top,
				rc.Right - m_ContentMargins.Right,
				rc.Bottom - m_ContentMargins.Bottom);

			// Focused
			if ((state & ControlState.Focused) != 0)
			{
				m_FocusRenderer.Draw(e, rc, opacity);
			}

			// The foreground image is chosen per control state; with no renderer, no image is
			// drawn and the text takes the whole content area.
			Image imgForeground = foreground != null ? foreground.GetImage(state) : null;

			// Text
			if (text != null && text != String.Empty)
			{
				m_TextRenderer.Draw(e, GetTextRectangle(rcContent, imgForeground), state, opacity, text);
			}

			// Image
			if( imgForeground != null )
			{
				// The image is stored for the current state before drawing, so the renderer draws
				// the image just fetched.
				m_ForegroundRenderer.SetImage(state, imgForeground);
				m_ForegroundRenderer.Draw(e, GetImageRectangle(rcContent, imgForeground), state, opacity);
			}
		}

		public Size GetTextSize(Graphics gr, string text)
		{
			return m_TextRenderer.GetTextSize(gr, text);
		}

		public TextRenderer Text { get { return m_TextRenderer; } }
		public AreaRenderer Focus { get { return m_FocusRenderer; } }
		
		public ContentAlignment ImageAlign
		{
			get { return m_ImageAlign; }
			set { m_ImageAlign = value; }
		}
		
		public System.Drawing.Printing.Margins ContentMargins
		{
			get { return m_ContentMargins; }
			set { m_ContentMargins = value; }
		}

		protected abstract Rectangle GetBackgroundImageRectangle(Rectangle rc);

		/// <summary>
		/// With a centered image or no image, the text gets the whole area and overlaps a centered
		/// image. Otherwise the text area is cut at the image edge facing it; the horizontal and
		/// vertical tests are independent, so an alignment that counts as both left and top moves
		/// both edges. Example: a left-aligned image ending at x=20 leaves text from 20 to
		/// rc.Right.
		/// </summary>
		protected virtual Rectangle GetTextRectangle(Rectangle rc, Image imgForeground)
		{
			if (m_ImageAlign == ContentAlignment.MiddleCenter || imgForeground == null)
			{
				return rc;
			}
			else
			{
				int left = rc.Left;
				int right = rc.Right;
				int top = rc.Top;
				int bottom = rc.Bottom;

				Rectangle rcImage = GetImageRectangle(rc, imgForeground);

				if (ObjectAlign.IsLeft(m_ImageAlign))
					left = rcImage.Right;
				else if (ObjectAlign.IsRight(m_ImageAlign))
					right = rcImage.Left;

				if (ObjectAlign.IsTop(m_ImageAlign))
					top = rcImage.Bottom;
				else if (ObjectAlign.IsBottom(m_ImageAlign))
					bottom = rcImage.Top;

				return Rectangle.FromLTRB(left, top, right, bottom);
			}
		}

		protected virtual void DrawBackground(System.Windows.Forms.PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity)
		{
			base.Draw(e, GetBackgroundImageRectangle(rcDest), state, opacity);
		}

		/// <summary>
		/// The image keeps its own size, and ObjectAlign.Align gives its position inside rc for the
		/// current ImageAlign.
		/// </summary>
		private Rectangle GetImageRectangle(Rectangle rc, Image img)
		{
			if (img == null)
				return rc;
			else
				return new Rectangle(
					ObjectAlign.Align(m_ImageAlign, img.Size, rc),
					img.Size);
		}

		// -----------------------------------------------------------
		// Member variables
		// -----------------------------------------------------------
		private ContentAlignment m_ImageAlign = ContentAlignment.MiddleCenter;
		private System.Drawing.Printing.Margins m_ContentMargins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
		private ImageRenderer m_ForegroundRenderer = new ImageRenderer();

		private TextRenderer m_TextRenderer = new TextRenderer();
		private AreaRenderer m_FocusRenderer = new AreaRenderer();
	}
}
