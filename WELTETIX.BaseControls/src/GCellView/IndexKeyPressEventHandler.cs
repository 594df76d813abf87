/*
 * Declares IndexKeyPressCancelEventHandler, taking the sender and IndexKeyPressCancelEventArgs.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexKeyPressCancelEventHandler(object sender, IndexKeyPressCancelEventArgs e);
}
