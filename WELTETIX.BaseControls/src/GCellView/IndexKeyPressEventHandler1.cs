/*
 * Declares IndexKeyPressEventHandler, taking the sender and IndexKeyPressEventArgs.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexKeyPressEventHandler(object sender, IndexKeyPressEventArgs e);
}
