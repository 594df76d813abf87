using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Provides base implementation for scroll bar renderers.
	/// </summary>
	public abstract class ScrollBarRenderer : RendererBase, IScrollBarRenderer
	{
		static readonly ControlState[] m_states = 
			new ControlState[] { ControlState.Normal, ControlState.Disabled };

		ImageRenderer m_irGrip = new ImageRenderer();
		ImageRenderer m_irBgd = new ImageRenderer();
		ImageRenderer m_irMinArrow = new ImageRenderer();
		ImageRenderer m_irMaxArrow = new ImageRenderer();
		ImageRenderer m_irMinBar = new ImageRenderer();
		ImageRenderer m_irMaxBar = new ImageRenderer();
		ButtonRenderer m_brThumb = new ButtonRenderer();


		/// <summary>
		/// Grip gets no owner here, and a Grip assigned later is not given one either.
		/// </summary>
		public ScrollBarRenderer()
		{
			m_irBgd.Owner = this;
			m_irMinArrow.Owner = this;
			m_irMaxArrow.Owner = this;
			m_irMinBar.Owner = this;
			m_irMaxBar.Owner = this;
			m_brThumb.Owner = this;
		}

		/// <summary>
		/// Draws the control.
		/// </summary>
		/// <param name="e">The PaintEventArgs.</param>
		/// <param name="rcDest">The control's rectangle.</param>
		/// <param name="state">The control state. If a single arrow was pressed
		/// with the mouse, the only state for that arrow will be Down. The other arrow
		/// and track elements will be painted in state Normal.</param>
		/// <param name="opacity">The opacity.</param>
		/// <param name="rcBtnMin">Small arrow button (top or left).</param>
		/// <param name="rcBtnMax">Large arrow button (bottom or right).</param>
		/// <param name="rcAreaMin">Rectangle left or above the thumb.</param>
		/// <param name="rcAreaMax">Rectangle right or below the thumb.</param>
		/// <param name="rcThumb">Thumb.</param>
		/// <param name="ase">The active track element (if any). If MinBar or MaxBar, the other track
		/// element is in autoscroll mode. If Thumb, a drag operation is in progress.</param>
		/// <param name="layout">Orientation of the control (horizontal - classic layout, vertical - upside down).</param>
		public void Draw(PaintEventArgs e, Rectangle rcDest, 
			ControlState state, double opacity, 
			Rectangle rcBtnMin, // arrowbutton min
			Rectangle rcBtnMax, // arrowbutton max
			Rectangle rcAreaMin, // area before thumb
			Rectangle rcAreaMax, // area after thumb
			Rectangle rcThumb, // thumb
			ActiveTrackElement ase, // part pressed with mouse
			ScrollBarLayout layout)
		{
			// draw background:
			m_irBgd.Draw(e, Rectangle.Union(rcAreaMin, rcAreaMax), state, opacity);
			// The button rectangles get the background too, so transparent arrow images still show
			// it.
			m_irBgd.Draw(e, rcBtnMin, state, opacity);
			m_irBgd.Draw(e, rcBtnMax, state, opacity);
			
			// draw the arrows:
			m_irMinArrow.Draw(e, rcBtnMin, GetTrueState(state, ase, ActiveTrackElement.MinArrow), opacity);
			m_irMaxArrow.Draw(e, rcBtnMax, GetTrueState(state, ase, ActiveTrackElement.MaxArrow), opacity);
			
			// draw the track bars:
			m_irMinBar.Draw(e, rcAreaMin, GetTrueState(state, ase, ActiveTrackElement.MinBar), opacity);
			m_irMaxBar.Draw(e, rcAreaMax, GetTrueState(state, ase, ActiveTrackElement.MaxBar), opacity);
			
			// draw the thumb:

			if (rcThumb.Width > 0 && rcThumb.Height > 0)
			{
				ControlState cs = GetTrueState(state, ase, ActiveTrackElement.Thumb);
				// The grip renderer is passed to the thumb, which draws it on top of the thumb.
				m_brThumb.Draw(e, rcThumb, cs, opacity, null, m_irGrip);
			}
		}
		
		/// <summary>
		/// Gets the size of the original image.
		/// </summary>
		public override Size OriginalSize
		{
			get
			{
				// Falls back to the base size when the background has no image.
				Image img = (m_irBgd != null) ? m_irBgd.Image : null;
				return (img == null) ? base.OriginalSize : img.Size;
			}
		}
		/// <summary>
		/// Gets the supported control states. 
		/// </summary>
		public override ControlState[] SupportedStates
		{
			get
			{
				return m_states;
			}
		}

		/// <summary>
		/// Gets or sets the grip's image renderer.
		/// </summary>
		public ImageRenderer Grip
		{
			get { return m_irGrip; }
			set { m_irGrip = value; }
		}

		/// <summary>
		/// Gets the background's image renderer.
		/// </summary>
		public ImageRenderer Background
		{
			get { return m_irBgd; }
		}

		/// <summary>
		/// Gets the top or left arrow's image renderer.
		/// </summary>
		public ImageRenderer MinArrow
		{
			get { return m_irMinArrow; }
		}
	
		/// <summary>
		/// Gets the bottom or right arrow's image renderer.
		/// </summary>
		public ImageRenderer MaxArrow
		{
			get { return m_irMaxArrow; }
		}
	
		/// <summary>
		/// Gets the image renderer for the upper or left track bar.
		/// </summary>
		public ImageRenderer MinBar
		{
			get { return m_irMinBar; }
		}
	
		/// <summary>
		/// Gets the image renderer for the lower or right track bar.
		/// </summary>
		public ImageRenderer MaxBar
		{
			get { return m_irMaxBar; }
		}
	
		/// <summary>
		/// Gets the image renderer for the thumb.
		/// </summary>
		public ButtonRenderer Thumb
		{
			get { return m_brThumb; }
		}
		// helpers

		private ControlState GetTrueState(ControlState state, ActiveTrackElement ase, ActiveTrackElement desired)
		{
			// Disabled overrides the pressed state, so a disabled bar never shows a pressed part.
			if (state == ControlState.Disabled) return state;
			// Only the pressed element is drawn as Down; the others keep the overall state.
			if (ase != desired) return state;
			return ControlState.Down;
		}
	}

	/// <summary>
	/// Provides a vertical scroll bar renderer using images for several parts.
	/// </summary>
	[ThemeType(typeof(IVScrollBarRenderer))]
	public class VScrollBarRenderer : ScrollBarRenderer, IVScrollBarRenderer
	{
		/// <summary>
		/// A negative value means the height is taken from the top arrow image.
		/// </summary>
		private int m_nArrowHeight = -1;
		private int m_nMinThumbHeight = 8;

		/// <summary>
		/// Gets the arrow button's height. You can override the default value
		/// (height of the top arrow) by setting a value bigger than or equal 0.
		/// </summary>
		public int ArrowHeight
		{
			get { return GetImageHeight(m_nArrowHeight, MinArrow.Image); }
			set { m_nArrowHeight = value; }
		}

		/// <summary>
		/// Gets the minimum thumb height. You can override the default value
		/// (height of the thumb's image) by setting a value bigger than or equal 0.
		/// </summary>
		public int MinimumThumbHeight
		{
			get { return GetImageHeight(m_nMinThumbHeight, Thumb.Image); }
			set { m_nMinThumbHeight = value; }
		}

		// helpers

		private int GetImageHeight(int nVal, Image img)
		{
			// Negative with no image yields 0; a value of 0 or more is used as given.
			if (nVal < 0 && img != null)
			{
				return img.Height;
			}
			return Math.Max(nVal, 0);
		}
	}


	/// <summary>
	/// Provides a horizontal scroll bar renderer using images for several parts.
	/// </summary>
	[ThemeType(typeof(IHScrollBarRenderer))]
	public class HScrollBarRenderer : ScrollBarRenderer, IHScrollBarRenderer
	{
		/// <summary>
		/// A negative value means the width is taken from the left arrow image.
		/// </summary>
		private int m_nArrowWidth = -1;
		private int m_nMinThumbWidth = 8;

		/// <summary>
		/// Gets the arrow button's width. You can override the default value
		/// (width of the left arrow) by setting a value bigger than or equal 0.
		/// </summary>
		public int ArrowWidth
		{
			get { return GetImageWidth(m_nArrowWidth, MinArrow.Image); }
			set { m_nArrowWidth = value; }
		}

		/// <summary>
		/// Gets the minimum thumb width. You can override the default value
		/// (width of the thumb's image) by setting a value bigger than or equal 0.
		/// </summary>
		public int MinimumThumbWidth
		{
			get { return GetImageWidth(m_nMinThumbWidth, Thumb.Image); }
			set { m_nMinThumbWidth = value; }
		}

		// helpers

		private int GetImageWidth(int nVal, Image img)
		{
			if (nVal < 0 && img != null)
			{
				return img.Width;
			}
			return Math.Max(nVal, 0);
		}

	}

}
