/*
 * Draws a button for a control state with text and a foreground image renderer, and measures text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	public interface IButtonRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text, IImageRenderer foreground);

		Size GetTextSize(Graphics gr, string text);
	} // interface IButtonRenderer
} // namespace WELTETIX.BaseControls.Themes
