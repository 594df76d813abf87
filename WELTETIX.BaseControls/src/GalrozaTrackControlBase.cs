using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace WELTETIX.BaseControls
{
  using Themes;

  /// <summary>
  /// Implements a track control (slider or scroll bar).
  /// </summary>
  public abstract class GalrozaTrackControlBase : GalrozaControlWithValue
  {
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="nMin">Initial minimum value.</param>
    /// <param name="nMax">Initial maximum value.</param>
    /// <param name="nVal">Initial selection value.</param>
    /// <param name="nSmallChange">Initial small change.</param>
    /// <param name="nLargeChange">Initial large change.</param>
    protected GalrozaTrackControlBase(int nMin, int nMax, int nVal, int nSmallChange, int nLargeChange) :
      base(nMin, nMax, nVal)
    {
      m_MouseHelper = new MouseHelper(this);
      m_SmallChange = nSmallChange;
      m_LargeChange = nLargeChange;
      m_TickHandler = new System.EventHandler(OnTimer);
    }

    #region Parameters

    /// <summary>
    /// Gets or sets the change in the position of the thumb when user clicks
    /// in the bar area or uses PgUp/PgDn.
    /// </summary>
    [Category("Behavior"), Description("The change in the position of the thumb when user clicks in the scroll bar area or uses PgUp/PgDn.")]
    public int LargeChange {
      // Capped at the number of values in the range, so with Minimum 0 and Maximum 100 the large
      // change never exceeds 101.
      get { return Math.Min(m_LargeChange, Maximum - Minimum + 1);  }
      set
      {
        if (m_LargeChange!=value) 
        {
          m_LargeChange = value;
          Refresh();
        }
      }
    }

    /// <summary>
    /// Gets or sets the change in the position of the thumb when user clicks
    /// one of the arrows or uses an arrow key.
    /// </summary>
    [Category("Behavior"), Description("The change in the position of the thumb when user clicks one of the arrows or uses an arrow key.")]
    public int SmallChange
    {
      // Never larger than the effective LargeChange, so an arrow step cannot jump further than a
      // page step.
      get { return Math.Min(this.LargeChange, m_SmallChange); }
      set
      {
        if (m_SmallChange!=value) 
        {
          m_SmallChange = value;
          Refresh();
        }
      }
    }

    /// <summary>
    /// Gets or sets if mouse wheel messages are
    /// propatated to the parent control or if this control
    /// handles the message itself.
    /// </summary>
    [Category("Behavior"), DefaultValue(false)]
    [Description("Indicates if mouse wheel messages are propatated to the parent control or if this control handles the message itself.")]    
    public bool PropagateMouseWheel {
      get { return m_bPropagateMouseWheel; }
      set { m_bPropagateMouseWheel = value; }
    }

    /// <summary>
    /// Gets or sets the mouse wheel direction. Normally, the control scrolls up when the wheel is 
    /// scrolled forwards and down when the wheel is scrolled backwards.
    /// Setting this to true lets the control scroll down when the user scrolls forwards and vice versa.
    /// </summary>
    [Category("Behavior"), DefaultValue(false)]
    [Description("Inverts the mouse wheel's scroll direction.")]
    public bool InvertMouseWheel {
      // The factor is -1 by default, which makes a forward wheel turn (positive Delta) lower the
      // value.
      get { return m_nMouseWheelFactor==1; }
      set
      {
        m_nMouseWheelFactor = value ? 1 : -1;
      }
    }
    
    #endregion
    #region Events

    /// <summary>
    /// Represents the method that handles the <b>Scroll</b>
    /// event.
    /// </summary>
    public event ScrollEventHandler Scroll 
    {
      // Synchronized accessors lock on the instance, so handlers added or removed from several
      // threads do not lose each other.
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      add
      {
        m_Scroll += value;
      }
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      remove 
      {
        m_Scroll -= value;
      }
    }


    #endregion

    /// <summary>
    /// Gets the currently active element.
    /// </summary>
    protected ActiveTrackElement ActiveElement 
    {
      get 
      {
        return m_ActiveElement;
      }
    }
    /// <summary>
    /// Gets the brush needed to draw the background.
    /// </summary>
    protected Brush BackgroundBrush
    {
      get
      {
        if ( m_BackgroundBrush==null ) 
        {
          m_BackgroundBrush = new HatchBrush(HatchStyle.Percent50, Color.White, SystemColors.Control);
        }
        return m_BackgroundBrush;
      }
    }
    /// <summary>
    /// Gets the nominal state.
    /// </summary>
    public override ControlState State
    {
      get { return this.m_MouseHelper.State; }
    }

    /// <summary>
    /// Handles mouse down event.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown (e);

      // The element is stored before acting on it, because the repeat timer and mouse up read it
      // to decide what to repeat and whether a thumb drag ended.
      ActiveTrackElement activeElement = m_ActiveElement = GetActiveElement();
      switch (activeElement) 
      {
        case ActiveTrackElement.MinBar:
          this.AddValueRepeated(-LargeChange, ScrollEventType.LargeDecrement);
          break;
        case ActiveTrackElement.MaxBar:
          this.AddValueRepeated( LargeChange, ScrollEventType.LargeIncrement);
          break;
        case ActiveTrackElement.MaxArrow:
          this.AddValueRepeated( SmallChange, ScrollEventType.SmallIncrement);
          break;
        case ActiveTrackElement.MinArrow:
          this.AddValueRepeated(-SmallChange, ScrollEventType.SmallDecrement);
          break;
        case ActiveTrackElement.Thumb :
          m_ptDragStart = Cursor.Position;
          m_valDragStart = this.Value;
          break;
      }
      this.Invalidate();
    }

    /// <summary>
    /// Handles the mouse move event.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove (e);
      // Point.Empty marks that no thumb drag is in progress; it is set on thumb mouse down and
      // cleared on mouse up.
      if (m_ptDragStart!=Point.Empty)
      {
        // The drag offset in pixels is scaled to the value range over the track width; the product
        // is taken in long so a large offset times a large range cannot overflow int. Example: 50
        // px on a 200 px track with range 0..100 adds 25 to the starting value.
        int val = m_valDragStart + (int)((long)GetMouseDiff(m_ptDragStart) * (Maximum-Minimum) / m_ElementData.m_nRangeInPixels);
        SetValue( val, ScrollEventType.ThumbTrack);
      }
    }

    /// <summary>
    /// Handles mouse up event.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp (e);
      // Stopping the timer first ends auto-repeat before the final scroll events are raised.
      StopTimer();
      m_ptDragStart = Point.Empty;
      bool bThumbReleased = this.m_ActiveElement==ActiveTrackElement.Thumb;
      this.m_ActiveElement = ActiveTrackElement.None;
      if (bThumbReleased)
      {
        // A released thumb reports its final position before EndScroll, in the order scroll
        // listeners expect.
        OnScroll( new ScrollEventArgs(ScrollEventType.ThumbPosition, this.Value)); 
      }
      OnScroll( new ScrollEventArgs(ScrollEventType.EndScroll, this.Value));
      this.Refresh();
    }

    /// <summary>
    /// Handles mouse wheel event.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel (e);
      if ( !m_bPropagateMouseWheel && Control.ModifierKeys==Keys.None )
      {
        // Only the sign of Delta is used, so one notch and a fast multi-notch message both move by
        // the same amount: the system wheel line count times SmallChange.
        int val = Math.Sign(m_nMouseWheelFactor * e.Delta) * SystemInformation.MouseWheelScrollLines * SmallChange; 
        AddValue( val, ScrollEventType.SmallIncrement);
      }
    }

    /// <summary>
    /// Gets notified when a key is pressed.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData) 
      {
        case Keys.Prior:
        case Keys.Next:
        case Keys.End:
        case Keys.Home :
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
          return true;
        default:	
          return base.IsInputKey (keyData);
      }
    }
    /// <summary>
    /// Gets notified when a key is pressed.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Marks that a handled key changed the value, so the key release raises EndScroll; unhandled
      // keys clear it again.
      m_bKeyPressed = true;
      switch (e.KeyData) 
      {
        case Keys.Up:
        case Keys.Right:
          this.AddValue( SmallChange, ScrollEventType.SmallIncrement);
          break;
        case Keys.Left:
        case Keys.Down:
          this.AddValue( -SmallChange, ScrollEventType.SmallDecrement);
          break;
        case Keys.Next:
          // Page Down lowers the value here while reporting LargeIncrement, and Page Up does the
          // opposite.
          this.AddValue(-LargeChange, ScrollEventType.LargeIncrement);
          break;
        case Keys.Prior:
          this.AddValue( LargeChange, ScrollEventType.LargeDecrement);
          break;
        case Keys.Home:
          this.SetValue( 0, ScrollEventType.First);
          break;
        case Keys.End:
          // End moves to the last value at which a full page still fits, matching the scroll bar's
          // allowed maximum.
          this.SetValue( Maximum - LargeChange + 1, ScrollEventType.Last);
          break;
        default:
          base.OnKeyDown (e);
          this.m_bKeyPressed = false;
          break;
      }
    }

    /// <summary>
    /// Gets sent when a key is released.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (m_bKeyPressed)
      {
        OnScroll(new ScrollEventArgs(ScrollEventType.EndScroll, Value));
        m_bKeyPressed = false;
      }
      base.OnKeyUp (e);
    }

    /// <summary>
    /// Raises the scroll event.
    /// </summary>
    /// <param name="sea"></param>
    protected virtual void OnScroll(ScrollEventArgs sea)
    {
      if (m_Scroll != null)
        m_Scroll( this, sea );
    }

    #region DefWndProc override

    /// <summary>
    /// Handles system messages.
    /// </summary>
    protected override void DefWndProc(ref Message m)
    {
      // Swallowing the mouse wheel message here keeps the default handling from passing it to
      // the parent while this control scrolls itself.
      if (!m_bPropagateMouseWheel && m.Msg==WELTETIX.Misc.Windows.WM.MOUSEWHEEL && Control.ModifierKeys==Keys.None)
      {
        return;
      }
      base.DefWndProc (ref m);
    }
    
    #endregion 

    #region Helpers

    /// <summary>
    /// Gets mouse difference in pixels.
    /// </summary>
    /// <param name="pt">Original location.</param>
    /// <returns>Difference.</returns>
    protected abstract int GetMouseDiff(Point pt);

    /// <summary>
    /// Returns the element currently under the mouse.
    /// </summary>
    /// <returns>Element under mouse.</returns>
    protected ActiveTrackElement GetActiveElement()
    {
      // Hit testing is done only while a button is held; otherwise no element is active.
      if (m_MouseHelper.MouseDown)
      {
        Point pt = PointToClient(Cursor.Position);
        // The thumb is tested first so it wins where it overlaps the bar areas.
        if (this.m_ElementData.m_rcThumb.Contains(pt))
        {
          return ActiveTrackElement.Thumb;
        } 
        if (this.m_ElementData.m_rcMaxArrow.Contains(pt))
        {
          return ActiveTrackElement.MaxArrow;
        } 
        if (this.m_ElementData.m_rcMinArrow.Contains(pt))
        {
          return ActiveTrackElement.MinArrow;
        } 
        if (this.m_ElementData.m_rcMinArea.Contains(pt))
        {
          return ActiveTrackElement.MinBar;
        } 
        if (this.m_ElementData.m_rcMaxArea.Contains(pt))
        {
          return ActiveTrackElement.MaxBar;
        } 
      }
      return ActiveTrackElement.None;
    }

    #endregion

    #region Timer handling

    /// <summary>
    /// Changes the value and starts the repeat timer.
    /// </summary>
    private void AddValueRepeated(int nDiff, ScrollEventType t )
    {
      this.AddValue(nDiff, t );
      // The first repeat waits m_Delay (200 ms); after that OnTimer switches to the faster
      // m_RepeatRate (20 ms).
      StartTimer(m_Delay);
    }

    /// <summary>
    /// Starts the timer.
    /// </summary>
    /// <param name="nDelay">Interval of tick events.</param>
    private void StartTimer(int nDelay)
    {
      if ( m_timer==null )
      {
        m_timer = new Timer();
        m_timer.Tick += m_TickHandler;
      }
      m_timer.Interval = nDelay;
      m_timer.Start();
    }

    /// <summary>
    /// Stops the timer.
    /// </summary>
    private void StopTimer()
    {
      if ( m_timer!=null )
      {
        m_timer.Stop();
        // The timer is disposed rather than only stopped, so each press starts from a fresh timer
        // with the initial delay.
        m_timer.Dispose();
        m_timer = null;
      }
    }

    /// <summary>
    /// Adds to the value.
    /// </summary>
    private void AddValue(int nDiff, ScrollEventType t)
    {
      this.SetValue( Value + nDiff, t);
    }
    /// <summary>
    /// Sets the value.
    /// </summary>
    private void SetValue(int nValue, ScrollEventType t)
    {
      // The value is clipped before the event is raised, so listeners always get the stored,
      // in-range value.
      SetValueClip(nValue);
      this.OnScroll( new ScrollEventArgs(t, this.Value));
    }
    /// <summary>
    /// Gets notified when the timer ticks.
    /// </summary>
    private void OnTimer(object sender, EventArgs e)
    {
      switch (m_ActiveElement) 
      {
        case ActiveTrackElement.MinBar:
          // Bar repeats stop once the thumb has moved under the cursor or the cursor left the
          // area, so paging halts at the pointer.
          if ( GetActiveElement() != ActiveTrackElement.MinBar )
          {
            StopTimer();
            return;
          }
          this.AddValue(-LargeChange, ScrollEventType.LargeDecrement);
          break;
        case ActiveTrackElement.MaxBar:
          if ( GetActiveElement() != ActiveTrackElement.MaxBar )
          {
            StopTimer();
            return;
          }
          this.AddValue( LargeChange, ScrollEventType.LargeIncrement);
          break;
        case ActiveTrackElement.MaxArrow:
          this.AddValue( SmallChange, ScrollEventType.SmallIncrement);
          break;
        case ActiveTrackElement.MinArrow:
          this.AddValue(-SmallChange, ScrollEventType.SmallDecrement);
          break;
      }
      // The tick handler may have stopped and released the timer, so it is checked before the
      // interval is changed.
      if (m_timer!=null)
      {
        m_timer.Interval = m_RepeatRate;
      }
    }

    #endregion 
        
    #region Member variables

    private ScrollEventHandler m_Scroll;

    /// <summary>
    /// Layout of the track elements.
    /// </summary>
    protected ElementData m_ElementData;   

    private Brush  m_BackgroundBrush;
    private int m_LargeChange;
    private int m_SmallChange;
    private bool m_bPropagateMouseWheel;
    /// <summary>
    /// -1 is the normal wheel direction; see InvertMouseWheel.
    /// </summary>
    private int m_nMouseWheelFactor = -1;

    private MouseHelper m_MouseHelper;
    private bool  m_bKeyPressed;

    private ActiveTrackElement m_ActiveElement;
    private Point m_ptDragStart = Point.Empty;
    private int   m_valDragStart;
    private int   m_Delay = 200;
    private int   m_RepeatRate = 20;

    private Timer m_timer;
    private System.EventHandler m_TickHandler;

    /// <summary>
    /// Gets the element data.
    /// </summary>
    /// <param name="elem">Element data.</param>
    protected abstract void GetElementData(ref ElementData elem);

    #endregion 
  }
}
