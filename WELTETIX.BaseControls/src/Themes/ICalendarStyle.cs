namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Integrate multiple renderers to provided calendar rendering
	/// </summary>
	public interface ICalendarStyle
	{
		/// <summary>
		/// Renderers for each part of a calendar.
		/// </summary>
		IImageRenderer Background{ get; }
		IImageRenderer HeaderBackground{ get; }
		ITextRenderer HeaderCaption{ get; }
		ITextRenderer HeaderWeekdayText{ get; }
		ITextRenderer HeaderWeekendText{ get; }
		IImageRenderer CellSelection{ get; }
		IImageRenderer CellBackground{ get; }
		/// <summary>
		/// Marked cells have their own background and text renderers.
		/// </summary>
		IImageRenderer CellMarkedBackground{ get; }
		ITextRenderer CellText{ get; }
		ITextRenderer CellMarkedText{ get; }
	} // interface ICalendarStyle
} // namespace WELTETIX.BaseControls.Themes
