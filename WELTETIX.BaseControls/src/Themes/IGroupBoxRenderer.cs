/*
 * Draws a group box with its text for a given control state and opacity.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface IGroupBoxRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text);
	} // interface IGroupBoxRenderer
} // namespace WELTETIX.BaseControls.Themes
