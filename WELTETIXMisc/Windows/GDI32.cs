// Win32 gdi32 functions as declared on Windows, with the two DC functions the callers take from
// here although user32 exports them. When not running on Windows each one answers the failed or
// empty result (false, 0, IntPtr.Zero), so callers take their own path for that case.
using System;
using System.Runtime.InteropServices;

namespace WELTETIX.Misc.Windows
{
	public static class GDI32
	{
		public static IntPtr CreateCompatibleDC(IntPtr hdc) { return Platform.IsWindows ? Native.CreateCompatibleDC(hdc) : IntPtr.Zero; }
		public static IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return Platform.IsWindows ? Native.SelectObject(hdc, obj) : IntPtr.Zero; }
		public static bool DeleteObject(IntPtr obj) { return Platform.IsWindows && Native.DeleteObject(obj); }
		public static bool DeleteDC(IntPtr hdc) { return Platform.IsWindows && Native.DeleteDC(hdc); }
		public static IntPtr CreateRectRgn(int left, int top, int right, int bottom) { return Platform.IsWindows ? Native.CreateRectRgn(left, top, right, bottom) : IntPtr.Zero; }

		/// <summary>
		/// The region's type, or 0 (ERROR).
		/// </summary>
		public static int CombineRgn(IntPtr dest, IntPtr src1, IntPtr src2, int mode) { return Platform.IsWindows ? Native.CombineRgn(dest, src1, src2, mode) : 0; }

		public static bool BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop)
		{
			return Platform.IsWindows && Native.BitBlt(hdcDest, x, y, width, height, hdcSrc, xSrc, ySrc, rop);
		}

		public static int ReleaseDC(IntPtr hWnd, IntPtr hdc) { return Platform.IsWindows ? Native.ReleaseDC(hWnd, hdc) : 0; }
		public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags) { return Platform.IsWindows ? Native.GetDCEx(hWnd, hrgnClip, flags) : IntPtr.Zero; }

		private static class Native
		{
			[DllImport("gdi32.dll")] public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
			[DllImport("gdi32.dll")] public static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);
			[DllImport("gdi32.dll")] public static extern bool DeleteObject(IntPtr obj);
			[DllImport("gdi32.dll")] public static extern bool DeleteDC(IntPtr hdc);
			[DllImport("gdi32.dll")] public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);
			[DllImport("gdi32.dll")] public static extern int CombineRgn(IntPtr dest, IntPtr src1, IntPtr src2, int mode);
			[DllImport("gdi32.dll")] public static extern bool BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);
			[DllImport("user32.dll")] public static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);
			[DllImport("user32.dll")] public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);
		}
	}
}
