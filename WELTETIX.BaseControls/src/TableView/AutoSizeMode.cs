using System;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Specifies if the size of a cell or column should be changed automatically
	/// </summary>
	[Flags]
	public enum AutoSizeMode
	{
		/// <summary>
		/// The control never changes the size of cells or columns
		/// </summary>
		Off = 0,
		None = Off,

		/// <summary>
		/// The control changes the size of columns to fill the entire control
		/// </summary>
		Cell = 1,

		/// <summary>
		/// The control changes the Height of the column header rows to fill only as much as needed
		/// </summary>
		Header = 2,
		
		/// <summary>
		/// Value 3, meaning both header and cell autosizing.
		/// </summary>
		HeaderAndCell = Cell | Header
	} // enum AutoSizeMode
}
