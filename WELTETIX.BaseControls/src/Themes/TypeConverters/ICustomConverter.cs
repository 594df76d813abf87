/*
 * Declares a two-way conversion between theme values and their string form; ImagesConverter
 * implements it.
 */
using System.Drawing.Design;
using WELTETIX.Misc.IO;
using WELTETIX.BaseControls.Themes.ImageEditor.ContentTypes;

namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	#region interface ICustomConverter

	public interface ICustomConverter
	{
		object FromString(string s);

		string ToString(object obj);
	}

	#endregion
}
