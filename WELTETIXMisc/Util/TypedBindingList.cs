using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// A BindingList that describes its items by T, also while it is empty; for an interface T
	/// the properties of the interfaces it extends are included.
	/// </summary>
	public class TypedBindingList<T> : BindingList<T>, ITypedList
	{
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(typeof(T)))
				list.Add(p);
			if (typeof(T).IsInterface)
				foreach (Type i in typeof(T).GetInterfaces())
					foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(i))
						list.Add(p);
			return new PropertyDescriptorCollection(list.ToArray());
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return typeof(T).Name;
		}
	}
}
