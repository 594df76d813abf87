using System;
using System.Windows.Forms;

using WELTETIX.BaseControls;
using WELTETIX.Translation;

namespace WELTETIX.RemoteTvApp
{
  /// <summary>
  /// Window around the general settings of the selected device; its OK and Cancel buttons close it.
  /// </summary>
  public class SettingsForm : GalrozaApplicationForm
  {
    public SettingsForm()
    {
      Name = "SettingsForm";
      Text = Translator.Global.Localize( "RemoteTv.Caption" );
      MaximizeBox = false;
      MinimizeBox = false;
      CanResize = false;

      mSettingsGeneral = new SettingsGeneral();
      SetView( mSettingsGeneral );
    }

    private SettingsGeneral mSettingsGeneral;
  }
}
