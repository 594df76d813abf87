using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Draws the splitter of a split container.
	/// </summary>
	public interface ISplitContainerRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity);
	} // interface ISplitContainerRenderer
} // namespace WELTETIX.BaseControls.Themes
