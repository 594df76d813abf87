/*
 * Builds a ButtonImages set from one file path. For each of eight button states it loads a sibling
 * image through the wrapped ImageConverter; ToString always yields an empty string.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using WELTETIX.Misc.IO;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.Themes.TypeConverters;

namespace WELTETIX.BaseControls.Themes.TypeConverters
{
	public class ImagesConverter : ICustomConverter
	{
		ImageConverter m_ImageConverter;

		public ImagesConverter(ImageConverter ic)
		{
			m_ImageConverter = ic;
		}

		object ICustomConverter.FromString(string s)
		{
			ButtonImages ht = new ButtonImages();
			LoadImage(ht, s, "Normal");
			LoadImage(ht, s, "MouseOver");
			LoadImage(ht, s, "Down");
			LoadImage(ht, s, "Disabled");
			LoadImage(ht, s, "Checked");
			LoadImage(ht, s, "CheckedMouseOver");
			LoadImage(ht, s, "CheckedDisabled");
			LoadImage(ht, s, "CheckedDown");
			return ht;
		}

		string ICustomConverter.ToString(object obj)
		{
			return string.Empty;
		}

		private void LoadImage(Hashtable images, string name, string state)
		{
			string dp = Path.GetDirectoryName(name);
			string baseName = Path.GetFileNameWithoutExtension(name);
			string e = Path.GetExtension(name);
			// The state name is inserted before the extension in the same folder, so skin/btn.png
			// gives skin/btnMouseOver.png for MouseOver.
			string f = baseName + state + e;
			images[state] = (Image)m_ImageConverter.FromString(Path.Combine(dp, f));
		}
	}
}
