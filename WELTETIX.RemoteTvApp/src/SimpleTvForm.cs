using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WELTETIX.BaseControls;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.App;
using WELTETIX.Misc.Util;
using WELTETIX.Misc.Windows;
using WELTETIX.RemoteTv;
using WELTETIX.Translation;

namespace WELTETIX.RemoteTvApp
{
  /// <summary>
  /// The TV window: plays the channels of the selected device in its video view, with the play
  /// control panel docked at its bottom or floating in its own window. In mini and fullscreen mode
  /// only the video is shown; the panel then floats and shows while the mouse moves over the video.
  /// </summary>
  public class SimpleTvForm : GalrozaApplicationForm, IPoolEventReceiver
  {
    #region Construction

    public SimpleTvForm()
    {
      Name = "SimpleTvForm";
      ThemeItemID = "SimpleTvForm";
      Text = Translator.Global.Localize( "RemoteTv.Caption" );
      Size = new Size( 400, 400 );
      MinimumSize = new Size( 120, 90 );

      mContextMenu = new GalrozaContextMenu();
      mContextMenu.Popup += new EventHandler( OnContextMenuPopup );
      mContextMenu.Collapse += delegate { mContextMenuShown = false; };
      ContextMenu = mContextMenu;

      mCaptionPanel = new NoMaximizeCaptionPanel();
      mCaptionPanel.ThemeItemID = ThemeItemID;

      mVideoPanel = new Panel();
      mVideoPanel.BackColor = Color.Black;
      mVideoPanel.ContextMenu = mContextMenu;
      mVideoPanel.MouseMove += new MouseEventHandler( OnVideoMouseMove );
      Controls.Add( mVideoPanel );

      // The panel starts without device and player, so its controls show their empty state.
      mPlayControlPanel = new PlayControlPanel( this, null );
      mPlayControlPanel.IsAttached = true;
      Controls.Add( mPlayControlPanel );

      WindowPersist = true;

      EventPool.Global.Register( EventType.CmdExecute, this );
    }

    protected override void Dispose( bool disposing )
    {
      EventPool.Global.Unregister( EventType.CmdExecute, this );
      if( disposing && mPlayControlPanelForm != null )
      {
        mPlayControlPanelForm.Dispose();
        mPlayControlPanelForm = null;
      }
      base.Dispose( disposing );
    }

    #endregion

    #region Properties

    public bool Fullscreen
    {
      get { return mFullscreen; }
      set
      {
        if( mFullscreen == value )
        {
          return;
        }
        if( value )
        {
          mFullscreenRestoreBounds = Bounds;
        }
        mFullscreen = value;
        ApplyFormMode();
        Bounds = mFullscreen ? Screen.FromControl( this ).Bounds : mFullscreenRestoreBounds;
        mCaptionPanel.UpdateMaximizeIcon();
      }
    }

    /// <summary>
    /// Fullscreen while the window covers the screen, otherwise Normal or Mini.
    /// </summary>
    public FormMode FormMode
    {
      get { return mFullscreen ? FormMode.Fullscreen : mFormMode; }
    }

    #endregion

    #region Play control panel

    /// <summary>
    /// Moves the panel into its own window, placed where it is now on the screen. The caller
    /// shows that window.
    /// </summary>
    public void DetachPlayController()
    {
      if( mPlayControlPanelForm != null )
      {
        return;
      }
      Rectangle bounds = mPlayControlPanel.RectangleToScreen( mPlayControlPanel.ClientRectangle );
      mPlayControlPanelForm = new PlayControlPanelForm();
      mPlayControlPanelForm.Owner = this;
      mPlayControlPanelForm.Bounds = bounds;
      // Capture is taken again once the window shows; Mono loses it when the panel moves.
      mPlayControlPanel.Capture = false;
      Controls.Remove( mPlayControlPanel );
      mPlayControlPanel.Location = Point.Empty;
      mPlayControlPanelForm.Controls.Add( mPlayControlPanel );
      mPlayControlPanel.IsAttached = false;
      PerformLayout();
    }

    /// <summary>
    /// Docks the panel at the bottom of the window again and closes its own window.
    /// </summary>
    public void AttachPlayController()
    {
      if( mPlayControlPanelForm == null )
      {
        return;
      }
      mPlayControlPanel.Capture = false;
      mPlayControlPanelForm.Controls.Remove( mPlayControlPanel );
      Controls.Add( mPlayControlPanel );
      mPlayControlPanel.IsAttached = true;
      mPlayControlPanelForm.Dispose();
      mPlayControlPanelForm = null;
      PerformLayout();
    }

    #endregion

    #region Device and player

    /// <summary>
    /// Follows the device discovery's selection; the event may come from the discovery's thread.
    /// </summary>
    private void OnRemoteDeviceSelected( object sender, IRemoteDevice device )
    {
      if( InvokeRequired )
      {
        BeginInvoke( new RemoteDeviceChangedEventHandler( OnRemoteDeviceSelected ), new object[] { sender, device } );
        return;
      }
      SelectDevice( DeviceDiscovery.GlobalInstance.CurrentDevice );
    }

    private void SelectDevice( IRemoteDevice device )
    {
      if( mRemoteDevice == device )
      {
        return;
      }
      // The panel saves the channel of the old device before the player goes.
      mPlayControlPanel.MediaPlayer = null;
      DisposePlayer();

      mRemoteDevice = device;
      mPlayControlPanel.RemoteDevice = mRemoteDevice;
      if( mRemoteDevice != null )
      {
        CreatePlayer();
      }
      UpdateCaption();
    }

    /// <summary>
    /// The panel gets the player in the same call that set its device, so the channel it starts
    /// asynchronously plays on this player.
    /// </summary>
    private void CreatePlayer()
    {
      mMediaPlayer = mRemoteDevice.CreateMediaPlayer();
      mMediaPlayer.SourceChanged += new MediaPlayerSourceChangedEventHandler( OnSourceChanged );

      mVideoView = mMediaPlayer.CreateVideoView();
      mVideoView.VideoAspectRatio = mAspectRatio;
      mVideoView.FinalVideoSizeChanged += new FinalVideoSizeChangedEventHandler( OnFinalVideoSizeChanged );
      Control view = mVideoView as Control;
      view.Dock = DockStyle.Fill;
      view.ContextMenu = mContextMenu;
      view.MouseMove += new MouseEventHandler( OnVideoMouseMove );
      mVideoPanel.Controls.Add( view );
      mMediaPlayer.VideoView = mVideoView;

      mPlayControlPanel.MediaPlayer = mMediaPlayer;
    }

    private void DisposePlayer()
    {
      if( mMediaPlayer == null )
      {
        return;
      }
      // Mono: disposing the view ends the pointer grab of a context menu opened on it; that menu
      // then takes no click and its loop never ends. Esc closes it first.
      Message escape = new Message();
      mContextMenu.CallProcessCmdKey( ref escape, Keys.Escape );
      mMediaPlayer.SourceChanged -= new MediaPlayerSourceChangedEventHandler( OnSourceChanged );
      mVideoView.FinalVideoSizeChanged -= new FinalVideoSizeChangedEventHandler( OnFinalVideoSizeChanged );
      mMediaPlayer.VideoView = null;
      mMediaPlayer.Dispose();
      mMediaPlayer = null;

      Control view = mVideoView as Control;
      mVideoPanel.Controls.Remove( view );
      view.Dispose();
      mVideoView = null;
    }

    /// <summary>
    /// A new player builds a new stream, so settings read when the stream is built (the profile)
    /// apply; the source playing now plays again.
    /// </summary>
    private void ReloadPlayer()
    {
      if( mMediaPlayer == null )
      {
        return;
      }
      object source = mMediaPlayer.Source;
      mPlayControlPanel.MediaPlayer = null;
      DisposePlayer();
      CreatePlayer();
      mMediaPlayer.Source = source;
    }

    private void OnSourceChanged( object sender, object source )
    {
      if( InvokeRequired )
      {
        BeginInvoke( new MediaPlayerSourceChangedEventHandler( OnSourceChanged ), new object[] { sender, source } );
        return;
      }
      UpdateCaption();
    }

    private void UpdateCaption()
    {
      string text = mMediaPlayer != null ? mMediaPlayer.SourceDisplayText : null;
      Text = text != null ? text : Translator.Global.Localize( "RemoteTv.Caption" );
    }

    #endregion

    #region Video size, aspect ratio and form modes

    /// <summary>
    /// The source size times the factor; nothing while the source size is unknown.
    /// </summary>
    private void SetVideoSize( double factor )
    {
      object size;
      if( mMediaPlayer != null && mMediaPlayer.SourceInformation.TryGetValue( "Size", out size ) )
      {
        SetVideoSize( mVideoView.GetFinalVideoSize( (int)( ( (Size)size ).Width * factor ), 0 ) );
      }
    }

    /// <summary>
    /// Resizes the window so that its video area gets the given size.
    /// </summary>
    private void SetVideoSize( Size size )
    {
      if( size.IsEmpty || mFullscreen )
      {
        return;
      }
      Size = new Size( Width + size.Width - mVideoPanel.Width, Height + size.Height - mVideoPanel.Height );
    }

    private void OnFinalVideoSizeChanged( object sender )
    {
      if( UserSettings.Global.GetValue( "General", "AutomaticWindowResize", true ) )
      {
        // The width stays, the height follows the aspect ratio.
        SetVideoSize( mVideoView.GetFinalVideoSize( mVideoPanel.Width, 0 ) );
      }
    }

    private void SetAspectRatio( VideoAspectRatioMode mode )
    {
      switch( mode )
      {
        case VideoAspectRatioMode.R4_3:
          mAspectRatio = AspectRatio.R4_3;
          break;
        case VideoAspectRatioMode.R16_9:
          mAspectRatio = AspectRatio.R16_9;
          break;
        default:
          mAspectRatio = AspectRatio.Automatic;
          break;
      }
      if( mVideoView != null )
      {
        mVideoView.VideoAspectRatio = mAspectRatio;
      }
    }

    /// <summary>
    /// Automatic, 4:3, 16:9 and round again.
    /// </summary>
    private void ToggleAspectRatio()
    {
      if( mAspectRatio == AspectRatio.R4_3 )
      {
        SetAspectRatio( VideoAspectRatioMode.R16_9 );
      }
      else if( mAspectRatio == AspectRatio.R16_9 )
      {
        SetAspectRatio( VideoAspectRatioMode.Automatic );
      }
      else
      {
        SetAspectRatio( VideoAspectRatioMode.R4_3 );
      }
    }

    /// <summary>
    /// Normal and mini mode in turn; mini mode keeps only the video, at the place and size it has.
    /// </summary>
    private void ToggleFormMode()
    {
      Fullscreen = false;
      if( mFormMode == FormMode.Normal )
      {
        mNormalBounds = Bounds;
        Rectangle video = mVideoPanel.RectangleToScreen( mVideoPanel.ClientRectangle );
        mFormMode = FormMode.Mini;
        ApplyFormMode();
        Bounds = video;
      }
      else
      {
        mFormMode = FormMode.Normal;
        ApplyFormMode();
        Bounds = mNormalBounds;
      }
    }

    /// <summary>
    /// In normal mode the caption shows and the panel docks; otherwise the panel floats, hidden
    /// until the mouse moves over the video.
    /// </summary>
    private void ApplyFormMode()
    {
      bool normal = FormMode == FormMode.Normal;
      // Mono lays out no hidden control, yet Controls.Add (docking the panel) measures every child's
      // anchor distances again: the hidden caption, as narrow as before fullscreen, then gets width 0
      // back in the normal window, and Mono's X11 driver unmaps a window of width 0. So it shows first.
      mCaptionPanel.Visible = normal;
      if( normal )
      {
        AttachPlayController();
      }
      else
      {
        DetachPlayController();
        mPlayControlPanelForm.Hide();
      }
      PerformLayout();
    }

    private void OnVideoMouseMove( object sender, MouseEventArgs e )
    {
      if( FormMode == FormMode.Normal || mPlayControlPanelForm == null )
      {
        return;
      }
      if( !mPlayControlPanelForm.Visible )
      {
        mPlayControlPanelForm.Location = new Point( Left + ( Width - mPlayControlPanelForm.Width ) / 2, Bottom - mPlayControlPanelForm.Height - 10 );
        mPlayControlPanelForm.Show();
      }
      mPlayControlPanelForm.HideDelayed();
    }

    #endregion

    #region Context menu

    /// <summary>
    /// Built each time it opens, so it lists the servers known now and the current states.
    /// </summary>
    private void OnContextMenuPopup( object sender, EventArgs e )
    {
      mContextMenuShown = true;
      mContextMenu.MenuItems.Clear();

      foreach( IRemoteDevice device in DeviceDiscovery.GlobalInstance.Devices )
      {
        GalrozaMenuItem deviceItem = new GalrozaMenuItem( device.DisplayName, new EventHandler( OnMenuDevice ), device );
        deviceItem.RadioCheck = true;
        deviceItem.Checked = device == mRemoteDevice;
        mContextMenu.MenuItems.Add( deviceItem );
      }
      if( mContextMenu.MenuItems.Count > 0 )
      {
        mContextMenu.MenuItems.Add( GalrozaMenuItem.Separator );
      }

      AddMenuItem( mContextMenu.MenuItems, "Fullscreen", "VideoToggleFullscreen", null ).Checked = Fullscreen;
      AddMenuItem( mContextMenu.MenuItems, "Mini mode", "VideoToggleFormMode", null ).Checked = mFormMode == FormMode.Mini;
      GalrozaMenuItem sizes = new GalrozaMenuItem( "Video size" );
      AddMenuItem( sizes.MenuItems, "50 %", "VideoSetSize", 0.5 );
      AddMenuItem( sizes.MenuItems, "100 %", "VideoSetSize", 1.0 );
      AddMenuItem( sizes.MenuItems, "200 %", "VideoSetSize", 2.0 );
      mContextMenu.MenuItems.Add( sizes );
      GalrozaMenuItem aspectRatios = new GalrozaMenuItem( "Aspect ratio" );
      AddMenuItem( aspectRatios.MenuItems, "Automatic", "VideoSetAspectRatioMode", VideoAspectRatioMode.Automatic ).Checked = mAspectRatio.IsAutomatic;
      AddMenuItem( aspectRatios.MenuItems, "4:3", "VideoSetAspectRatioMode", VideoAspectRatioMode.R4_3 ).Checked = mAspectRatio == AspectRatio.R4_3;
      AddMenuItem( aspectRatios.MenuItems, "16:9", "VideoSetAspectRatioMode", VideoAspectRatioMode.R16_9 ).Checked = mAspectRatio == AspectRatio.R16_9;
      mContextMenu.MenuItems.Add( aspectRatios );
      AddMenuItem( mContextMenu.MenuItems, "Always on top", "CommonAlwaysOnTop", null ).Checked = TopMost;
      mContextMenu.MenuItems.Add( GalrozaMenuItem.Separator );

      mContextMenu.MenuItems.Add( new GalrozaMenuItem( "Source information...", new EventHandler( OnMenuSourceInformation ) ) );
      mContextMenu.MenuItems.Add( new GalrozaMenuItem( "EPG...", new EventHandler( OnMenuEpg ) ) );
      // The settings are those of the selected device.
      AddMenuItem( mContextMenu.MenuItems, "Settings...", "CommonShowSettings", null ).Enabled = mRemoteDevice != null;
      AddMenuItem( mContextMenu.MenuItems, "About...", "CommonAbout", null );
    }

    /// <summary>
    /// An item that sends the command with the value when chosen.
    /// </summary>
    private GalrozaMenuItem AddMenuItem( Menu.MenuItemCollection items, string text, string command, object value )
    {
      GalrozaMenuItem item = new GalrozaMenuItem( text, new EventHandler( OnMenuCommand ), new NamedObject( command, value ) );
      items.Add( item );
      return item;
    }

    private void OnMenuCommand( object sender, EventArgs e )
    {
      NamedObject command = (NamedObject)( (MenuItem)sender ).Tag;
      EventPool.SendCmd( this, command.Name, command.Value );
    }

    private void OnMenuDevice( object sender, EventArgs e )
    {
      DeviceDiscovery.GlobalInstance.CurrentDevice = (IRemoteDevice)( (MenuItem)sender ).Tag;
    }

    private void OnMenuSourceInformation( object sender, EventArgs e )
    {
      using( SourceInformationDialog dialog = new SourceInformationDialog( mMediaPlayer != null ? mMediaPlayer.SourceInformation : null ) )
      {
        dialog.ShowDialog( this );
      }
    }

    private void OnMenuEpg( object sender, EventArgs e )
    {
      Program.GlobalInstance.ShowMainForm();
    }

    #endregion

    #region Form events

    /// <summary>
    /// Discovery starts here, once the window can take the devices it reports; a device selected
    /// before is taken over.
    /// </summary>
    protected override void OnLoad( EventArgs e )
    {
      base.OnLoad( e );

      // The base form's caption is replaced by the one that turns maximize into fullscreen.
      CaptionPanel.Visible = false;
      mCaptionPanel.ButtonOffset = CaptionPanel.ButtonOffset;
      mCaptionPanel.Bounds = CaptionPanel.Bounds;
      Controls.Add( mCaptionPanel );

      DeviceDiscovery discovery = DeviceDiscovery.GlobalInstance;
      discovery.RemoteDeviceSelected += new RemoteDeviceChangedEventHandler( OnRemoteDeviceSelected );
      SelectDevice( discovery.CurrentDevice );
    }

    protected override void OnClosing( CancelEventArgs e )
    {
      base.OnClosing( e );
      if( !e.Cancel )
      {
        // The window keeps its normal place for the next start.
        Fullscreen = false;
        if( mFormMode == FormMode.Mini )
        {
          ToggleFormMode();
        }
      }
    }

    protected override void OnClosed( EventArgs e )
    {
      DeviceDiscovery.GlobalInstance.RemoteDeviceSelected -= new RemoteDeviceChangedEventHandler( OnRemoteDeviceSelected );
      mPlayControlPanel.MediaPlayer = null;
      DisposePlayer();
      base.OnClosed( e );
    }

    protected override void OnLayout( LayoutEventArgs e )
    {
      base.OnLayout( e );
      if( mPlayControlPanel == null )
      {
        return;
      }
      Rectangle video = FormMode == FormMode.Normal ? DisplayRectangle : ClientRectangle;
      if( mPlayControlPanel.IsAttached )
      {
        mPlayControlPanel.Bounds = new Rectangle( video.Left, video.Bottom - mPlayControlPanel.Height, video.Width, mPlayControlPanel.Height );
        video.Height -= mPlayControlPanel.Height;
      }
      mVideoPanel.Bounds = video;
    }

    public override void ResetRenderer()
    {
      base.ResetRenderer();
      if( mCaptionPanel != null )
      {
        mCaptionPanel.ThemeItemID = ThemeItemID;
      }
    }

    /// <summary>
    /// Keys go to the media player key handler before any control sees them.
    /// </summary>
    protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
    {
      // Mono: an open context menu gets its keys only through base.ProcessCmdKey (on Windows the
      // menu's own loop takes them first).
      if( msg.Msg == Messages.WM_KEYDOWN && !mContextMenuShown && MediaPlayerKeyHandler.GlobalInstance.HandleMessage( msg ) )
      {
        return true;
      }
      return base.ProcessCmdKey( ref msg, keyData );
    }

    /// <summary>
    /// While playing, the screensaver and monitor power-off requests are swallowed when the
    /// settings ask for it.
    /// </summary>
    protected override void WndProc( ref Message m )
    {
      if( m.Msg == Messages.WM_SYSCOMMAND )
      {
        int command = (int)m.WParam & 0xFFF0;
        if( ( command == SC_SCREENSAVE || command == SC_MONITORPOWER )
          && mMediaPlayer != null && mMediaPlayer.PlayState == PlayState.Run
          && UserSettings.Global.GetValue( "General", "ScreenSaverDisable", true ) )
        {
          return;
        }
      }
      base.WndProc( ref m );
    }

    #endregion

    #region IPoolEventReceiver Members

    public void HandleEvent( string eventType, IPoolEvent anEvent )
    {
      if( eventType != EventType.CmdExecute )
      {
        return;
      }
      switch( anEvent.ID )
      {
        case "VideoToggleFullscreen":
          if( !anEvent.Check )
          {
            Fullscreen = !Fullscreen;
          }
          break;
        case "VideoToggleFormMode":
          if( !anEvent.Check )
          {
            ToggleFormMode();
          }
          break;
        case "VideoSetSize":
          if( !anEvent.Check )
          {
            SetVideoSize( (double)anEvent.Value );
          }
          break;
        case "VideoToggleAspectRatio":
          if( !anEvent.Check )
          {
            ToggleAspectRatio();
          }
          break;
        case "VideoSetAspectRatioMode":
          if( !anEvent.Check )
          {
            SetAspectRatio( (VideoAspectRatioMode)anEvent.Value );
          }
          break;
        case "MediaPlayerVolumeUp":
        case "MediaPlayerVolumeDown":
          if( mMediaPlayer == null )
          {
            return;
          }
          if( !anEvent.Check )
          {
            double step = anEvent.ID == "MediaPlayerVolumeUp" ? VolumeStep : -VolumeStep;
            mMediaPlayer.Volume = Math.Max( 0.0, Math.Min( 1.0, Math.Round( mMediaPlayer.Volume + step, 2 ) ) );
          }
          break;
        case "MediaPlayerReload":
          if( !anEvent.Check )
          {
            ReloadPlayer();
          }
          break;
        case "CommonAlwaysOnTop":
          if( !anEvent.Check )
          {
            TopMost = !TopMost;
          }
          break;
        default:
          return;
      }
      anEvent.Result = PoolEventResult.EventOK;
    }

    #endregion

    #region Member Attributes

    private const int SC_SCREENSAVE = 0xF140;
    private const int SC_MONITORPOWER = 0xF170;
    private const double VolumeStep = 0.1;

    private NoMaximizeCaptionPanel mCaptionPanel;
    private Panel mVideoPanel;
    private PlayControlPanel mPlayControlPanel;
    private PlayControlPanelForm mPlayControlPanelForm;
    private GalrozaContextMenu mContextMenu;
    private bool mContextMenuShown;

    private IRemoteDevice mRemoteDevice;
    private IMediaPlayer mMediaPlayer;
    private IVideoView mVideoView;

    private FormMode mFormMode = FormMode.Normal;
    private bool mFullscreen;
    private Rectangle mFullscreenRestoreBounds;
    private Rectangle mNormalBounds;
    private AspectRatio mAspectRatio = AspectRatio.Automatic;

    #endregion
  }
}
