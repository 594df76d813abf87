/*
 * Makes the player create a VideoViewForms instance as its video view.
 */
using System.Windows.Forms;
using WELTETIX.Misc.Windows;

namespace WELTETIX.MediaPlay
{
	public class FormsDsPlayerBase : DsPlayerBase
	{
		public override IVideoView CreateVideoView()
		{
			return new VideoViewForms();
		}


	}
}
