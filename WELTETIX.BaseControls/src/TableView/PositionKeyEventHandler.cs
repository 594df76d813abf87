/*
 * Handler signature taking the sender and a PositionKeyEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionKeyEventHandler(object sender, PositionKeyEventArgs e);
}
