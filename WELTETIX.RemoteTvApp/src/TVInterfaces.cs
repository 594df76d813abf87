/*
 * Contracts for media provider entries, which expose their provider, name, image, current view and
 * player and are notified before and after selection and deselection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using WELTETIX.RemoteTv;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.DirectShow;
using WELTETIX.EpgControls;

namespace WELTETIX.RemoteTvApp
{
  public interface IMediaProviderEntry
  {
    IExternalServices ExternalServices { get; }
    IMediaProvider MediaProvider { get; }
    string DisplayName { get; }
    Image Image { get; }

    Control CurrentView { get; }
    IMediaPlayer MediaPlayer { get; }

    void WillSelect();
    void WasSelected();

    void WillDeselect();
    void WasDeselected();
  }

  /// <summary>
  /// Lets a provider install its view and play a source with a required player type.
  /// </summary>
  public interface IExternalServices
  {
    void InstallMediaProviderView(Control view);
    void PlaySource(object source, Type requiredPlayerType, VideoViewMode viewMode);
  }
}
