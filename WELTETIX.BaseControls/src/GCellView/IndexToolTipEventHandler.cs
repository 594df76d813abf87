/*
 * Handler signature taking the sender and an IndexToolTipEventArgs instance.
 */
namespace WELTETIX.BaseControls.GCellView
{
	public delegate void IndexToolTipEventHandler(object sender, IndexToolTipEventArgs e);
}
