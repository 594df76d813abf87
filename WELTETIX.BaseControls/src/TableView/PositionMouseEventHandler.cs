/*
 * Handler signature taking the sender and a PositionMouseEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void PositionMouseEventHandler(object sender, PositionMouseEventArgs e);
}
