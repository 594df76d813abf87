// Stand-in for the DirectShow API (quartz/strmif): plain C# declarations of the interfaces,
// enums and structures the code uses, with only the members it calls (no COM, no vtable order).
// Every method answers an HRESULT (0 = S_OK).
using System;
using System.Drawing;

namespace WELTETIX.Misc.DirectShow
{
	public enum FilterStates
	{
		State_Stopped = 0,
		State_Paused = 1,
		State_Running = 2
	}

	public enum PinDirection
	{
		Input = 0,
		Output = 1
	}

	public enum EventCode
	{
		VideoSizeChanged = 0x0A,
		VMRRenderDeviceSet = 0x53
	}

	[Flags]
	public enum AMSeekingSeekingFlags
	{
		AbsolutePositioning = 1
	}

	/// <summary>
	/// Win32 window styles (WS_*) for IVideoWindow.put_WindowStyle.
	/// </summary>
	[Flags]
	public enum WindowStyle
	{
		Child = 0x40000000,
		ClipSiblings = 0x04000000,
		ClipChildren = 0x02000000
	}

	public enum VMR9AspectRatioMode
	{
		None = 0,
		LetterBox = 1
	}

	public enum VMR9Mode
	{
		Windowless = 2
	}

	[Flags]
	public enum VMR9AlphaBitmapFlags
	{
		Disable = 0x1,
		hDC = 0x2,
		SrcColorKey = 0x8,
		SrcRect = 0x10,
		FilterMode = 0x20
	}

	[Flags]
	public enum VMRMixerPrefs
	{
		BiLinearFiltering = 0x10
	}

	public static class MediaSubType
	{
		public static readonly Guid MPEG2_VIDEO = new Guid("e06d8026-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid WMV3 = new Guid("33564d57-0000-0010-8000-00aa00389b71");
	}

	public static class MediaType
	{
		public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
	}

	public static class FormatType
	{
		public static readonly Guid Mpeg2Video = new Guid("e06d80e3-db46-11cf-b4d1-00805f6cbbea");
	}

	/// <summary>
	/// A media type; its format block (formattype, format) is set for video.
	/// </summary>
	public class AMMediaType
	{
		public Guid majortype;
		public Guid subtype;
		public Guid formattype;
		/// <summary>
		/// The real AM_MEDIA_TYPE holds its format block as a pointer with a byte count (pbFormat,
		/// cbFormat), which callers marshal themselves. In this stub it is a VideoInfoHeader2
		/// object, null until it is set, with no size.
		/// </summary>
		public VideoInfoHeader2 format;
	}

	/// <summary>
	/// The format block of a video type (VIDEOINFOHEADER2, which MPEG2VIDEOINFO begins with), with
	/// the fields used: the bit rate, the picture aspect ratio and the size from its bmiHeader.
	/// </summary>
	public class VideoInfoHeader2
	{
		public int BitRate;
		public int PictAspectRatioX;
		public int PictAspectRatioY;
		public int Width;
		public int Height;
	}

	/// <summary>
	/// A Win32 RECT.
	/// </summary>
	public class DsRect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public DsRect(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public DsRect(Rectangle rectangle)
			: this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom)
		{
		}
	}

	/// <summary>
	/// A rectangle in fractions of the video surface (VMR9NormalizedRect).
	/// </summary>
	public struct NormalizedRect
	{
		public float left;
		public float top;
		public float right;
		public float bottom;

		public NormalizedRect(float left, float top, float right, float bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}
	}

	public struct VMR9AlphaBitmap
	{
		public VMR9AlphaBitmapFlags dwFlags;
		public IntPtr hdc;
		public DsRect rSrc;
		public NormalizedRect rDest;
		public float fAlpha;
		public int clrSrcKey;
		public VMRMixerPrefs dwFilterMode;
	}

	public interface IReferenceClock
	{
	}

	public interface IMediaFilter
	{
		int Stop();
		int Pause();
		int Run(long tStart);
		int SetSyncSource(IReferenceClock clock);
	}

	public interface IBaseFilter : IMediaFilter
	{
		int EnumPins(out IEnumPins ppEnum);
		int JoinFilterGraph(IGraphBuilder pGraph, string pName);
	}

	public interface IPin
	{
		int Connect(IPin pReceivePin, AMMediaType pmt);
		int Disconnect();
		int ConnectedTo(out IPin ppPin);
		int QueryDirection(out PinDirection pPinDir);
		int QueryId(out string id);
		int EnumMediaTypes(out IEnumMediaTypes ppEnum);
		int ConnectionMediaType(out AMMediaType pmt);
	}

	public interface IEnumPins
	{
		int Next(int cPins, IPin[] ppPins, out int pcFetched);
	}

	public interface IEnumMediaTypes
	{
		int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, out int pcFetched);
	}

	public interface IGraphBuilder
	{
		int AddFilter(IBaseFilter pFilter, string pName);
		int RemoveFilter(IBaseFilter pFilter);
		int Disconnect(IPin ppin);
		int Connect(IPin ppinOut, IPin ppinIn);
	}

	public interface IMediaControl
	{
		int Run();
		int Pause();
		int Stop();
		/// <summary>
		/// In this stub the state comes out as an int, to be compared with FilterStates.
		/// DirectShowLib declares it as its FilterState enum.
		/// </summary>
		int GetState(int msTimeout, out int pfs);
	}

	public interface IMediaEvent
	{
		int GetEvent(out EventCode lEventCode, out int lParam1, out int lParam2, int msTimeout);
		int FreeEventParams(EventCode lEventCode, int lParam1, int lParam2);
	}

	/// <summary>
	/// How a filter in a graph sends the graph an event.
	/// </summary>
	public interface IMediaEventSink
	{
		int Notify(EventCode evCode, int param1, int param2);
	}

	public interface IMediaSeeking
	{
		int GetDuration(out long pDuration);
		int GetCurrentPosition(out long pCurrent);
		int SetPositions(ref long pCurrent, uint dwCurrentFlags, ref ulong pStop, uint dwStopFlags);
	}

	public interface IBasicVideo2
	{
		int BitRate(out int pBitRate);
		int GetVideoSize(out int pWidth, out int pHeight);
		int GetPreferredAspectRatio(out int plAspectX, out int plAspectY);
	}

	public interface IBasicAudio
	{
		int put_Volume(int lVolume);
	}

	public interface IVideoWindow
	{
		int put_WindowStyle(int windowStyle);
		int put_Owner(IntPtr owner);
		int put_MessageDrain(IntPtr drain);
		int get_FullScreenMode(out int fullScreenMode);
		int put_FullScreenMode(int fullScreenMode);
		int SetWindowPosition(int left, int top, int width, int height);
	}

	public interface IFileSourceFilter
	{
		int Load(string pszFileName, AMMediaType pmt);
	}

	public interface IVMRFilterConfig9
	{
		int SetNumberOfStreams(int dwMaxStreams);
		int SetRenderingMode(VMR9Mode mode);
	}

	public interface IVMRWindowlessControl9
	{
		int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight);
		int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect);
		int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode);
		int GetAspectRatioMode(out VMR9AspectRatioMode lpAspectRatioMode);
		int SetVideoClippingWindow(IntPtr hwnd);
		int RepaintVideo(IntPtr hwnd, IntPtr hdc);
		int DisplayModeChanged();
		int SetBorderColor(int Clr);
	}

	public interface IVMRMixerBitmap9
	{
		int SetAlphaBitmap(ref VMR9AlphaBitmap pBmpParms);
		int UpdateAlphaBitmapParameters(ref VMR9AlphaBitmap pBmpParms);
		int GetAlphaBitmapParameters(out VMR9AlphaBitmap pBmpParms);
	}
}
