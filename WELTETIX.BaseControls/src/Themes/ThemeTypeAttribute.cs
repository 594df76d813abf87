using System;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Declares the interfaces type for which the Theme class is implemented.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ThemeTypeAttribute : Attribute
	{
		/// <summary>
		/// The interface type this theme class implements, read from the ThemeType attribute.
		/// </summary>
		private Type m_Type;

		public ThemeTypeAttribute(Type type)
		{
			m_Type = type;
		}

		public Type Type
		{
			get { return m_Type; }
		}
	}
}
