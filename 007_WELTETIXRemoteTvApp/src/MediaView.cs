using System;

using WELTETIX.BaseControls;
using WELTETIX.EpgControls;

namespace WELTETIX.RemoteTvApp
{
  /// <summary>
  /// The EPG window's view of the media provider entries. Placeholder until the EPG window's part
  /// lands: it holds the members MainForm uses and shows nothing yet.
  /// </summary>
  public class MediaView : GalrozaUserControl
  {
    public IEpgDataProvider EpgDataProvider
    {
      get { return mEpgDataProvider; }
      set { mEpgDataProvider = value; }
    }

    public void Init()
    {
    }

    public void Terminate()
    {
    }

    private IEpgDataProvider mEpgDataProvider;
  }
}
