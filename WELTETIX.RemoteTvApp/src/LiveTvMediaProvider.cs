/*
 * Minimal media provider that only keeps the remote device passed to its constructor and returns
 * it through RemoteDevice.
 */
using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp
{
  class LiveTvMediaProvider:IMediaProvider
  {
    #region Variables
    private IRemoteDevice mRemoteDevice = null;
    #endregion

    #region IMediaProvider Members

    public LiveTvMediaProvider(IRemoteDevice remoteDevice)
    {
      mRemoteDevice = remoteDevice;
    }

    public IRemoteDevice RemoteDevice
    {
      get { return mRemoteDevice; }
    }
    #endregion
  }
}
