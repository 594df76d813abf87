/*
 * Adds nothing to ImageRenderer and only registers it as the theme type for
 * ICalendarPanelRenderer.
 */
using WELTETIX.BaseControls.Themes.TypeConverters;

namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(ICalendarPanelRenderer))]
	public class CalendarPanelRenderer : ImageRenderer, ICalendarPanelRenderer
	{
	}
}
