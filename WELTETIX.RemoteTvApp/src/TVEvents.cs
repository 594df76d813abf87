/*
 * Shared enums and delegate types: window modes, video view sizing flags, aspect ratio choices,
 * and callbacks for channel, EPG entry and remote device events.
 */
using System;

using System.Windows.Forms;

using WELTETIX.RemoteTv;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.DirectShow;
using WELTETIX.EpgControls;

namespace WELTETIX.RemoteTvApp
{
  public enum FormMode
  {
    None,
    Normal,
    Mini,
    Fullscreen
  };

  /// <summary>
  /// Values can be combined; KeepCurrent sits in a high bit, apart from the size bits Small and
  /// Window.
  /// </summary>
  [Flags]
  public enum VideoViewMode
  {
    None = 0x00,
    KeepCurrent = 0x40000000,
    Small = 0x01,
    Window = 0x02
  }

  internal delegate void ChannelDoubleClickedEventHandler(object channel);
  internal delegate void EpgDataDoubleClickedEventHandler(IEpgChannel channel, IEpgChannelEntry entry);

  public enum VideoAspectRatioMode
  {
    None,
    Automatic,
    R4_3,
    R16_9
  }

  public delegate void RemoteDeviceChangedEventHandler(object sender, IRemoteDevice device);
}
