/*
 * Panel renderer that also draws a display area with its own opacity and an image in a separate
 * rectangle.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface INavigatorRenderer: IPanelRenderer, IImageRenderer, IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, Rectangle rcDisplay, double opacityDisplay, Rectangle rcImage, Image image);
	} // interface INavigatorRenderer
} // namespace WELTETIX.BaseControls.Themes
