using System;

namespace WELTETIX.BaseControls.GCellView
{
	/// <summary>
	/// Specifies the state in that a cell is draw
	/// </summary>
	[Flags]
	public enum DrawState
	{
		/// <summary>
		/// the cell is the current cell, but cell control hasn't the focus
		/// </summary>
		Selected = 1,
		
		/// <summary>
		/// the cell is the current cell, and cell control hasn't the focus
		/// </summary>
		Focused = 2,
		
		/// <summary>
		/// the cell is the current cell, but cell control hasn't the focus
		/// </summary>
		InactiveSelected = 4,
		
		/// <summary>
		/// Unlike the other states, Marked has no doc comment, so nothing states its meaning here.
		/// </summary>
		Marked = 8,
		PassiveSelected = InactiveSelected,
		Highlight = 16
	}
}
