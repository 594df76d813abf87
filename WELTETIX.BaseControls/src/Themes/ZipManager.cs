/*
 * Extends archive directory scanning so that zip files are listed next to real subdirectories and
 * can be browsed as read-only directories. GetDirectories adds every zip file that opens to the
 * base results. The nested DirectoryInfo resolves a subdirectory name to either a plain directory
 * or a ZipDirectoryInfo. ZipDirectoryInfo loads every entry into memory once, keyed by lower-cased
 * name, and its child instances share that table, narrowing the view by a '/'-separated
 * subdirectory prefix. Wildcard patterns become anchored, case-insensitive regular expressions.
 */
using System;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Implements a ArchiveManager to scan and show the themes from a Zip file.
	/// </summary>
	internal class ZipManager : ArchiveManager
	{
		public override string[] GetDirectories(string strDir, string pattern)
		{
			string[] subDirs = base.GetDirectories (strDir, pattern);

			// search for zip-files
			IDirectoryInfo di = GetDirectoryInfo(strDir);
			if (di == null)
			{
				return subDirs;
			}
			// Inside a zip, no nested zip files are looked for, and the base results are returned
			// unchanged.
			if (di.GetType() == typeof(ZipDirectoryInfo))
			{
				return subDirs;
			}

			ArrayList zipFiles = new ArrayList();
			foreach (string name in di.GetFiles(pattern))
			{
				if (IsZipFile(name))
				{
					try{
						// Opening the file serves as a validity test: a .zip name that fails to
						// open is left out.
						new ZipFile(OpenRead(name));
						zipFiles.Add(name);
					}catch(Exception)
					{
					}
				}
			}

			// build the result
			string [] dirs = new string[subDirs.Length + zipFiles.Count];
			// Real subdirectories come first, then the zip files in scan order.
			System.Array.Copy(subDirs, dirs, subDirs.Length);
			zipFiles.CopyTo(dirs, subDirs.Length);
			return dirs;
		}

		protected override IDirectoryInfo CreateDirectoryInfo(string dir)
		{
			return new DirectoryInfo(dir, this);
		}

		// helpers

		private static bool IsZipFile(string name)
		{
			// The extension check ignores case, so "Theme.ZIP" counts.
			return System.IO.Path.GetExtension(name).ToLower() == ".zip";
		}

		// Nested Types

		protected class DirectoryInfo : ArchiveManager.DirectoryInfo
		{
			private ZipManager m_ZipManager;

			public DirectoryInfo(string dir, ZipManager zm)
				: base (dir)
			{
				m_ZipManager = zm;
			}

			public override IDirectoryInfo CreateSubDirectoryInfo(string subdir)
			{
				string targetDir = Path.Combine(Name, subdir);

				// A real directory wins over a zip file, and the result keeps the same manager so
				// zip files inside it are still found.
				if (Directory.Exists(targetDir))
				{
					return new ZipManager.DirectoryInfo(targetDir, m_ZipManager);
				}

				if (File.Exists(targetDir) && IsZipFile(targetDir))
				{
					try {
						// A zip file that fails to load yields null, the same as a missing
						// subdirectory.
						return new ZipDirectoryInfo(targetDir);
					} catch {}
				}

				return null;
			}
		}

		private class __ZipEntry
		{
			private string m_Name;
			private int m_Size;
			private byte[] m_Buf;

			/// <summary>
			/// Copies the whole entry into a buffer, so later streams no longer read from the
			/// archive.
			/// </summary>
			public __ZipEntry(ZipFile zipfile, ZipEntry e)
			{
				m_Name = e.Name;
				m_Size = (int) e.Size;
				m_Buf = new byte[m_Size];

				Stream st = zipfile.GetInputStream(e);
				int count = m_Size;
				while (count > 0)
				{
					// Read may return fewer bytes than asked, so reading continues at offset
					// m_Size - count; for example 100 bytes may arrive as 60, then 40.
					count -= st.Read(m_Buf, m_Size - count, count);
				}
			}

			public string Name
			{
				get { return m_Name; }
			}

			/// <summary>
			/// Each call gives a new stream at position 0 over the same buffer.
			/// </summary>
			public Stream GetStream()
			{
				return new MemoryStream(m_Buf);
			}
		}

		private class ZipDirectoryInfo : IDirectoryInfo
		{
			private string m_Name;
			private Hashtable m_ZipEntries;
			private string m_SubDirectory;


			public ZipDirectoryInfo(string fname)
			{
				m_Name = fname;

				ZipFile zf = new ZipFile(fname);
				m_ZipEntries = new Hashtable();
				m_SubDirectory = string.Empty;
				foreach (ZipEntry e in zf)
				{
					DictionaryEntry de = new DictionaryEntry();
					// Lower-cased keys make lookups case-insensitive; of two names differing only
					// in case, the later one is kept.
					de.Key = e.Name.ToLower();
					de.Value = new __ZipEntry(zf, e);
					m_ZipEntries[de.Key] = de.Value;
				}
			}

			public ZipDirectoryInfo(ZipDirectoryInfo parent, string subdir)
			{
				m_Name = parent.m_Name;
				// The entry table is shared, not reloaded; a child differs only in m_SubDirectory.
				m_ZipEntries = parent.m_ZipEntries;
				m_SubDirectory = subdir;
			}


			public Stream OpenRead(string fname)
			{
				__ZipEntry e = GetEntry(fname);
				if (e != null)
				{
					return e.GetStream();
				}

				return null;
			}

			public string[] GetFiles(string pattern)
			{
				if (pattern == null || pattern == String.Empty)
				{
					// "?*" translates to ^..*$, which matches any name of one or more characters.
					pattern = "?*";
				}

				if (m_SubDirectory != String.Empty)
				{
					// Entry names are full paths inside the archive, so the subdirectory is put in
					// front of the pattern; the translated '*' also matches '/', so entries in
					// deeper folders match too.
					pattern = m_SubDirectory + '/' + pattern;
				}

				Regex rex = TranslatePattern(pattern);

				ArrayList fNames = new ArrayList();
				// Results join the archive path, the platform separator and the entry name with
				// its '/' separators, such as "t.zip" + separator + "blue/a.png".
				string prefix = m_Name + Path.DirectorySeparatorChar;

				foreach (DictionaryEntry de in m_ZipEntries)
				{
					string fname = ((__ZipEntry) de.Value).Name;
					if (rex.IsMatch(fname))
					{
						fNames.Add(prefix + fname);
					}
				}
				
				return (string[]) fNames.ToArray(typeof(string));
			}

			public string[] GetDirectories(string pattern)
			{
				if (pattern == null || pattern == String.Empty)
				{
					pattern = "?*";
				}

				string prefix = GetDirectory();
				if (prefix != String.Empty)
				{
					prefix += Path.DirectorySeparatorChar;
				}

				// The filter is lower-cased and the test below lower-cases each entry name, so
				// matching ignores case.
				string dirFilter = m_SubDirectory.ToLower();
				if (dirFilter != String.Empty)
				{
					dirFilter += '/';
				}

				// Skips the filter (with its separator) before the directory name is taken from
				// the entry name.
				int startLen = dirFilter.Length;

				Regex rex = TranslatePattern(pattern);
				Hashtable dNames = new Hashtable();
				foreach (DictionaryEntry de in m_ZipEntries)
				{
					string fname = ((__ZipEntry) de.Value).Name;
					if (fname.ToLower().StartsWith(dirFilter))
					{
						// Only entries with another '/' after the filter lie in a subdirectory.
						// Example: filter "skins/" (startLen 6) and entry "skins/blue/a.png" find
						// '/' at 10 and yield "blue".
						int n = fname.IndexOf('/', startLen);
						if (n >= 0)
						{
							fname = fname.Substring(startLen, n - startLen);

							if (rex.IsMatch(fname))
							{
								string key = fname.ToLower();
								// Many entries share a folder; the lower-cased key keeps the first
								// spelling seen.
								if (dNames.ContainsKey(key) == false)
								{
									dNames.Add(key, prefix + fname);
								}
							}
						}
					}
				}

				string[] s = new string[dNames.Count];
				dNames.Values.CopyTo(s, 0);

				return s;
			}

			public IDirectoryInfo CreateSubDirectoryInfo(string subdir)
			{
				// Keys are lower-case, so the requested name is lower-cased too, and the current
				// m_SubDirectory is prefixed to form the full path inside the archive.
				subdir = subdir.ToLower();
				if (m_SubDirectory != string.Empty)
					subdir = m_SubDirectory + '/' + subdir;
				foreach (DictionaryEntry de in m_ZipEntries)
				{
					// GetDirectoryName may return backslashes, so they become '/' before
					// comparing; root entries have an empty name and are skipped. A folder is
					// found only when some entry sits directly in it.
					string dname = Path.GetDirectoryName((string) de.Key);
					if (dname == null) continue;
					if (dname == string.Empty) continue;
					if (dname.Replace('\\', '/') == subdir)
					{
						return new ZipDirectoryInfo(this, subdir);
					}
				}

				return null;
			}

			// helpers

			private string GetDirectory()
			{
				// Serves as the result prefix in GetDirectories, such as "t.zip" and "skins"
				// joined by the platform separator.
				return Path.Combine(m_Name, m_SubDirectory);
			}

			private __ZipEntry GetEntry(string fname)
			{
				string prefix = m_SubDirectory;
				if (prefix != String.Empty)
				{
					fname = prefix + '/' + fname;
				}

				// The Hashtable indexer yields null for an unknown name, which OpenRead passes on.
				return (__ZipEntry) m_ZipEntries[fname.ToLower()];
			}

			private Regex TranslatePattern(string pattern)
			{
				// Escaping first keeps metacharacters such as '.' literal; only the escaped '*'
				// and '?' become wildcards again, so "*.xml" becomes ^.*\.xml$.
				pattern = Regex.Escape(pattern);
				pattern = pattern.Replace(@"\*", ".*");
				pattern = pattern.Replace(@"\?", ".");

				return new Regex("^" + pattern + "$", RegexOptions.IgnoreCase);
			} 

		}
	}
}
