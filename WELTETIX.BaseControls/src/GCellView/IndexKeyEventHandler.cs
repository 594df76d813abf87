/*
 * Handler signature taking the sender and an IndexKeyEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexKeyEventHandler(object sender, IndexKeyEventArgs e);
}
