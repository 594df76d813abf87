/*
 * Builds an Icon from a setting string. A parsable URI chooses the source by its scheme: file
 * paths are opened through the archive manager, and the "resource" scheme is looked up in a
 * ResourceManager. A string that does not parse as a URI, such as a relative path, is treated as a
 * file path. Any other scheme gives null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	public class IconConverter : ICustomConverter
	{
		#region ICustomConverter Members

		/// <summary>
		/// The scheme defaults to file so that the catch branch falls through to loading from a
		/// file; for a file URI, s becomes the local path.
		/// </summary>
		public object FromString(string s)
		{
			string scheme = System.Uri.UriSchemeFile;
			try
			{
				System.Uri uri = new System.Uri(s);
				scheme = uri.Scheme;
				s = uri.LocalPath;
			}
			catch (UriFormatException)
			{
				// not a valid URI, assume file
			}

			if (scheme == Uri.UriSchemeFile)
			{
				return this._GetIconFromFile(s);
			}
			else if (scheme == "resource")
			{
				return this._GetIconFromResource(s);
			}

      return null;
		}

		/// <summary>
		/// Conversion back to text is not supported and always yields an empty string.
		/// </summary>
		public string ToString(object obj)
		{
			return string.Empty;
		}

    #endregion

    #region Member functions
    private Icon _GetIconFromFile(string fname)
		{
      using (System.IO.Stream stream = ArchiveManager.GlobalInstance.OpenRead(fname))
      {
        // A missing file shows a message box and yields null instead of throwing.
        if (stream == null)
        {
          MessageBox.Show("Icon not found " + fname);
          return null;
        }

        return new Icon(stream);
      }
		}

    private Icon _GetIconFromResource(string name)
    {
      ResourceManager resources = new ResourceManager(typeof(System.Drawing.Icon));
      return resources.GetObject(name) as Icon;
    }
		#endregion
	}

}
