namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Draws the drop-down list of a combo box.
	/// </summary>
	public class ComboListBoxRenderer : ListBoxRenderer, IComboListBoxRenderer	
	{
	}
}
