/*
 * Draws a progress bar from min, max and current value plus text, for a control state.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface IGalrozaProgressBarRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, int min, int max, int val, string text);
	} // interface IProgressBarRenderer
} // namespace WELTETIX.BaseControls.Themes
