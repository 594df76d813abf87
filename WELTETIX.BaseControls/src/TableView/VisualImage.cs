/*
 * Draws a cell whose value is an Image, handing the shared image-and-text painter a null text.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Draws an image as value.
	/// </summary>
	public class VisualImage : VisualBase
	{
		public VisualImage()
		{
		}

		/// <summary>
		/// Focus takes precedence over selection, otherwise the normal fore colour is used; a value
		/// that is not an Image becomes null through the as-cast.
		/// </summary>
		protected override void DrawImageAndText(ICell Cell, Position CellPosition, PaintEventArgs E,
			Rectangle ClientRect, DrawCellStatus CellStatus)
		{
			Color foreColor = ForeColor;
			if (CellStatus == DrawCellStatus.Focus)
			{
				foreColor = FocusForeColor;
			}
			else if (CellStatus == DrawCellStatus.Selected)
			{
				foreColor = SelectionForeColor;
			}

			Font cellFont = GetCellFont();
			PaintImageAndText(E.Graphics, ClientRect, Cell.GetValue(CellPosition) as Image,
				ImageAlignment, ImageDrawMode, null,
				TextStringFormat, foreColor, cellFont, false);
		}
	}
}
