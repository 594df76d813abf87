/*
 * Declares a behavior's callbacks for context menu, mouse, keyboard, click, focus, value change
 * and edit events, each taking Position-based event args. OnFocusLeaving, OnFocusEntering,
 * OnEditStarting and OnEditEnded take cancelable args, while the others do not. ICell declares the
 * same callback set and also holds a BehaviorCollection. CanReceiveFocus reports whether focus may
 * land here.
 */
namespace WELTETIX.BaseControls.TableView
{
	public interface IBehavior
	{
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

		bool CanReceiveFocus{get;}
	}
}
