// Stand-in for DirectShow's default video renderer. There is no video here: the renderer is a
// filter with one input pin, and the video area is the view's own panel, which stays blank.
namespace WELTETIX.Misc.DirectShow
{
	public class VideoRendererDefault : StandInFilter
	{
		public VideoRendererDefault()
		{
			AddPin("In", PinDirection.Input, null);
		}
	}
}
