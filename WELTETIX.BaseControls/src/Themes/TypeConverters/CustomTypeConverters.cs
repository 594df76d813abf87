/*
 * Converts theme text into enum values, including OR-ed flag combinations, and into colours, and
 * formats both back to text.
 */
using System;
using System.Reflection;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	public class CombinedEnumConverter : ICustomConverter
	{
		private Type m_type;

		public CombinedEnumConverter(Type type)
		{
			m_type = type;
		}

		public object FromString(string s)
		{
			// Commas, semicolons, pipes and spaces all separate names; "Top, Left" splits into
			// "Top", "" and "Left", and the empty piece is skipped below.
			string[] names = s.Split(",;| ".ToCharArray());
			if (names.GetLength(0) > 1)
			{
				if (m_type.IsDefined(typeof(FlagsAttribute), true) == false)
				{
					throw new Exception(string.Format(
						"\nThe Type '{1}' doesn't support bitwise combination.\nArgument: '{0}'", s, m_type));
				}
			}

			int nCombinedValues = 0;
			foreach (string v in names)
			{
				if (v != string.Empty)
				{
					// Names match case-insensitively and their values are OR-ed, so "Top|Left"
					// yields the union of both bits.
					nCombinedValues |= (int) Enum.Parse(m_type, v, true);
				}
			}

			return Enum.ToObject(m_type, nCombinedValues);
		}

		string ICustomConverter.ToString(object obj)
		{
			return Enum.Format(obj.GetType(), obj, "G");
		}
	}

	public class ColorConverter : ICustomConverter
	{
		public object FromString(string s)
		{
			int[] a;

			try
			{
				// Only strings that start with '#' or a digit reach the numeric parsers; any
				// exception there, including s[0] on an empty string, falls through to the
				// known-colour lookup.
				if (s[0] == '#' || char.IsDigit(s[0]))
				{
					// get an html hex color string: "#RRGGBB" or "RRGGBB"
					a = Misc.GetHtmlHexByteArray(s);
					if (a == null)
					{
						// get a number color string: "r|g|b[|a]"
						a = Misc.GetIntArray(s);
					}

					if (a == null)
					{
						return Color.Empty;
					}

					// FromArgb with four arguments reads them as alpha, red, green, blue, so a
					// fourth value shifts the first into the alpha slot.
					if (a.Length < 4)
					{
						return Color.FromArgb(a[0], a[1], a[2]);
					}
					return Color.FromArgb(a[0], a[1], a[2], a[3]);
				}
			}
			catch 
			{
			}

			object o;
			try
			{
				// IsDefined is case-sensitive, so only exact KnownColor names get through even
				// though Parse ignores case.
				if (Enum.IsDefined(typeof(System.Drawing.KnownColor), s))
				{
					o = Enum.Parse(typeof(System.Drawing.KnownColor), s, true);
					return Color.FromKnownColor((KnownColor) o);
				}
			}
			catch 
			{
			}

			return Color.Empty;
		}

		public string ToString(object obj)
		{
			// Formatting uses the framework's invariant-culture ColorConverter, not the parsing
			// rules above.
			System.Drawing.ColorConverter cvt = new System.Drawing.ColorConverter();
			return cvt.ConvertToInvariantString(obj);
		}
	}
}
