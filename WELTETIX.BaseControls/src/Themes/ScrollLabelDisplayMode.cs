/*
 * Flags that can be combined, each mode taking one bit; Normal means no bit is set.
 */
using System;

namespace WELTETIX.BaseControls.Themes
{
	[Flags]
	public enum ScrollLabelDisplayMode
	{
		Normal = 0,
		TimedSwitch = 0x01,
		Concatenate = 0x02,
		MultiLine = 0x04
	} // enum ScrollLabelDisplayMode	
} // namespace WELTETIX.BaseControls.Themes
