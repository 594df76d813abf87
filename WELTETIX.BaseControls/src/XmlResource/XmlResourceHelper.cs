/*
 * Static helpers for theme XML: they copy attributes onto matching destination elements, create an
 * empty theme document, find a control's element, and raise XmlException.
 */
using System.Reflection;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using WELTETIX.Misc.Util;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.XmlResource {
	public class XmlResourceHelper{
		/// <summary>
		/// Each source element at any depth is matched under dst by element name and Name
		/// attribute, and kept only if ControlID also matches; its attributes are then copied.
		/// Children recurse against the same dst root, not the matched node, and unmatched elements
		/// are not created.
		/// </summary>
		public static void TransferAttributesRecursive(XmlElement src,XmlElement dst){
			string NodeName=src.Name;
			string Name=src.GetAttribute("Name");
			string ControlID=src.GetAttribute("ControlID");
			XmlElement dstNode=XmlHelper.FindNode(dst,NodeName,"Name",Name) as XmlElement;
			if(dstNode!=null && dstNode.GetAttribute("ControlID")!=ControlID) dstNode=null;
			if(dstNode!=null){
				TransferAttributes(src,dstNode);
			}
			foreach(XmlNode n in src.ChildNodes){
				XmlElement srcNode= n as XmlElement;
				if(srcNode!=null){
					TransferAttributesRecursive(srcNode,dst);
				}
			}
		}
		/// <summary>
		/// SetAttribute overwrites existing values and adds missing ones; attributes present only
		/// on dst remain.
		/// </summary>
		public static void TransferAttributes(XmlElement src,XmlElement dst){
			foreach(XmlAttribute a in src.Attributes){
				dst.SetAttribute(a.Name,a.Value);
			}
		}
		public static XmlDocument CreateDocument(){
			XmlDocument doc=new XmlDocument();
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><!-- Automatically generated file --><PinnacleThemeDescription version=\"1.12\" AutoUpdate=\"true\"></PinnacleThemeDescription>");
	   	return doc;
		}
		public static XmlElement FindXmlNode(XmlNode root,Control ctrl){
			XmlNode ResNode=null;
			object ControlID=Misc.Util.Properties.GetProperty(ctrl,"ControlID");
			// When GetProperty yields null, the search falls back to the control's Name; a
			// ControlID that is not a string returns null without any search.
			if(ControlID!=null){
				string sID=ControlID as string;
				if(sID!=null){
					ResNode=XmlHelper.FindNode(root,"*","ControlID",sID);
				}
				else return null;
			}
			else{
				ResNode=XmlHelper.FindNode(root,"*","Name",ctrl.Name);
			}
			return ResNode as XmlElement;
		}
		public static string GetNodeAttribute(string fname,string name,string attribute){
			return XmlHelper.GetNodeAttribute(fname,null,"Name",name,attribute);
		}
		public static void Error(string s){
    	throw new XmlException(s);
		}
	}
}
