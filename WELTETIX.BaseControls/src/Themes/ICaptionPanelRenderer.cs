/*
 * Panel and image renderer that also draws a caption string into its own text rectangle and
 * measures text.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface ICaptionPanelRenderer: IPanelRenderer, IImageRenderer, IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, Rectangle rcText, string text);
		Size GetTextSize(Graphics gr, string text);
	} // interface ICaptionPanelRenderer
} // namespace WELTETIX.BaseControls.Themes
