using System;
using System.Collections.Generic;

using WELTETIX.MediaPlay;

namespace WELTETIX.RemoteTv
{
  /// <summary>
  /// A TV server the program can connect to; it hands out its media providers and the player that
  /// plays its sources.
  /// </summary>
  public interface IRemoteDevice
  {
    string Id { get; }
    Uri Uri { get; }
    string HostName { get; }
    string DisplayName { get; }

    /// <summary>
    /// Provider interfaces the device may offer; GetMediaProviderOfType gives null for one the
    /// server does not serve.
    /// </summary>
    IList<Type> SupportedMediaProviders { get; }
    IMediaProvider GetMediaProviderOfType( Type type );

    Type PlayerType { get; }
    IMediaPlayer CreateMediaPlayer();

    bool Connect();
    void Disconnect();
  }
}
