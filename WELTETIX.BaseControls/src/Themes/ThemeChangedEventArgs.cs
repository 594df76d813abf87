using System;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Event arguments for the ThemeChanged event.
	/// </summary>
	public class ThemeChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The ThemeChangedType decides how Name and Item are read: a theme id and item for a theme
		/// change, an item name and its old or new value for an item change.
		/// </summary>
		private object m_Item;
		private string m_Name;
		private Type m_Type;
		private ThemeChangedType m_ThemeChangedType;

		/// <summary>
		/// Initializes a new instance of the ThemeChangedEventArgs class.
		/// </summary>
		/// <param name="tct">The type of the event.</param>
		/// <param name="type">The Type under which is the item in the Theme.</param>
		/// <param name="name">Theme ID</param>
		/// <param name="item">Theme item.</param>
		public ThemeChangedEventArgs (ThemeChangedType tct, Type type, string name, object item)
		{
			// Values are stored as given; null arguments are not checked.
			m_ThemeChangedType = tct;
			m_Type = type;
			m_Name = name;
			m_Item = item;
		}

		/// <summary>
		/// The type of the event.
		/// </summary>
		public ThemeChangedType ThemeChangedType
		{
			get
			{
				return m_ThemeChangedType;
			}
		}

		/// <summary>
		/// The Type in the theme list under which the item was added.
		/// </summary>
		public Type Type
		{
			get
			{
				return m_Type;
			}
		}

		/// <summary>
		/// If a theme was changed, its id.
		/// If an item was changed, its name.
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
		}

		/// <summary>
		/// For a ThemeChanged event, it is a theme item reference.
		/// For an ItemXXX event, it is either an old or a new theme item.
		/// </summary>
		public object Item
		{
			get
			{
				return m_Item;
			}
		}
	}
}
