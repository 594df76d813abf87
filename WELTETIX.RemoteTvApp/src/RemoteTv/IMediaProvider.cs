using System.Collections;
using System.Collections.Generic;

using WELTETIX.EpgControls;

namespace WELTETIX.RemoteTv
{
  /// <summary>
  /// Base of every provider a device hands out.
  /// </summary>
  public interface IMediaProvider
  {
    IRemoteDevice RemoteDevice { get; }
  }

  public interface ITvChannelMediaProvider : IMediaProvider
  {
    /// <summary>
    /// Raw (escaped) names of the favourite lists; null when the server gave none.
    /// </summary>
    IList<string> FavoriteListNames { get; }
    ITvChannelCollection GetTvChannelsForName( string listName );
  }

  public interface IEpgMediaProvider : IMediaProvider, IEpgDataProvider
  {
  }

  public interface IScheduledRecordingMediaProvider : IMediaProvider
  {
    /// <summary>
    /// The scheduled recordings (IScheduledRecordingEntry), bound as a table's data source.
    /// </summary>
    IList ScheduledEntries { get; }
  }

  public interface IStreamProfileMediaProvider : IMediaProvider
  {
    IStreamProfileCollection Profiles { get; }
    IStreamProfile DefaultProfile { get; }
  }
}
