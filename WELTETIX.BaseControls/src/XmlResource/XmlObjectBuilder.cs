using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.XmlResource
{
	/// <summary>
	/// Builds an object tree from XML. The element name is the type (found through the namespace
	/// mapping), attributes set properties, and a child element fills the property it is named
	/// after, or else is built as an object and added to its parent (a control's Controls, or a
	/// list). An object whose class carries a ThemeTypeAttribute and whose element has a Name is
	/// put into the Theme under that name.
	/// </summary>
	public class XmlObjectBuilder
	{
		private PropertyHelper			m_PropertyHelper = new PropertyHelper();
		private XmlNamespaceMapping		m_XmlNamespaceMapping = new XmlNamespaceMapping();

		public XmlObjectBuilder()
		{
		}

		public PropertyHelper			PropertyHelper
		{
			get { return m_PropertyHelper; }
			set { m_PropertyHelper = value; }
		}

		public XmlNamespaceMapping		XmlNamespaceMapping
		{
			get { return m_XmlNamespaceMapping; }
			set { m_XmlNamespaceMapping = value; }
		}

		public event PostCreateObjectEventHandler	PostCreateObjectHandler;

		public object		CreateObjectTree(XmlElement elem)
		{
			Type type = m_XmlNamespaceMapping.FindType(elem.Name);
			if (type == null)
				XmlResourceHelper.Error(string.Format("Unknown type \"{0}\".", elem.Name));

			object obj = Activator.CreateInstance(type);
			Fill(obj, elem);

			string name = elem.GetAttribute(Keywords.Name);
			ThemeTypeAttribute themeType = (ThemeTypeAttribute) Attribute.GetCustomAttribute(type, typeof(ThemeTypeAttribute));
			if (themeType != null && name != string.Empty)
				Theme.GlobalInstance.SetObject(themeType.Type, name, obj);

			if (PostCreateObjectHandler != null)
				PostCreateObjectHandler(this, new PostCreateObjectEventArgs(obj, elem));
			return obj;
		}

		private void		Fill(object obj, XmlElement elem)
		{
			foreach (XmlAttribute attr in elem.Attributes)
			{
				// Name also names objects that have no Name property.
				if (!m_PropertyHelper.SetProperty(obj, attr.Name, attr.Value) && attr.Name != Keywords.Name)
					XmlResourceHelper.Error(string.Format("\"{0}\" has no property \"{1}\".", elem.Name, attr.Name));
			}

			foreach (XmlNode node in elem.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
					continue;

				PropertyDescriptor pd = TypeDescriptor.GetProperties(obj)[child.Name];
				if (pd != null)
				{
					// The property's object is filled in place, or made when there is none.
					object value = pd.GetValue(obj);
					if (value == null)
						value = Activator.CreateInstance(pd.PropertyType);
					Fill(value, child);
					if (!pd.IsReadOnly)
						pd.SetValue(obj, value);
					continue;
				}

				object item = CreateObjectTree(child);
				if (obj is Control && item is Control)
					((Control) obj).Controls.Add((Control) item);
				else if (obj is IList)
					((IList) obj).Add(item);
				else
					XmlResourceHelper.Error(string.Format("\"{0}\" cannot hold \"{1}\".", elem.Name, child.Name));
			}
		}
	}
}
