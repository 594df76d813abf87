using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace WELTETIX.Translation
{
	/// <summary>
	/// Texts from XML files in folder: name.xml holds the default (English) texts, and
	/// name.&lt;culture&gt;.xml (e.g. name.de.xml, name.de-AT.xml) those of a culture. Each file is
	/// &lt;Translations&gt;&lt;Text key="..."&gt;text&lt;/Text&gt;...&lt;/Translations&gt;, read once on first
	/// use. A missing file has no texts.
	/// </summary>
	public class XmlTranslatorProvider : ITranslatorProvider
	{
		public XmlTranslatorProvider(string folder, string name)
		{
			m_Folder = folder;
			m_Name = name;
		}

		public string Localize(string key, CultureInfo culture)
		{
			string text;
			return GetTexts(culture.Name).TryGetValue(key, out text) ? text : null;
		}

		private Dictionary<string, string> GetTexts(string culture)
		{
			lock (m_Files)
			{
				Dictionary<string, string> texts;
				if (m_Files.TryGetValue(culture, out texts))
					return texts;
				texts = new Dictionary<string, string>();
				string file = Path.Combine(m_Folder, culture.Length == 0 ? m_Name + ".xml" : m_Name + "." + culture + ".xml");
				if (File.Exists(file))
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(file);
					foreach (XmlElement e in doc.SelectNodes("/Translations/Text"))
						texts[e.GetAttribute("key")] = e.InnerText;
				}
				m_Files[culture] = texts;
				return texts;
			}
		}

		private readonly string m_Folder;
		private readonly string m_Name;
		private readonly Dictionary<string, Dictionary<string, string>> m_Files = new Dictionary<string, Dictionary<string, string>>();
	}
}
