namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// None is 0; the other members follow in declaration order.
	/// </summary>
	public enum AreaRendererStyle
	{
		None = 0,
		NormalImage,
		TiledImage,
		StretchedImage,
		CompositeImage,
		SolidColor,
		LinearGradient,
		ColorBlend,
		Frame,
		Rectangle,
		Ellipse,
		Border,
		RoundedRectangle		
	} // enum WELTETIX.BaseControls.Themes.AreaRendererStyle
} // namespace WELTETIX.BaseControls.Themes
