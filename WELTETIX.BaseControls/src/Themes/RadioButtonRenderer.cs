/*
 * Lays out a radio button like the check box, with the indicator image at x 0 and vertically
 * centred, and the caption in the remaining width to the right of that image.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(IRadioButtonRenderer))]
	public class RadioButtonRenderer : ButtonRendererBase, IRadioButtonRenderer
	{
		public RadioButtonRenderer() 
		{
			Text.Align = ContentAlignment.MiddleLeft;
		}

		protected override Rectangle GetTextRectangle(Rectangle rc, Image imgForeground)
		{
			rc.Width -= Image.Width;
			rc.X += Image.Width;
			return rc;
		}

		protected override Rectangle GetBackgroundImageRectangle(Rectangle rc)
		{
			Size szImage = Image.Size;
			Point ptOrigin = new Point(0, (rc.Height - szImage.Height)/2); 
			return new Rectangle(ptOrigin, szImage);
		}

	}
}
