/*
 * Declares the handler signatures that carry click events for channel cells and for programme
 * entry cells.
 */
using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
  public delegate void EpgChannelCellClickedHandler(object sender, EpgChannelCellClickedEventArgs e);

  public delegate void EpgEntryCellClickedHandler(object sender, EpgEntryCellClickedEventArgs e);
}
