/*
 * Handler signature taking the sender and a PositionDragEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionDragEventHandler(object sender, PositionDragEventArgs e);
}
