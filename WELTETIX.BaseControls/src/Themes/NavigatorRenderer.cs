using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Draws a navigator: the background, the thumbnail image, and the frame of the visible part
	/// drawn by Display.
	/// </summary>
	[ThemeType(typeof(INavigatorRenderer))]
	public class NavigatorRenderer : PanelRenderer, INavigatorRenderer
	{
		private ImageRenderer m_irDisplay = new ImageRenderer();

		public ImageRenderer Display
		{
			get { return m_irDisplay; }
		}

		public void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, Rectangle rcDisplay, double opacityDisplay, Rectangle rcImage, Image image)
		{
			base.Draw(e, rcDest, state, opacity);

			if (image != null)
				e.Graphics.DrawImage(image, rcImage);

			if (rcDisplay.Width > 0 && rcDisplay.Height > 0)
				m_irDisplay.Draw(e, rcDisplay, state, opacityDisplay);
		}
	}
}
