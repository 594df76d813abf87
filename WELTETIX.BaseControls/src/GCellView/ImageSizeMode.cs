namespace WELTETIX.BaseControls.GCellView
{
	/// <summary>
	/// Specifies how an image is sized in a cell
	/// </summary>
	public enum ImageSizeMode
	{
		/// <summary>
		/// Same values as PictureControlSizeMode.
		/// </summary>
		NormalSize = 0,
		Fill = 1,
		FillWithRatio = 2
	} // enum ImageSizeMode
}
