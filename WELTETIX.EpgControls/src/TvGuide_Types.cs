/*
 * Declares the guide's click and time-range event handler signatures and the flags that select how
 * a cell is painted.
 */
using WELTETIX.Misc.Util;
using System.Windows.Forms;

namespace WELTETIX.EpgControls
{
  public delegate void TimeRangeChangedEventHandler(object sender, TimeRangeChangedEventArgs e);

  /// <summary>
  /// Bit flags with the same values as EpgCellDrawFlags. Callers combine them with OR and test them
  /// with AND, as the channel cell does for Highlighted.
  /// </summary>
  public enum TvGuideCellDrawFlags
  {
    None = 0,
    Highlighted = 1 << 0,
    Focused = 1 << 1
  }

  public delegate void TvGuideChannelCellClickedHandler(object sender, TvGuideChannelCellClickedEventArgs e);

  public delegate void TvGuideEntryCellClickedHandler(object sender, TvGuideEntryCellClickedEventArgs e);
}
