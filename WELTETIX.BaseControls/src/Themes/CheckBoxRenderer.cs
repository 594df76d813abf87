/*
 * Lays out a check box with its indicator image at the left edge, vertically centred, and the
 * caption in the space to its right; the indeterminate image properties store and fetch images per
 * ControlState through GetImage and SetImage.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(ICheckBoxRenderer))]
	public class CheckBoxRenderer : ButtonRendererBase, ICheckBoxRenderer
	{
		public CheckBoxRenderer()
		{
			Text.Align = ContentAlignment.MiddleLeft;
		}

		public Image ImageIndeterminate
		{
			get { return GetImage(ControlState.Indeterminate); }
			set { SetImage(ControlState.Indeterminate, value); }
		}

		public Image ImageIndeterminateMouseOver
		{
			get { return GetImage(ControlState.IndeterminateMouseOver); }
			set { SetImage(ControlState.IndeterminateMouseOver, value); }
		}

		public Image ImageIndeterminateDisabled
		{
			get { return GetImage(ControlState.IndeterminateDisabled); }
			set { SetImage(ControlState.IndeterminateDisabled, value); }
		}

		public Image ImageIndeterminateDown
		{
			get { return GetImage(ControlState.IndeterminateDown); }
			set { SetImage(ControlState.IndeterminateDown, value); }
		}

		protected override Rectangle GetTextRectangle(Rectangle rc, Image imgForeground)
		{
			// A 100x20 rectangle with a 13-pixel-wide image gives text bounds of (13, 0, 87, 20).
			rc.Width -= Image.Width;
			rc.X += Image.Width;
			return rc;
		}

		protected override Rectangle GetBackgroundImageRectangle(Rectangle rc)
		{
			Size szImage = Image.Size;
			// X is 0 and Y centres the image, so a height of 20 with a 13x13 image gives (0, 3,
			// 13, 13).
			Point ptOrigin = new Point(0, (rc.Height - szImage.Height)/2); 
			return new Rectangle(ptOrigin, szImage);
		}

	}
}
