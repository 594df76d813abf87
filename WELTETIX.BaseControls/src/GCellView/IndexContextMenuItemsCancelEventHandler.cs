/*
 * Handler signature taking the sender and an IndexContextMenuItemsCancelEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexContextMenuItemsCancelEventHandler(object sender, IndexContextMenuItemsCancelEventArgs e);
}
