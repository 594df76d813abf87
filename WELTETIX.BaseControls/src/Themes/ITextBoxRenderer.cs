/*
 * Draws a text box with its text for a control state and opacity.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface ITextBoxRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text);
	} // interface ITextBoxRenderer
} // namespace WELTETIX.BaseControls.Themes
