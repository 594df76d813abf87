using System;
using System.Collections;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Reads all theme entries of a type into a Hashtable.
	/// </summary>
	public interface IThemeReader
	{
		Hashtable Read(Type type);
	} // interface IThemeReader
} // namespace WELTETIX.BaseControls.Themes
