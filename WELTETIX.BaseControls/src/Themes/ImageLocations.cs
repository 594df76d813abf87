/*
 * Ordered list of image sources. String entries are directories read through the global
 * ArchiveManager, ResourceManager entries are resource sets, and other entries are passed over.
 * GetImage tries the entries in list order and returns the first image found, or null.
 */
using System.Collections;
using System.IO;
using System.Drawing;
using System.Resources;

using WELTETIX.BaseControls.Themes.TypeConverters;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.Themes
{
	public class ImageLocations: ArrayList
	{
		public Image GetImage(string name)
		{
			foreach(object location in this)
			{
				Image image = GetImageFromDirectory(location, name);
				if(image!=null)
					return image;

				image = GetImageFromResource(location, name);
				if(image!=null)
					return image;
			}
			return null;
		}
		
		private Image GetImageFromDirectory(object objDir, string name)
		{
			string dir = objDir as string;
			if(dir==null)
				return null;

			// Rooted names are not looked up in directories.
			if(Path.IsPathRooted(name))
				return null;

			string path = Path.Combine(dir, name);
			Stream stream = ArchiveManager.GlobalInstance.OpenRead(path);
			if(stream==null)
				return null;
			
			return Image.FromStream(stream);
		}

		private Image GetImageFromResource(object objResourceManager, string name)
		{
			ResourceManager resman = objResourceManager as ResourceManager;
			if(resman==null)
				return null;

			return resman.GetObject(name) as Image;
		}
		
	}
}
