namespace WELTETIX.BaseControls.TableView 
{
	/// <summary>
	/// Specifies how the cell will be drawn
	/// </summary>
	public enum CellVisualStyle
	{
		/// <summary>
		/// The cell will have an flat colored background
		/// </summary>
		Flat = 0,

		/// <summary>
		/// The background of the cell will be gradient colored
		/// </summary>
		Gradient = 1,
		
		/// <summary>
		/// The cell will have rounded cornered
		/// </summary>
		Round = 2,
		
		/// <summary>
		/// The grid will be background on an image
		/// </summary>
		BackgroundImage = 3,
		vs3dLight = 4
	}
}
