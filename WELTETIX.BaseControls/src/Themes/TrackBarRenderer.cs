/*
 * Paints track bars from layered theme parts: a background image, the bar, optional tick marks, a
 * slider button and a dotted focus rectangle. The abstract base fixes the painting order in Draw
 * and leaves tick placement to the horizontal and vertical subclasses. Those subclasses supply the
 * strip rectangle for each tick side and lay the ticks out inside it. Strip sizes come from the
 * Tick renderer's image, and Draw paints no ticks when that image is missing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Abstract base class for TrackBar renderers.
	/// </summary>
	public abstract class TrackBarRenderer : RendererBase, ITrackBarRenderer
	{
		/// <summary>
		/// Shared by all instances; only Normal and Disabled are reported as supported states.
		/// </summary>
		static readonly ControlState[] m_states = 
			new ControlState[] { ControlState.Normal, ControlState.Disabled };

		ImageRenderer m_irBgd = new ImageRenderer();
		ImageRenderer m_irBar = new ImageRenderer();
		ImageRenderer m_irTick = new ImageRenderer();
		ButtonRenderer m_brSlider = new ButtonRenderer();
		AreaRenderer m_arFocus = new AreaRenderer();
		
		protected abstract void DrawTicks(PaintEventArgs e, Rectangle rcBar, int nCount, ControlState state, double opacity);
		protected abstract Rectangle GetTopLeftTicksRect(Rectangle rcBar, Image imgTick);
		protected abstract Rectangle GetBottomRightTicksRect(Rectangle rcBar, Image imgTick);
		
		public TrackBarRenderer()
		{
			// Ticks use the NormalImage style, which matches the image-sized rectangles DrawTicks
			// hands to Tick.Draw.
			m_irTick.Style = AreaRendererStyle.NormalImage;

			// The slider's own focus drawing is switched off, so focus is shown once, by
			// m_arFocus, around the whole control.
			m_brSlider.Focus.Style = AreaRendererStyle.None;

			// Focus is a dotted black outline inset by 1-pixel margins with a transparent fill.
			m_arFocus.Margins = new System.Drawing.Printing.Margins(1, 1, 1, 1);
			m_arFocus.Style = AreaRendererStyle.Rectangle;
			m_arFocus.ShapeBorder.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			m_arFocus.ShapeBorder.Color = Color.Black;
			m_arFocus.Color = Color.Transparent;
		}

		/// <summary>
		/// Each layer paints over the previous one, so background, bar, ticks, slider and focus
		/// stack from bottom to top.
		/// </summary>
		public void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, 
			Rectangle rcBar, Rectangle rcSlider, Orientation o, TickStyle tickStyle, int nTickCount)
		{
			// background:
			m_irBgd.Draw(e, rcDest, state, opacity);

			// draw the bar:
			m_irBar.Draw(e, rcBar, state, opacity);

			// draw the ticks:
			Image imgTick = Tick.Image;
			// Strip rectangles are sized from the tick image, so no image means no ticks;
			// TickStyle.Both draws both sides.
			if (imgTick != null)
			{
				if (tickStyle == TickStyle.TopLeft || tickStyle == TickStyle.Both)
				{
					DrawTicks(e, GetTopLeftTicksRect(rcBar, imgTick), nTickCount, state, opacity);
				}
				if (tickStyle == TickStyle.BottomRight || tickStyle == TickStyle.Both)
				{
					DrawTicks(e, GetBottomRightTicksRect(rcBar, imgTick), nTickCount, state, opacity);
				}
			}

			// draw the thumb
			if (rcSlider.Width > 0 && rcSlider.Height > 0)
			{
				// A slider rectangle with zero width or height is not drawn.
				m_brSlider.Draw(e, rcSlider, state, opacity, null, null);
			}

			// draw focus:
			if ((state & ControlState.Focused) != 0)
			{
				// Focused is tested as a flag bit, so it can be set together with another state.
				m_arFocus.Draw(e, rcDest, opacity);
			}
		}

		public Size GetSliderSize()
		{
			return Slider.Image.Size;
		}

		public override ControlState[] SupportedStates
		{
			get
			{
				return m_states;
			}
		}

		/// <summary>
		/// Gets the size of the original Image.
		/// </summary>
		public override Size OriginalSize
		{
			get
			{
				// Measured from the bar's Normal-state image; Size.Empty when none is set.
				Image img = m_irBar.GetImage(ControlState.Normal);
				if (img != null)
				{
					return img.Size;
				}
				return Size.Empty;
			}
		}

		// Properties

		/// <summary>
		/// Gets the background image renderer.
		/// </summary>
		public ImageRenderer Background
		{
			get { return m_irBgd; }
		}

		/// <summary>
		/// Gets the track bar area renderer.
		/// </summary>
		public ImageRenderer Bar
		{
			get { return m_irBar; }
		}

		/// <summary>
		/// Gets the tick renderer.
		/// </summary>
		public ImageRenderer Tick
		{
			get { return m_irTick; }
		}

		/// <summary>
		/// Gets the slider renderer.
		/// </summary>
		public ButtonRenderer Slider
		{
			get { return m_brSlider; }
		}

		/// <summary>
		/// Gets the focus renderer.
		/// </summary>
		public AreaRenderer Focus
		{
			get { return m_arFocus; }
		}
		
	}

	/// <summary>
	/// Renderer for a horizontal track bar.
	/// </summary>
	[ThemeType(typeof(IHTrackBarRenderer))]
	public class HTrackBarRenderer : TrackBarRenderer, IHTrackBarRenderer
	{
		/// <summary>
		/// Top strip spans the full bar width and is one tick image high. Example: bar
		/// (10,20,100,30) and 5-pixel ticks give (10,20,100,5).
		/// </summary>
		protected override Rectangle GetTopLeftTicksRect(Rectangle rcBar, Image imgTick)
		{
			return new Rectangle(
				rcBar.Left,
				rcBar.Top,
				rcBar.Width,
				imgTick.Height);
		}

		/// <summary>
		/// Bottom strip ends on the bar's bottom edge: with bar (10,20,100,30) and 5-pixel ticks
		/// its top is 50 - 5 = 45.
		/// </summary>
		protected override Rectangle GetBottomRightTicksRect(Rectangle rcBar, Image imgTick)
		{
			return new Rectangle(
				rcBar.Left,
				rcBar.Bottom - imgTick.Height,
				rcBar.Width,
				imgTick.Height);
		}
		
		protected override void DrawTicks(PaintEventArgs e, Rectangle rc, 
			int nCount, ControlState state, double opacity)
		{
			Image imgTick = Tick.Image;
			if (imgTick == null) return;

			// At least two ticks keeps the divisor nCount - 1 below above zero and puts a tick at
			// both ends.
			if (nCount < 2) nCount = 2;

			Rectangle rcTick = new Rectangle(rc.Left, rc.Top, imgTick.Width, imgTick.Height);

			// use texture brush, if the image would be too small
			if (nCount >= (rc.Width / 2))
			{
				// When ticks would be closer than about 2 pixels, the strip is tiled with the tick
				// image instead. Example: width 20 gives 20 / 2 = 10, so 10 or more ticks switch
				// to tiling.
				e.Graphics.FillRectangle(new TextureBrush(Tick.GetImage(state)), rc);
				return;
			}

			for (int i = 0; i < nCount; i++)
			{
				// Multiplying before dividing keeps integer spacing even. Example: width 100 and 5
				// ticks give X offsets 0, 25, 50, 75 and 100 from rc.Left.
				rcTick.X = rc.Left + (i * rc.Width / (nCount-1));
				Tick.Draw(e, rcTick, state, opacity);
			}
		}


	}

	/// <summary>
	/// Renderer for a vertical track bar.
	/// </summary>
	[ThemeType(typeof(IVTrackBarRenderer))]
	public class VTrackBarRenderer : TrackBarRenderer, IVTrackBarRenderer
	{
		/// <summary>
		/// Left strip is one tick image wide and spans the full bar height.
		/// </summary>
		protected override Rectangle GetTopLeftTicksRect(Rectangle rcBar, Image imgTick)
		{
			return new Rectangle(
				rcBar.Left,
				rcBar.Top,
				imgTick.Width,
				rcBar.Height);
		}

		/// <summary>
		/// Right strip ends on the bar's right edge.
		/// </summary>
		protected override Rectangle GetBottomRightTicksRect(Rectangle rcBar, Image imgTick)
		{
			return new Rectangle(
				rcBar.Right - imgTick.Width,
				rcBar.Top,
				imgTick.Width,
				rcBar.Height);
		}
		
		protected override void DrawTicks(PaintEventArgs e, Rectangle rc, 
			int nCount, ControlState state, double opacity)
		{
			Image imgTick = Tick.Image;
			// Same clamping, tiling threshold and spacing as the horizontal version, measured
			// along the height.
			if (nCount < 2) nCount = 2;

			Rectangle rcTick = new Rectangle(rc.Left, rc.Top, imgTick.Width, imgTick.Height);

			// use texture brush, if the image would be too small
			if (nCount >= (rc.Height / 2))
			{
				e.Graphics.FillRectangle(new TextureBrush(Tick.GetImage(state)), rc);
				return;
			}

			for (int i = 0; i < nCount; i++)
			{
				// Example: height 60 and 4 ticks give Y offsets 0, 20, 40 and 60 from rc.Top.
				rcTick.Y = rc.Top + (i * rc.Height / (nCount-1));
				Tick.Draw(e, rcTick, state, opacity);
			}
		}

	}


}
