/*
 * Handler signature taking the sender and an IndexMouseCancelEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexMouseCancelEventHandler(object sender, IndexMouseCancelEventArgs e);
}
