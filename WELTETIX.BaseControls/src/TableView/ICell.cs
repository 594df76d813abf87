/*
 * Declares a table cell that binds to an IDataView, reads and writes values, display text and
 * images, and measures its required size. It owns an IVisual for painting and an IData for
 * editing, and receives the same input callbacks as IBehavior along with a BehaviorCollection.
 * Every value, text, image, size, edit and invalidate method except EndEdit takes a Position
 * argument.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	public interface ICell: ICloneable
	{
		IDataView DataView{ get; }

		/// <summary>
		/// BindToView and UnBindFromView set and clear the view that the read-only DataView
		/// property returns.
		/// </summary>
		void BindToView(IDataView DataView);
		void UnBindFromView();

		object GetValue(Position Position);
		void SetValue(Position Position, object Value);
		string GetDisplayText(Position Position);
		Image GetDisplayImage(Position Position);

		[Browsable(false)]
		IVisual Visual{ get; set; }
		bool CanReceiveFocus{ get; }

		Size GetRequiredSize(Position Position, Graphics g);

		IData Data{ get; set; }
		bool EnableEdit{ get; set; }
		void StartEdit(Position Position, object StartEditValue);
		bool EndEdit(bool Cancel);
		bool IsEditing(Position Position);

		void OnContextMenuPopUp(PositionContextMenuEventArgs e);
		void OnMouseDown(PositionMouseEventArgs e);
		void OnMouseUp(PositionMouseEventArgs e);
		void OnMouseMove(PositionMouseEventArgs e);
		void OnMouseEnter(PositionEventArgs e);
		void OnMouseLeave(PositionEventArgs e);
		void OnKeyUp(PositionKeyEventArgs e);
		void OnKeyDown(PositionKeyEventArgs e);
		void OnKeyPress(PositionKeyPressEventArgs e);
		void OnDoubleClick(PositionEventArgs e);
		void OnClick(PositionEventArgs e);
		void OnFocusLeaving(PositionCancelEventArgs e);
		void OnFocusLeft(PositionEventArgs e);
		void OnFocusEntering(PositionCancelEventArgs e);
		void OnFocusEntered(PositionEventArgs e);

		void OnValueChanged(PositionEventArgs e);
		void OnEditStarting(PositionCancelEventArgs e);
		void OnEditEnded(PositionCancelEventArgs e);
		
		BehaviorCollection Behaviors{ get; }

		void Invalidate(Position Position);
		string ToolTipText{ get; set; }
	}
}
