/*
 * Declares PositionKeyPressEventHandler, taking the sender and PositionKeyPressEventArgs.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionKeyPressEventHandler(object sender, PositionKeyPressEventArgs e);
}
