/*
 * Draws for a control state at an opacity, and returns an Image for a given state.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface IImageRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity);
		Image GetImage(ControlState state);
	} // interface IImageRenderer
} // namespace WELTETIX.BaseControls.Themes
