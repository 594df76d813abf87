/*
 * Handler signature taking the sender and an IndexMouseEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexMouseEventHandler(object sender, IndexMouseEventArgs e);
}
