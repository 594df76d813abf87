namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the horizontal track bar renderers.
	/// </summary>
	public interface IHTrackBarRenderer: ITrackBarRenderer
	{
	} // interface IHTrackBarRenderer
} // namespace WELTETIX.BaseControls.Themes
