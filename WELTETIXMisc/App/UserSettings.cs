/*
 * Load in the constructor reads the file into a two-level dictionary of section and entry, and
 * every GetValue reads only that dictionary. The int and bool overloads go through the string
 * overload and parse its result, falling back to the default when parsing fails. Each SetValue
 * changes the dictionary under its lock, then writes the whole file again through Save when
 * AutoSave is on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace WELTETIX.Misc.App
{
	/// <summary>
	/// The user's settings of the running program, one XML file per user:
	/// &lt;ApplicationData&gt;/WELTETIX/&lt;entry assembly name&gt;/UserSettings.xml, holding
	/// &lt;UserSettings&gt;&lt;Section name=".."&gt;&lt;Entry name=".."&gt;value&lt;/Entry&gt;...
	/// The last instance created is Global; without one, Global creates it on first use.
	/// </summary>
	public class UserSettings : IProfile
	{
		public UserSettings()
		{
			// GetEntryAssembly can return null, so this library's own assembly then supplies the
			// folder name.
			string name = (Assembly.GetEntryAssembly() ?? typeof(UserSettings).Assembly).GetName().Name;
			m_FileName = Path.Combine(Path.Combine(Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WELTETIX"), name), "UserSettings.xml");
			Load();
			// This is set only after Load, so Global never refers to an instance whose file has
			// not been read yet; each newer instance replaces it.
			s_Global = this;
		}

		public static UserSettings Global
		{
			get
			{
				lock (s_Lock)
				{
					// The constructor stores itself in s_Global, so the new object is not assigned
					// here.
					if (s_Global == null)
						new UserSettings();
					return s_Global;
				}
			}
		}

		/// <summary>
		/// When true (the default) every SetValue writes the file at once.
		/// </summary>
		public bool AutoSave
		{
			get { return m_AutoSave; }
			set { m_AutoSave = value; }
		}

		public string GetValue(string section, string entry, string defaultValue)
		{
			lock (m_Sections)
			{
				Dictionary<string, string> entries;
				string value;
				if (m_Sections.TryGetValue(section, out entries) && entries.TryGetValue(entry, out value))
					return value;
				return defaultValue;
			}
		}

		public int GetValue(string section, string entry, int defaultValue)
		{
			int value;
			// A missing entry gives null, which fails TryParse and so returns the default; for
			// example, " 42 " gives 42, while "4.2" or "" gives the default.
			string text = GetValue(section, entry, (string)null);
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public bool GetValue(string section, string entry, bool defaultValue)
		{
			bool value;
			// bool.TryParse ignores case, so the "True" and "False" written by the bool SetValue
			// read back correctly.
			return bool.TryParse(GetValue(section, entry, (string)null), out value) ? value : defaultValue;
		}

		public void SetValue(string section, string entry, string value)
		{
			lock (m_Sections)
			{
				Dictionary<string, string> entries;
				if (!m_Sections.TryGetValue(section, out entries))
					m_Sections[section] = entries = new Dictionary<string, string>();
				// null removes the entry, so it reads back as the default.
				if (value == null)
					entries.Remove(entry);
				else
					entries[entry] = value;
			}
			// Save takes the lock again while it builds the XML, and it writes the file outside
			// that lock.
			if (m_AutoSave)
				Save();
		}

		public void SetValue(string section, string entry, int value)
		{
			// The invariant culture keeps the text the same in every culture, so the int GetValue
			// parses it back.
			SetValue(section, entry, value.ToString(CultureInfo.InvariantCulture));
		}

		public void SetValue(string section, string entry, bool value)
		{
			SetValue(section, entry, value.ToString());
		}

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("UserSettings");
			doc.AppendChild(root);
			lock (m_Sections)
			{
				foreach (KeyValuePair<string, Dictionary<string, string>> section in m_Sections)
				{
					XmlElement s = doc.CreateElement("Section");
					s.SetAttribute("name", section.Key);
					root.AppendChild(s);
					foreach (KeyValuePair<string, string> entry in section.Value)
					{
						XmlElement e = doc.CreateElement("Entry");
						e.SetAttribute("name", entry.Key);
						e.InnerText = entry.Value;
						s.AppendChild(e);
					}
				}
			}
			// This creates the folder on the first save and does nothing when the folder already
			// exists.
			Directory.CreateDirectory(Path.GetDirectoryName(m_FileName));
			doc.Save(m_FileName);
		}

		private void Load()
		{
			if (!File.Exists(m_FileName))
				return;
			XmlDocument doc = new XmlDocument();
			// White space inside a value is kept as written.
			doc.PreserveWhitespace = true;
			try
			{
				doc.Load(m_FileName);
			}
			catch (XmlException)
			{
				// An unreadable file counts as none; the next Save replaces it.
				return;
			}
			foreach (XmlElement s in doc.SelectNodes("/UserSettings/Section"))
			{
				Dictionary<string, string> entries = new Dictionary<string, string>();
				// A repeated section name replaces the entries read for the earlier one.
				m_Sections[s.GetAttribute("name")] = entries;
				// For a repeated entry name, the last value in the file is kept.
				foreach (XmlElement e in s.SelectNodes("Entry"))
					entries[e.GetAttribute("name")] = e.InnerText;
			}
		}

		private static UserSettings s_Global;
		private static readonly object s_Lock = new object();

		private readonly string m_FileName;
		private bool m_AutoSave = true;
		/// <summary>
		/// The outer key is the section name and the inner key is the entry name; every read, write
		/// and Save locks this object.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, string>> m_Sections = new Dictionary<string, Dictionary<string, string>>();
	}
}
