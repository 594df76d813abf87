using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls
{
  using Themes;

  /// <summary>
  /// A horizontal scroll bar.
  /// </summary>
  public class GalrozaHScrollBar : GalrozaScrollBarBase
  {
    /// <summary>
    /// Gets the type of the renderer.
    /// </summary>
    public override Type RendererType 
    {
      get
      {
        return typeof(IHScrollBarRenderer);
      }
    }

    /// <summary>
    /// Gets the element data.
    /// </summary>
    /// <param name="elem">Element data.</param>
    protected override void GetElementData(ref ElementData elem)
    {
      Rectangle rc = this.ClientRectangle;
      int nBarHeight = rc.Height;

      IHScrollBarRenderer hr = (IHScrollBarRenderer)Renderer;
      int nArrowWidth = hr.ArrowWidth;
      int minThumbWidth = hr.MinimumThumbWidth;

      //
      // Erste zeichnen wir die Knoepfe und errechnen den
      // drueckbaren Flaechenbereich.
      //
      elem.m_rcMinArrow = new Rectangle( 0, 0,
        nArrowWidth, nBarHeight);

      elem.m_rcMaxArrow = new Rectangle( rc.Width - nArrowWidth, 0,
        nArrowWidth, nBarHeight);

      // The arrows are removed from both ends; what remains is the track that holds the thumb and
      // both bar areas.
      rc.Inflate( -nArrowWidth, 0);

      // Now we need to calculate the size of the thumb
      // (depending on large change).
      int nRange  = Maximum - Minimum + 1;
      // The thumb is as wide as the visible page is to the whole range, but never narrower than
      // the renderer's minimum. Example: LargeChange 10, range 101, 200 px track gives 19 px,
      // raised to the minimum if it is larger.
      int nThumb  = Math.Max(LargeChange * rc.Width / nRange, minThumbWidth);
      int nOffset = rc.Left;
      // When the page covers the whole range, the thumb stays at the left edge, which also avoids
      // dividing by zero.
      if ( nRange > LargeChange )
      {
        // Maps the value to the free travel of the thumb, so the allowed maximum puts the thumb
        // against the right end.
        nOffset += (Value - Minimum) * (rc.Width - nThumb) / (nRange - LargeChange);
      }

      elem.m_rcThumb = new Rectangle( nOffset, 0, nThumb, nBarHeight);
      elem.m_rcMinArea = Rectangle.FromLTRB( rc.Left, 0, nOffset, nBarHeight);
      elem.m_rcMaxArea = Rectangle.FromLTRB( nOffset+nThumb, 0, rc.Right, nBarHeight);
      // Thumb drag in the base class scales mouse pixels by this width.
      elem.m_nRangeInPixels = rc.Width;

      elem.m_btnMin = ScrollButton.Left;
      elem.m_btnMax = ScrollButton.Right;

      // if bar couldn't be painted completely, then don't draw the knob
      if (rc.Width<minThumbWidth) {
        elem.m_rcThumb.Width = 0;
        // When the control is narrower than two arrows, each arrow takes half the width and the
        // bar is not shown.
        if (rc.Width<0) {
          int left = this.ClientRectangle.Left;
          int top = this.ClientRectangle.Top;
          int width = this.ClientRectangle.Width/2;
          elem.m_rcMinArrow = new Rectangle(left, top, width, nBarHeight);
          elem.m_rcMaxArrow = new Rectangle(left + width, top, width, nBarHeight);
        }
      }

      // rearrange elements if layout changed
      if (ScrollBarLayout==ScrollBarLayout.ArrowsBeforeBar) 
      {
        // Both arrows are placed at the left: the max arrow moves in front of the track and
        // everything else shifts right by one arrow width.
        elem.m_rcMaxArrow.X = elem.m_rcMinArea.X;
        elem.m_rcMinArea.X += nArrowWidth;
        elem.m_rcMaxArea.X += nArrowWidth;
        elem.m_rcThumb.X += nArrowWidth;
      } 
      else if (ScrollBarLayout==ScrollBarLayout.ArrowsAfterBar) 
      {
        // Both arrows are placed at the right: the min arrow moves in front of the max arrow and
        // the track shifts left by one arrow width.
        elem.m_rcMinArrow.X = elem.m_rcMaxArrow.X - nArrowWidth;
        elem.m_rcMinArea.X  -= nArrowWidth;
        elem.m_rcMaxArea.X  -= nArrowWidth;
        elem.m_rcThumb.X    -= nArrowWidth;
      }
    }

    /// <summary>
    /// Gets the difference in points for the given point
    /// and the current mouse position.
    /// </summary>
    protected override int GetMouseDiff(Point pt)
    {
      // Screen coordinates are used here as at drag start, so the difference stays correct even if
      // the control moves.
      return Cursor.Position.X - pt.X;
    }

    /// <summary>
    /// Gets the orientation.
    /// </summary>
    protected override Orientation Orientation
    {
      get { return Orientation.Horizontal ; }
    }

    /// <summary>
    /// Gets the default size.
    /// </summary>
    protected override Size DefaultSize
    {
      get
      {
        return new Size(80, 16);
      }
    }

    /// <summary>
    /// Fetches an initial renderer.
    /// </summary>
    protected override IRenderer OnCreateDefaultRenderer()
    {
      HScrollBarRenderer renderer = new HScrollBarRenderer();
      renderer.MinArrow.Image = ControlsHelper.LoadBitmap("HScrollBarLeftArrow.png");
      renderer.MaxArrow.Image = ControlsHelper.LoadBitmap("HScrollBarRightArrow.png");
      Image background = ControlsHelper.LoadBitmap("HScrollBar.png");
      renderer.Background.Image = background;
      renderer.Grip.Image = ControlsHelper.LoadBitmap("HScrollBarGrip.png");
      renderer.Thumb.Image = ControlsHelper.LoadBitmap("HScrollBarKnob.png");
      // The disabled thumb uses the background image, so it blends into the bar.
      renderer.Thumb.ImageDisabled = background;
      renderer.Thumb.Margins = new System.Drawing.Printing.Margins(15, 15, 8, 8);
      return renderer;
    }

  }
}
