// Win32 user32 functions as declared on Windows. When not running on Windows each one answers the
// failed or empty result (false, 0, IntPtr.Zero), so callers take their own path for that case;
// ShowWindow shows or hides a window of this process through the toolkit.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows
{
	public static class User32
	{
		/// <summary>
		/// Values of the Win32 constants with the same names, for the layered-window, ShowWindow,
		/// SetWindowPos and SystemParametersInfo calls below.
		/// </summary>
		public const byte AC_SRC_OVER = 0;
		public const int ULW_ALPHA = 2;
		public const int WS_EX_LAYERED = 0x80000;
		public const int SW_SHOWNOACTIVATE = 4;
		public const uint SWP_NOACTIVATE = 0x10;
		public const int SPI_GETNONCLIENTMETRICS = 0x29;

		// System menu commands (SC_*).
		public const uint CMD_SIZE = 0xF000;
		public const uint CMD_MOVE = 0xF010;
		public const uint CMD_MINIMIZE = 0xF020;
		public const uint CMD_MAXIMIAZE = 0xF030;
		public const uint CMD_CLOSE = 0xF060;
		public const uint CMD_RESTORE = 0xF120;

		/// <summary>
		/// Flags for TrackPopupMenu. With TPM_RETURNCMD it returns the chosen command instead of
		/// posting it, and 0 when nothing is chosen, which is also what the wrapper answers off
		/// Windows.
		/// </summary>
		public const uint TPM_LEFTALIGN = 0;
		public const uint TPM_NONOTIFY = 0x80;
		public const uint TPM_RETURNCMD = 0x100;

		/// <summary>
		/// Values for EnableMenuItem's enable argument.
		/// </summary>
		public static class MenuFlags
		{
			public const uint MF_ENABLED = 0;
			public const uint MF_GRAYED = 1;
		}

		/// <summary>
		/// Sequential layout keeps the fields in native order, so the struct can be passed by ref
		/// to UpdateLayeredWindow.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SIZE
		{
			public int cx;
			public int cy;
			public SIZE(int cx, int cy) { this.cx = cx; this.cy = cy; }
		}

		/// <summary>
		/// Same layout rule as SIZE; used for the destination and source positions of
		/// UpdateLayeredWindow.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int x;
			public int y;
			public POINT(int x, int y) { this.x = x; this.y = y; }
		}

		/// <summary>
		/// Pack = 1 keeps the four bytes contiguous, matching the native four-byte structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct BLENDFUNCTION
		{
			public byte BlendOp;
			public byte BlendFlags;
			public byte SourceConstantAlpha;
			public byte AlphaFormat;
		}

		/// <summary>
		/// CharSet.Auto marshals the face name as Unicode on Windows, matching the
		/// SystemParametersInfo entry declared with the same CharSet; the name is an inline array
		/// of 32 characters.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct LOGFONT
		{
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string lfFaceName;
		}

		/// <summary>
		/// The caller must set cbSize to the marshalled size of this struct before calling
		/// SystemParametersInfo with SPI_GETNONCLIENTMETRICS; off Windows the struct comes back
		/// unchanged and the call answers false.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct NONCLIENTMETRICS
		{
			public int cbSize;
			public int iBorderWidth;
			public int iScrollWidth;
			public int iScrollHeight;
			public int iCaptionWidth;
			public int iCaptionHeight;
			public LOGFONT lfCaptionFont;
			public int iSmCaptionWidth;
			public int iSmCaptionHeight;
			public LOGFONT lfSmCaptionFont;
			public int iMenuWidth;
			public int iMenuHeight;
			public LOGFONT lfMenuFont;
			public LOGFONT lfStatusFont;
			public LOGFONT lfMessageFont;
		}

		/// <summary>
		/// Off Windows this answers IntPtr.Zero, the same value Windows gives on failure, so one
		/// zero-handle check covers both.
		/// </summary>
		public static IntPtr GetDC(IntPtr hWnd) { return Platform.IsWindows ? Native.GetDC(hWnd) : IntPtr.Zero; }
		public static IntPtr GetFocus() { return Platform.IsWindows ? Native.GetFocus() : IntPtr.Zero; }
		/// <summary>
		/// The &amp;&amp; short-circuits, so the native function is never called off Windows.
		/// </summary>
		public static bool ReleaseCapture() { return Platform.IsWindows && Native.ReleaseCapture(); }
		/// <summary>
		/// Off Windows a window of this process is shown (any command but SW_HIDE) or hidden by the
		/// toolkit; the result tells whether it was visible before, as on Windows.
		/// </summary>
		public static bool ShowWindow(IntPtr hWnd, int cmdShow)
		{
			if (Platform.IsWindows)
				return Native.ShowWindow(hWnd, cmdShow);
			// FromHandle finds only controls created in this process; any other handle answers
			// false and changes nothing.
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			bool wasVisible = control.Visible;
			// Example: SW_SHOWNOACTIVATE (4) on a hidden form sets Visible to true and returns
			// false.
			control.Visible = cmdShow != 0;
			return wasVisible;
		}

		public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
		{
			// Off Windows the window is not moved and the call answers false.
			return Platform.IsWindows && Native.SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, flags);
		}

		public static bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize, IntPtr hdcSrc, ref POINT pprSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags)
		{
			return Platform.IsWindows && Native.UpdateLayeredWindow(hwnd, hdcDst, ref pptDst, ref psize, hdcSrc, ref pprSrc, crKey, ref pblend, dwFlags);
		}

		public static bool SystemParametersInfo(int action, int param, ref NONCLIENTMETRICS metrics, int winIni)
		{
			return Platform.IsWindows && Native.SystemParametersInfo(action, param, ref metrics, winIni);
		}

		/// <summary>
		/// Off Windows a zero handle comes back; TrackPopupMenu and EnableMenuItem then answer 0
		/// and -1 there, since they never reach native code.
		/// </summary>
		public static IntPtr GetSystemMenu(IntPtr hWnd, int revert) { return Platform.IsWindows ? Native.GetSystemMenu(hWnd, revert) : IntPtr.Zero; }

		public static int TrackPopupMenu(IntPtr hMenu, uint flags, int x, int y, int reserved, IntPtr hWnd, IntPtr rect)
		{
			return Platform.IsWindows ? Native.TrackPopupMenu(hMenu, flags, x, y, reserved, hWnd, rect) : 0;
		}

		/// <summary>
		/// The item's previous state, or -1 when the item does not exist.
		/// </summary>
		public static int EnableMenuItem(IntPtr hMenu, uint item, uint enable) { return Platform.IsWindows ? Native.EnableMenuItem(hMenu, item, enable) : -1; }

		public static bool RedrawWindow(IntPtr hWnd, IntPtr rect, IntPtr hRgn, uint flags) { return Platform.IsWindows && Native.RedrawWindow(hWnd, rect, hRgn, flags); }
		public static IntPtr WindowFromDC(IntPtr hdc) { return Platform.IsWindows ? Native.WindowFromDC(hdc) : IntPtr.Zero; }
		/// <summary>
		/// Nonzero means the handle names a window; off Windows the answer is always 0.
		/// </summary>
		public static int IsWindow(IntPtr hWnd) { return Platform.IsWindows ? Native.IsWindow(hWnd) : 0; }

		public static bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte alpha, uint flags)
		{
			return Platform.IsWindows && Native.SetLayeredWindowAttributes(hwnd, crKey, alpha, flags);
		}

		/// <summary>
		/// Off Windows the toolkit's caret blink time.
		/// </summary>
		public static uint GetCaretBlinkTime() { return Platform.IsWindows ? Native.GetCaretBlinkTime() : (uint)SystemInformation.CaretBlinkTime; }

		/// <summary>
		/// P/Invoke binds each entry on its first call, and only the wrappers above call these,
		/// guarded by Platform.IsWindows, so user32.dll is never loaded off Windows.
		/// </summary>
		private static class Native
		{
			[DllImport("user32.dll")] public static extern IntPtr GetDC(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern IntPtr GetFocus();
			[DllImport("user32.dll")] public static extern bool ReleaseCapture();
			[DllImport("user32.dll")] public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);
			[DllImport("user32.dll")] public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
			[DllImport("user32.dll")] public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize, IntPtr hdcSrc, ref POINT pprSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);
			[DllImport("user32.dll", CharSet = CharSet.Auto)] public static extern bool SystemParametersInfo(int action, int param, ref NONCLIENTMETRICS metrics, int winIni);
			[DllImport("user32.dll")] public static extern IntPtr GetSystemMenu(IntPtr hWnd, int revert);
			[DllImport("user32.dll")] public static extern int TrackPopupMenu(IntPtr hMenu, uint flags, int x, int y, int reserved, IntPtr hWnd, IntPtr rect);
			[DllImport("user32.dll")] public static extern int EnableMenuItem(IntPtr hMenu, uint item, uint enable);
			[DllImport("user32.dll")] public static extern bool RedrawWindow(IntPtr hWnd, IntPtr rect, IntPtr hRgn, uint flags);
			[DllImport("user32.dll")] public static extern IntPtr WindowFromDC(IntPtr hdc);
			[DllImport("user32.dll")] public static extern int IsWindow(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte alpha, uint flags);
			[DllImport("user32.dll")] public static extern uint GetCaretBlinkTime();
		}
	}
}
