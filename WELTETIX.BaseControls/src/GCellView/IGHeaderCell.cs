/*
 * Extends IGCell with only a collapse flag and a GroupInfoList.
 */
using System;

namespace WELTETIX.BaseControls.GCellView
{
	public interface IGHeaderCell: IGCell, ICloneable, IDisposable
	{
		bool CanCollapse { get; set; }
		GroupInfoList GroupInfoList { get; set; }
	}
}
