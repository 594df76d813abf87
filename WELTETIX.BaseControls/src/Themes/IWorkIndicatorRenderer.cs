/*
 * Draws a work indicator at position nPos, while AnimationTime and StepsPerLoop describe its loop.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface IWorkIndicatorRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, int nPos);
		int AnimationTime { get; }
		int StepsPerLoop { get; }
	} // interface IWorkIndicatorRenderer
} // namespace WELTETIX.BaseControls.Themes
