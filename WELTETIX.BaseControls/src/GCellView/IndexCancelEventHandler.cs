/*
 * Handler signature taking the sender and an IndexCancelEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexCancelEventHandler(object sender, IndexCancelEventArgs e);
}
