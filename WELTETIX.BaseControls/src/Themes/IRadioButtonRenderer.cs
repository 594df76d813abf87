namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the radio button renderers.
	/// </summary>
	public interface IRadioButtonRenderer: IButtonRenderer
	{
	} // interface IRadioButtonRenderer
} // namespace WELTETIX.BaseControls.Themes
