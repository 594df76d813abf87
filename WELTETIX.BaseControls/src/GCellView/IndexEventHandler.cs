/*
 * Handler signature taking the sender and an IndexEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexEventHandler(object sender, IndexEventArgs e);
}
