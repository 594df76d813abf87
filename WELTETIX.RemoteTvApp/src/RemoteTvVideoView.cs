namespace WELTETIX.RemoteTvApp
{
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using WELTETIX.Misc.DirectShow;
	using WELTETIX.Misc.Drawing;
	using WELTETIX.Misc.Windows.Forms;
	using WELTETIX.MediaPlay;

	/// <summary>
	/// Video view shown inside the parent window, with mouse input forwarded to the parent.
	/// </summary>
	public class RemoteTvVideoView : VideoViewForms, IMouseMessageFilterControl
	{
		/// <summary> 
		/// Creates a VideoView form. The window is embedded so any messages 
		/// such as mouse and keyboard are sent to the parent processes and not to local process.
		/// </summary>
		public RemoteTvVideoView()
			: base((DestinationDisplayOptions)(DestinationDisplayOptions.WindowFlags.ShowInParent | DestinationDisplayOptions.WindowFlags.ShowWindow))
		{
		}

		#region IMouseMessageFilterControl Members
		/// <summary>
		/// Both redirections are always on, so clicks and wheel events go to the host window.
		/// </summary>
		public bool ClientToNonClientRedirection
		{
			get
			{
				return true;
			}
		}

		public bool MouseWheelRedirection
		{
			get
			{
				return true;
			}
		}
		#endregion
	}
}
