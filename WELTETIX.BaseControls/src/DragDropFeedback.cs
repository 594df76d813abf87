using System;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Where a drop would land: on a cell, or before (left of) or after (right of) it.
	/// </summary>
	[Flags]
	public enum DragDropFeedback
	{
		None = 0,
		DropCellHit = 1,
		DropCellLeft = 2,
		DropCellRight = 4
	}
}
