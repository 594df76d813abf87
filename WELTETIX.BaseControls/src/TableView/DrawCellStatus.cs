using System;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Beschreibt, wie eine Zelle bei der Darstellung behandelt werden soll
	/// </summary>
	[Flags]
	public enum DrawCellStatus
	{
		/// <summary>
		/// Bits 0, 1, 16, 17 and 30 are used, so sort flags and Inactive can be combined with Focus
		/// or Selected.
		/// </summary>
		Normal = 0,
		Focus = 1,
		Selected = 2,
		SortingAsc = 65536,
		SortingDesc = 131072,
		/// <summary>
		/// Bit 30 is the highest bit that still gives a positive int.
		/// </summary>
		Inactive = 1<<30
	} // enum DrawCellStatus
}
