using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using WELTETIX.BaseControls;
using WELTETIX.EpgControls;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.Util;
using WELTETIX.RemoteTv;

namespace WELTETIX.RemoteTvApp
{
  /// <summary>
  /// The EPG window's view: on the left a list of an entry per media provider the current device
  /// offers, with the small video view below it; on the right the view of the selected entry.
  /// It plays the sources the entries pass on, small in the view or in a TV window.
  /// </summary>
  public class MediaView : GalrozaUserControl, IExternalServices
  {
    #region Construction

    public MediaView()
    {
      mPanelView = new Panel();
      mPanelView.Dock = DockStyle.Fill;
      Controls.Add( mPanelView );

      mListEntries = new GalrozaListBox();
      mListEntries.Dock = DockStyle.Fill;
      mListEntries.DisplayMember = "DisplayName";
      mListEntries.SelectedIndexChanged += new EventHandler( OnSelectedEntryChanged );

      // 4:3 below the list, shown once a source plays small.
      mPanelSmallView = new Panel();
      mPanelSmallView.Dock = DockStyle.Bottom;
      mPanelSmallView.Height = 96;
      mPanelSmallView.BackColor = Color.Black;
      mPanelSmallView.Visible = false;

      Panel panelLeft = new Panel();
      panelLeft.Dock = DockStyle.Left;
      panelLeft.Width = 128;
      panelLeft.Controls.Add( mListEntries );
      panelLeft.Controls.Add( mPanelSmallView );
      Controls.Add( panelLeft );
    }

    #endregion

    #region Properties

    /// <summary>
    /// The guide of the current device, null when it has none.
    /// </summary>
    public IEpgDataProvider EpgDataProvider
    {
      get { return mEpgDataProvider; }
      set { mEpgDataProvider = value; }
    }

    #endregion

    #region Init and Terminate

    /// <summary>
    /// Shows the entries of the current device and follows the device selection.
    /// </summary>
    public void Init()
    {
      DeviceDiscovery.GlobalInstance.RemoteDeviceSelected += new RemoteDeviceChangedEventHandler( OnRemoteDeviceSelected );
      SetRemoteDevice( DeviceDiscovery.GlobalInstance.CurrentDevice );
    }

    public void Terminate()
    {
      DeviceDiscovery.GlobalInstance.RemoteDeviceSelected -= new RemoteDeviceChangedEventHandler( OnRemoteDeviceSelected );
      SetRemoteDevice( null );
    }

    #endregion

    #region Device and entries

    /// <summary>
    /// The event may come from the discovery's thread.
    /// </summary>
    private void OnRemoteDeviceSelected( object sender, IRemoteDevice device )
    {
      if( InvokeRequired )
      {
        BeginInvoke( new RemoteDeviceChangedEventHandler( OnRemoteDeviceSelected ), new object[] { sender, device } );
        return;
      }
      SetRemoteDevice( device );
    }

    private void SetRemoteDevice( IRemoteDevice device )
    {
      if( mRemoteDevice == device )
      {
        return;
      }
      SelectEntry( null );
      mListEntries.Items.Clear();
      DisposeSmallPlayer();
      mEpgDataProvider = null;

      mRemoteDevice = device;
      if( mRemoteDevice == null )
      {
        return;
      }

      List<IMediaProvider> providers = new List<IMediaProvider>();
      foreach( Type type in mRemoteDevice.SupportedMediaProviders )
      {
        IMediaProvider provider = mRemoteDevice.GetMediaProviderOfType( type );
        if( provider != null )
        {
          providers.Add( provider );
        }
        if( provider is IEpgMediaProvider )
        {
          mEpgDataProvider = (IEpgMediaProvider)provider;
        }
      }

      foreach( IMediaProvider provider in providers )
      {
        // With a guide, the channels are shown with the programmes running now.
        if( provider is ITvChannelMediaProvider )
        {
          mListEntries.Items.Add( new MediaProviderEntryTvNowPlaying( this, mEpgDataProvider != null ? (IMediaProvider)mEpgDataProvider : provider, "Now playing", null ) );
        }
        else if( provider is IEpgMediaProvider )
        {
          mListEntries.Items.Add( new MediaProviderEntryEpg( this, provider, "EPG", null ) );
        }
        else if( provider is IScheduledRecordingMediaProvider )
        {
          mListEntries.Items.Add( new MediaProviderEntrySchedules( this, provider, "Schedules", null ) );
        }
      }
      mListEntries.Items.Add( new MediaProviderEntry( this, new LiveTvMediaProvider( mRemoteDevice ), "Live TV", null ) );

      mListEntries.SelectedIndex = 0;
    }

    private void OnSelectedEntryChanged( object sender, EventArgs e )
    {
      SelectEntry( mListEntries.SelectedItem as IMediaProviderEntry );
    }

    /// <summary>
    /// The Will pair is called before the change, the Was pair after it.
    /// </summary>
    private void SelectEntry( IMediaProviderEntry entry )
    {
      IMediaProviderEntry previous = mCurrentEntry;
      if( previous == entry )
      {
        return;
      }
      if( previous != null )
      {
        previous.WillDeselect();
      }
      if( entry != null )
      {
        entry.WillSelect();
      }
      mCurrentEntry = entry;
      if( previous != null )
      {
        previous.WasDeselected();
      }
      if( entry != null )
      {
        entry.WasSelected();
      }
    }

    #endregion

    #region IExternalServices Members

    /// <summary>
    /// The entries keep their views, so the one replaced is only removed.
    /// </summary>
    public void InstallMediaProviderView( Control view )
    {
      mPanelView.Controls.Clear();
      if( view != null )
      {
        view.Dock = DockStyle.Fill;
        mPanelView.Controls.Add( view );
      }
    }

    /// <summary>
    /// Plays the source small in this view or in a TV window; with KeepCurrent the player there
    /// plays it when it is of the required type, otherwise a new one does.
    /// </summary>
    public void PlaySource( object source, Type requiredPlayerType, VideoViewMode viewMode )
    {
      // An EPG channel stands for the channel it wraps, which is what the player plays.
      IWrappedObjectProvider wrapper = source as IWrappedObjectProvider;
      if( wrapper != null )
      {
        source = wrapper.WrappedObject;
      }
      bool keepCurrent = ( viewMode & VideoViewMode.KeepCurrent ) != 0;

      if( ( viewMode & VideoViewMode.Window ) != 0 )
      {
        if( !keepCurrent || mTvForm == null || !requiredPlayerType.IsInstanceOfType( mTvForm.MediaPlayer ) )
        {
          mTvForm = new TvForm();
          mTvForm.Closed += new EventHandler( OnTvFormClosed );
          mTvForm.MediaPlayer = mRemoteDevice.CreateMediaPlayer();
        }
        mTvForm.MediaPlayer.Source = source;
        mTvForm.Show();
        mTvForm.BringToFront();
      }
      else if( ( viewMode & VideoViewMode.Small ) != 0 )
      {
        if( !keepCurrent || !requiredPlayerType.IsInstanceOfType( mSmallPlayer ) )
        {
          DisposeSmallPlayer();
          mSmallPlayer = mRemoteDevice.CreateMediaPlayer();
          IVideoView view = mSmallPlayer.CreateVideoView();
          ( (Control)view ).Dock = DockStyle.Fill;
          mPanelSmallView.Controls.Add( (Control)view );
          mSmallPlayer.VideoView = view;
          mPanelSmallView.Visible = true;
        }
        mSmallPlayer.Source = source;
      }
    }

    #endregion

    #region Players

    private void OnTvFormClosed( object sender, EventArgs e )
    {
      if( sender == mTvForm )
      {
        mTvForm = null;
      }
    }

    private void DisposeSmallPlayer()
    {
      if( mSmallPlayer == null )
      {
        return;
      }
      Control view = mSmallPlayer.VideoView as Control;
      mSmallPlayer.VideoView = null;
      mSmallPlayer.Dispose();
      mSmallPlayer = null;
      mPanelSmallView.Controls.Remove( view );
      view.Dispose();
      mPanelSmallView.Visible = false;
    }

    #endregion

    #region Variables

    private IEpgDataProvider mEpgDataProvider;
    private IRemoteDevice mRemoteDevice;
    private IMediaProviderEntry mCurrentEntry;
    private GalrozaListBox mListEntries;
    private Panel mPanelView;
    private Panel mPanelSmallView;
    private IMediaPlayer mSmallPlayer;
    private TvForm mTvForm;

    #endregion
  }
}
