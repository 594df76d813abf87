namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Bildanzeige Grössen-Modus
	/// </summary>
	public enum PictureControlSizeMode
	{
		/// <summary>
		/// Same values as ImageSizeMode, so the two enums can be cast to each other.
		/// </summary>
		NormalSize = 0,
		Fill = 1,
		FillWithRatio = 2
	} // enum PictureControlSizeMode
}
