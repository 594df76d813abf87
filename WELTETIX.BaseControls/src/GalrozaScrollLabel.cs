/*
 * A label that shows entries from TextItems, either cycling through them or joining them, and
 * scrolls the resulting text horizontally. Changes to the items reset the index and offset and
 * then rebuild m_DisplayText through the renderer's UpdateContent. Each scroll-timer tick runs
 * UpdateUi, which asks the renderer's UpdateValues to move m_nPos and then repaints. Each
 * switch-timer tick or user click moves to the next entry. OnPaint hands the text and offset to
 * the renderer. The two timers only start in ResetRenderer and only when the renderer's intervals
 * are positive.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using WELTETIX.Misc.Util;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{

	public class GalrozaScrollLabel : WELTETIX.BaseControls.GalrozaThemeControl
  {
    #region Members
    /// <summary>
    /// Backing store for TextItems; its ListChanged event triggers a full reset of the display.
    /// </summary>
    private ArrayListWithEvents m_Items = new ArrayListWithEvents();
    private System.Windows.Forms.Timer m_ScrollTimer  = new System.Windows.Forms.Timer();
    private System.Windows.Forms.Timer m_SwitchTimer  = new System.Windows.Forms.Timer();
    /// <summary>
    /// Cached by DefaultGraphics and used only to measure text for the renderer.
    /// </summary>
    private Graphics m_Graphics;
	  private int m_Index = 0;
	  private string m_DisplayText;
    /// <summary>
    /// Scroll offset in pixels, advanced in place by the renderer's UpdateValues through ref.
    /// </summary>
    private int m_nPos;
    private int m_nTextWidth;
    #endregion

    public GalrozaScrollLabel()
		{
      // Not selectable by default; the Selectable property can change this.
      SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);
      this.Click += new EventHandler(this.OnClick);
      this.m_Items.ListChanged += new ListChangedEventHandler(OnItemsChanged);
      this.m_SwitchTimer.Tick += new EventHandler(OnSwitchTimerTick);
      this.m_ScrollTimer.Tick += new EventHandler(this.OnTimerTick);
    }

    protected override void Dispose( bool disposing )
    {
      // Both timers are stopped and unhooked, so no tick reaches the control after disposal.
      if( disposing )
      {
        if (this.m_ScrollTimer.Enabled) this.m_ScrollTimer.Stop();
        if (this.m_SwitchTimer.Enabled) this.m_SwitchTimer.Stop();
        
        this.m_SwitchTimer.Tick -= new EventHandler(OnSwitchTimerTick);
        this.m_ScrollTimer.Tick -= new EventHandler(this.OnTimerTick);
      }
      base.Dispose (disposing);
    }

    public bool Selectable
    {
      set{SetStyle(System.Windows.Forms.ControlStyles.Selectable, value);}
      get{return GetStyle(System.Windows.Forms.ControlStyles.Selectable);}
    }

    public System.Collections.IList TextItems {get{return this.m_Items;}}

    #region override methods
    public override Type RendererType
    {
      get {return typeof(WELTETIX.BaseControls.Themes.IScrollLabelRenderer);}
    }
    #endregion

    #region override events
		/// <summary>
		/// Setting Text replaces the shown string directly, until the next entry switch or item
		/// change rebuilds it from TextItems.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			this.m_DisplayText = this.Text;
			this.UpdateUi();
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      if (!this.Redraw) return;

      WELTETIX.BaseControls.Themes.IScrollLabelRenderer renderer = (WELTETIX.BaseControls.Themes.IScrollLabelRenderer)this.Renderer;
      renderer.Draw(e, this.ClientRectangle, WELTETIX.BaseControls.Themes.ControlState.Normal, this.Opacity, m_DisplayText, m_nPos);
		}
    #endregion

    #region Extensions
    protected IScrollLabelRenderer ScrollLabelRenderer{get{return (IScrollLabelRenderer)this.Renderer;}}
    /// <summary>
    /// The renderer's default SwitchInterval is 0, which leaves entry switching stopped; its
    /// ScrollInterval of 40 starts scrolling.
    /// </summary>
    public override void ResetRenderer()
    {
      base.ResetRenderer();
      SetTimerInterval(this.m_SwitchTimer, this.ScrollLabelRenderer.SwitchInterval);
			SetTimerInterval(this.m_ScrollTimer, this.ScrollLabelRenderer.ScrollInterval);
    }

    protected override WELTETIX.BaseControls.Themes.IRenderer OnCreateDefaultRenderer()
    {
      return new WELTETIX.BaseControls.Themes.ScrollLabelRenderer();
    }

		/// <summary>
		/// Starts again from the first entry with no offset and asks the renderer for the text to
		/// show.
		/// </summary>
		private void Reset()
    {
      this.m_Index = 0;
      this.m_nPos  = 0;
      // select next string to display
      this.ScrollLabelRenderer.UpdateContent(this.DefaultGraphics, this.ClientRectangle, this.TextItems, this.m_Index, out this.m_DisplayText);
    }

    private void UpdateUi()
    {
			this.GetRendererParams();
      this.Invalidate();
    }

		/// <summary>
		/// Computes the parameters that are passed to the scroll label renderer
		/// </summary>
		private void GetRendererParams()
		{
			ScrollLabelRenderer.UpdateValues(DefaultGraphics, this.ClientRectangle, this.m_DisplayText, ref this.m_nPos, out this.m_nTextWidth);
		}
    #endregion

    #region Helper functions
		/// <summary>
		/// For example, a value of 40 sets a 40 ms interval and starts the timer, while 0 or a
		/// negative value stops it.
		/// </summary>
		private static void SetTimerInterval(System.Windows.Forms.Timer timer, int value)
		{
			if (value > 0)
			{
				timer.Interval = value;
				timer.Start();
			}
			else
			{
				timer.Stop();
			}			
		}

    private System.Drawing.Graphics DefaultGraphics
    {
      get
      {
        // Created on first use and kept for the control's lifetime, so that measuring does not
        // need a paint event.
        if (this.m_Graphics == null) this.m_Graphics = this.CreateGraphics();
        return this.m_Graphics;
      }
    }
    #endregion

    #region Timer events
    private void OnTimerTick(object sender, EventArgs e)
    {
      this.UpdateUi();
    }
    
		private void OnSwitchTimerTick(object sender, EventArgs e)
    {
      UpdateSwitchTimer();
    }
    #endregion

    #region UI events
		/// <summary>
		/// Switches right away, then restarts the switch timer so the next automatic switch comes a
		/// full interval after the click.
		/// </summary>
		private void OnClick(object sender, EventArgs e)
		{
      this.UpdateSwitchTimer();
      this.m_SwitchTimer.Stop();
      SetTimerInterval(this.m_SwitchTimer, this.ScrollLabelRenderer.SwitchInterval);
		}

		private void UpdateSwitchTimer()
		{
			// select next string to display
			if (this.m_Items.Count > 1) this.m_Index = (this.m_Index + 1) % this.m_Items.Count;
      this.ScrollLabelRenderer.UpdateContent(this.DefaultGraphics, this.ClientRectangle, this.TextItems, this.m_Index, out this.m_DisplayText);
      this.UpdateUi();
		}
    #endregion

    #region notifications from ListChangedEvent
    /// <summary>
    /// Any add, remove or change to the items starts the display again from entry 0.
    /// </summary>
    private void OnItemsChanged(object sender, ListChangedEventArgs e)
    {
      this.m_Index = 0;
      this.Reset();
      this.UpdateUi();
    }
    #endregion
  }
}
