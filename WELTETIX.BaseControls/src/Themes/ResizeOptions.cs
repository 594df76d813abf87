namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// None, Horizontal, Vertical and Full are plain values, not flags.
	/// </summary>
	public enum ResizeOptions
	{
		None = 0,
		Horizontal,
		Vertical,
		Full
	} // enum ResizeOptions
} // namespace WELTETIX.BaseControls.Themes
