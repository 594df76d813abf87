/*
 * Serializable layout settings for a named list: a sorting column index, initially -1, and one
 * ColumnSetting per column holding its id, width, display index and visibility. Both classes have
 * public parameterless constructors and read/write properties, as XmlSerializer needs. The
 * read-only ColumnSettings list is filled through Add when deserializing.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;
using WELTETIX.Misc.Util;

namespace WELTETIX.BaseControls.TableView
{
	[Serializable]
	public class ListSetting
	{
		private string m_ListName;
		private ArrayList m_ColumnSettings = new ArrayList();
		private int		 m_SortingColumn = -1;

		public ListSetting()
		{
		}

		public ListSetting(string ListName)
		{
			this.m_ListName = ListName;
		}

		/// <summary>
		/// Each list entry is written as a Column element of type ColumnSetting; a null entry is
		/// written as a nil element instead of being skipped.
		/// </summary>
		[XmlArrayItem(ElementName="Column",IsNullable=true, Type=typeof(ColumnSetting))]
		public ArrayList ColumnSettings{ get { return this.m_ColumnSettings;}}
		public string ListName{get{return this.m_ListName;}set{this.m_ListName=value;}}
		public int SortingColumn{get{return this.m_SortingColumn;}set{this.m_SortingColumn=value;}}
	}

	[Serializable]
	public class ColumnSetting
	{
		private string m_ID;
		private int m_Width;
		private int m_DisplayIndex;
		private bool m_Visible;

		public ColumnSetting(){}

		public ColumnSetting(string id, int width, int displayIndex, bool visible){
			this.m_ID = id;
			this.m_Width = width;
			this.m_DisplayIndex = displayIndex;
			this.m_Visible = visible;
		}

		public string ID{get{return this.m_ID;}set{this.m_ID = value;}}
		public int Width{get{return this.m_Width;}set{this.m_Width=value;}}
		public int DisplayIndex{get{return this.m_DisplayIndex;}set{this.m_DisplayIndex=value;}}
		public bool Visible{get{return this.m_Visible;}set{this.m_Visible=value;}}
	}
}
