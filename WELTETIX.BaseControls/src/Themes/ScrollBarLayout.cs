/*
 * Places the arrow buttons normally, before the bar or after it.
 */
namespace WELTETIX.BaseControls.Themes
{
	public enum ScrollBarLayout
	{
		Normal = 0,
		ArrowsBeforeBar,
		ArrowsAfterBar
	} // enum ScrollBarLayout
} // WELTETIX.BaseControls.Themes
