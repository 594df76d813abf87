/*
 * Handler signature taking the sender and an IndexKeyCancelEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexKeyCancelEventHandler(object sender, IndexKeyCancelEventArgs e);
}
