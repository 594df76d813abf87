/*
 * When the clicked cell implements ICellContextMenu, appends the items it returns for the clicked
 * position to the context menu after those added by the base group.
 */
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	public class BehaviorContextMenu : BehaviorGroup
	{
		public override void OnContextMenuPopUp(PositionContextMenuEventArgs e)
		{
			base.OnContextMenuPopUp (e);

			if (e.Cell is ICellContextMenu)
			{
				ICellContextMenu cell = (ICellContextMenu)e.Cell;
				GalrozaMenuItemList menuItems = cell.GetContextMenu(e.Position);
				if (menuItems != null && menuItems.Count > 0)
				{
					// A separator is added only when earlier items exist, so the menu never starts
					// with one.
					if (e.ContextMenu.Count > 0)
					{
						MenuItem l_MenuItem = new MenuItem("-");
						e.ContextMenu.Add(l_MenuItem);
					}
					foreach(MenuItem l_MenuItem in menuItems)
					{
						e.ContextMenu.Add(l_MenuItem);
					}
				}
			}
		}
	}
}
