// Replacement for Intel's managed UPnP library (Intel.UPNP, in no package registry): a device found
// by UPnPSmartControlPoint, with the members the program reads.
using System;

namespace Intel.UPNP
{
	public class UPnPDevice
	{
		internal UPnPDevice(string udn, Uri baseUrl, string friendlyName)
		{
			mUdn = udn;
			mBaseUrl = baseUrl;
			mFriendlyName = friendlyName;
		}

		/// <summary>
		/// The description's URLBase, or the scheme, host and port of its location.
		/// </summary>
		public Uri BaseURL
		{
			get { return mBaseUrl; }
		}

		public string FriendlyName
		{
			get { return mFriendlyName; }
		}

		internal string mUdn;
		internal DateTime mLastSeen;
		Uri mBaseUrl;
		string mFriendlyName;
	}
}
