/*
 * Builds Windows Forms object trees from XML resource documents, and copies property values
 * between controls and XML. CreateObject first loads the assemblies named in the document, then
 * loads its theme, maps its namespaces, and builds the tree from the chosen element, passing each
 * post-create event on to this manager's subscribers. Files are read through
 * ArchiveManager.GlobalInstance, and the documents are given no XmlResolver. One PropertyHelper,
 * with its ImageLocations, serves every operation.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.XmlResource
{
	/// <summary>
	/// Carries the object just created and the XML node it was built from.
	/// </summary>
	public class PostCreateObjectEventArgs : System.EventArgs 
	{
		private object			m_ObjCreated;
		private XmlNode			m_Node;
		public PostCreateObjectEventArgs(object objCreated, System.Xml.XmlNode node) 
		{
			m_ObjCreated = objCreated;
			m_Node = node;
		}
	}

	/// <summary>
	/// Summary description for XmlResourceManager.
	/// </summary>
	public class XmlResourceManager
	{
		private static XmlResourceManager		s_Instance;

		private ThemeBuilder					m_ThemeBuilder = new ThemeBuilder();
		private PropertyHelper					m_PropertyHelper = new PropertyHelper();

		/// <summary>
		/// Construct a XmlResourceManager
		/// </summary>
		public XmlResourceManager()
		{
		}

		public static XmlResourceManager GlobalInstance
		{
			get
			{
				if (s_Instance == null)
				{
					lock (typeof(XmlResourceManager))
					{
						// Double-checked locking creates the shared manager only once across
						// threads.
						if (s_Instance == null)
						{
							s_Instance = new XmlResourceManager();
						}
					}
				}
				return s_Instance;
			}

			set
			{
				lock (typeof(XmlResourceManager))
				{
					s_Instance = value;
				}
			}
		}

		public ImageLocations			ImageLocations
		{ get { return m_PropertyHelper.ImageLocations; } }
		
		public object		CreateObject(System.Xml.XmlDocument doc, string objname)
		{
			// The assemblies named in the document are loaded before the theme and the object tree
			// are read.
			LoadAssemblies(doc);

			// Load Theme
			ThemeBuilder.LoadTheme(new XmlThemeReader(doc, ImageLocations));

			XmlNamespaceMapping nspaces = new XmlNamespaceMapping();
			nspaces.Create(doc);

			WELTETIX.BaseControls.XmlResource.XmlObjectBuilder builder = new XmlObjectBuilder();
			builder.PropertyHelper = m_PropertyHelper;
			// Each builder forwards its post-create events to OnObject, which raises this
			// manager's PostCreateObjectHandler.
			builder.PostCreateObjectHandler += new PostCreateObjectEventHandler(OnObject);
			builder.XmlNamespaceMapping = nspaces;
			return builder.CreateObjectTree(__GetControlElement(doc, objname));
		}

		public object		CreateObject(string fname, string objname)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external references in the document are not fetched.
			doc.XmlResolver = null;
			using (Stream stream = ArchiveManager.GlobalInstance.OpenRead(fname))
			{
				doc.Load(stream);
			}

			return CreateObject(doc, objname);
		}

		public bool			UpdateControlFromXml(System.Windows.Forms.Control ctrl, XmlDocument doc)
		{
			ControlFromXmlUpdater creator = new ControlFromXmlUpdater();
			return creator.UpdateControlFromXml(ctrl, doc, m_PropertyHelper);
		}

		public bool			UpdateControlFromXml(System.Windows.Forms.Control ctrl, string fname)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			using (Stream stream = ArchiveManager.GlobalInstance.OpenRead(fname))
			{
				doc.Load(stream);
			}

			return UpdateControlFromXml(ctrl, doc);
		}

		public bool			UpdateXmlFromControl(XmlDocument doc, System.Windows.Forms.Control ctrl)
		{
			XmlFromControlUpdater updater = new XmlFromControlUpdater();
			return updater.UpdateXmlFromControl(doc, ctrl, m_PropertyHelper);
		}

		public bool			UpdateXmlFromControl(string fname, System.Windows.Forms.Control ctrl)
		{
			XmlDocument doc;
			Stream stream = ArchiveManager.GlobalInstance.OpenRead(fname);
			// When the file cannot be opened, a new document from XmlResourceHelper is filled
			// instead and written to the same name.
			if (stream != null)
			{
				doc = new XmlDocument();
				doc.XmlResolver = null;
				using (stream)
				{
					doc.Load(stream);
				}
			}
			else
			{
				doc = XmlResourceHelper.CreateDocument();
			}

			// If the update fails, nothing is saved.
			if (!UpdateXmlFromControl(doc, ctrl))
				return false;

			// Saving goes straight to the file system path, not through ArchiveManager.
			doc.Save(fname);
			return true;
		}

		#region Post Create Event
		public event PostCreateObjectEventHandler	PostCreateObjectHandler;
		private void OnObject(object sender, PostCreateObjectEventArgs e)
		{
			if (PostCreateObjectHandler != null)
				PostCreateObjectHandler(sender, e);
		}
		#endregion

        private static System.Xml.XmlElement __GetControlElement(System.Xml.XmlDocument doc, string name)
        {
            // With a null name the lookup starts at the document element with no attribute filter.
            // Otherwise it starts at the document and filters on a Name attribute equal to name.
            System.Xml.XmlElement xmlElem = name == null
                ? WELTETIX.Misc.Util.XmlHelper.FindNode(doc.DocumentElement, "*", null, null) as System.Xml.XmlElement
                : WELTETIX.Misc.Util.XmlHelper.FindNode(doc, "*", "Name", name) as System.Xml.XmlElement;
            if (xmlElem == null)
            {
                throw new System.Xml.XmlException(string.Format
                    (
                    "Cannot find object '{0}' in XML document.\nMake sure that the object is spelled correctly.\nNote: The XML language is case-sensitive.",
                    name));
            }

            return xmlElem;
        }
		public static void		LoadAssemblies(System.Xml.XmlDocument doc)
		{
			// Finds assembly processing instructions anywhere in the document.
			XmlNodeList nodeList = doc.SelectNodes("//processing-instruction('assembly')");
			foreach (System.Xml.XmlProcessingInstruction instruction in nodeList)
			{
				try
				{
					XmlNode node = WELTETIX.Misc.Util.XmlHelper.XmlNodeFromProcessingInstruction(instruction);
					
					XmlAttribute attrName = node.Attributes["name"];
					if (attrName != null)
					{
						string strAssembly = attrName.Value;
						
						XmlAttribute attrVersion = node.Attributes["version"];
						if (attrVersion != null)
						{
							strAssembly += ", " + attrVersion.Value;
						}

						XmlAttribute attrCulture = node.Attributes["culture"];
						if (attrCulture != null)
						{
							strAssembly += ", " + attrCulture.Value;
						}

						XmlAttribute attrPublicKeyToken = node.Attributes["PublicKeyToken"];
						if (attrPublicKeyToken != null)
						{
							strAssembly += ", " + attrPublicKeyToken.Value;
						}
						// Any failure for one instruction is swallowed, and the remaining
						// instructions are still processed.
						AppDomain.CurrentDomain.Load(strAssembly);
					}
				}
				catch(Exception)
				{
				}
			};
		}
	}
}
