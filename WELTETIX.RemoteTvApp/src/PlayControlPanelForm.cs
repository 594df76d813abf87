namespace WELTETIX.RemoteTvApp
{
	using WELTETIX.BaseControls;
  using WELTETIX.Misc.Drawing;
	using System;
	using System.Windows.Forms;

	/// <summary>
  /// The user interface for the RemoteTvPlay.
	/// </summary>
	public class PlayControlPanelForm : GalrozaRoundedWindow
	{
    #region Private attributes

    private Timer mDelayTimer;

    #endregion

    #region Contruction & Destruction

    public PlayControlPanelForm()
		{
			SetStyle( ControlStyles.OptimizedDoubleBuffer, true );

      ShowInTaskbar = false;
      ThemeItemID = "SimpleTvForm";
			StartPosition = FormStartPosition.Manual;
			CanResize = false;

      // Rounded window.
      this.CornerRadius = new CornerRadius(6);

      // Create timer.
      this.mDelayTimer = new System.Windows.Forms.Timer();
      this.mDelayTimer.Interval = 2000;
      this.mDelayTimer.Tick += new EventHandler(this.OnDelayTimerTick);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.mDelayTimer != null)
        {
          this.mDelayTimer.Dispose();
          // Nulling the timer makes HideDelayed a no-op once the form is disposed.
          this.mDelayTimer = null;
        }
      }
      base.Dispose(disposing);
    }


		#endregion

		#region Private methods

		/// <summary>
		/// Restarts the 2000 ms countdown. Turning the timer off and on again resets it, so
		/// repeated calls keep pushing the hide back: the panel hides 2 s after the last call, not
		/// the first.
		/// </summary>
		public void HideDelayed()
		{
			// After Dispose the timer is null, so a late call does nothing.
			if( mDelayTimer != null )
			{
				mDelayTimer.Enabled = false;
				mDelayTimer.Enabled = true;
			}
		}

    private void OnDelayTimerTick(object sender, EventArgs e)
		{			
			// Stop the timer first so it fires only once per HideDelayed call. The panel stays
			// hidden until it is shown again.
			mDelayTimer.Enabled = false;
      this.Hide();
		}

    /// <summary>
    /// We don't want the user to be able to close this control with ALT+F4
    /// </summary>
    /// <param name="msg">Windows message.</param>
    /// <param name="keyData">Key code.</param>
    /// <returns>True if the message should be consume, false otherwise.</returns>
    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
    {
      // Any Alt+F4 combination is swallowed here, before the form's close handling sees it.
      if ((keyData & Keys.Alt) != 0 && (keyData & Keys.KeyCode) == Keys.F4)
      {
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    #endregion
  }
}
