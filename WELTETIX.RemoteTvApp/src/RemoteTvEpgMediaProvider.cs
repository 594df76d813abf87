using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using WELTETIX.EpgControls;
using WELTETIX.Misc.Util;
using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp
{
  //**************************************************
  //
  // EPG media provider
  //
  //**************************************************

  /// <summary>
  /// The server's programme guide (path "epg"): the channels of the first favourite list with
  /// their programmes from today to the end of tomorrow, and the programmes of one channel for any
  /// time range.
  /// </summary>
  public class RemoteTvEpgMediaProvider : IEpgMediaProvider
  {
    private RemoteTvDevice mRemoteTvDevice = null;
    private Range<DateTime> mAvailableTime;
    private RemoteTvEpgChannelCollection mEpgChannels = null;

    //==========================================================
    public RemoteTvEpgMediaProvider( RemoteTvDevice remoteTvDevice )
    {
      mRemoteTvDevice = remoteTvDevice;
      mAvailableTime = new Range<DateTime>( DateTime.Today, DateTime.Today.AddDays( 2 ) );
    }

    //==========================================================
    public IRemoteDevice RemoteDevice
    {
      get{ return mRemoteTvDevice; }
    }

    //==========================================================
    // The guide is read once, so its data never changes.
    public event EventHandler DataChanged
    {
      add{}
      remove{}
    }

    //==========================================================
    public Range<DateTime> AvailableTime
    {
      get{ return mAvailableTime; }
    }

    //==========================================================
    public IEpgChannelCollection EpgChannels
    {
      get
      {
        // Fetched on first access with one request for all channels; a channel the guide has
        // nothing for gets no entries.
        if( mEpgChannels == null )
        {
          mEpgChannels = new RemoteTvEpgChannelCollection();

          ITvChannelMediaProvider channelProvider = new RemoteTvChannelMediaProvider( mRemoteTvDevice );
          IList<string> names = channelProvider.FavoriteListNames;
          IList channels = ( names != null && names.Count > 0 ) ? channelProvider.GetTvChannelsForName( names[0] ) as IList : null;
          List<RemoteTvEpgChannelEntry> entries = GetEntries( null, mAvailableTime.Start, mAvailableTime.End );
          if( channels != null && entries != null )
          {
            foreach( ITvChannel channel in channels )
            {
              mEpgChannels.Add( new RemoteTvEpgChannel( channel, mAvailableTime, GetEntriesOfChannel( entries, channel.Id ) ) );
            }
          }
        }
        return mEpgChannels;
      }
    }

    //==========================================================
    /// <summary>
    /// Asks the server for the programmes of an EPG channel or a TV channel that run within the
    /// time range; a range of one moment gives the programme running then. Null when the server
    /// gave no answer or the channel is of neither kind.
    /// </summary>
    public IEpgChannelEntryCollection GetEpgChannelEntriesForChannel( object channel, DateTime startTime, DateTime endTime )
    {
      string channelId = null;
      if( channel is IEpgChannel )
      {
        channelId = ( (IEpgChannel)channel ).Id;
      }
      else if( channel is ITvChannel )
      {
        channelId = ( (ITvChannel)channel ).Id;
      }
      List<RemoteTvEpgChannelEntry> entries = ( channelId != null ) ? GetEntries( channelId, startTime, endTime ) : null;
      return ( entries != null ) ? GetEntriesOfChannel( entries, channelId ) : null;
    }

    //==========================================================
    public IEpgChannelEntry GetEpgChannelEntryForId( string id )
    {
      foreach( IEpgChannel channel in EpgChannels )
      {
        foreach( IEpgChannelEntry entry in channel.EpgChannelEntries )
        {
          if( entry.Id == id )
          {
            return entry;
          }
        }
      }
      return null;
    }

    //==========================================================
    // All channels when channelId is null.
    private List<RemoteTvEpgChannelEntry> GetEntries( string channelId, DateTime startTime, DateTime endTime )
    {
      string path = string.Format( "{0}?start={1}&stop={2}", mRemoteTvDevice.GetServerPath( "epg" ), FormatTime( startTime ), FormatTime( endTime ) );
      if( channelId != null )
      {
        path += "&channel=" + Uri.EscapeDataString( channelId );
      }
      return RemoteTvObjectBuilder.GetObject( mRemoteTvDevice.Uri, path ) as List<RemoteTvEpgChannelEntry>;
    }

    //==========================================================
    // Local time with its offset, escaped for the query.
    private static string FormatTime( DateTime time )
    {
      return Uri.EscapeDataString( time.ToString( "yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture ) );
    }

    //==========================================================
    // Sorted by start time, as the EPG channel's time lookups need.
    private static RemoteTvEpgChannelEntryCollection GetEntriesOfChannel( List<RemoteTvEpgChannelEntry> entries, string channelId )
    {
      List<RemoteTvEpgChannelEntry> channelEntries = entries.FindAll( delegate( RemoteTvEpgChannelEntry entry ) { return entry.ChannelId == channelId; } );
      channelEntries.Sort( delegate( RemoteTvEpgChannelEntry a, RemoteTvEpgChannelEntry b ) { return a.StartTime.CompareTo( b.StartTime ); } );

      RemoteTvEpgChannelEntryCollection collection = new RemoteTvEpgChannelEntryCollection();
      foreach( RemoteTvEpgChannelEntry entry in channelEntries )
      {
        collection.Add( entry );
      }
      return collection;
    }
  }

  //**************************************************
  //
  // EPG channel
  //
  //**************************************************

  /// <summary>
  /// A TV channel with its programmes; it wraps the TV channel, which is what a player plays.
  /// </summary>
  public class RemoteTvEpgChannel : IEpgChannel
  {
    private ITvChannel mChannel;
    private Range<DateTime> mAvailableTime;
    private IEpgChannelEntryCollection mEntries;

    //==========================================================
    public RemoteTvEpgChannel( ITvChannel channel, Range<DateTime> availableTime, IEpgChannelEntryCollection entries )
    {
      mChannel = channel;
      mAvailableTime = availableTime;
      mEntries = entries;
    }

    //==========================================================
    public object WrappedObject
    {
      get{ return mChannel; }
    }

    //==========================================================
    public string Id
    {
      get{ return mChannel.Id; }
    }

    //==========================================================
    public string Name
    {
      get{ return mChannel.Name; }
    }

    //==========================================================
    public Range<DateTime> AvailableTime
    {
      get{ return mAvailableTime; }
    }

    //==========================================================
    public IEpgChannelEntryCollection EpgChannelEntries
    {
      get{ return mEntries; }
    }

    //==========================================================
    /// <summary>
    /// The entry running at the time, or -1; with allowNearestIndex a time outside all entries
    /// gives the closest one (-1 only when there are none).
    /// </summary>
    public int GetIndexForTime( DateTime time, bool allowNearestIndex )
    {
      int index = BinarySearch<IEpgChannelEntry, DateTime>.Find( mEntries, 0, mEntries.Count, time, CompareEntryWithTime );
      if( index >= 0 || !allowNearestIndex || mEntries.Count == 0 )
      {
        return ( index >= 0 ) ? index : -1;
      }
      index = ~index;
      if( index == mEntries.Count || ( index > 0 && time - mEntries[index - 1].StopTime < mEntries[index].StartTime - time ) )
      {
        index--;
      }
      return index;
    }

    //==========================================================
    /// <summary>
    /// The first and the last entry that run within the time range, or Empty.
    /// </summary>
    public Range<int> GetIndexRangeForTimeRange( Range<DateTime> timeRange )
    {
      if( timeRange.IsEmpty )
      {
        return Range<int>.Empty;
      }
      int first = BinarySearch<IEpgChannelEntry, DateTime>.Find( mEntries, 0, mEntries.Count, timeRange.Start, CompareEntryWithTime );
      if( first < 0 )
      {
        first = ~first;
      }
      int last = BinarySearch<IEpgChannelEntry, DateTime>.Find( mEntries, 0, mEntries.Count, timeRange.End, CompareEntryWithTime );
      if( last < 0 )
      {
        last = ~last - 1;
      }
      return ( first <= last ) ? new Range<int>( first, last ) : Range<int>.Empty;
    }

    //==========================================================
    // An entry runs from its start time up to, not including, its stop time, where the next
    // one starts.
    private static int CompareEntryWithTime( IEpgChannelEntry entry, DateTime time )
    {
      if( entry.StopTime <= time )
      {
        return -1;
      }
      return ( entry.StartTime > time ) ? 1 : 0;
    }
  }

  //**************************************************
  //
  // EPG channel entry
  //
  //**************************************************

  public class RemoteTvEpgChannelEntry : IEpgChannelEntry
  {
    private string mId;
    private string mChannelId;
    private Range<DateTime> mTimeRange;
    private string mTitle;
    private string mShortDescription;
    private string mExtendedDescription;
    private RecordingState mRecordingState;

    //==========================================================
    public RemoteTvEpgChannelEntry( string id, string channelId, DateTime startTime, DateTime stopTime, string title, string shortDescription, string extendedDescription, RecordingState recordingState )
    {
      mId = id;
      mChannelId = channelId;
      mTimeRange = new Range<DateTime>( startTime, stopTime );
      mTitle = title;
      mShortDescription = shortDescription;
      mExtendedDescription = extendedDescription;
      mRecordingState = recordingState;
    }

    //==========================================================
    public string Id
    {
      get{ return mId; }
    }

    //==========================================================
    // The Id of the channel the programme runs on.
    public string ChannelId
    {
      get{ return mChannelId; }
    }

    //==========================================================
    public Range<DateTime> TimeRange
    {
      get{ return mTimeRange; }
    }

    //==========================================================
    public DateTime StartTime
    {
      get{ return mTimeRange.Start; }
    }

    //==========================================================
    public DateTime StopTime
    {
      get{ return mTimeRange.End; }
    }

    //==========================================================
    public TimeSpan Duration
    {
      get{ return mTimeRange.End - mTimeRange.Start; }
    }

    //==========================================================
    public string Title
    {
      get{ return mTitle; }
    }

    //==========================================================
    public string ShortDescription
    {
      get{ return mShortDescription; }
    }

    //==========================================================
    public string ExtendedDescription
    {
      get{ return mExtendedDescription; }
    }

    //==========================================================
    public RecordingState RecordingState
    {
      get{ return mRecordingState; }
    }
  }

  //**************************************************
  //
  // Collections
  //
  //**************************************************

  public class RemoteTvEpgChannelCollection : TypedBindingList<IEpgChannel>, IEpgChannelCollection
  {
  }

  public class RemoteTvEpgChannelEntryCollection : TypedBindingList<IEpgChannelEntry>, IEpgChannelEntryCollection
  {
  }
}
