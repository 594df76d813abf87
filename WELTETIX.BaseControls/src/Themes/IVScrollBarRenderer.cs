/*
 * Scroll bar renderer that exposes arrow height and minimum thumb height.
 */
namespace WELTETIX.BaseControls.Themes
{
	public interface IVScrollBarRenderer: IScrollBarRenderer, IRenderer
	{
		int ArrowHeight { get; }
		int MinimumThumbHeight { get; }
	} // interface IVScrollBarRenderer
} // namespace WELTETIX.BaseControls.Themes
