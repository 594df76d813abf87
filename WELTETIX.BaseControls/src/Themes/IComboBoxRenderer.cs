/*
 * Button renderer whose Draw adds a ComboBoxStyle argument and which exposes settable margins
 * around the text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	public interface IComboBoxRenderer: IButtonRenderer, IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text, IImageRenderer foreground, ComboBoxStyle style);

		System.Drawing.Printing.Margins TextMargins { get; set; }
	} // interface IComboBoxRenderer
} // namespace WELTETIX.BaseControls.Themes
