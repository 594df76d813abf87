namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Theme key of the calendar panel renderers.
	/// </summary>
	public interface ICalendarPanelRenderer: IImageRenderer
	{
	} // interface ICalendarPanelRenderer
} // namespace WELTETIX.BaseControls.Themes
