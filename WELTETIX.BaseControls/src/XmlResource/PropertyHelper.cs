using System;
using System.ComponentModel;
using System.Drawing;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.XmlResource
{
	/// <summary>
	/// Sets and reads properties by name in their string form, through each property's
	/// TypeConverter. Image properties take a file name, looked up in the image locations.
	/// </summary>
	public class PropertyHelper
	{
		private ImageLocations			m_ImageLocations = new ImageLocations();

		public PropertyHelper()
		{
		}

		/// <summary>
		/// Where image file names are looked up (theme folders, ResourceManagers).
		/// </summary>
		public ImageLocations			ImageLocations
		{ get { return m_ImageLocations; } }

		/// <summary>
		/// Sets the named property from its string form. False when the object has no such
		/// writable property.
		/// </summary>
		public bool SetProperty(object obj, string name, string value)
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(obj)[name];
			if (pd == null || pd.IsReadOnly)
				return false;

			object v;
			if (typeof(Image).IsAssignableFrom(pd.PropertyType))
				v = m_ImageLocations.GetImage(value);
			else
				v = pd.Converter.ConvertFromInvariantString(value);

			pd.SetValue(obj, v);
			return true;
		}

		/// <summary>
		/// The string form of the property's value, or null when it is null or its converter
		/// cannot read it back from a string.
		/// </summary>
		public string GetProperty(object obj, PropertyDescriptor pd)
		{
			TypeConverter conv = pd.Converter;
			if (!conv.CanConvertFrom(typeof(string)) || !conv.CanConvertTo(typeof(string)))
				return null;

			object v = pd.GetValue(obj);
			return (v != null) ? conv.ConvertToInvariantString(v) : null;
		}
	}
}
