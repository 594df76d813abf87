using System;

namespace WELTETIX.Misc.Windows
{
	internal static class Platform
	{
		/// <summary>
		/// True where the Win32 libraries (user32, gdi32, shell32) exist.
		/// </summary>
		internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
	}
}
