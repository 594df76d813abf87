using System;
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls
{
	public class GalrozaPseudoTransparentPanel : GalrozaPanel
	{
		private System.Drawing.Image m_Image;
		private System.Windows.Forms.Control m_Parent;

		/// <summary>
		/// The old parent's handler must be removed before m_Parent is replaced, or the old parent
		/// keeps painting into this panel.
		/// </summary>
		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged (e);
			
			// remove Paint handler from previous parent
			if (this.m_Parent != null)
				this.m_Parent.Paint -= new PaintEventHandler(this.OnParentPaint);

			// set paint handler for new parent
			this.m_Parent = this.Parent;
			if (this.m_Parent != null)
				this.m_Parent.Paint += new PaintEventHandler(this.OnParentPaint);
		}

		/// <summary>
		/// Copies the part of the parent's freshly painted surface under this panel into a back
		/// buffer. The panel background is then drawn over it, and OnPaint shows the result.
		/// </summary>
		private void OnParentPaint(object sender, PaintEventArgs e)
		{
			// get a back buffer image
			if (m_Image == null || m_Image.Size != this.Size)
			{
				if (m_Image != null) m_Image.Dispose();
				m_Image = new Bitmap(this.Width, this.Height);
			}
			
			// get part of control affected
			// translate for use on back buffer
			Rectangle rcInter = Rectangle.Intersect(e.ClipRectangle, this.Bounds);
			// The parent repaint does not touch this panel, so the buffer keeps its previous
			// content.
			if (rcInter.Width == 0 || rcInter.Height == 0) return;

			// Converts parent coordinates to panel coordinates. A panel at (50,20) with an overlap
			// at (60,30,10,10) gives (10,10,10,10).
			Rectangle rcBack = new Rectangle(
				rcInter.Left - this.Left,
				rcInter.Top  - this.Top,
				rcInter.Width,
				rcInter.Height);

			// get device handle to separate images
			// copy my part of parent image to back buffer
			System.Drawing.Graphics gimg = Graphics.FromImage(this.m_Image);

			IntPtr hdcControlImage = e.Graphics.GetHdc();
			IntPtr hdcLocalImage   = gimg.GetHdc();

			bool bCopied = Misc.Windows.GDI32.BitBlt (
				hdcLocalImage,
				rcBack.Left, rcBack.Top, rcBack.Width, rcBack.Height,
				hdcControlImage,
				rcInter.Left, rcInter.Top,
				0x00CC0020
				);

			// Each GetHdc must be released before its Graphics is used again or disposed.
			e.Graphics.ReleaseHdc(hdcControlImage);
			gimg.ReleaseHdc(hdcLocalImage);

			// Off Windows nothing is copied: no back buffer is kept, so the transparent background
			// shows the parent's own painting under the panel.
			if (!bCopied)
			{
				gimg.Dispose(); m_Image.Dispose(); m_Image = null;
				return;
			}


			// set clip
			gimg.IntersectClip(rcBack);

			// draw background in back buffer
			BaseControls.Themes.IPanelRenderer renderer = 
				this.Renderer as WELTETIX.BaseControls.Themes.IPanelRenderer;

			renderer.Draw(new PaintEventArgs(gimg,rcBack), this.ClientRectangle, this.State, this.Opacity);

			// and blit result
			gimg.Dispose();
			this.Update();
		}

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			// Once a buffer exists it supplies the background, so base background painting is
			// skipped.
			if (this.m_Image == null) base.OnPaintBackground(e);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (this.m_Image != null) 
				e.Graphics.DrawImage(m_Image, this.ClientRectangle);

			base.OnPaint (e);
		}
	}
}
