/*
 * Handler signature taking the sender and a PositionContextMenuEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionContextMenuEventHandler(object sender, PositionContextMenuEventArgs e);
}
