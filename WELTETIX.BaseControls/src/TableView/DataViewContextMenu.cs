/*
 * A context menu that clears its items and refills them from its data view's
 * GetDataViewContextMenus list each time it pops up.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Summary description for DataViewContextMenu.
	/// </summary>
	[ToolboxItem(false)]
	public class DataViewContextMenu : GalrozaContextMenu
	{
		private IDataView				m_DataView;

		public DataViewContextMenu(IDataView DataView)
		{
			m_DataView = DataView;

			// We want to use the context menu renderer
			OwnerDraw = true;
		}
	
		public IDataView DataView
		{ get { return m_DataView; } }

		protected override void OnPopup(EventArgs e)
		{
			// Clearing first keeps items from the previous popup from piling up.
			MenuItems.Clear();
			GalrozaMenuItemList Items = DataView.GetDataViewContextMenus();


			for(int n = 0; n < Items.Count; n++)
			{
				MenuItems.Add(Items[n]);
			}


			base.OnPopup(e);
		}
	}
}
