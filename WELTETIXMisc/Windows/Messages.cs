// Win32 window messages and the functions that send them, as declared on Windows. When not running
// on Windows SendMessage hands a message for a window of this process straight to its window
// procedure (0 for any other window) and PostMessage queues it for that window procedure (false,
// nothing delivered, for any other window), so callers take their own path for that case. Mono's
// controls answer neither WM_PRINTCLIENT nor EM_POSFROMCHAR, so SendMessage answers them as Windows
// does: the control paints its client area into the given device context, and a text box gives
// the position of a character.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows
{
	public static class Messages
	{
		public const int WM_PAINT = 0x000F;
		public const int WM_NCLBUTTONDOWN = 0x00A1;
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_KEYUP = 0x0101;
		public const int WM_SYSCOMMAND = 0x0112;
		public const int WM_HSCROLL = 0x0114;
		public const int WM_VSCROLL = 0x0115;
		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_LBUTTONUP = 0x0202;
		public const int WM_LBUTTONDBLCLK = 0x0203;
		public const int WM_RBUTTONDOWN = 0x0204;
		public const int WM_MOUSELEAVE = 0x02A3;
		public const int WM_PRINTCLIENT = 0x0318;
		public const int EM_POSFROMCHAR = 0x00D6;

		/// <summary>
		/// Hit-test codes of WM_NCHITTEST.
		/// </summary>
		public enum HitTest
		{
			HTCAPTION = 2
		}

		/// <summary>
		/// Off Windows a message for a window of this process goes straight to its window procedure.
		/// </summary>
		public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			if (Platform.IsWindows)
				return Native.SendMessage(hWnd, msg, wParam, lParam);
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return 0;
			if (msg == WM_PRINTCLIENT)
			{
				using (Bitmap client = new Bitmap(control.ClientSize.Width, control.ClientSize.Height))
				using (Graphics g = Graphics.FromHdc(wParam))
				{
					control.DrawToBitmap(client, new Rectangle(Point.Empty, client.Size));
					g.DrawImageUnscaled(client, 0, 0);
				}
				return 0;
			}
			if (msg == EM_POSFROMCHAR && control is TextBoxBase)
			{
				Point pt = ((TextBoxBase)control).GetPositionFromCharIndex(wParam.ToInt32());
				return (pt.X & 0xFFFF) | (pt.Y << 16);
			}
			Message m = Message.Create(hWnd, msg, wParam, lParam);
			control.WindowTarget.OnMessage(ref m);
			return (int)m.Result;
		}

		/// <summary>
		/// Off Windows a message for a window of this process is queued for its window procedure.
		/// </summary>
		public static bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
		{
			if (Platform.IsWindows)
				return Native.PostMessage(hWnd, msg, wParam, lParam);
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			control.BeginInvoke((MethodInvoker)delegate { SendMessage(hWnd, (int)msg, wParam, lParam); });
			return true;
		}

		private static class Native
		{
			[DllImport("user32.dll")] public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
			[DllImport("user32.dll")] public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
		}
	}

	/// <summary>
	/// Window message numbers, in both spellings the callers use.
	/// </summary>
	public static class WM
	{
		public const int KEYFIRST = 0x0100;
		public const int KEYDOWN = 0x0100;
		public const int KEYUP = 0x0101;
		public const int CHAR = 0x0102;
		public const int LBUTTONDOWN = 0x0201;
		public const int MOUSEWHEEL = 0x020A;
		public const int WM_CANCELMODE = 0x001F;
		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_LBUTTONDOWN = 0x0201;
	}

	public static class VK
	{
		public const int VK_END = 0x23;
		public const int VK_HOME = 0x24;
		public const int VK_LEFT = 0x25;
		public const int VK_UP = 0x26;
		public const int VK_RIGHT = 0x27;
		public const int VK_DOWN = 0x28;
	}

	public static class EM
	{
		public const uint SETSEL = 0x00B1;
	}

	/// <summary>
	/// WM_PRINTCLIENT options.
	/// </summary>
	[Flags]
	public enum PRF
	{
		PRF_ERASEBKGND = 0x08,
		PRF_CLIENT = 0x04
	}

	/// <summary>
	/// High word of the WM_MENUCHAR result.
	/// </summary>
	public enum MenuCharResultFlags
	{
		MNC_EXECUTE = 0x20000
	}

	[Flags]
	public enum TrackPopupMenuFlags : uint
	{
		TPM_LEFTALIGN = 0
	}
}
