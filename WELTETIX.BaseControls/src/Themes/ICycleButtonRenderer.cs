/*
 * Button renderer that locates a cycle area inside a control rectangle.
 */
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface ICycleButtonRenderer: IButtonRenderer
	{
		Rectangle GetCycleRectangle(Rectangle rcCtrl);
	} // interface ICycleButtonRenderer
} // namespace WELTETIX.BaseControls.Themes
