namespace WELTETIX.Misc.Windows.Forms
{
	/// <summary>
	/// A control that lets MouseMessageFilter take its mouse messages for the form.
	/// </summary>
	public interface IMouseMessageFilterControl
	{
		/// <summary>
		/// A left press on the control moves or resizes the form, as a press on a window frame
		/// does.
		/// </summary>
		bool ClientToNonClientRedirection { get; }

		/// <summary>
		/// The wheel turned over the control goes to it, whichever control has the focus.
		/// </summary>
		bool MouseWheelRedirection { get; }
	}
}
