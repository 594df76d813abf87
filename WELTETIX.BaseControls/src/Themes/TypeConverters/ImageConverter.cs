using System.Drawing;
using System.IO;

namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	/// <summary>
	/// Reads an image from a path through the ArchiveManager, so folders and zip files both
	/// serve; a missing file gives null.
	/// </summary>
	public class ImageConverter : ICustomConverter
	{
		public object FromString(string s)
		{
			if (s == null || s == string.Empty)
				return null;

			MemoryStream copy = new MemoryStream();
			using (Stream stream = ArchiveManager.GlobalInstance.OpenRead(s))
			{
				if (stream == null)
					return null;

				byte[] buffer = new byte[8192];
				int n;
				while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
					copy.Write(buffer, 0, n);
			}
			// The copy stays open for the image's lifetime, as Image.FromStream needs.
			copy.Position = 0;
			return Image.FromStream(copy);
		}

		/// <summary>
		/// An image does not know its path, so it is written back as an empty string.
		/// </summary>
		public string ToString(object obj)
		{
			return string.Empty;
		}
	}
}
