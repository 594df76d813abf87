/*
 * Resolves file and directory paths to directory objects, caches each one under its lower-cased
 * full path, and answers open, exists and list requests through them. Resolution walks up from a
 * path to the nearest ancestor that is cached or exists on disk, then walks back down, building
 * and caching each subdirectory. Subclasses can override CreateDirectoryInfo, and the default
 * global instance is a ZipManager. Reset empties the cache.
 */
using System;
using System.IO;
using System.Collections;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Summary description for ZipManager.
	/// </summary>
	public class ArchiveManager
	{
		#region Global Instance
		private static ArchiveManager		s_Instance;
		public static ArchiveManager	GlobalInstance
		{
			get
			{
				// Double-checked locking creates the global instance only once across threads.
				if (s_Instance == null)
				{
					lock (typeof(ArchiveManager))
					{
						if (s_Instance == null)
						{
							s_Instance = new ZipManager(); // Derived type
						}
					}
				}
				return s_Instance;
			}
			set
			{
				lock (typeof(ArchiveManager))
				{
					s_Instance = value;
				}
			}
		}
		#endregion

		public virtual Stream		OpenRead(string path)
		{
			IDirectoryInfo info	= GetDirectoryInfo(Path.GetDirectoryName(path));
			// Returns null when the directory part cannot be resolved. A bare file name gives an
			// empty directory name, and so also gives null.
			return (info != null) ? info.OpenRead(Path.GetFileName(path)) : null;
		}

		public virtual bool		FileExists(string path)
		{
			IDirectoryInfo info	= GetDirectoryInfo(Path.GetDirectoryName(path));
			if (info == null)
				return false;

			return info.GetFiles(Path.GetFileName(path)).Length > 0;
		}

		//			impl of System.IO.Directory
		public virtual string[]	GetFiles(string strDir)
		{
			return GetFiles(strDir, null);
		}
		public virtual string[]	GetFiles(string strDir, string pattern)
		{
			IDirectoryInfo info	= GetDirectoryInfo(strDir);
			return (info == null) ? new string[0] : info.GetFiles(pattern);
		}

		public virtual bool		DirectoryExists(string path)
		{
			IDirectoryInfo info	= GetDirectoryInfo(Path.GetDirectoryName(path));
			if (info == null)
				return false;
			// A directory is checked by listing its parent's subdirectories that match the final
			// path segment.
			return info.GetDirectories(Path.GetFileName(path)).Length > 0;
		}
		public virtual string[]	GetDirectories(string strDir)
		{
			return GetDirectories(strDir, null);
		}
		public virtual string[]	GetDirectories(string strDir, string pattern)
		{
			IDirectoryInfo info	= GetDirectoryInfo(strDir);
			return (info == null) ? new string[0] : info.GetDirectories(pattern);
		}

		public virtual void		Reset()
		{
			m_tab.Clear();
		}
		protected virtual IDirectoryInfo CreateDirectoryInfo(string dir)
		{
			return new DirectoryInfo(dir);
		}

		protected IDirectoryInfo GetDirectoryInfo(string dir)
		{
			// An empty directory name never resolves.
			if (dir == string.Empty)
				return null;

			dir = Path.GetFullPath(dir);

			// fetch directly
			IDirectoryInfo s = m_tab[dir.ToLower()] as IDirectoryInfo;
			if (s != null)
				return s;

			// Example: for C:\a\b\c with only C:\a known, the names collect as [b, c]; the walk
			// stops at C:\a and then creates and caches C:\a\b and C:\a\b\c.
			ArrayList vecElems = new ArrayList();
			while (dir != string.Empty)
			{
				vecElems.Insert(0, Path.GetFileName(dir));

				dir = Path.GetDirectoryName(dir);
				// Above the root, GetDirectoryName returns null and the lookup fails with null.
				if (dir == null)
					break;

				// existing element?
				s = m_tab[dir.ToLower()] as IDirectoryInfo;
				if (s == null)
				{
					if (System.IO.Directory.Exists(dir))
					{
						s = CreateDirectoryInfo(dir);
					}
				}

				// if we have found an element, we can go onto the next ...
				if (s != null) 
				{
					// ... process path
					foreach (string subdir in vecElems)
					{
						try
						{
							s = s.CreateSubDirectoryInfo(subdir);
						}
						catch
						{
							// If building any level throws, or a subdirectory does not exist, the
							// whole lookup gives null.
							return null;
						}

						if (s == null)
							return null;

						dir = Path.Combine(dir, subdir);
						m_tab[dir.ToLower()] = s;
					}					
					return s;
				}
			}		
			return null;
		}
        
		protected interface IDirectoryInfo
		{
			Stream			OpenRead(string fname);
			string[]		GetFiles(string pattern);
			string[]		GetDirectories(string pattern);
			IDirectoryInfo	CreateSubDirectoryInfo(string subdir);
		}

		protected class DirectoryInfo : IDirectoryInfo
		{
			private string			m_name;
			public string			Name
			{
				get { return m_name; }
			}

			public DirectoryInfo(string dir)
			{
				m_name = dir;
			}
			public Stream OpenRead(string fname)
			{
				return System.IO.File.OpenRead(Path.Combine(m_name, fname));
			}
			public string[] GetFiles(string pattern)
			{
				// A null pattern lists every entry.
				return Directory.GetFiles(m_name, (pattern != null) ? pattern : "*");
			}
			public string[] GetDirectories(string pattern)
			{
				return Directory.GetDirectories(m_name, (pattern != null) ? pattern : "*");
			}
			public virtual IDirectoryInfo CreateSubDirectoryInfo(string subdir)
			{
				string newDirPath = Path.Combine(m_name, subdir);
				if (!System.IO.Directory.Exists(newDirPath))
					return null;

				return new DirectoryInfo(newDirPath);
			}
		}

		private Hashtable		m_tab = new Hashtable();
		private char[]			m_separator = new char[] {System.IO.Path.DirectorySeparatorChar};
	}
}
