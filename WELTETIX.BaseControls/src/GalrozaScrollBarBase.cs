using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace WELTETIX.BaseControls
{
  using Themes;

  /// <summary>
  /// Implements a basic scroll bar (horizontal or vertical).
  /// </summary>
  [Designer(typeof(GalrozaDesigner))]
  public abstract class GalrozaScrollBarBase : GalrozaTrackControlBase, IAutoSize
  {
    #region Constructors 
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public GalrozaScrollBarBase() : base(0, 100, 0, 1, 10)
    {
    }
    #endregion 

    #region Public properties
    /// <summary>
    /// Gets or sets the location of the arrows.
    /// </summary>
    [Category("Behavior"), Description("Determines the location of the arrows.")]
    public ScrollBarLayout ScrollBarLayout 
    {
      get
      {
        return this.m_Layout;
      }
      set
      {
        m_Layout = value;
        this.ResetRenderer();
      }
    }
    #endregion
    
    #region Maximum value
    /// <summary>
    /// Gets the maximum value depending on large change size.
    /// </summary>
    protected override int AllowedMaximumValue
    {
      get
      {
        // The thumb covers LargeChange values, so the highest value is where the page ends at
        // Maximum. Example: Maximum 100 and LargeChange 10 give 91.
        return Maximum - LargeChange + 1;
      }
    }
    #endregion Maximum value 
    
    #region Paint event

    /// <summary>
    /// Handles the paint event.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      // If redraw was disabled, then simply return.
      if ( !Redraw ) return;

      // The layout is recomputed on every paint so it follows size, value and renderer changes;
      // mouse hit testing reuses this stored layout.
      GetElementData(ref m_ElementData);

      try 
      {
        IScrollBarRenderer renderer = Renderer as IScrollBarRenderer;
      
        if (renderer!=null) 
        {
          renderer.Draw(e, ClientRectangle, State, 
            Opacity, 
            m_ElementData.m_rcMinArrow, 
            m_ElementData.m_rcMaxArrow,
            m_ElementData.m_rcMinArea, 
            m_ElementData.m_rcMaxArea,
            m_ElementData.m_rcThumb,
            ActiveElement,
            this.m_Layout );
        } 
        else 
        {
          // Old-style rendering

          Graphics g = e.Graphics;

          // Parameterwerte auslesen
          bool bEnabled = Enabled;
          // Without a themed renderer, system drawing is used, and a disabled control shows
          // inactive arrows and no thumb.
          ButtonState state = bEnabled ? ButtonState.Normal : ButtonState.Inactive;

          // Buttons
          if ( m_ElementData.m_rcMinArrow.Width>0 && m_ElementData.m_rcMinArrow.Height>0 )
            ControlPaint.DrawScrollButton( g,
              m_ElementData.m_rcMinArrow,
              m_ElementData.m_btnMin,
              ActiveElement==ActiveTrackElement.MinArrow ? ButtonState.Pushed : state);

          if ( m_ElementData.m_rcMaxArrow.Width>0 && m_ElementData.m_rcMaxArrow.Height>0 )
            ControlPaint.DrawScrollButton( g,
              m_ElementData.m_rcMaxArrow,
              m_ElementData.m_btnMax,
              ActiveElement==ActiveTrackElement.MaxArrow ? ButtonState.Pushed : state);

          // Bars
          e.Graphics.FillRectangle( BackgroundBrush,
            Rectangle.Union(m_ElementData.m_rcMinArea, m_ElementData.m_rcMaxArea));

          // Thumb
          if ( bEnabled && m_ElementData.m_rcThumb.Width>0 && m_ElementData.m_rcThumb.Height>0 )
            ControlPaint.DrawButton( g,
              m_ElementData.m_rcThumb,
              ButtonState.Normal);
        }

      } 
      catch 
      {
      }
    }
    #endregion Paint event 
    #region Setting the bounds core

    /// <summary>
    /// Sets the bounds of the control.
    /// </summary>
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      // With auto-size on, the helper adjusts the requested size before it is applied, so resizing
      // from outside cannot bypass it.
      if (m_bAutoSize)
      {
        AutoSizeHelper.AdjustSize(ref width, ref height);
      }
      base.SetBoundsCore (x, y, width, height, specified);
    }
    #endregion Setting the bounds core

    #region AutoSize

    /// <summary>
    /// Gets or sets the AutoSize property.
    /// </summary>
    [DefaultValue(false)]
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

    /// <summary>
    /// Gets a value that helps autosizing this control.
    /// </summary>
    public AutoSizeHelper AutoSizeHelper 
    {
      get
      {
        bool bHoriz = Orientation==Orientation.Horizontal;
        // The renderer's original size fixes the bar's thickness: the height when horizontal, the
        // width when vertical, while the length stays free.
        return new AutoSizeHelper (Renderer.OriginalSize, !bHoriz, bHoriz);
      }
    }
    #endregion 

    #region Helpers

    /// <summary>
    /// When overridden gets the orientation.
    /// </summary>
    protected abstract Orientation Orientation {get;}

    /// <summary>
    /// Resets the renderer.
    /// </summary>
    public override void ResetRenderer()
    {
      base.ResetRenderer ();

      // A new renderer may have a different natural size, so the control is re-fitted after each
      // renderer reset.
      if (m_bAutoSize)
      {
        this.AutoSizeHelper.AdjustSize(this);
      }
    }

    #endregion

    #region Member variables

    private ScrollBarLayout m_Layout;
    private bool m_bAutoSize;
    
    #endregion 
  }
}
