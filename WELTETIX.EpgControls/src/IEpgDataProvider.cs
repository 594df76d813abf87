/*
 * Describes the source a guide reads from: its overall time span, its channels, entry lookups, and
 * an event raised when the data changes.
 */
using System;
using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
  public interface IEpgDataProvider
  {
    event EventHandler DataChanged;

    Range<DateTime> AvailableTime { get; }
    IEpgChannelCollection EpgChannels { get; }
    IEpgChannelEntryCollection GetEpgChannelEntriesForChannel(object channel, DateTime startTime, DateTime endTime);
    IEpgChannelEntry GetEpgChannelEntryForId(String id);
  }
}
