/*
 * Handler signature taking the sender and an IndexDragEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexDragEventHandler(object sender, IndexDragEventArgs e);
}
