namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Specifies how an image should be drawn in a cell
	/// </summary>
	public enum ImageDrawMode
	{
		/// <summary>
		/// The image will be drawn normal at the specified position
		/// with it's original size
		/// </summary>
		Normal = 0,

		/// <summary>
		/// The image will be drawn tiled through the whole client rectangle
		/// </summary>
		Tile = 1,

		/// <summary>
		/// The image will be stretched to fill the whole client rectangle
		/// </summary>
		Stretch = 2
}
}
