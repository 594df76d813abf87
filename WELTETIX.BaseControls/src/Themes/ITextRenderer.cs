/*
 * Draws text for a state and opacity, measures text size, and lets multi-line drawing be switched
 * on or off.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface ITextRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text);
		bool MultiLine { get; set; }
		Size GetTextSize(Graphics gr, string text);
	} // interface ITextRenderer
} // namespace WELTETIX.BaseControls.Themes
