using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Xml;
using WELTETIX.Misc.Util;

namespace WELTETIX.BaseControls.XmlResource
{
	public class XmlNamespaceMapping
	{
		private StringCollection m_Namespaces = new StringCollection();
		private Hashtable m_TypeCache = new Hashtable();

		/// <summary>
		/// construction
		/// </summary>
		public XmlNamespaceMapping()
		{
		}

		public XmlNamespaceMapping(XmlDocument doc)
		{
			Create(doc);
		}

		public Type FindType(string typename)
		{
			// Lookups are cached by the name as given, so the same short name always returns the
			// first type found.
			Type type = m_TypeCache[typename] as Type;
			if (type != null)
				return type;

			// find assemblies loaded into current app domain
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

			// if we use a fully qualified name, don't use the namespace mapping
			bool bFullyQualifiedName = typename.IndexOf('.') >= 0;

			if (bFullyQualifiedName)
			{
				for (int i=0; i<assemblies.Length; i++)
				{
					type = assemblies[i].GetType(typename);
					if (type != null)
						break;
				}
			}
			else
			{
				// Namespaces are tried in list order, so an earlier namespace wins when two
				// contain the same name.
				for (int k=0; k<m_Namespaces.Count; k++)
				{
					string ns = m_Namespaces[k];
					string fullname = ns + "." + typename;
					for (int i=0; i<assemblies.Length; i++)
					{
						// Short names are matched without regard to case.
						type = assemblies[i].GetType(fullname, false, /* ignore case */ true);
						if (type != null)
							break;
					}
					if (type != null)
						break;
				}
			}

			return type;
		}

		/// <summary>
		/// initialize, either with defaults or with the mapping information saved inside the document
		/// </summary>
		public void CreateDefault(XmlDocument doc)
		{
			// clear everything
			Reset();

			// copy the mapping table
			m_Namespaces.AddRange(m_DefaultNames);

			// store mapping information in the document as a processing instruction
			doc.InsertAfter(ToXmlProcessingInstruction(doc), doc.ChildNodes[0]);
		}

		public bool Create(XmlDocument doc)
		{
			XmlNode mapping = doc.SelectSingleNode("//processing-instruction('mapping')");
			return Create(mapping as XmlProcessingInstruction);
		}

		public bool Create(XmlProcessingInstruction pi)
		{
			if (pi == null)
				return false;

			XmlNode element = XmlHelper.XmlNodeFromProcessingInstruction(pi);
			if (element == null)
				return false;

			XmlAttribute attr = element.Attributes["namespace"];
			if (attr == null)
				return false;

			// Existing mappings are kept when the instruction is missing or has no namespace
			// attribute.
			Reset();

			// split at predefined characters
			string[] names = attr.Value.Split("; ".ToCharArray());
			if (names != null)
				foreach (string name in names)
					m_Namespaces.Add(name.Trim());

			return true;
		}

		public void Reset()
		{
			m_Namespaces.Clear();
			m_TypeCache.Clear();
		}

		public XmlProcessingInstruction ToXmlProcessingInstruction(XmlDocument doc)
		{
			bool bInit = true;
			string info = string.Empty;
			foreach (string ns in m_Namespaces)
			{
				if (bInit == false)
				{
					info += ";";
				}
				bInit = false;
				info += ns;
			}

			// With no namespaces no instruction is produced.
			if (info == string.Empty)
				return null;

			return doc.CreateProcessingInstruction("mapping", info);
		}


		/// <summary>
		/// default namespaces
		/// </summary>
		private static string[] m_DefaultNames =
		{
			"WELTETIX.BaseControls"
			, "System.Windows.Forms"
			, "WELTETIX.BaseControls.XmlResource"
			, "WELTETIX.BaseControls.Themes"
		};
	}
}
