namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the horizontal split container renderers.
	/// </summary>
	public interface IHSplitContainerRenderer: ISplitContainerRenderer
	{
	} // interface IHSplitContainerRenderer
} // namespace WELTETIX.BaseControls.Themes
