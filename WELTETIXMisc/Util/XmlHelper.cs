using System.Xml;

namespace WELTETIX.Misc.Util
{
	public static class XmlHelper
	{
		/// <summary>
		/// The first element, root included, in depth-first order whose name is nodeName ("*" or
		/// null: any) and, when attrName is given, whose attribute attrName is present and equal
		/// to attrValue (null: any value). Null when there is none.
		/// </summary>
		public static XmlNode FindNode(XmlNode root, string nodeName, string attrName, string attrValue)
		{
			XmlElement e = root as XmlElement;
			if (e != null && (nodeName == null || nodeName == "*" || e.Name == nodeName))
			{
				XmlAttribute a = attrName == null ? null : e.GetAttributeNode(attrName);
				if (attrName == null || a != null && (attrValue == null || a.Value == attrValue))
					return e;
			}
			foreach (XmlNode child in root.ChildNodes)
			{
				XmlNode found = FindNode(child, nodeName, attrName, attrValue);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// An element named as the instruction, with the attributes its data declares, e.g.
		/// &lt;?assembly name="x" version="1.0"?&gt; gives &lt;assembly name="x" version="1.0"/&gt;.
		/// Null when the data is not a list of attributes.
		/// </summary>
		public static XmlNode XmlNodeFromProcessingInstruction(XmlProcessingInstruction pi)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.LoadXml("<" + pi.Name + " " + pi.Data + "/>");
			}
			catch (XmlException)
			{
				return null;
			}
			return doc.DocumentElement;
		}

		/// <summary>
		/// Attribute attribute of the node FindNode finds in the XML file, or null.
		/// </summary>
		public static string GetNodeAttribute(string file, string nodeName, string attrName, string attrValue, string attribute)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlElement e = FindNode(doc, nodeName, attrName, attrValue) as XmlElement;
			if (e == null || !e.HasAttribute(attribute))
				return null;
			return e.GetAttribute(attribute);
		}
	}
}
