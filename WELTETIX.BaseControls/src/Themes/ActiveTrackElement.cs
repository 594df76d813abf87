namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Part of a scroll bar that is currently active.
	/// </summary>
	public enum ActiveTrackElement
	{
		None,
		MinArrow,
		MaxArrow,
		MinBar,
		MaxBar,
		Thumb
	} // enum ActiveTrackElement
} // namespace WELTETIX.BaseControls.Themes
