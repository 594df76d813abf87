namespace WELTETIX.RemoteTvApp
{
  using WELTETIX.Misc.Util;
  using WELTETIX.RemoteTv;  

  /// <summary>
  /// Binding collection, that contains ITVChannel object
  /// used in the EPG grid.
  /// </summary>
  public class TvChannelCollection : TypedBindingList<ITvChannel>, WELTETIX.RemoteTv.ITvChannelCollection
  {
    #region Private attributes.

    private string mName;

    #endregion

    /// <summary>
    /// The name is fixed here and cannot be changed later.
    /// </summary>
    public TvChannelCollection(string name)
    {
      mName = name;
    }

    #region ITvChannelCollection Members

    /// <summary>
    /// Gets the name of the tv channel list. This is used to display the name in the EPG.
    /// </summary>
    public string Name
    {
      // Read-only; the EPG shows whatever was passed to the constructor, including null.
      get { return mName; }
    }

      #endregion
    }
}
