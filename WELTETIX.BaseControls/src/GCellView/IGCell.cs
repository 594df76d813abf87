/*
 * Declares the contract for a cell object used by GalrozaGCellView. It exposes layout and visual
 * change events, sizing and font, a background renderer plus fore and border colours for each
 * state, and text and image placement options. It also covers drawing, drag-drop hooks, editing
 * entry points and input callbacks. The GCellView and List properties attach the cell to a view
 * and a list, and the Index parameters tell each call which item it concerns. Cloning and disposal
 * come from ICloneable and IDisposable.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.GCellView
{
	/// <summary>
	/// Handlers receive only the sender, so a listener must query the cell itself to learn what
	/// changed.
	/// </summary>
	public delegate void CellChangedHandler(object sender);
	
	public interface IGCell: ICloneable, IDisposable
	{
		event CellChangedHandler LayoutChanged;
		event CellChangedHandler VisualChanged;
		
		GalrozaGCellView GCellView{ get; set; }
		IList List{ get; set; }
		Size MinimumSize{ get; }
		Size Size{ get; set; }
		Size FinalSize{ get; set; }
		Font Font{ get; set; }
		
		IAreaRenderer Background{ get; set; }
		Color ForeColor{ get; set; }
		
		IAreaRenderer SelectionBackground{ get; set; }
		Color SelectionForeColor{ get; set; }

		IAreaRenderer InactiveSelectionBackground{ get; set; }
		Color InactiveSelectionForeColor{ get; set; }

		IAreaRenderer FocusBackground{ get; set; }
		Color FocusForeColor{ get; set; }

		Color BorderColor{ get; set; }
		Color SelectionBorderColor{ get; set; }
		Color InactiveSelectionBorderColor{ get; set; }
		Color FocusBorderColor{ get; set; }
		
		ContentAlignment TextAlignment{ get; set; }
		TextRenderingHint TextAntialias{ get; set; }
		ContentAlignment ImageAlignment{ get; set; }
		ImageSizeMode ImageSizeMode{ get; set; }
		
		int TextImageDistance{ get; set; }
		TextImageRelation TextImageRelation{ get; set; }

		int ImageDropShadowSize{ get; set; }
		Color ImageDropShadowColor{ get; set; }
		
		/// <summary>
		/// DrawState is a flags enum, so several states, such as Selected together with Marked, can
		/// be passed in one value.
		/// </summary>
		void Draw(PaintEventArgs e, int Index, DrawState DrawState, Rectangle CellRect);

		Image GetDragImage(int Index, Rectangle CellRect);
		void DrawDragDropFeedback(PaintEventArgs e, int Index, DragDropFeedback Feedback, Rectangle Rect);
		DragDropTestInfo DragDropTest(Point CellPoint, DragDropTestInfo Test);

		bool IsEditing{ get; }
		bool CanEdit{ get; }
		/// <summary>
		/// The bool result reports whether editing began, and the out parameter hands back the
		/// control to host; EndEdit and IsEditing end and query that edit.
		/// </summary>
		bool StartEdit(int Index, object StartEditValue, out System.Windows.Forms.Control EditControl);
		bool EndEdit(bool Cancel);
		
		bool CanSelect(int Index, Point CellPoint);

		void OnMouseDown(IndexMouseEventArgs e);
		void OnMouseUp(IndexMouseEventArgs e);
		void OnMouseMove(IndexMouseEventArgs e);
		void OnMouseEnter(IndexEventArgs e);
		void OnMouseLeave(IndexEventArgs e);
		void OnDoubleClick(IndexMouseEventArgs e);
		void OnClick(IndexMouseEventArgs e);
		void OnKeyUp(IndexKeyEventArgs e);
		void OnKeyDown(IndexKeyEventArgs e);
		void OnKeyPress(IndexKeyPressEventArgs e);
		void OnFocusLeaving(IndexCancelEventArgs e);
		void OnFocusLeft(IndexEventArgs e);
		void OnFocusEntering(IndexCancelEventArgs e);
		void OnFocusEntered(IndexEventArgs e);
		void OnIndexDragAccept(IndexDragEventArgs e);
		void OnIndexDragDrop(IndexDragEventArgs e);
		void OnContextMenuItems(IndexContextMenuItemsCancelEventArgs e);
		void OnToolTip(IndexToolTipEventArgs e);
	}
}
