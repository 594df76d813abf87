/*
 * Draws a track bar from bar and slider rectangles, orientation and tick settings, and reports the
 * slider size.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface ITrackBarRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, Rectangle rcBar, Rectangle rcSlider,
			Orientation o, System.Windows.Forms.TickStyle tickStyle, int tickCount);
		Size GetSliderSize();
	} // interface ITrackBarRenderer
} // namespace WELTETIX.BaseControls.Themes
