namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the vertical split container renderers.
	/// </summary>
	public interface IVSplitContainerRenderer: ISplitContainerRenderer
	{
	} // interface IVSplitContainerRenderer
} // namespace WELTETIX.BaseControls.Themes
