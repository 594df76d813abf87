// Stand-in for the filters that are not installed on this machine: the VMR9 renderer and the
// maker's MPEG-2 decoder, streaming helper, image converter and wall clock. As on a Windows
// machine without them, creating one fails with "class not registered"; the callers catch that
// and build the graph without them.
using System.Runtime.InteropServices;

namespace WELTETIX.Misc.DirectShow
{
	internal static class ClassNotRegistered
	{
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		public static COMException Exception(string name)
		{
			return new COMException(name + ": class not registered", REGDB_E_CLASSNOTREG);
		}
	}

	public class VideoMixingRenderer9
	{
		public VideoMixingRenderer9()
		{
			throw ClassNotRegistered.Exception("VideoMixingRenderer9");
		}
	}

	public class GalrozaMpeg2Decoder
	{
		public GalrozaMpeg2Decoder()
		{
			throw ClassNotRegistered.Exception("GalrozaMpeg2Decoder");
		}
	}

	public class GalrozaStreamingHelper
	{
		public enum SetLParams
		{
			Id,
			Type,
			Enabled
		}

		[System.Flags]
		public enum TypeFlags
		{
			Receiver = 1
		}

		public GalrozaStreamingHelper()
		{
			throw ClassNotRegistered.Exception("GalrozaStreamingHelper");
		}
	}

	public class GalrozaImageConverter
	{
		public GalrozaImageConverter()
		{
			throw ClassNotRegistered.Exception("GalrozaImageConverter");
		}
	}

	public class GalrozaWallClock
	{
		public GalrozaWallClock()
		{
			throw ClassNotRegistered.Exception("GalrozaWallClock");
		}
	}
}
