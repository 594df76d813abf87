/*
 * Handler signature taking the sender and an IndexContextMenuItemsEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexContextMenuItemsEventHandler(object sender, IndexContextMenuItemsEventArgs e);
}
