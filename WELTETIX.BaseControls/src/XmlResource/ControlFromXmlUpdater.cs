using System.Windows.Forms;
using System.Xml;

namespace WELTETIX.BaseControls.XmlResource
{
	/// <summary>
	/// Sets a control's properties, and those of its child controls, from the attributes of
	/// their elements in an XML document (found by ControlID or Name).
	/// </summary>
	public class ControlFromXmlUpdater
	{
		public ControlFromXmlUpdater()
		{
		}

		/// <summary>
		/// False when the document holds no element for the control.
		/// </summary>
		public bool			UpdateControlFromXml(Control ctrl, XmlDocument doc, PropertyHelper propertyHelper)
		{
			XmlElement elem = XmlResourceHelper.FindXmlNode(doc.DocumentElement, ctrl);
			if (elem == null)
				return false;

			Update(elem, ctrl, propertyHelper);
			return true;
		}

		private void		Update(XmlElement elem, Control ctrl, PropertyHelper propertyHelper)
		{
			foreach (XmlAttribute attr in elem.Attributes)
			{
				// The attributes that find the element are not set; unknown ones are left alone.
				if (attr.Name != Keywords.Name && attr.Name != Keywords.ControlId)
					propertyHelper.SetProperty(ctrl, attr.Name, attr.Value);
			}

			foreach (Control child in ctrl.Controls)
			{
				XmlElement childElem = XmlResourceHelper.FindXmlNode(elem, child);
				if (childElem != null)
					Update(childElem, child, propertyHelper);
			}
		}
	}
}
