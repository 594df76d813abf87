// Stand-in for DirectShow's default video renderer. There is no video here: the renderer is a
// filter with one input pin, and the video area is the view's own panel, which stays blank. It
// knows the video format of its connection: it answers IBasicVideo2 from it and, once connected
// to video, sends the graph EC_VIDEO_SIZE_CHANGED (width in the low word of param1, height in the
// high word).
namespace WELTETIX.Misc.DirectShow
{
	public class VideoRendererDefault : StandInFilter, IBasicVideo2
	{
		private const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);

		private readonly IPin mInput;

		public VideoRendererDefault()
		{
			mInput = AddPin("In", PinDirection.Input, null);
		}

		internal override void CompleteConnect(AMMediaType mediaType)
		{
			IMediaEventSink sink = Graph as IMediaEventSink;
			if (mediaType.format != null && sink != null)
				sink.Notify(EventCode.VideoSizeChanged, mediaType.format.Width | mediaType.format.Height << 16, 0);
		}

		/// <summary>
		/// The video format of the connection, null while the pin is not connected to video.
		/// </summary>
		private VideoInfoHeader2 Format
		{
			get
			{
				AMMediaType mediaType;
				return mInput.ConnectionMediaType(out mediaType) == 0 ? mediaType.format : null;
			}
		}

		#region IBasicVideo2

		public int GetVideoSize(out int pWidth, out int pHeight)
		{
			VideoInfoHeader2 format = Format;
			pWidth = format != null ? format.Width : 0;
			pHeight = format != null ? format.Height : 0;
			return format != null ? 0 : VFW_E_NOT_CONNECTED;
		}

		public int BitRate(out int pBitRate)
		{
			VideoInfoHeader2 format = Format;
			pBitRate = format != null ? format.BitRate : 0;
			return format != null ? 0 : VFW_E_NOT_CONNECTED;
		}

		public int GetPreferredAspectRatio(out int plAspectX, out int plAspectY)
		{
			VideoInfoHeader2 format = Format;
			plAspectX = format != null ? format.PictAspectRatioX : 0;
			plAspectY = format != null ? format.PictAspectRatioY : 0;
			return format != null ? 0 : VFW_E_NOT_CONNECTED;
		}

		#endregion
	}
}
