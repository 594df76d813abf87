namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the checked menu button renderers.
	/// </summary>
	public interface ICheckedMenuButtonRenderer: IButtonRenderer
	{
	} // interface ICheckedMenuButtonRenderer
} // namespace WELTETIX.BaseControls.Themes
