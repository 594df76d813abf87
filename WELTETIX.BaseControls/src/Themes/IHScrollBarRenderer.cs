/*
 * Scroll bar renderer that exposes arrow width and minimum thumb width.
 */
namespace WELTETIX.BaseControls.Themes
{
	public interface IHScrollBarRenderer: IScrollBarRenderer, IRenderer
	{
		int ArrowWidth { get; }
		int MinimumThumbWidth { get; }
	} // interface IHScrollBarRenderer
} // namespace WELTETIX.BaseControls.Themes
