/*
 * Draws label text for a control state with a caller-supplied StringFormat, and has settable
 * border margins.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface ILabelRenderer: IRenderer
	{
		System.Drawing.Printing.Margins MarginsBorder { get; set; }

		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text, StringFormat fmt);
	} // interface ILabelRenderer
} // namespace WELTETIX.BaseControls.Themes
