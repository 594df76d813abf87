/*
 * Provides the remote TV side of channel browsing. A media provider fetches favorite list names
 * and channel collections from a device's server paths through RemoteTvObjectBuilder. A channel
 * type is identified by its id. List names are cached after the first successful fetch, while a
 * channel collection is fetched again on every call. Channel equality and hashing use only the id,
 * so channels with the same id match even if their names or URIs differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp {
  //**************************************************
  //
  // Media provider
  //
  //**************************************************

  public class RemoteTvChannelMediaProvider: ITvChannelMediaProvider, IMediaProvider
  {
    private RemoteTvDevice mRemoteTvDevice = null;
    private List<string> mFavoriteListNames = null;

    //==========================================================
    public RemoteTvChannelMediaProvider( RemoteTvDevice remoteTvDevice )
    {
      mRemoteTvDevice = remoteTvDevice;
    }

    //==========================================================
    public IRemoteDevice RemoteDevice
    {
      get{ return mRemoteTvDevice; }
    }

    //==========================================================
    public IList<string> FavoriteListNames
    {
      get
      {
        // The names are cached only when the result is a List<string>. Any other result leaves the
        // field null, so the next read fetches again and this property returns null meanwhile.
        if( mFavoriteListNames == null )
        {
          string path = mRemoteTvDevice.GetServerPath( "favorites" );
          mFavoriteListNames = RemoteTvObjectBuilder.GetObject( mRemoteTvDevice.Uri, path ) as List<string>;
        }

        return mFavoriteListNames;
      }
    }

    //==========================================================
    public ITvChannelCollection GetTvChannelsForName( string listName )
    {
      // The list name is escaped for the query string. For example, "My News" becomes
      // "list=My%20News" appended to the favorites path.
      string path = string.Format( "{0}?list={1}", mRemoteTvDevice.GetServerPath( "favorites" ), Uri.EscapeDataString( listName ) );
      IList objectCollection = RemoteTvObjectBuilder.GetObject( mRemoteTvDevice.Uri, path ) as IList;

      // A collection is returned only when the server result holds exactly one element of type
      // TvChannelCollection. Anything else gives null.
      return( objectCollection != null && objectCollection.Count == 1 ) ? objectCollection[0] as TvChannelCollection : null;
    }
  }

  //**************************************************
  //
  // Channel
  //
  //**************************************************

  public class RemoteTvChannel: ITvChannel
  {
    private string mId;
    private string mName;
    /// <summary>
    /// Nothing in this class assigns Image or Tag, so both always return null.
    /// </summary>
    private object mImage;
    private object mTag;
    private Uri mUri;

    //==========================================================
    public RemoteTvChannel( string id, string name, Uri uri )
    {
      mId = id;
      mName = name;
      mUri = uri;
    }

    //==========================================================
    public Uri Uri
    {
      get{ return mUri; }
    }
    
    //==========================================================
    public string Id
    {
      get{ return mId; }
    }

    //==========================================================
    public string Name
    {
      get{ return mName; }
    }

    //==========================================================
    public object Image
    {
      get{ return mImage; }
    }

    //==========================================================
    public object Tag
    {
      get{ return mTag; }
    }

    //==========================================================
    public override bool Equals( object obj )
    {
      RemoteTvChannel rtvch = obj as RemoteTvChannel;
      // The comparison is case-sensitive and culture-aware. Two channels with null ids count as
      // equal, but a channel never equals a null argument or an object of another type.
      return rtvch != null && string.Compare( this.Id, rtvch.mId ) == 0;
    }

    //==========================================================
    public override int GetHashCode()
    {
      // A null id hashes to 0, which stays consistent with Equals treating null ids as equal.
      return mId != null ? mId.GetHashCode() : 0;
    }

    //==========================================================
    public override string ToString()
    {
      return this.Id;
    }
  }
}
