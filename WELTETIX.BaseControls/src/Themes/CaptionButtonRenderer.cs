namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Renderer of the buttons in a caption panel (close, minimize, maximize, help).
	/// </summary>
	[ThemeType(typeof(ICaptionButtonRenderer))]
	public class CaptionButtonRenderer : ButtonRenderer, ICaptionButtonRenderer
	{
	}
}
