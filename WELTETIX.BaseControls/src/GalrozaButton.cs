/*
 * A themed push button that can pass a DialogResult to its form and can repeat clicks while the
 * mouse is held down. Mouse-down starts a WinForms timer when ClickInterval is positive, and each
 * tick raises OnClick again. Mouse-up and disposal stop and release that timer. Every click,
 * whether by mouse, mnemonic or timer, goes through OnClick, which copies DialogResult to the
 * containing form before the base click handling runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace WELTETIX.BaseControls
{
  public class GalrozaButton : GalrozaButtonBase
  {
    #region members
    private Timer m_Timer;
    /// <summary>
    /// Time between repeated clicks in milliseconds; 0 or less turns off repeating.
    /// </summary>
    private int m_ClickInterval = 0;
    private DialogResult m_DialogResult = DialogResult.None;
    #endregion

    public GalrozaButton()
    {
    }

		/// <summary>
		/// Stopping the timer here keeps a pending tick from raising OnClick on a disposed button.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
        this.StopTimer();
			}
			base.Dispose( disposing );
		}

    #region Properties
    public virtual DialogResult DialogResult
    {
      get{return this.m_DialogResult;}
      set{this.m_DialogResult=value;}
    }

		[DefaultValue(0)]
    public int ClickInterval
    {
      get{return this.m_ClickInterval;}
      set{this.m_ClickInterval = value;}
    }
    
    public override Type RendererType{get{return typeof(WELTETIX.BaseControls.Themes.IButtonRenderer);}}
    #endregion Properties

    #region And extended functions
    protected override System.Drawing.Size DefaultSize 
    { 
      get {return new System.Drawing.Size(80,16);} 
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Fires on a matching mnemonic, for example Alt+S when Text is "&amp;Save", but only while the
    /// button is enabled.
    /// </summary>
    protected override bool ProcessMnemonic(char charCode)
    {
      if (!this.Enabled) return false;

      if (IsMnemonic(charCode, this.Text))
      {
        OnClick(System.EventArgs.Empty);
        return true;
      }
      return false;
    }

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
      base.OnMouseDown (e);
      this.Focus();
      // Focus is taken before the timer starts, so a held button also becomes the focused control.
      this.StartTimer();
    }

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
      this.StopTimer();
			base.OnMouseUp (e);
    }

		/// <summary>
		/// Repeated timer clicks also assign the form's DialogResult each time; for a form shown
		/// with ShowDialog, any value other than None closes it.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
      // set DialogResult
      Form parent = this.FindForm();
      if (parent != null) parent.DialogResult = this.m_DialogResult;
     
      base.OnClick (e);
    }
    #endregion

    #region Timer
    private void StartTimer()
    {
      // Any running timer is removed first, so at most one repeat timer exists per button.
      this.StopTimer();
      if (m_ClickInterval > 0)
      {
        this.m_Timer = new System.Windows.Forms.Timer();
        this.m_Timer.Interval = m_ClickInterval;
        this.m_Timer.Tick += new EventHandler(m_Timer_Tick);
        this.m_Timer.Start();
      }
    }

    private void StopTimer()
    {
      if (m_Timer != null)
      {
        this.m_Timer.Stop();
        // The handler is unhooked before Dispose, so the released timer keeps no reference to this
        // button.
        this.m_Timer.Tick -= new EventHandler(m_Timer_Tick);
        m_Timer.Dispose();
        m_Timer = null;
      }
    }

    private void m_Timer_Tick(object sender, EventArgs e)
    {
      this.OnClick(e);
    }
    #endregion

  }
}
