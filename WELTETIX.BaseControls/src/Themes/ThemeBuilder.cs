using System.Collections;
using System.Drawing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// This class can use an <seealso cref="IThemeReader"/> to populate
	/// data into an <seealso cref="Theme"/>.
	/// </summary>
	public class ThemeBuilder
	{
		/// <summary>
		/// Reads all common types from the specified reader.
		/// </summary>
		/// <param name="reader">Source</param>
        public static void LoadTheme( IThemeReader reader )
        {
            // The order sets the order of SetObject calls; a key present for several types is
            // stored once per type.
            LoadTheme( reader, typeof( Color ) );
            LoadTheme( reader, typeof( Image ) );
			LoadTheme( reader, typeof( Font ) );
			LoadTheme( reader, typeof( ButtonImages ) );
			
		}

		/// <summary>
		/// Reads all entries of the specified type from an <seealso cref="IThemeReader"/>.
		/// </summary>
		/// <param name="reader">Source</param>
		/// <param name="type">Type</param>
		public static void LoadTheme( IThemeReader reader, System.Type type )
		{
			ITheme theme = Theme.GlobalInstance;
			
			Hashtable table = reader.Read( type );
			// A null table means the reader has nothing for this type, and it is skipped without
			// error.
			if( table == null )
				return;

			IDictionaryEnumerator it = table.GetEnumerator();
			while( it.MoveNext() )
			{
				theme.SetObject( type, (string) it.Key, it.Value );
			}
		}
	}
}
