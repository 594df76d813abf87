namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the caption button renderers.
	/// </summary>
	public interface ICaptionButtonRenderer: IButtonRenderer
	{
	} // interface ICaptionButtonRenderer
} // namespace WELTETIX.BaseControls.Themes
