// A Win32 message-filter hook (SetWindowsHookEx, WH_MSGFILTER) on the calling thread, as on
// Windows: while a modal loop such as TrackPopupMenu runs, the advised messages are passed on to the
// advised control too, in its client coordinates. When not running on Windows there is no such hook
// and no such modal loop: Advise does nothing and IsAdvised answers false.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows
{
	public static class MouseMessageHook
	{
		public static void Advise(Control control, int[] messages)
		{
			if (!Platform.IsWindows)
				return;
			s_Controls[control] = messages;
			if (s_Hook == IntPtr.Zero)
				s_Hook = Native.SetWindowsHookEx(WH_MSGFILTER, s_Proc, IntPtr.Zero, Native.GetCurrentThreadId());
		}

		public static void Unadvise(Control control)
		{
			s_Controls.Remove(control);
			if (s_Controls.Count == 0 && s_Hook != IntPtr.Zero)
			{
				Native.UnhookWindowsHookEx(s_Hook);
				s_Hook = IntPtr.Zero;
			}
		}

		public static bool IsAdvised(Control control)
		{
			return s_Controls.ContainsKey(control);
		}

		private static IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
		{
			if (code >= 0)
			{
				MSG msg = (MSG)Marshal.PtrToStructure(lParam, typeof(MSG));
				foreach (KeyValuePair<Control, int[]> advised in new List<KeyValuePair<Control, int[]>>(s_Controls))
				{
					if (Array.IndexOf(advised.Value, msg.message) < 0 || !advised.Key.IsHandleCreated)
						continue;
					Point pt = advised.Key.PointToClient(new Point(msg.x, msg.y));
					Messages.SendMessage(advised.Key.Handle, msg.message, msg.wParam, (IntPtr)((pt.X & 0xFFFF) | (pt.Y << 16)));
				}
			}
			return Native.CallNextHookEx(s_Hook, code, wParam, lParam);
		}

		private const int WH_MSGFILTER = -1;

		private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

		[StructLayout(LayoutKind.Sequential)]
		private struct MSG
		{
			public IntPtr hwnd;
			public int message;
			public IntPtr wParam;
			public IntPtr lParam;
			public int time;
			public int x, y;
		}

		private static readonly Dictionary<Control, int[]> s_Controls = new Dictionary<Control, int[]>();
		// Kept in a field so the delegate lives as long as the hook.
		private static readonly HookProc s_Proc = OnHook;
		private static IntPtr s_Hook;

		private static class Native
		{
			[DllImport("user32.dll")] public static extern IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr hMod, int threadId);
			[DllImport("user32.dll")] public static extern bool UnhookWindowsHookEx(IntPtr hook);
			[DllImport("user32.dll")] public static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);
			[DllImport("kernel32.dll")] public static extern int GetCurrentThreadId();
		}
	}
}
