/*
 * Lays out a vertical scroll bar. GetElementData turns DisplayRectangle, the renderer's arrow
 * height and minimum thumb height, and Minimum, Maximum, LargeChange and Value into rectangles for
 * the arrows, the thumb and the two page areas, then moves the arrows as ScrollBarLayout requires.
 * GetMouseDiff gives the vertical drag distance, and the default renderer loads its images from
 * bitmaps.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The GalrozaVScrollBar represents a simple vertical scroll bar control.
	/// </summary>
	public class GalrozaVScrollBar : GalrozaScrollBarBase
	{
		public override Type RendererType
		{
			get { return typeof( IVScrollBarRenderer ); }
		}

		protected override void GetElementData( ref ElementData elem )
		{
			Rectangle rc = DisplayRectangle;
			Rectangle r = rc;
			
			int w = r.Width;
				
			IVScrollBarRenderer ren = (IVScrollBarRenderer) Renderer;
			int hArr = ren.ArrowHeight;
			int hMin = ren.MinimumThumbHeight;
			
			//
			// Calculations and assignment
			//
			elem.m_rcMinArrow = new Rectangle( 0, 0, w, hArr );
			elem.m_rcMaxArrow = new Rectangle( 0, r.Height - hArr, w, hArr );
			
			//
			// Substracting the arrows
			//
			r.Inflate( 0, -hArr );
				
			// Inclusive range: Minimum 0 and Maximum 99 give 100.
			int range = Maximum - Minimum + 1;
			
			// The thumb share is LargeChange out of the range; a 200 px track with LargeChange 10
			// and range 100 gives 20 px, unless the minimum is larger.
			int hThumb = Math.Max( LargeChange * r.Height / range, hMin );
			int yPos = r.Top;
			
			// The guard avoids dividing by zero or a negative number. Example: Value 45 gives 45 *
			// 180 / 90 = 90 px below the track top, and Value 90 puts the thumb's bottom at the
			// track end.
			if ( range > LargeChange )
				yPos += ( Value - Minimum ) * ( r.Height - hThumb ) / ( range - LargeChange );
				
			elem.m_rcThumb = new Rectangle( 0, yPos, w, hThumb );
			
			// The strips above and below the thumb, which are the page-up and page-down areas.
			elem.m_rcMinArea = Rectangle.FromLTRB( 0, r.Top, w, yPos );
			elem.m_rcMaxArea = Rectangle.FromLTRB( 0, yPos + hThumb, w, r.Bottom );
			
			elem.m_nRangeInPixels = r.Height;

			elem.m_btnMin = ScrollButton.Up;
			elem.m_btnMax = ScrollButton.Down;
			
			// If the track is shorter than the minimum thumb, the thumb is hidden; if the bar is
			// shorter than both arrows, the arrows split its height in half instead.
			if ( r.Height < hMin )
			{
				elem.m_rcThumb.Height = 0;
				
				if ( r.Height < 0 )
				{
					int xPos = rc.Left;
					int yPos2 = rc.Top;
					
					int hHalf = rc.Height / 2;
					
					elem.m_rcMinArrow = new Rectangle( xPos, yPos2, w, hHalf );
					elem.m_rcMaxArrow = new Rectangle( xPos, yPos2 + hHalf, w, hHalf );
				}
			}

			if ( ScrollBarLayout == ScrollBarLayout.ArrowsBeforeBar )
			{
				// Both arrows end up at the top: the down arrow moves just below the up arrow, and
				// the track contents shift down by one arrow height.
				elem.m_rcMaxArrow.Y = elem.m_rcMinArea.Y;
				elem.m_rcMinArea.Y += hArr;
				elem.m_rcMaxArea.Y += hArr;
				elem.m_rcThumb.Y += hArr;
			}
			else if ( ScrollBarLayout == ScrollBarLayout.ArrowsAfterBar )
			{
				// Both arrows end up at the bottom: the up arrow moves just above the down arrow,
				// and the track shifts up by one arrow height.
				elem.m_rcMinArrow.Y = elem.m_rcMaxArrow.Y - hArr;
				elem.m_rcMinArea.Y -= hArr;
				elem.m_rcMaxArea.Y -= hArr;
				elem.m_rcThumb.Y -= hArr;
			}
		}

		protected override int GetMouseDiff( Point pt )
		{
			// Cursor.Position is in screen coordinates, so pt must be too; the result is positive
			// when the mouse moved down.
			return Cursor.Position.Y - pt.Y;
		}

		protected override Orientation Orientation
		{
			get { return Orientation.Vertical; }
		}

		//--------------------------------------------------

		/// <summary>
		/// Gets the default size of the scroll bar.
		/// </summary>
		protected override Size DefaultSize
		{
			get { return new Size( 16, 80 ); }
		}

		/// <summary>
		/// Gets the default renderer used to draw the scroll bar.
		/// </summary>
		protected override IRenderer OnCreateDefaultRenderer()
		{
			VScrollBarRenderer r = new VScrollBarRenderer();
			r.MinArrow.Image = ControlsHelper.LoadBitmap( "scrollbarArrow.png" );
			r.MaxArrow.Image = ControlsHelper.LoadBitmap( "scrollbarArrowDown.png" );

			Image imgBack = ControlsHelper.LoadBitmap( "scrollbar.png" );
			r.Background.Image = imgBack;
			r.Grip.Image = ControlsHelper.LoadBitmap( "ScrollBarGrip.png" );
			r.Thumb.Image = ControlsHelper.LoadBitmap( "scrollbarKnob.png" );
			// A disabled thumb is drawn with the track image.
			r.Thumb.ImageDisabled = imgBack;
			r.Thumb.Margins = new System.Drawing.Printing.Margins(0, 0, 15, 15);
			return r;
		}
	}
}
