// Win32 kernel32 wrapper. CreateFile, DeviceIoControl and CloseHandle are the Win32 calls; off
// Windows they answer "failed" (an invalid handle, false), so callers take their failure path.
// The three profile calls are a managed INI reader on every platform, with Win32's rules:
// section and key names are case-insensitive, keys and values are trimmed, ';' lines are
// comments, and a missing file, section or key gives the default.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;

namespace WELTETIX.Misc.IO
{
	public class Kernel32
	{
		static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		public static IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile)
		{
			if(!IsWindows)
				return INVALID_HANDLE_VALUE;
			return NativeMethods.CreateFile(fileName, desiredAccess, shareMode, securityAttributes, creationDisposition, flagsAndAttributes, templateFile);
		}

		public static bool DeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped)
		{
			if(!IsWindows)
				return false;
			return NativeMethods.DeviceIoControl(device, ioControlCode, inBuffer, inBufferSize, outBuffer, outBufferSize, ref bytesReturned, overlapped);
		}

		public static bool CloseHandle(uint handle)
		{
			if(!IsWindows)
				return false;
			return NativeMethods.CloseHandle(new IntPtr((int)handle));
		}

		/// <summary>
		/// The raw "key=value" lines of a section, comments and blank lines left out.
		/// </summary>
		public static StringCollection GetPrivateProfileSection(string section, string fileName)
		{
			StringCollection entries = new StringCollection();
			if(!File.Exists(fileName))
				return entries;

			bool inSection = false;
			foreach(string rawLine in File.ReadAllLines(fileName))
			{
				string line = rawLine.Trim().TrimStart('\uFEFF');
				if(line.Length == 0 || line[0] == ';')
					continue;
				if(line[0] == '[')
				{
					int end = line.IndexOf(']');
					string name = end > 0 ? line.Substring(1, end - 1).Trim() : line.Substring(1).Trim();
					inSection = string.Compare(name, section, StringComparison.OrdinalIgnoreCase) == 0;
					continue;
				}
				if(inSection)
					entries.Add(line);
			}
			return entries;
		}

		public static string GetPrivateProfileString(string section, string key, string defaultValue, string fileName)
		{
			foreach(string entry in GetPrivateProfileSection(section, fileName))
			{
				int separator = entry.IndexOf('=');
				string name = separator < 0 ? entry : entry.Substring(0, separator);
				if(string.Compare(name.Trim(), key, StringComparison.OrdinalIgnoreCase) != 0)
					continue;

				string value = separator < 0 ? string.Empty : entry.Substring(separator + 1).Trim();
				if(value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
					value = value.Substring(1, value.Length - 2);
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// The leading decimal digits of the value; a value that is there but not a number gives 0.
		/// </summary>
		public static int GetPrivateProfileInt(string section, string key, int defaultValue, string fileName)
		{
			string value = GetPrivateProfileString(section, key, null, fileName);
			if(value == null)
				return defaultValue;

			int pos = 0;
			bool negative = false;
			if(pos < value.Length && (value[pos] == '-' || value[pos] == '+'))
			{
				negative = value[pos] == '-';
				pos++;
			}
			int result = 0;
			while(pos < value.Length && char.IsDigit(value[pos]))
			{
				result = unchecked(result * 10 + (value[pos] - '0'));
				pos++;
			}
			return negative ? -result : result;
		}

		class NativeMethods
		{
			[DllImport("kernel32", SetLastError=true, CharSet=CharSet.Auto)]
			public static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

			[DllImport("kernel32", SetLastError=true)]
			public static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped);

			[DllImport("kernel32", SetLastError=true)]
			public static extern bool CloseHandle(IntPtr handle);
		}
	}
}
