using System;

using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp
{
  /// <summary>
  /// An implementation of a Stream Profile used by the RemoteTv Application.
  /// </summary>
  public class RemoteTvProfile : IStreamProfile
  {
    #region Variables
    private string mId = null;
    private string mName = null;
    private string mDesc = null;
    private ProfileFlag mFlags;
    #endregion

    #region Constructor
    /// <summary>
    /// Creates a profile with no flags set, so it is never picked as the default by flag.
    /// </summary>
    public RemoteTvProfile(string id, string name, string desc) :
      this(id,name,desc,ProfileFlag.None)
    {
    }
    public RemoteTvProfile(string id, string name, string desc, ProfileFlag flags)
    {
      mId = id;
      mName = name;
      mDesc = desc;
      mFlags = flags;
    }
    #endregion

    #region Public Methods
    public override bool Equals(object obj)
    {
      RemoteTvProfile p = obj as RemoteTvProfile;
      // Profiles are equal when their Ids match by string.Compare, a culture-sensitive, case-sensitive comparison.
      return (p != null) && (string.Compare(p.Id, this.Id) == 0);
    }

    public override int GetHashCode()
    {
      // Hash is derived from the Id with the same comparison as Equals, so equal profiles hash alike.
      return (mId == null) ? 0 : StringComparer.CurrentCulture.GetHashCode(mId);
    }

    public override string ToString()
    {
      return Name;
    }
    #endregion

    #region IProfile Members

    public string Id
    {
      get { return mId; }
    }

    public string Name
    {
      get { return mName; }
    }

    public string Description
    {
      get { return mDesc; }
    }

    public ProfileFlag Flags
    {
      get { return mFlags; }
    }
    #endregion IProfile Members
  }
}
