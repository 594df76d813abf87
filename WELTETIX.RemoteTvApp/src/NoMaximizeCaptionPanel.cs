/*
 * Caption panel whose maximize button toggles the hosting form's Fullscreen flag instead of
 * maximizing, and which can swap that button's icon between restore and maximize to match the
 * flag.
 */
using System;

using WELTETIX.BaseControls;

namespace WELTETIX.RemoteTvApp
{
  public class NoMaximizeCaptionPanel : GalrozaCaptionPanel
  {
    protected override void OnMaximize(object sender, EventArgs e)
    {
      SimpleTvForm form = FindForm() as SimpleTvForm;
      if (form != null)
      {
        form.Fullscreen = !form.Fullscreen;
      }
    }

    #region Public methods

    /// <summary>
    /// Does nothing if there is no button or the form is not a SimpleTvForm; OnMaximize never calls
    /// this itself.
    /// </summary>
    public void UpdateMaximizeIcon()
    {
      if (buttonMax == null)
        return;

      SimpleTvForm form = FindForm() as SimpleTvForm;
      if (form != null)
      {
        if (form.Fullscreen)
        {
          buttonMax.ForegroundThemeItemID = "IconCaptionRestore";
        }
        else
        {
          buttonMax.ForegroundThemeItemID = "IconCaptionMaximize";
        }
      }
    }

    #endregion
  }
}
