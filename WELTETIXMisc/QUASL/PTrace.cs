using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace WELTETIX.QUASL
{
	/// <summary>
	/// Program trace: D1 writes at Info, DERR at Error; a line is written when its level is at
	/// most Level. Lines go to System.Diagnostics.Trace (so a listener such as the trace window
	/// sees them) and to the console's error stream. The text is formatted only when arguments are
	/// given, so free text may hold braces.
	/// </summary>
	public static class PTrace
	{
		public static TraceLevel Level
		{
			get { return s_Level; }
			set { s_Level = value; }
		}

		public static bool ShowLevel
		{
			get { return s_ShowLevel; }
			set { s_ShowLevel = value; }
		}

		/// <summary>
		/// Prefixes the calling method's class name.
		/// </summary>
		public static bool ShowCaller
		{
			get { return s_ShowCaller; }
			set { s_ShowCaller = value; }
		}

		/// <summary>
		/// Prefixes the calling method's name.
		/// </summary>
		public static bool ShowMethod
		{
			get { return s_ShowMethod; }
			set { s_ShowMethod = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void D1(string format, params object[] args)
		{
			Write(TraceLevel.Info, format, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DERR(string format, params object[] args)
		{
			Write(TraceLevel.Error, format, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DERR(Exception e)
		{
			Write(TraceLevel.Error, e.ToString(), null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Write(TraceLevel level, string format, object[] args)
		{
			if (level > s_Level)
				return;
			string text = args != null && args.Length > 0 ? string.Format(format, args) : format;
			string prefix = s_ShowLevel ? "[" + level + "] " : "";
			if (s_ShowCaller || s_ShowMethod)
			{
				// Frame 0 is this method, 1 the public one, 2 its caller.
				System.Reflection.MethodBase m = new StackFrame(2).GetMethod();
				if (m != null)
				{
					string where = s_ShowCaller && m.DeclaringType != null ? m.DeclaringType.Name : "";
					if (s_ShowMethod)
						where += (where.Length > 0 ? "." : "") + m.Name;
					prefix += where + ": ";
				}
			}
			string line = prefix + text;
			Trace.WriteLine(line);
			Console.Error.WriteLine(line);
		}

		private static TraceLevel s_Level = TraceLevel.Info;
		private static bool s_ShowLevel = true;
		private static bool s_ShowCaller;
		private static bool s_ShowMethod;
	}
}
