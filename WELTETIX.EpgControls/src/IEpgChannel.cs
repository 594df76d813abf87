using System;
using System.Collections.Generic;
using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
  /// <summary>
  /// A channel with its programme entries and lookups from times to entry indexes.
  /// </summary>
  public interface IEpgChannel : IWrappedObjectProvider
  {
    string Id { get; }
    Range<DateTime> AvailableTime { get; }
    string Name { get; }
    IEpgChannelEntryCollection EpgChannelEntries { get; }
    /// <summary>
    /// The flag controls whether a time between entries may return the nearest index.
    /// </summary>
    int GetIndexForTime(DateTime time, bool allowNearestIndex);
    Range<int> GetIndexRangeForTimeRange(Range<DateTime> timeRange);
  }

  /// <summary>
  /// The channels of a provider, indexable and bindable as a data source.
  /// </summary>
  public interface IEpgChannelCollection : IList<IEpgChannel>
  {
  }
}
