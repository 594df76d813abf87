using System;
using System.Globalization;

namespace WELTETIX.Translation
{
	public static class TranslatorHelper
	{
		/// <summary>
		/// True when name is a culture this machine knows (e.g. "de" or "en-US").
		/// </summary>
		public static bool IsValidLanguage(string name)
		{
			try
			{
				new CultureInfo(name);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary>
		/// The global translator's text for key, or def when it has none.
		/// </summary>
		public static string Localize(string key, string def)
		{
			return Translator.Global.Localize(key) ?? def;
		}

		/// <summary>
		/// The text for the key "&lt;enum type name&gt;.&lt;value name&gt;", or the value's name.
		/// </summary>
		public static string EnumGetValue(Type enumType, object value)
		{
			string name = Enum.Format(enumType, value, "G");
			return Localize(enumType.Name + "." + name, name);
		}

		public static string Bitrate2String(int value, string numFmt, int unitBase)
		{
			return Scale(value, numFmt, unitBase, s_BitrateUnits);
		}

		public static string Samplerate2String(int value, string numFmt, int unitBase)
		{
			return Scale(value, numFmt, unitBase, s_SamplerateUnits);
		}

		/// <summary>
		/// Steps up a unit while the value is at least ten of the next unit, so that with base 1000
		/// 1500000 gives "1500 kbit/s", 48000 "48 kHz" and 8000 "8000 Hz".
		/// </summary>
		private static string Scale(double value, string numFmt, int unitBase, string[] units)
		{
			int i = 0;
			while (i < units.Length - 1 && Math.Abs(value) >= 10.0 * unitBase)
			{
				value /= unitBase;
				i++;
			}
			return value.ToString(numFmt) + " " + units[i];
		}

		private static readonly string[] s_BitrateUnits = { "bit/s", "kbit/s", "Mbit/s", "Gbit/s" };
		private static readonly string[] s_SamplerateUnits = { "Hz", "kHz", "MHz" };
	}
}
