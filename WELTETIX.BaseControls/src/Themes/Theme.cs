using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using WELTETIX.BaseControls.Themes.TypeConverters;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// The theme store: objects kept by type and name. String values given for another type
	/// (as ThemeBuilder passes them) are converted with the theme's type converters.
	/// </summary>
	public class Theme : ITheme
	{
		#region Global Instance
		private static ITheme		s_Instance = new Theme();
		public static ITheme		GlobalInstance
		{
			get
			{
				return s_Instance;
			}
		}
		#endregion

		private Hashtable	m_Types = new Hashtable();
		private int			m_nUpdateCount = 0;

		public event ThemeChangedHandler ThemeChanged;

		public object GetObject(Type type, string name)
		{
			if (type == null || name == null)
				return null;

			Hashtable table = m_Types[type] as Hashtable;
			return (table != null) ? table[name] : null;
		}

		public void SetObject(Type type, string name, object obj)
		{
			string s = obj as string;
			if (s != null && type != typeof(string))
			{
				ICustomConverter conv = GetConverter(type);
				if (conv != null)
					obj = conv.FromString(s);
			}

			Hashtable table = m_Types[type] as Hashtable;
			if (table == null)
			{
				table = new Hashtable();
				m_Types[type] = table;
			}
			ThemeChangedType tct = table.ContainsKey(name) ? ThemeChangedType.ItemChanged : ThemeChangedType.ItemAdded;
			// Stored before the event, so handlers that read the item back find it.
			table[name] = obj;
			OnThemeChanged(new ThemeChangedEventArgs(tct, type, name, obj));
		}

		public bool RemoveObject(Type type, string name)
		{
			Hashtable table = m_Types[type] as Hashtable;
			if (table == null || name == null || !table.ContainsKey(name))
				return false;

			object obj = table[name];
			table.Remove(name);
			OnThemeChanged(new ThemeChangedEventArgs(ThemeChangedType.ItemDeleted, type, name, obj));
			return true;
		}

		public bool RemoveType(Type type)
		{
			if (!m_Types.ContainsKey(type))
				return false;

			m_Types.Remove(type);
			OnThemeChanged(new ThemeChangedEventArgs(ThemeChangedType.Reset, type, null, null));
			return true;
		}

		public bool RemoveAll()
		{
			m_Types.Clear();
			OnThemeChanged(new ThemeChangedEventArgs(ThemeChangedType.Reset, null, null, null));
			return true;
		}

		public IDictionaryEnumerator GetEnumerator(Type type)
		{
			Hashtable table = m_Types[type] as Hashtable;
			return (table != null) ? table.GetEnumerator() : new Hashtable().GetEnumerator();
		}

		public void BeginUpdate()
		{
			m_nUpdateCount++;
		}

		public void EndUpdate()
		{
			if (m_nUpdateCount > 0)
				m_nUpdateCount--;

			// All changes made during the update are reported as one reset.
			if (m_nUpdateCount == 0)
				OnThemeChanged(new ThemeChangedEventArgs(ThemeChangedType.Reset, null, null, null));
		}

		protected virtual void OnThemeChanged(ThemeChangedEventArgs e)
		{
			if (m_nUpdateCount == 0 && ThemeChanged != null)
				ThemeChanged(this, e);
		}

		/// <summary>
		/// The converter that reads a theme string for the given type, or null for none.
		/// </summary>
		private static ICustomConverter GetConverter(Type type)
		{
			if (type == typeof(Color))
				return new TypeConverters.ColorConverter();
			if (typeof(Image).IsAssignableFrom(type))
				return new TypeConverters.ImageConverter();
			if (type == typeof(Font))
				return new TypeConverters.FontConverter();
			if (typeof(ButtonImages).IsAssignableFrom(type))
				return new ImagesConverter(new TypeConverters.ImageConverter());
			if (type == typeof(Icon))
				return new TypeConverters.IconConverter();
			if (type == typeof(ColorBlend))
				return new ColorBlendConverter();
			if (type.IsEnum)
				return new CombinedEnumConverter(type);
			return null;
		}
	}
}
