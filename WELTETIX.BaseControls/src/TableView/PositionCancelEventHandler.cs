/*
 * Handler signature taking the sender and a PositionCancelEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionCancelEventHandler(object sender, PositionCancelEventArgs e);
}
