/*
 * Draws a list box and its individual items by state, and computes an item's rectangle from the
 * control rectangle, the item list and an index.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace WELTETIX.BaseControls.Themes
{
	public interface IListBoxRenderer: IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity);
		void DrawItem(DrawItemEventArgs e, Rectangle rcItem, ControlState state, double opacity, string text);
		Rectangle GetItemRectangle(Rectangle rcCtrl, IList items, int nItemIndex);
	} // interface IListBoxRenderer
} // namespace WELTETIX.BaseControls.Themes
