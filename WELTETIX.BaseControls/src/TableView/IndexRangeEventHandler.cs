/*
 * Handler signature taking the sender and an IndexRangeEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void IndexRangeEventHandler(object sender, IndexRangeEventArgs e);
}
