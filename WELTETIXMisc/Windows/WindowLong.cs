// Win32 GetWindowLong/SetWindowLong as declared on Windows. When not running on Windows both answer
// 0 (failure) and WindowStyles.ModifyStyle false, so callers take their own path for that case.
using System;
using System.Runtime.InteropServices;

namespace WELTETIX.Misc.Windows
{
	public enum GetWindowLongIndices
	{
		GWL_EXSTYLE = -20
	}

	[Flags]
	public enum ExtendedWindowStyles
	{
		WS_EX_LAYERED = 0x80000
	}

	[Flags]
	public enum LayeredWindowAttributes
	{
		LWA_ALPHA = 2
	}

	/// <summary>
	/// Window styles (WS_*) and their change on a window.
	/// </summary>
	public static class WindowStyles
	{
		public const uint WS_MAXIMIZEBOX = 0x10000;
		public const uint WS_MINIMIZEBOX = 0x20000;
		public const uint WS_SYSMENU = 0x80000;

		/// <summary>
		/// Takes the remove bits off the window's style and sets the add bits; false when the style
		/// could not be read.
		/// </summary>
		public static bool ModifyStyle(IntPtr hWnd, uint remove, uint add)
		{
			const int GWL_STYLE = -16;
			int style = WindowLong.GetWindowLong(hWnd, GWL_STYLE);
			if (style == 0)
				return false;
			WindowLong.SetWindowLong(hWnd, GWL_STYLE, (int)(((uint)style & ~remove) | add));
			return true;
		}
	}

	public static class WindowLong
	{
		public static int GetWindowLong(IntPtr hWnd, int index) { return Platform.IsWindows ? Native.GetWindowLong(hWnd, index) : 0; }
		public static int SetWindowLong(IntPtr hWnd, int index, int value) { return Platform.IsWindows ? Native.SetWindowLong(hWnd, index, value) : 0; }

		private static class Native
		{
			[DllImport("user32.dll")] public static extern int GetWindowLong(IntPtr hWnd, int index);
			[DllImport("user32.dll")] public static extern int SetWindowLong(IntPtr hWnd, int index, int value);
		}
	}
}
