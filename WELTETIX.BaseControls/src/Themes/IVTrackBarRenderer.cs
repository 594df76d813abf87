namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the vertical track bar renderers.
	/// </summary>
	public interface IVTrackBarRenderer: ITrackBarRenderer
	{
	} // interface IVTrackBarRenderer
} // namespace WELTETIX.BaseControls.Themes
