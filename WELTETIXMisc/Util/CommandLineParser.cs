using System;
using System.Collections.Generic;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// Options written "-name value" or "/name value"; an option followed by another option or by
	/// nothing is a flag. Names are case-insensitive.
	/// </summary>
	public class CommandLineParser
	{
		public CommandLineParser(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (!IsOption(args[i]))
					continue;
				string name = args[i].Substring(1);
				string value = "";
				if (i + 1 < args.Length && !IsOption(args[i + 1]))
					value = args[++i];
				m_Options[name] = value;
			}
		}

		/// <summary>
		/// The option's value, "" for a flag, null when the option is absent.
		/// </summary>
		public string GetOptionValue(string name)
		{
			string value;
			return m_Options.TryGetValue(name, out value) ? value : null;
		}

		private static bool IsOption(string arg)
		{
			return arg.Length > 1 && (arg[0] == '-' || arg[0] == '/');
		}

		private readonly Dictionary<string, string> m_Options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}
}
