/*
 * Finds the entry for a ControlState in a Hashtable. When it is missing or null, one flag at a
 * time is removed in a fixed order (Alternate, Focused, Indeterminate, MouseOver, Down, Disabled,
 * Checked) and the lookup is tried again, returning null once no flag is left.
 */
using System.Collections;

namespace WELTETIX.BaseControls.Themes
{
	public class ControlStateHelper
	{
		public static object GetFallbackObject(Hashtable ht, ControlState state)
		{
			object item = ht[state];
			if (item != null)
			{
				return item;
			}
			if ((state & ControlState.Alternate) != 0)
			{
				return GetFallbackObject(ht, state & ~ControlState.Alternate);
			}
			if ((state & ControlState.Focused) != 0)
			{
				return GetFallbackObject(ht, state & ~ControlState.Focused);
			}
			if ((state & ControlState.Indeterminate) != 0)
			{
				return GetFallbackObject(ht, state & ~ControlState.Indeterminate);
			}
			if ((state & ControlState.MouseOver) != 0)
			{
				return GetFallbackObject(ht, state & ~ControlState.MouseOver);
			}
			if ((state & ControlState.Down) != 0)
			{
				return GetFallbackObject(ht, state & ~ControlState.Down);
			}
			if ((state & ControlState.Disabled) != 0)
			{
				return GetFallbackObject(ht, state & ~ControlState.Disabled);
			}
			// For example, Checked | MouseOver tries itself, then Checked, then the state with no
			// flags.
			if ((state & ControlState.Checked) != 0)
			{
				return GetFallbackObject(ht, state & ~ControlState.Checked);
			}
			return null;
		}
	}
}
