/*
 * Declares how a table cell is painted. It holds a font, back, alternate, selection, inactive
 * selection and focus colours, text and image alignment, style and margins. It also has methods to
 * draw a cell, measure its required size and compute its edit rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;

using WELTETIX.BaseControls.TableView;

namespace WELTETIX.BaseControls.TableView
{
	public interface IVisual: ICloneable
	{
		Font Font{ get; set; }
		Color BackColor{ get; set; }
		Color AlternateBackColor{ get; set; }
		Color ForeColor{ get; set; }

		Color SelectionBackColor{ get; set; }
		Color SelectionForeColor{ get; set; }
		Color InactiveSelectionBackColor{ get; set; }
		Color InactiveSelectionForeColor{ get; set; }

		Color FocusBackColor{ get; set; }
		Color FocusForeColor{ get; set; }
		ContentAlignment TextAlignment{ get; set; }
		TextRenderingHint TextAntialias { get; set; }
		StringFormat TextStringFormat { get; set; }
		CellVisualStyle Style{ get; set; }
		ContentAlignment ImageAlignment{ get; set; }
		ImageDrawMode ImageDrawMode{ get; set; }
		Margins Margins{ get; set; }
		int TextImageDistance { get; set; }
		bool AlignTextToImage { get; set; }

		/// <summary>
		/// DrawCellStatus is a flags enum, so Focus, Selected, a sorting flag and Inactive can
		/// arrive combined in CellStatus.
		/// </summary>
		void DrawCell(ICell Cell, Position CellPosition, DrawCellStatus CellStatus, PaintEventArgs e, Rectangle ClientRectangle);
		SizeF GetRequiredSize(Graphics Graphics, ICell Cell, Position CellPosition);
		Rectangle GetEditRect(ICell Cell, Position CellPosition, System.Drawing.Rectangle ClientRectangle);
	}
}
