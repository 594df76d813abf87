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
		RoundedRectangle,
		Gradient,
		GradientReflected,
		VerticalGradientTwoColors,
		DefinedGradientVertical,
		DefinedBitmap,
		hsv_v,
		FourColorShadedGradient,
		/// <summary>
		/// Added to another style: the area is drawn clipped to a rounded rectangle.
		/// </summary>
		RoundedCorners = 0x100
	} // enum WELTETIX.BaseControls.Themes.AreaRendererStyle
} // namespace WELTETIX.BaseControls.Themes
