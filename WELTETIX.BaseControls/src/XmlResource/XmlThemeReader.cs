/*
 * Reads theme tables from an XML document for the theme loader. A table is the first Table element
 * whose type attribute equals the requested type's short Name, and each Entry child contributes an
 * id and value string to the returned Hashtable. When no table matches, Read returns null. Values
 * for image, button-image and icon types are rewritten to paths found under the image locations.
 */
using System;
using System.Xml;
using System.Collections;
using System.Drawing;

using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.XmlResource
{
	/// <summary>
	/// Summary description for XmlThemeReader.
	/// </summary>
	public class XmlThemeReader : IThemeReader
	{
		private XmlDocument m_doc;
		private ImageLocations			m_ImageLocations;

		/// <summary>
		/// construct an xml theme reader.
		/// </summary>
		// doc :		XML document containing the file
		public			XmlThemeReader(XmlDocument doc, ImageLocations ImageLocations)
		{
			m_doc = doc;
			m_ImageLocations = ImageLocations;
		}

		/// <summary>
		/// Read a specific theme.
		/// </summary>
		// type :		type of theme to rea
		// returns :	A theme reader.
		public Hashtable	Read(Type type)
		{
			// Example: a type named Color gives the XPath descendant::Table[@type="Color"]. Only
			// the short type name is matched, so types with the same name in different namespaces
			// read the same table.
			string xPath = string.Format("descendant::{0}[@{1}=\"{2}\"]",
				Keywords.Table.Element, Keywords.Table.type, type.Name);

			XmlElement elem = m_doc.SelectSingleNode(xPath) as XmlElement;
			return Read(elem, type);
		}

		internal sealed class Keywords
		{
			public sealed class Table
			{
				public const string Element			= "Table";
				public const string type			= "type";

				public const string EntryElement	= "Entry";
				public const string EntryId			= "id";
				public const string EntryValue		= "value";
			}

			public sealed class Include
			{
				public const string Element			= "IncludeTheme";
				public const string file			= "file";
			}
		}

		private Hashtable Read(XmlElement node, Type type)
		{
			if (node == null)
				return null;

			Hashtable table = new Hashtable();

			foreach (XmlNode childNode in node.ChildNodes)
			{
				// Any child not named Entry throws, including comment nodes, whose name is
				// #comment.
				if (childNode.Name != Keywords.Table.EntryElement) 
				{
					string t = node.GetAttribute(Keywords.Table.type);
					throw new XmlException(string.Format("Error in table \"{0}\":\nElement \"{1}\" not allowed.", t, childNode.Name)); 
				}

				XmlElement childElem = childNode as XmlElement;
				if (childElem != null)
				{
					string id		= childElem.GetAttribute( Keywords.Table.EntryId );
					string value	= childElem.GetAttribute( Keywords.Table.EntryValue );

					value = Translate(type, value);

					if (id != null && value != null)
					{
						// A repeated id makes Hashtable.Add throw, so each id may appear only once
						// per table.
						table.Add(id, value);
					}
				}
			}
			return table;
		}

		private string Translate(Type type, string name)
		{
			// Translate reference to relative path to
			// reference to actual location.
			if 
				(
				typeof(Image).IsAssignableFrom(type) ||
				typeof(ButtonImages).IsAssignableFrom(type) || 
				typeof(Icon).IsAssignableFrom(type)
				)
			{
				// Rooted paths are returned unchanged.
				if (!System.IO.Path.IsPathRooted(name))
				{
					// Make relative path
					foreach (object o in m_ImageLocations)
					{
						string strLocation = o as string;
						if (strLocation != null)
						{
							string strFile = System.IO.Path.Combine(strLocation, name);
							if (ArchiveManager.GlobalInstance.FileExists(strFile))
							{
								name = strFile;
							}
						}
					}
				}
			}
			return name;
		}
	}
}
