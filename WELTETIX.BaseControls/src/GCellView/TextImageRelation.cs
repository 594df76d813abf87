namespace WELTETIX.BaseControls.GCellView
{
	/// <summary>
	/// Specifies all possible relativ positions of Image and Text in a cell
	/// </summary>
	public enum TextImageRelation
	{
		/// <summary>
		/// Image and text are above each other
		/// </summary>
		Overlay = 0,
		
		/// <summary>
		/// Image and text are centered horizontally
		/// </summary>
		TextAboveImage,

		/// <summary>
		/// Image and text are centered horizontally
		/// </summary>
		ImageAboveText,

		/// <summary>
		/// Image and text are centered vertically
		/// </summary>
		ImageBeforeText,

		/// <summary>
		/// Image and text are centered vertically
		/// </summary>
		TextBeforeImage
    } // enum TextImageRelation
}
