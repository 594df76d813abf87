/*
 * Converts fonts to and from strings in the invariant culture, using System.Drawing.FontConverter.
 */
using System.Drawing;

namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	public class FontConverter : ICustomConverter
	{
		public object FromString (string s)
		{
			try{
				System.Drawing.FontConverter conv = new System.Drawing.FontConverter ();
				// If the result is not a Font, or any exception is caught, the method returns
				// null.
				return conv.ConvertFromInvariantString (s) as Font;
			}
			catch{
			}
			return null;
		}
		
		public string ToString (object obj)
		{
			System.Drawing.FontConverter conv = new System.Drawing.FontConverter ();
			// This method has no try/catch, so unlike FromString any conversion exception is
			// passed on to the caller.
			return conv.ConvertToInvariantString (obj);
		}
		
	}
}
