/*
 * Draws a scroll bar from precomputed rectangles for both arrow buttons, both track areas and the
 * thumb, given the active element and a layout.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface IScrollBarRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity,
			Rectangle rcBtnMin, Rectangle rcBtnMax, Rectangle rcAreaMin,
			Rectangle rcAreaMax, Rectangle rcThumb, 
			ActiveTrackElement ase, ScrollBarLayout layout);
	} // interface IScrollBarRenderer
} // namespace WELTETIX.BaseControls.Themes
