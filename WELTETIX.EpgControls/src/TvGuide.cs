/*
 * Holds the event arguments raised when a guide cell is clicked. A channel-cell click carries the
 * clicked row index and its channel. An entry-cell click carries the grid position, the channel
 * and the entry under it. Both types are immutable: values are set once in the constructor and
 * exposed only through getters.
 */
using System;
using WELTETIX.Misc.Util;
using System.Windows.Forms;

namespace WELTETIX.EpgControls
{
  public class TvGuideChannelCellClickedEventArgs : EventArgs
  {
    #region Private Variables

    private int mIndex;
    private IEpgChannel mChannel;

    #endregion

    /// <summary>
    /// The index is stored as given, with no range check against the provider's channel list.
    /// </summary>
    public TvGuideChannelCellClickedEventArgs(int index, IEpgChannel channel)
    {
      mIndex = index;
      mChannel = channel;
    }

    #region Public Members

    public int EpgChannelIndex
    {
      get { return mIndex; }
    }

    public IEpgChannel EpgChannel
    {
      get { return mChannel; }
    }

    #endregion
  }

  public class TvGuideEntryCellClickedEventArgs : EventArgs
  {
    #region Private Variables

    private CellPosition mPosition;
    private IEpgChannel mChannel;
    private IEpgChannelEntry mEntry;

    #endregion

    /// <summary>
    /// All three values are stored as passed; nothing here checks that the entry belongs to the
    /// channel.
    /// </summary>
    public TvGuideEntryCellClickedEventArgs(CellPosition position, IEpgChannel channel, IEpgChannelEntry entry)
    {
      mPosition = position;
      mChannel = channel;
      mEntry = entry;
    }

    #region Public Members

    public CellPosition CellPosition
    {
      get { return mPosition; }
    }

    public IEpgChannel EpgChannel
    {
      get { return mChannel; }
    }

    public IEpgChannelEntry EpgChannelEntry
    {
      get { return mEntry; }
    }

    #endregion
  }
}
