/*
 * Represents a remote TV server reached at a URI, and hands out its player and the media providers
 * it supports. Connect must run first: it downloads a map from service names to server paths.
 * GetServerPath and GetMediaProviderOfType then read that map, and each provider they create gets
 * this device back so it can look up its own path.
 */
using WELTETIX.MediaPlay;
using WELTETIX.RemoteTv;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace WELTETIX.RemoteTvApp
{
  public class RemoteTvDevice : IRemoteDevice
  {
    #region Variables

    private Uri mUri = null;
    private string mHostName = null;
    private ReadOnlyCollection<Type> mSupportedMediaProviders = null;
    /// <summary>
    /// Stays null until Connect succeeds; keys such as "favorites", "profiles", "epg" and
    /// "schedules" decide which providers can be created.
    /// </summary>
    private Dictionary<string, string> mServerPaths = null;

    #endregion

    #region Constructor

    public RemoteTvDevice(Uri uri, string hostName)
    {
      mUri = uri;
      mHostName = hostName;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Reads the map filled by Connect, so it needs a successful Connect first; an unknown name
    /// yields an empty string rather than null.
    /// </summary>
    public string GetServerPath(string name)
    {
      if (mServerPaths.ContainsKey(name))
      {
        return mServerPaths[name];
      }
      return string.Empty;
    }
    #endregion

    #region IRemoteDevice Members

    public string Id
    {
      get { return "RemoteTv"; }
    }

    public Uri Uri
    {
      get { return mUri; }
    }

    public string HostName
    {
      // Without an explicit host name, the host part of the URI is used.
      get { return mHostName != null ? mHostName : mUri.Host; }
    }

    public string DisplayName
    {
      get { return HostName; }
    }

    public IList<Type> SupportedMediaProviders
    {
      get
      {
        // The list is built on first access and then reused as a read-only wrapper.
        if (mSupportedMediaProviders == null)
        {
          List<Type> supported = new List<Type>();
          supported.Add(typeof(ITvChannelMediaProvider));
          supported.Add(typeof(IEpgMediaProvider));
          supported.Add(typeof(IScheduledRecordingMediaProvider));
          supported.Add(typeof(IStreamProfileMediaProvider));
          this.mSupportedMediaProviders = new ReadOnlyCollection<Type>(supported);
        }
        return mSupportedMediaProviders;
      }
    }

    public Type PlayerType
    {
      get { return typeof(RemoteTvPlayer); }
    }

    public IMediaPlayer CreateMediaPlayer()
    {
      return new RemoteTvPlayer();
    }

    /// <summary>
    /// Returns a new provider only when the server map lists the matching path key; a missing key
    /// or an unsupported type gives null.
    /// </summary>
    public IMediaProvider GetMediaProviderOfType(Type type)
    {
      if (type == typeof(ITvChannelMediaProvider))
      {
        if (!mServerPaths.ContainsKey("favorites"))
          return null;
        return new RemoteTvChannelMediaProvider(this);
      }
      if (type == typeof(IStreamProfileMediaProvider))
      {
        if (!mServerPaths.ContainsKey("profiles"))
          return null;
        return new RemoteTvProfileMediaProvider(this);
      }
      if (type == typeof(IEpgMediaProvider))
      {
        if (!mServerPaths.ContainsKey("epg"))
          return null;
        return new RemoteTvEpgMediaProvider(this);
      }
      if (type == typeof(IScheduledRecordingMediaProvider))
      {
        if (!mServerPaths.ContainsKey("schedules"))
          return null;
        return new RemoteTvScheduledRecordingMediaProvider(this);
      }
      return null;
    }

    public bool Connect()
    {
      // The "as" cast turns any result that is not a string dictionary into null, so Connect then
      // reports failure.
      mServerPaths = RemoteTvObjectBuilder.GetObject(Uri, "DistanTV.php") as Dictionary<string, string>;

      if (mServerPaths == null)
        return false;     // Something wrong here.

      return true;
    }

    public void Disconnect()
    {
      // Clearing keeps the map instance, so later provider lookups return null instead of failing
      // on a null map.
      if (mServerPaths != null)
        mServerPaths.Clear();
    }

    #endregion
  }
}
