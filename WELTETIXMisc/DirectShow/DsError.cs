using System.Runtime.InteropServices;

namespace WELTETIX.Misc.DirectShow
{
	public static class DsError
	{
		/// <summary>
		/// Throws the exception for a failed HRESULT (hr &lt; 0); success codes pass.
		/// </summary>
		public static void ThrowExceptionForHR(int hr)
		{
			if (hr < 0)
				Marshal.ThrowExceptionForHR(hr);
		}
	}
}
