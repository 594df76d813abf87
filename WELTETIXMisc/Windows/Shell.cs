// The Win32 shell's taskbar queries (SHAppBarMessage) as declared on Windows. When not running on
// Windows there is no such taskbar: GetTaskbarState answers no flags and GetTaskbarPos
// DockStyle.Bottom, so callers take their own path for that case.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows
{
	public static class Shell
	{
		[Flags]
		public enum AppBarState
		{
			AutoHide = 1,
			AlwaysOnTop = 2
		}

		public static AppBarState GetTaskbarState()
		{
			if (!Platform.IsWindows)
				return 0;
			APPBARDATA data = NewData();
			return (AppBarState)(int)Native.SHAppBarMessage(ABM_GETSTATE, ref data);
		}

		public static DockStyle GetTaskbarPos()
		{
			if (!Platform.IsWindows)
				return DockStyle.Bottom;
			APPBARDATA data = NewData();
			if (Native.SHAppBarMessage(ABM_GETTASKBARPOS, ref data) == IntPtr.Zero)
				return DockStyle.Bottom;
			switch (data.uEdge)
			{
				case 0: return DockStyle.Left;
				case 1: return DockStyle.Top;
				case 2: return DockStyle.Right;
				default: return DockStyle.Bottom;
			}
		}

		private static APPBARDATA NewData()
		{
			APPBARDATA data = new APPBARDATA();
			data.cbSize = Marshal.SizeOf(typeof(APPBARDATA));
			return data;
		}

		private const int ABM_GETSTATE = 4;
		private const int ABM_GETTASKBARPOS = 5;

		[StructLayout(LayoutKind.Sequential)]
		private struct APPBARDATA
		{
			public int cbSize;
			public IntPtr hWnd;
			public int uCallbackMessage;
			public int uEdge;
			public int left, top, right, bottom;
			public IntPtr lParam;
		}

		private static class Native
		{
			[DllImport("shell32.dll")] public static extern IntPtr SHAppBarMessage(int message, ref APPBARDATA data);
		}
	}
}
