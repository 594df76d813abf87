/*
 * Handler signature taking the sender and a PositionToolTipEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionToolTipEventHandler(object sender, PositionToolTipEventArgs e);
}
