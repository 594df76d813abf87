using System.ComponentModel;

namespace WELTETIX.Misc.Util
{
	public static class Properties
	{
		/// <summary>
		/// The value of obj's property name, or null when obj is null or has no such property.
		/// </summary>
		public static object GetProperty(object obj, string name)
		{
			if (obj == null || name == null)
				return null;
			PropertyDescriptor p = TypeDescriptor.GetProperties(obj)[name];
			return p == null ? null : p.GetValue(obj);
		}
	}
}
