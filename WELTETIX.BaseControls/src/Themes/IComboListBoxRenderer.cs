namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the renderers of a combo box's drop-down list.
	/// </summary>
	public interface IComboListBoxRenderer: IListBoxRenderer
	{
	} // interface IComboListBoxRenderer
} // namespace WELTETIX.BaseControls.Themes
