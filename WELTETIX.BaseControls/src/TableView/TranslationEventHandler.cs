/*
 * Handler that receives the sender and a string key and returns a string.
 */
namespace WELTETIX.BaseControls.TableView
{
	public delegate string TranslationEventHandler(object sender, string key);
}
