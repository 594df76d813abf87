/*
 * Extends PictureBox so that, in StretchImage mode with MaintainAspectRatio set, the image keeps
 * its proportions inside the display rectangle instead of being stretched. AllowForRotation first
 * narrows the target to a centred square, and PortraitMode draws a cached copy turned 90 degrees.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	[ToolboxItem(true), Designer(typeof(System.Windows.Forms.Design.ParentControlDesigner))]
	public class GalrozaPictureBox : PictureBox
	{
		/// <summary>
		/// Rotated copy owned by this control, together with the Image it was made from, so that a
		/// changed Image triggers a rebuild.
		/// </summary>
		private Image m_Image90;
		private Image m_Image90Source;
		private bool m_MAR = true;
		private bool m_POR = false;
		private bool m_AFR = true;

		public GalrozaPictureBox()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, false);
		}

		public bool Selectable
		{
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); }
		}

		[Obsolete("Set SizeMode=PictureBoxSizeMode.Zoom, unless you set AllowForRotation=true.")]
		public bool MaintainAspectRatio
		{
			get { return this.m_MAR; }
			set { this.m_MAR = value; }
		}

		public bool AllowForRotation
		{
			get { return this.m_AFR; }
			set { this.m_AFR = value; }
		}

		public bool PortraitMode
		{
			get { return this.m_POR; }
			set { this.m_POR = value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.Image != null && this.SizeMode == PictureBoxSizeMode.StretchImage
				&& this.MaintainAspectRatio)
			{
				Rectangle r = this.DisplayRectangle;

				if (this.AllowForRotation)
				{
					int s = Math.Min(r.Width, r.Height);
					// With a 200x100 display rectangle, s is 100 and the target becomes (50, 0,
					// 100, 100).
					r = new Rectangle((r.Width - s) / 2, (r.Height - s) / 2, s, s);
				}

				Image img = Image;

				if (this.PortraitMode)
				{
					// The rotated copy is made once per image and reused until Image changes.
					if (m_Image90 == null || m_Image90Source != Image)
					{
						if (m_Image90 != null)
							m_Image90.Dispose();
						m_Image90 = new Bitmap(Image);
						m_Image90.RotateFlip(RotateFlipType.Rotate90FlipNone);
						m_Image90Source = Image;
					}
					img = m_Image90;
				}
				else
				{
					// Leaving portrait mode frees the cached rotated copy.
					if (m_Image90 != null)
					{
						m_Image90.Dispose();
						m_Image90 = null;
					}
				}

				// The chosen image's size and the target rectangle go to FillWithRatio, and the
				// image is drawn into the rectangle it returns.
				Rectangle rr = Misc.Drawing.ObjectAlign.FillWithRatio(img.Size, r);
				e.Graphics.DrawImage(img, rr);
			}
			else base.OnPaint(e);
		}

	}
}
