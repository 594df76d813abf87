/*
 * Default button renderer that centres its text, uses 4-pixel content margins and draws the
 * background image over the full given rectangle.
 */
using System.Drawing;
using WELTETIX.BaseControls.Themes.TypeConverters;

namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(IButtonRenderer))]
	public class ButtonRenderer : ButtonRendererBase
	{
		public ButtonRenderer()
		{
			Text.Align = ContentAlignment.MiddleCenter;
			ContentMargins = new System.Drawing.Printing.Margins(4, 4, 4, 4);
		}

		protected override Rectangle GetBackgroundImageRectangle(Rectangle rc)
		{
			return rc;
		}
	}
}
