/*
 * Handler signature taking the sender and an IndexToolTipCancelEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexToolTipCancelEventHandler(object sender, IndexToolTipCancelEventArgs e);
}
