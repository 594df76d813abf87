/*
 * Defines the read-only view of one programme entry in a channel's guide and the recording states
 * it can report.
 */
using System;
using System.Collections.Generic;
using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
  public enum RecordingState
  {
    Unknown,
    None,
    Scheduled,
    Recording,
    Recorded,
    /// <summary>
    /// An alias with the same value as None, so the two names compare equal and cannot be told
    /// apart at runtime.
    /// </summary>
    NotRecording = None
  }

  public interface IEpgChannelEntry
  {
    string Id { get; }
    Range<DateTime> TimeRange { get; }
    DateTime StartTime { get; }
    DateTime StopTime { get; }
    TimeSpan Duration { get; }
    String Title { get; }
    String ShortDescription { get; }
    String ExtendedDescription { get; }
    RecordingState RecordingState { get; }
  }

  /// <summary>
  /// The entries of a channel, sorted by start time.
  /// </summary>
  public interface IEpgChannelEntryCollection : IList<IEpgChannelEntry>
  {
  }
}
