using System;

using WELTETIX.Misc.Util;

namespace WELTETIX.RemoteTv
{
  public enum RepeatMode
  {
    Once,
    Daily,
    Weekly
  }

  /// <summary>
  /// A scheduled recording: the programme's time, the time recorded (with its margins), the
  /// channel and how often it repeats.
  /// </summary>
  public interface IScheduledRecordingEntry
  {
    string Title { get; }
    Range<DateTime> TimeRange { get; }
    Range<DateTime> RecordingTimeRange { get; }
    string ChannelName { get; }
    RepeatMode RepeatMode { get; }
  }
}
