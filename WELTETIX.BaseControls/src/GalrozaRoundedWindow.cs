/*
 * Makes a borderless form whose shape is clipped to a rounded rectangle built from CornerRadius,
 * rebuilt on load, on resize, on a radius change and on a renderer reset. Without a frame, moving
 * and resizing go through a MouseMessageFilter registered for the whole application in the
 * constructor and removed on dispose. CanResize, CanClientAreaMove and ResizeMargins only forward
 * to that filter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.Windows.Forms;

namespace WELTETIX.BaseControls
{
	public class GalrozaRoundedWindow : GalrozaForm
	{
		#region Fields

		private CornerRadius mCornerRadius;
		private MouseMessageFilter mMessageFilter;

		#endregion

		#region Constructor & FinalScalings

		public GalrozaRoundedWindow()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.Selectable, false);

			mMessageFilter = new MouseMessageFilter(this);
			// The filter is application-wide, so it must be removed in Dispose.
			Application.AddMessageFilter(mMessageFilter);
		}

		protected override void Dispose(
			bool			disposing
		)
		{
			if (disposing)
				Application.RemoveMessageFilter(mMessageFilter);

			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		public bool CanResize
		{
			get { return mMessageFilter.ClientAreaResizing; }
			set { mMessageFilter.ClientAreaResizing = value; }
		}

		public bool CanClientAreaMove
		{
			get { return mMessageFilter.ClientAreaDragging; }
			set { mMessageFilter.ClientAreaDragging = value; }
		}

		public CornerRadius CornerRadius
		{
			get { return mCornerRadius; }
			set
			{
				if (mCornerRadius != value)
				{
					mCornerRadius = value;
					UpdateClipRegion();
				}
			}
		}

		public Margins ResizeMargins
		{
			get { return mMessageFilter.ResizingBorder; }
			set { mMessageFilter.ResizingBorder = value; }
		}

		#endregion

		#region Overrides

		protected override void OnLoad(
			EventArgs		e
		)
		{
			base.OnLoad(e);
			UpdateClipRegion();
		}

		protected override void OnSizeChanged(
			EventArgs		e
		)
		{
			base.OnSizeChanged(e);
			UpdateClipRegion();
		}

		public override void ResetRenderer()
		{
			base.ResetRenderer();
			// If renderer is set, sizelocked is reset, so update the cliping region
			object r = this.Renderer;
			UpdateClipRegion();
		}

		#endregion

		#region Private Operations

		/// <summary>
		/// A uniform radius of zero sets Region to null, giving a plain rectangle. Any non-uniform
		/// radius is clipped, even one whose TopLeft is zero. Minimized windows keep their previous
		/// region.
		/// </summary>
		private void UpdateClipRegion()
		{
			if (this.WindowState == FormWindowState.Minimized)
				return;

			if (!mCornerRadius.IsUniformRadius || mCornerRadius.TopLeft > 0)
			{
				GraphicsPath path;
				path = GraphicsHelper.GetRoundedRectanglePath(
					-0.5f,
					-0.5f,
					this.Width,
					this.Height,
					mCornerRadius
				);
				this.Region =  new Region(path);
			}
			else
			{
				this.Region = null;
			}
		}

		#endregion
	}
}
