/*
 * Supplies the stream profiles of a RemoteTvDevice. The profile list is fetched from the server
 * path the device lists under "profiles" and cached, and DefaultProfile picks one profile from
 * that list.
 */
using WELTETIX.RemoteTv;
using System;

namespace WELTETIX.RemoteTvApp
{
  class RemoteTvProfileMediaProvider : IStreamProfileMediaProvider
  {
    #region Variables
    private RemoteTvDevice mRemoteTvDevice = null;
    private RemoteTvProfileCollection mProfiles = null;
    #endregion

    #region Constructor
    public RemoteTvProfileMediaProvider(RemoteTvDevice remoteTvDevice)
    {
      mRemoteTvDevice = remoteTvDevice;
    }
    #endregion

    #region IMediaProvider Members

    public IRemoteDevice RemoteDevice
    {
      get { return mRemoteTvDevice; }
    }

    #endregion

    #region IProfileMediaProvider Members

    public IStreamProfileCollection Profiles
    {
      get
      {
        // Fetched on first access. If the server returns nothing, or an object that is not a
        // RemoteTvProfileCollection, mProfiles stays null and the next access fetches again.
        if (mProfiles == null)
        {
          string profilesUrl = mRemoteTvDevice.GetServerPath("profiles");
          object profilesObj = RemoteTvObjectBuilder.GetObject(mRemoteTvDevice.Uri, profilesUrl);
          if (profilesObj != null)
          {
            mProfiles = profilesObj as RemoteTvProfileCollection;
          }
        }
        return mProfiles;
      }
    }

    public IStreamProfile DefaultProfile
    {
      get
      {
        if (Profiles == null)
        {
          return null;
        }
        // Picks the first profile whose Flags include Default. If none has it, the second loop
        // returns the first profile, and an empty list gives null.
        foreach (IStreamProfile profile in Profiles)
        {
          // Search for a default profile.
          if ((profile.Flags & ProfileFlag.Default) != 0)
          {
            return profile;
          }
        }
        // No default profile found, just return the first one.
        foreach (IStreamProfile profile in Profiles)
        {
          return profile;
        }
        return null;
      }
    }

    #endregion IProfileMediaProvider Members
  }
}
