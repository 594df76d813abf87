/*
 * Static helpers for parsing theme strings: space-separated lists into strings or integers, and an
 * HTML-style '#' hex string into one integer per byte pair.
 */
using System;
using System.Globalization;   // for CultureInfo   
using System.Collections;   // for ArrayList

namespace WELTETIX.BaseControls.Themes.TypeConverters 
{
	public class Misc
	{
		public static string[] Split(string s)
		{
			return s.Split(m_delim);
		}
		public static int[] GetHtmlHexByteArray(string s)
		{
							
			// Valid input is '#' followed by whole hex pairs, so its length is odd; "#FF8000"
			// yields {255,128,0}, and "#" alone yields an empty array.
			if (s.Length % 2 == 0)
				return null;
		
			if (s[0] != '#') 
				return null;
			
			int length = s.Length;

			int numberOfBytes = (length - 1) >> 1;   

			int[] byteItems = new int[numberOfBytes];

			for (int i = 0,indbyte=1;i < numberOfBytes;i++,indbyte+=2)
			{
				char ch1 =s[indbyte];
				char ch2 =s[indbyte+1];
				
				try 
				{
					// A non-hex character makes GetHexNibble throw, which turns the whole result
					// into null.
					byteItems[i] =(16 * GetHexNibble(ch1) + GetHexNibble(ch2));

				}
				catch(Exception)
				{
					return null;
				}
			}
			return byteItems;
		}

		public static int[] GetIntArray(string s)
		{
			string[] sa = s.Split(m_delim);
			int num= sa.Length;

			int[] int_array = new int[num];
				
			for (int i = 0;i<num;i++)
				int_array[i] = Convert.ToInt32(sa[i]);

			return int_array;
		}
		private static int GetHexNibble(char c) 
		{
			if(Char.IsDigit(c))
				return (c - '0');
			
			c = Char.ToLower(c);
			if(c >= 'a' && c <= 'f') 
				return (c + 10 - 'a');

			throw new Exception();

		}
	
		private static char[] m_delim = new char[] { ' ' };

	}
}
