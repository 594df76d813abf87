/*
 * Animates a busy indicator: a Windows Forms timer steps m_nPos through the renderer's steps, and
 * each tick repaints the frame for that step. OnVisibleChanged starts the animation when the
 * control is shown and stops it when it is hidden. With AutoSize on, both SetBoundsCore and
 * ResetRenderer force the size from the renderer's OriginalSize through AutoSizeHelper.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace WELTETIX.BaseControls
{
	public class GalrozaWorkIndicator : GalrozaPanel, IAutoSize
	{
		private bool m_bAutoSize;
		private int m_nPos;
		private Timer m_Timer;

		public GalrozaWorkIndicator()
		{
			SetStyle(ControlStyles.Selectable, false);
			Size = new Size(150, 16);
		}
		#region Design-time properties

		[DefaultValue(false)]
		public override bool AutoSize
		{
			get { return m_bAutoSize; }
			set
			{
				m_bAutoSize = value;
				ResetRenderer();
			}
		}
		#endregion
		#region Runtime properties

		/// <summary>
		/// A new helper is built from the current renderer on each access.
		/// </summary>
		public AutoSizeHelper AutoSizeHelper
		{
			get { return new AutoSizeHelper(Renderer.OriginalSize, true, true);  }
		}

		public override System.Type RendererType
		{
			get	{ return typeof(WELTETIX.BaseControls.Themes.IWorkIndicatorRenderer); }
		}
		#endregion
		public override void ResetRenderer()
		{
			base.ResetRenderer();
			if (m_bAutoSize)
				AutoSizeHelper.AdjustSize(this);
		}

		public void Start()
		{
			// Calling Start twice does nothing. The interval is fixed when the timer is created:
			// an AnimationTime of 1000 and 10 steps give 100 ms ticks, one loop per second, with
			// integer division.
			if (m_Timer == null)
			{
				m_Timer = new Timer();
				m_Timer.Interval = Renderer.AnimationTime / Renderer.StepsPerLoop;
				m_Timer.Tick += new EventHandler(OnTimer_Tick);
				m_Timer.Enabled = true;
			}
		}

		public void Stop()
		{
			if (m_Timer != null)
			{
				// m_nPos is not reset, so a restart resumes at the same frame.
				m_Timer.Dispose();
				m_Timer = null;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
				Start();
			else
				Stop();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!Redraw)
				return;
			
			Renderer.Draw(e, ClientRectangle, State, Opacity, m_nPos);
		}


		protected override void SetBoundsCore(
			int x,
			int y,
			int width,
			int height,
			BoundsSpecified specified
		)
		{
			// Replaces the requested width and height before the base class applies them.
			if (m_bAutoSize)
				AutoSizeHelper.AdjustSize(ref width, ref height);
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override WELTETIX.BaseControls.Themes.IRenderer OnCreateDefaultRenderer()
		{
			return new WELTETIX.BaseControls.Themes.WorkIndicatorRenderer();
		}

		/// <summary>
		/// Creates the default renderer on first use if none is set.
		/// </summary>
		protected WELTETIX.BaseControls.Themes.IWorkIndicatorRenderer Renderer
		{
			get
			{
				if (base.Renderer == null)
					InitializeDefaultRenderer();
				return (WELTETIX.BaseControls.Themes.IWorkIndicatorRenderer)base.Renderer;
			}
		}

		private void OnTimer_Tick(object sender, EventArgs e)
		{
			WELTETIX.BaseControls.Themes.IWorkIndicatorRenderer r = Renderer;
			// Wraps at the end of the loop: with 10 steps, position 9 becomes 0.
			m_nPos = (m_nPos + 1) % r.StepsPerLoop;
			Invalidate();
		}
	}
}
