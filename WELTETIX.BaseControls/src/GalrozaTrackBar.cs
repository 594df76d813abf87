/*
 * A slider control that maps Value, between Minimum and Maximum, to a thumb position on a
 * horizontal or vertical track. Orientation selects both the renderer interface and one of two
 * shared static layouters. A layouter turns the client rectangle and the renderer's slider size
 * into the thumb rectangle, the track areas on either side of it, and the track length in pixels.
 * OnPaint and OnMouseDown both work from that element data. Setting AutoSize, Orientation,
 * TickStyle or TickFrequency calls ResetRenderer, which also re-adjusts the size when auto-sizing
 * is on.
 */
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System;
using System.Drawing;

using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	[Designer(typeof(GalrozaDesigner))]
	[DefaultEvent("ValueChanged")]
	public class GalrozaTrackBar : GalrozaTrackControlBase, System.ComponentModel.ISupportInitialize, IAutoSize
	{
		private bool				m_bAutoSize = true;
		private int					m_nTickFrequency = 1;
        private TickStyle			m_TickStyle = TickStyle.BottomRight;
        private Orientation			m_Orientation;

		private bool				m_bClickToValue;


		public EventHandler			Scroll;

		static GalrozaTrackBar()
		{
			// The layouters keep no state of their own and are shared by every instance;
			// GetLayouter picks one from the current Orientation on each call.
			m_HLayouter = new HLayouter();
			m_VLayouter = new VLayouter();
		}
			
		// CTOR
		public GalrozaTrackBar()
			: base(0, 10, 0, 1, 5)	// Min max
		{
			Construct();
		}

		private void Construct()
		{
			// React to keyboard
			SetStyle(ControlStyles.Selectable, true);
			// This goes through the property setter, so ResetRenderer runs here, and because
			// m_bAutoSize starts true the control is resized to the horizontal renderer's size.
			Orientation = Orientation.Horizontal;
		}

		public override Type RendererType
		{
			get 
			{
				// OnCreateDefaultRenderer compares against these same two types, so the renderer
				// it builds always matches the current Orientation.
				if (Orientation == Orientation.Horizontal)
				{
					return typeof(IHTrackBarRenderer);
				}
				else
				{
					return typeof(IVTrackBarRenderer);
				}
			}
		}
		
		public override void ResetRenderer()
		{
			base.ResetRenderer();
			// The size is adjusted after the renderer reset because AutoSizeHelper is built from
			// the renderer's OriginalSize.
			if (m_bAutoSize)
			{
				AutoSizeHelper.AdjustSize(this);
			}
		}

		#region ISupportInitialize Implementation
		/// <summary>
		/// Both methods are no-ops, so each property set during designer initialization resets the
		/// renderer on its own.
		/// </summary>
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
		#endregion

		#region Properties
		[Browsable(true)]
		[DefaultValue(true)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public override bool AutoSize
		{
			get
			{
				return m_bAutoSize;
			}

			set
			{
				m_bAutoSize = value;
				ResetRenderer();
			}
		}
		
		[DefaultValue(false)]
		public bool ClickToValue
		{
			get 
			{
				return m_bClickToValue;
			}
			set
			{
				// Only OnMouseDown reads this flag.
				m_bClickToValue = value;
			}
		}

		public Orientation Orientation
		{
			get
			{
				return m_Orientation;
			}
			set
			{
				m_Orientation = value;
				ResetRenderer();
			}
		}

        public TickStyle TickStyle
        {
            get
            {
                return m_TickStyle;
            }
            set
            {
                m_TickStyle = value;
				ResetRenderer();
            }
        }

		public int TickFrequency
		{
			get
			{
				return m_nTickFrequency;
			}

			set
			{
				m_nTickFrequency = value;
				ResetRenderer();
			}
		}
		#endregion

		#region Overrides

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!Redraw)
				return;

			
			// Draw default thing here
			ITrackBarRenderer r = Renderer as ITrackBarRenderer;

			if (r != null)
			{
				GetElementData(ref m_ElementData);
				// Compute thickness
				Rectangle rc = Rectangle.Union(m_ElementData.m_rcMaxArea, m_ElementData.m_rcMinArea);
				// Example: Minimum 0 and Maximum 10 give 11 ticks at frequency 1, but 11 / 5 = 2
				// at frequency 5 because of integer division; frequency 0 is treated as two ticks.
				int nTickCount = (TickFrequency == 0) ? 2 : (Maximum - Minimum + 1) / TickFrequency;
				r.Draw(e, this.ClientRectangle, State, Opacity, rc, 
					m_ElementData.m_rcThumb, Orientation, TickStyle, nTickCount);
			}
		}

		#region Size and Layout
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (AutoSize)
			{
				// The requested size is changed before the base class applies it, using a helper
				// built from the current renderer size and orientation.
				AutoSizeHelper.AdjustSize(ref width, ref height);
			}

			base.SetBoundsCore (x, y, width, height, specified);
		}
		#endregion

		#region Focus
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			// The control repaints so that the change in focus state shows.
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			Invalidate();
		}
		#endregion

		#region Mouse and Keyboard
		protected virtual void OnScroll(EventArgs e)
		{
			if (Scroll != null)
				Scroll(this, e);
		}

		/// <summary>
		/// The public Scroll delegate is raised before the base handler runs.
		/// </summary>
		protected override void OnScroll(ScrollEventArgs sea)
		{
			OnScroll(EventArgs.Empty);
			base.OnScroll (sea);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (m_bClickToValue)
			{
				if (e.Button == MouseButtons.Left)
				{
					ElementData rects = new ElementData();
					GetElementData(ref rects);
					// Only clicks in the track beside the thumb move the value; a click on the
					// thumb itself leaves Value unchanged.
					if (rects.m_rcMinArea.Contains(e.X, e.Y) || rects.m_rcMaxArea.Contains(e.X, e.Y))
					{
						// Set value
						double nDeltaPixel = GetMouseDiff(PointToScreen(rects.m_rcMinArea.Location));
						if (Orientation == Orientation.Horizontal)
						{
							// Example: Minimum 0, Maximum 10, a 200-pixel range and a click 50
							// pixels right of the track start give 0.5 + 50 * 10 / 200 = 3.0, so
							// Value becomes 3; the 0.5 rounds the result before truncation.
							Value = (int)(0.5 + Minimum + nDeltaPixel * (Maximum - Minimum) / rects.m_nRangeInPixels);
						}
						else
						{
							// In the vertical case the track starts at Maximum and the distance is
							// negative below it. Example: Maximum 10, range 200 and a click 50
							// pixels down give 0.5 + 10 - 2.5 = 8.0, so Value becomes 8.
							Value = (int)(0.5 + Maximum + nDeltaPixel * (Maximum - Minimum) / rects.m_nRangeInPixels);
						}
					}
				}
			}
			// Focus here
			this.Focus();
			base.OnMouseDown (e);
		}
		#endregion

		#endregion


		#region Locate Elements

		protected override int GetMouseDiff(Point pt)
		{
			if (Orientation == Orientation.Horizontal)
			{
				return Cursor.Position.X - pt.X;
			}
			else
			{
				Point pti = Cursor.Position;
				// The sign is flipped so that upward movement counts as positive, matching the
				// vertical layout where Maximum sits at the top.
				return -pti.Y + pt.Y;
			}
		}

		protected override void GetElementData(ref ElementData elem)
		{
			GetLayouter().GetElementData(this, ref elem);
		}
		#endregion


		#region Renderer
		protected override IRenderer OnCreateDefaultRenderer()
		{
			// The horizontal renderer uses the loaded bitmaps as they are. The vertical one clones
			// them first so that the rotation changes only its own copies.
			if (RendererType == typeof(IHTrackBarRenderer))
			{
				Themes.TrackBarRenderer r = new HTrackBarRenderer();
				// The Margins arguments are left, right, top and bottom, so the horizontal bar
				// gets 6-pixel margins at its ends; the vertical bar gets them at top and bottom.
				r.Bar.Margins = new System.Drawing.Printing.Margins(6, 6, 0, 0);
				r.Bar.Image = ControlsHelper.LoadBitmap("TrackBar.png");
				r.Tick.Image = ControlsHelper.LoadBitmap("TrackBarTick.png");

				// Required to repaint focus when new value
				r.Slider.Image = ControlsHelper.LoadBitmap("TrackBarThumb.png");
				r.Slider.ImageDown = ControlsHelper.LoadBitmap("TrackBarThumbFocused.png");
				// The mouse-over state uses the same bitmap object as the pressed state.
				r.Slider.ImageMouseOver = r.Slider.ImageDown;
				
				return r;
			}
			else if (RendererType == typeof(IVTrackBarRenderer))
			{
				Themes.TrackBarRenderer r = new VTrackBarRenderer();
				r.Bar.Margins = new System.Drawing.Printing.Margins(0, 0, 6, 6);
				r.Bar.Image = (Bitmap)(ControlsHelper.LoadBitmap("TrackBar.png").Clone());
				r.Tick.Image = (Bitmap)(ControlsHelper.LoadBitmap("TrackBarTick.png").Clone());

				// Required to repaint focus when new value
				r.Slider.Image = (Bitmap)(ControlsHelper.LoadBitmap("TrackBarThumb.png").Clone());
				r.Slider.ImageDown = (Bitmap)(ControlsHelper.LoadBitmap("TrackBarThumbFocused.png").Clone());
				r.Slider.ImageMouseOver = (Bitmap)(r.Slider.ImageDown.Clone());

				// Rotate
				r.Bar.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
				r.Tick.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
				r.Slider.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
				// ImageDown and ImageMouseOver are separate copies here, so each is rotated
				// once.
				r.Slider.ImageDown.RotateFlip(RotateFlipType.Rotate270FlipNone);
				r.Slider.ImageMouseOver.RotateFlip(RotateFlipType.Rotate270FlipNone);
				return r;
			}
			else
			{
				// This can be reached only if RendererType returns a type other than the two
				// checked above.
				throw new Exception("GalrozaTrackBar.OnCreateDefaultRenderer: Internal error");
			}
		}
		#endregion
	
	
		#region Layout
		private ILayouter GetLayouter()
		{
			if (Orientation == Orientation.Horizontal)
				return m_HLayouter;
			else
				return m_VLayouter;
		}

		private static ILayouter			m_HLayouter;
		private static ILayouter			m_VLayouter;

		internal interface ILayouter
		{
			void GetElementData(GalrozaTrackBar tb, ref ElementData elem);
		}
		internal class HLayouter : ILayouter
		{
			public void GetElementData(GalrozaTrackBar tb, ref ElementData elem)
			{
				Rectangle rc = tb.ClientRectangle;
				int nHeight = rc.Height;

				// Just having the thickness of the thumb
				Size ThumbSize = ((ITrackBarRenderer)tb.Renderer).GetSliderSize();
				int nThickness = ThumbSize.Width;
				// The track is shrunk by half the thumb thickness on each side so that the thumb
				// stays inside the client area at both ends. For an 11-pixel thumb, -(12) / 2 = -6
				// is taken from each side.
				rc.Inflate(-(nThickness + 1) / 2, 0);

				int nMin = tb.Minimum;
				int nMax = tb.Maximum;

				int x = rc.Left - nThickness / 2;
                if (nMax > nMin)
                {
					// Example: client width 212 and thumb width 11 give a track with Left 6 and
					// Width 200. x starts at 6 - 5 = 1, and Value 5 in the range 0..10 adds 100,
					// so x is 101. The long cast keeps the product from overflowing. When Maximum
					// is not above Minimum, the thumb stays at the start.
					x += (int)((long)(tb.Value - nMin) * rc.Width / (nMax - nMin));
                }

				elem.m_rcThumb = new Rectangle(x, rc.Top, ThumbSize.Width, rc.Height);

				// The minimum area runs from the track start to the thumb's left edge, the maximum
				// area from its right edge to the track end, and both span the full height.
				elem.m_rcMinArea = Rectangle.FromLTRB(rc.Left, 0, x, nHeight);
				elem.m_rcMaxArea = Rectangle.FromLTRB(x + nThickness, 0, rc.Right, nHeight);
				// OnMouseDown divides by this length to turn pixels into value units.
				elem.m_nRangeInPixels = rc.Width;
			}
		}
		internal class VLayouter : ILayouter
		{
			public void GetElementData(GalrozaTrackBar tb, ref ElementData elem)
			{
				Rectangle rc = tb.ClientRectangle;
				int nWidth = rc.Width;

				Size ThumbSize = ((ITrackBarRenderer)tb.Renderer).GetSliderSize();
				int nThickness = ThumbSize.Height;
				rc.Inflate(0, -(nThickness + 1) / 2);

				int nMin = tb.Minimum;
				int nMax = tb.Maximum;
				int x = rc.Top - nThickness / 2;
				if (nMax > nMin)
				{
					// Here the position is measured from Maximum, so Value equal to Maximum puts
					// the thumb at the top of the track.
					x += (int)((long)(nMax - tb.Value) * rc.Height / (nMax - nMin));
				}

				elem.m_rcThumb = new Rectangle(rc.Left, x, rc.Width, ThumbSize.Height);
				elem.m_rcMinArea = Rectangle.FromLTRB(0, rc.Top, nWidth, x);
				elem.m_rcMaxArea = Rectangle.FromLTRB(0, x + nThickness, nWidth, rc.Bottom);
				elem.m_nRangeInPixels = rc.Height;
			}
		}
		#endregion

		#region Sizing
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public AutoSizeHelper AutoSizeHelper
		{
			get
			{
				bool bIsHTrack = Orientation == Orientation.Horizontal;
				// A new helper is built on each access from the current renderer's OriginalSize
				// and orientation.
				return new AutoSizeHelper(this.Renderer.OriginalSize, !bIsHTrack, bIsHTrack);
			}
		}
		#endregion
	}
}
