using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using WELTETIX.Misc.Util;

namespace WELTETIX.BaseControls.XmlResource
{
	/// <summary>
	/// Writes a control's properties, and those of its child controls, into the attributes of
	/// their elements in an XML document (found by ControlID or Name, or else added). Other
	/// attributes and elements are kept.
	/// </summary>
	public class XmlFromControlUpdater
	{
		public XmlFromControlUpdater()
		{
		}

		public bool			UpdateXmlFromControl(XmlDocument doc, Control ctrl, PropertyHelper propertyHelper)
		{
			if (doc.DocumentElement == null)
				return false;

			Update(doc.DocumentElement, ctrl, propertyHelper);
			return true;
		}

		private void		Update(XmlElement parent, Control ctrl, PropertyHelper propertyHelper)
		{
			XmlElement elem = XmlResourceHelper.FindXmlNode(parent, ctrl);
			if (elem == null)
			{
				elem = parent.OwnerDocument.CreateElement(ctrl.GetType().Name);
				// Written as XmlResourceHelper.FindXmlNode finds it again: by ControlID where the
				// control has one, else by Name.
				elem.SetAttribute(Keywords.Name, ctrl.Name);
				string id = Properties.GetProperty(ctrl, Keywords.ControlId) as string;
				if (id != null)
					elem.SetAttribute(Keywords.ControlId, id);
				parent.AppendChild(elem);
			}

			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(ctrl))
			{
				// What a designer would save, and only in a form that reads back.
				if (pd.IsReadOnly || !pd.IsBrowsable || !pd.ShouldSerializeValue(ctrl) ||
					pd.SerializationVisibility == DesignerSerializationVisibility.Hidden)
					continue;

				string value = propertyHelper.GetProperty(ctrl, pd);
				if (value != null)
					elem.SetAttribute(pd.Name, value);
			}

			foreach (Control child in ctrl.Controls)
				Update(elem, child, propertyHelper);
		}
	}
}
