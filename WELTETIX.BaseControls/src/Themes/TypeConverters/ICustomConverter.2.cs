// System namespaces
using System;

namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	/// <summary>
	/// Interface to describe custom type convertors for use with the theme reader.
	/// </summary>
	public interface ICustomConverter
	{
		/// <summary>
		/// Convert the object from the string representation.
		/// </summary>
		/// <param name="s">Read data.</param>
		/// <returns>Appropriate object.</returns>
		object FromString( string s );

		/// <summary>
		/// Convert the object to the string representation.
		/// </summary>
		/// <param name="obj">Object to convert.</param>
		/// <returns>Appropriate string.</returns>
		string ToString( object obj );
	}
}
