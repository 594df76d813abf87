/*
 * Declares PositionKeyPressCancelEventHandler, taking the sender and
 * PositionKeyPressCancelEventArgs.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionKeyPressCancelEventHandler(object sender, PositionKeyPressCancelEventArgs e);
}
