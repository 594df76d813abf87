/*
 * Flags for a control's visual state, where each base state uses one bit. The named combinations
 * therefore add bits, so CheckedMouseOver is 0x10 + 0x02 = 0x12.
 */
using System;

namespace WELTETIX.BaseControls.Themes
{
	[Flags]
	public enum ControlState
	{
		Normal					= 0x00,
		Focused					= 0x01,
		MouseOver				= 0x02,
		Down					= 0x04,
		Disabled				= 0x08,
		Checked					= 0x10,
		Indeterminate			= 0x20,
		ReadOnly				= 0x40,
		Alternate				= 0x80,
		
		CheckedMouseOver		= Checked + MouseOver,
		CheckedDisabled			= Checked + Disabled,
		CheckedDown				= Checked + Down,

		IndeterminateMouseOver	= Indeterminate + MouseOver,
		IndeterminateDisabled	= Indeterminate + Disabled,
		IndeterminateDown		= Indeterminate + Down
	}	// ControlState
}	// namespace WELTETIX.BaseControls.Themes
