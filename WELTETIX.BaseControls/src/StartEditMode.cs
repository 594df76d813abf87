using System;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Specifies all actions, that will start the editing of a cell
	/// </summary>
	[Flags]
	public enum StartEditMode
	{
		/// <summary>
		/// Editing is not possible at all
		/// </summary>
		None = 0,

		/// <summary>
		/// F2Key pressed on cell
		/// </summary>
		F2Key = 1,
		
		/// <summary>
		/// double click on cell
		/// </summary>
		DoubleClick = 2,

		/// <summary>
		/// single click on the cell (not advised in grids/lists)
		/// </summary>
		SingleClick = 4,

		/// <summary>
		/// a key was pressed on the select cell
		/// </summary>
		AnyKey = 9,
		
		/// <summary>
		/// The cell gained focus
		/// </summary>
		Focus = 16,

		/// <summary>
		/// The Enter Button was hit on the cell
		/// </summary>
		Enter = 32,
		RowClick = 64,
		
		/// <summary>
		/// Default should be F2Key + DoubleClick. This is the default behavior of Bde Tablview
		/// </summary>
		Default = F2Key + DoubleClick
    }
}
