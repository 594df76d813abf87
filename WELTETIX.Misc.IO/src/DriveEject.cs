/*
 * Opens the raw device path formed from \\.\ and the given drive letter through Kernel32, then
 * sends one DeviceIoControl request with no buffers and returns its result; any exception becomes
 * false.
 */
using System;
using System.IO;
using System.Management;

namespace WELTETIX.Misc.IO
{
	public class DriveEject
	{
		public static bool Eject(string driveLetter)
		{
			IntPtr handle = IntPtr.Zero;
			uint nc = 0;

			try
			{
				handle = Kernel32.CreateFile
				(
					String.Format(@"\\.\{0}",driveLetter),
					0x80000000,
					(uint)FileShare.Read|(uint)FileShare.Write,
					IntPtr.Zero,
					(uint)FileMode.Open,
					0,
					IntPtr.Zero
				);
			
				// A value of -1 marks a failed open.
				if(handle.ToInt32()==-1)
					return false;

				return Kernel32.DeviceIoControl
				(
					handle,
					0x2D4808,
					IntPtr.Zero,
					0,
					IntPtr.Zero,
					0,
					ref nc,
					IntPtr.Zero
				);
			}
			catch
			{
			}
			finally
			{
				Kernel32.CloseHandle((uint)handle.ToInt32());
				handle=IntPtr.Zero;
			}
			return false;
		}
	}
}
