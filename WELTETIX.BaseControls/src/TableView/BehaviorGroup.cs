/*
 * A do-nothing implementation of IBehavior: every mouse, key, focus, value and edit hook has an
 * empty body, and CanReceiveFocus answers true. A concrete behaviour derives from it and overrides
 * only the hooks it needs. The focus-leaving, focus-entering, edit-starting and edit-ended hooks
 * receive PositionCancelEventArgs, so an override there can set the event's cancel state, while
 * the base leaves it untouched.
 */
namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Base of the cell behaviours: every hook does nothing, so a behaviour overrides only the
	/// events it reacts to, and focus is allowed.
	/// </summary>
	public class BehaviorGroup : IBehavior
	{
		public virtual void OnContextMenuPopUp(PositionContextMenuEventArgs e)
		{
		}

		public virtual void OnMouseDown(PositionMouseEventArgs e)
		{
		}

		public virtual void OnMouseUp(PositionMouseEventArgs e)
		{
		}

		public virtual void OnMouseMove(PositionMouseEventArgs e)
		{
		}

		public virtual void OnMouseEnter(PositionEventArgs e)
		{
		}

		public virtual void OnMouseLeave(PositionEventArgs e)
		{
		}

		public virtual void OnKeyUp(PositionKeyEventArgs e)
		{
		}

		public virtual void OnKeyDown(PositionKeyEventArgs e)
		{
		}

		public virtual void OnKeyPress(PositionKeyPressEventArgs e)
		{
		}

		public virtual void OnDoubleClick(PositionEventArgs e)
		{
		}

		public virtual void OnClick(PositionEventArgs e)
		{
		}

		public virtual void OnFocusLeaving(PositionCancelEventArgs e)
		{
		}

		public virtual void OnFocusLeft(PositionEventArgs e)
		{
		}

		public virtual void OnFocusEntering(PositionCancelEventArgs e)
		{
		}

		public virtual void OnFocusEntered(PositionEventArgs e)
		{
		}

		public virtual void OnValueChanged(PositionEventArgs e)
		{
		}

		public virtual void OnEditStarting(PositionCancelEventArgs e)
		{
		}

		public virtual void OnEditEnded(PositionCancelEventArgs e)
		{
		}

		/// <summary>
		/// Always true here; a derived behaviour overrides it to refuse focus for its cells.
		/// </summary>
		public virtual bool CanReceiveFocus
		{
			get { return true; }
		}
	}
}
