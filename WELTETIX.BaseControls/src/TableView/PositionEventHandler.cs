/*
 * Handler signature taking the sender and a PositionEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionEventHandler(object sender, PositionEventArgs e);
}
