using System;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The keys a cell view handles itself instead of leaving them to the form.
	/// </summary>
	[Flags]
	public enum HandledKeys
	{
		None = 0,
		Escape = 1,
		Enter = 2,
		Tab = 4,
		Arrows = 8,
		PageDownUpHomeEnd = 16,
		Default = Escape | Enter | Tab | Arrows | PageDownUpHomeEnd
	}
}
