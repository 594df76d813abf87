/*
 * Adapters from the RemoteTv device to the application's recording interfaces. On every read of
 * ScheduledEntries, the provider builds the server's schedule list through RemoteTvObjectBuilder
 * from the device's Uri and its server path for "schedules". RemoteTvScheduledRecordingEntry is a
 * read-only entry type: every value is fixed by the constructor and returned as given.
 */
using System;
using System.Collections;

using WELTETIX.Misc.Util;
using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp
{
  //**************************************************
  //
  // Scheduled recording media provider
  //
  //**************************************************

  /// <summary>
  /// The server's scheduled recordings (path "schedules").
  /// </summary>
  public class RemoteTvScheduledRecordingMediaProvider : IScheduledRecordingMediaProvider
  {
    private RemoteTvDevice mRemoteTvDevice = null;

    //==========================================================
    public RemoteTvScheduledRecordingMediaProvider( RemoteTvDevice remoteTvDevice )
    {
      // Not checked for null; ScheduledEntries dereferences it on every read.
      mRemoteTvDevice = remoteTvDevice;
    }

    //==========================================================
    public IRemoteDevice RemoteDevice
    {
      // The same device the provider was built with, typed as IRemoteDevice.
      get{ return mRemoteTvDevice; }
    }

    //==========================================================
    public IList ScheduledEntries
    {
      // Asked on each read, as recordings come and go; null when the server gave no answer.
      get{ return RemoteTvObjectBuilder.GetObject( mRemoteTvDevice.Uri, mRemoteTvDevice.GetServerPath( "schedules" ) ) as IList; }
    }
  }

  //**************************************************
  //
  // Scheduled recording
  //
  //**************************************************

  public class RemoteTvScheduledRecordingEntry : IScheduledRecordingEntry
  {
    private string mTitle;
    private Range<DateTime> mTimeRange;
    private Range<DateTime> mRecordingTimeRange;
    private string mChannelName;
    private RepeatMode mRepeatMode;

    //==========================================================
    public RemoteTvScheduledRecordingEntry( string title, Range<DateTime> timeRange, Range<DateTime> recordingTimeRange, string channelName, RepeatMode repeatMode )
    {
      // Values are stored exactly as passed, with no ordering or null checks, so readers see just
      // what the caller supplied.
      mTitle = title;
      mTimeRange = timeRange;
      mRecordingTimeRange = recordingTimeRange;
      mChannelName = channelName;
      mRepeatMode = repeatMode;
    }

    //==========================================================
    public string Title
    {
      get{ return mTitle; }
    }

    //==========================================================
    public Range<DateTime> TimeRange
    {
      get{ return mTimeRange; }
    }

    //==========================================================
    public Range<DateTime> RecordingTimeRange
    {
      get{ return mRecordingTimeRange; }
    }

    //==========================================================
    public string ChannelName
    {
      get{ return mChannelName; }
    }

    //==========================================================
    public RepeatMode RepeatMode
    {
      get{ return mRepeatMode; }
    }
  }
}
