namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Horizontal scrolling mode of a scroll label.
	/// </summary>
	public enum ScrollLabelScrollMode
	{
		None = 0,
		HScroll,
		HScrollLeftRight,
		HScrollAlways
	} // enum ScrollLabelScrollMode
} // namespace WELTETIX.BaseControls.Themes
