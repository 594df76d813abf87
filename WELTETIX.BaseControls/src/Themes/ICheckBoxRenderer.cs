namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the check box renderers.
	/// </summary>
	public interface ICheckBoxRenderer: IButtonRenderer
	{
	} // interface ICheckBoxRenderer
} // namespace WELTETIX.BaseControls.Themes
