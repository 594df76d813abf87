/*
 * Handler signature taking the sender and a ValidatingEventArgs instance.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate void ValidatingEventHandler(object sender, ValidatingEventArgs e);
}
