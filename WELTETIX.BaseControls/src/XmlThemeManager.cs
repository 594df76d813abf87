using System;
using System.Collections;
using System.IO;
using System.Xml;
using WELTETIX.Misc.Util;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.XmlResource;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Finds the themes in a folder and loads one into the global Theme. A theme is a subfolder
	/// or a .zip file holding the description file; its id is the folder or zip name. The
	/// description's tables are read by the ThemeBuilder; an element named "Renderers" (Name
	/// attribute) holds the theme's renderer objects, built by the XmlResourceManager.
	/// </summary>
	public class XmlThemeManager
	{
		#region Global Instance
		private static XmlThemeManager		s_Instance = new XmlThemeManager();
		public static XmlThemeManager		GlobalInstance
		{
			get { return s_Instance; }
		}
		#endregion

		public const string		RenderersName = "Renderers";

		private ArrayList		m_ThemeIds = new ArrayList();
		private Hashtable		m_ThemeFiles = new Hashtable();
		private string			m_CurrentThemeId;
		private string			m_CurrentLocation;

		public XmlThemeManager()
		{
		}

		/// <summary>
		/// The id of the loaded theme, or null before one is loaded.
		/// </summary>
		public string			CurrentThemeId
		{
			get { return m_CurrentThemeId; }
		}

		public void				ScanThemeInfos(string themesFolder, string descriptionFileName)
		{
			m_ThemeIds.Clear();
			m_ThemeFiles.Clear();

			ArchiveManager archive = ArchiveManager.GlobalInstance;
			// Folders come before zip files, so a folder wins over a zip of the same name.
			foreach (string dir in archive.GetDirectories(themesFolder))
			{
				string file = Path.Combine(dir, descriptionFileName);
				string id = Path.GetExtension(dir).ToLower() == ".zip" ? Path.GetFileNameWithoutExtension(dir) : Path.GetFileName(dir);
				if (!m_ThemeFiles.ContainsKey(id) && archive.FileExists(file))
				{
					m_ThemeIds.Add(id);
					m_ThemeFiles[id] = file;
				}
			}
		}

		/// <summary>
		/// Replaces the loaded theme; the controls redraw on the Reset it raises. An id not
		/// found gives the first theme found when fallBack is set, else nothing is loaded.
		/// </summary>
		public void				LoadTheme(string themeId, bool fallBack)
		{
			if (themeId == null || !m_ThemeFiles.ContainsKey(themeId))
			{
				if (!fallBack || m_ThemeIds.Count == 0)
					return;
				themeId = (string) m_ThemeIds[0];
			}

			string file = (string) m_ThemeFiles[themeId];
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			using (Stream stream = ArchiveManager.GlobalInstance.OpenRead(file))
			{
				doc.Load(stream);
			}

			// The theme's folder takes the previous theme's place among the image locations.
			XmlResourceManager resources = XmlResourceManager.GlobalInstance;
			if (m_CurrentLocation != null)
				resources.ImageLocations.Remove(m_CurrentLocation);
			m_CurrentLocation = Path.GetDirectoryName(file);
			resources.ImageLocations.Add(m_CurrentLocation);

			ITheme theme = Theme.GlobalInstance;
			theme.BeginUpdate();
			try
			{
				theme.RemoveAll();
				if (XmlHelper.FindNode(doc, "*", Keywords.Name, RenderersName) != null)
					resources.CreateObject(doc, RenderersName);
				else
					ThemeBuilder.LoadTheme(new XmlThemeReader(doc, resources.ImageLocations));
			}
			finally
			{
				theme.EndUpdate();
			}
			m_CurrentThemeId = themeId;
		}
	}
}
