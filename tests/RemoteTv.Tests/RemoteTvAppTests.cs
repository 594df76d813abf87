/*
 * Tests the remote TV client end to end against a local test server that the fixture starts on
 * free loopback ports. The fixture runs the program's Main through reflection on its first
 * construction only. It sends console output into a locked buffer that tests mark and read back to
 * see which requests the server answered. Tests select devices of that server and build players,
 * control panels or TV windows on shown forms. They drive them through EventPool commands,
 * protected event methods called by reflection, or real key presses from xdotool, polling with
 * Pump until asynchronous effects show. Helpers find controls by type or text in the control tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.Themes;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.App;
using WELTETIX.Misc.Util;
using WELTETIX.RemoteTv;
using WELTETIX.RemoteTvApp;
using Xunit;

namespace RemoteTv.Tests
{
  /// <summary>
  /// The stand-in server on free ports of 127.0.0.1, and the program's global state for the tests:
  /// the program started once (its settings in a folder of the tests', its texts and theme, no UPnP
  /// search), then settings that are never written.
  /// </summary>
  public class RemoteTvServerFixture : IDisposable
  {
    public RemoteTvServerFixture()
    {
      // The static flag makes the program start and the console redirect happen once per process,
      // though each test class gets its own fixture and server.
      if( !sInitialized )
      {
        sInitialized = true;
        // Redirected before the program starts, so everything it and the server write lands in the
        // log buffer.
        Console.SetOut( sLog );
        // A folder with a new GUID per run keeps settings of earlier runs out of the tests.
        Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", Path.Combine( Path.GetTempPath(), "RemoteTvTests" + Guid.NewGuid().ToString( "N" ) ) );
        // An empty check only lets the program set up its global state, after which Main returns.
        RunProgram( delegate { }, "-local" );
      }
      new UserSettings().AutoSave = false;
      // The server gets a TCP port for its requests and a separate UDP port for its announcements.
      Port = FreePort( SocketType.Stream, ProtocolType.Tcp );
      mServer = RemoteTvServer.Server.Start( RemoteTvServer.Server.DefaultDataFolder, Port, FreePort( SocketType.Dgram, ProtocolType.Udp ), "TestServer" );
    }

    public void Dispose()
    {
      // Runs when the class fixture is disposed, after every test of the class.
      mServer.Stop();
    }

    public int Port;
    public Uri Uri { get { return new Uri( "http://127.0.0.1:" + Port ); } }

    /// <summary>
    /// A device of this server, connected, selected as the program's current device.
    /// </summary>
    public RemoteTvDevice SelectDevice( string hostName )
    {
      RemoteTvDevice device = new RemoteTvDevice( Uri, hostName );
      Assert.True( device.Connect() );
      DeviceDiscovery.GlobalInstance.CurrentDevice = device;
      return device;
    }

    public static int FreePort( SocketType socketType, ProtocolType protocolType )
    {
      // Binding to port 0 lets the system choose a free port; disposing the socket releases it for
      // the server, or leaves it closed for the connection-failure tests.
      using( Socket socket = new Socket( AddressFamily.InterNetwork, socketType, protocolType ) )
      {
        socket.Bind( new IPEndPoint( IPAddress.Loopback, 0 ) );
        return ( (IPEndPoint)socket.LocalEndPoint ).Port;
      }
    }

    /// <summary>
    /// Starts the program as its Main does, with the options; the check runs on its TV window once
    /// that shows, then every window closes and Main returns.
    /// </summary>
    public static void RunProgram( Action<SimpleTvForm> check, params string[] args )
    {
      // An exception in the check is caught inside Main's message loop, kept here, and rethrown
      // once Main has returned.
      Exception failure = null;
      DateTime? shown = null;
      using( System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() )
      {
        // Polls every 100 ms for a visible TV window.
        timer.Interval = 100;
        timer.Tick += delegate
        {
          SimpleTvForm tv = Application.OpenForms.OfType<SimpleTvForm>().FirstOrDefault( form => form.Visible );
          if( tv == null )
          {
            return;
          }
          // Not while the selected device's channel is still connecting (in a message loop of the
          // player's): under Mono that loop takes the quit message of the closed windows.
          shown = shown ?? DateTime.Now;
          IMediaPlayer player = RemoteTvAppTests.FindControl<PlayControlPanel>( tv ).MediaPlayer;
          // With a device selected, this waits for a player in Run state. Without a device, or
          // after ten seconds, the check runs.
          if( DeviceDiscovery.GlobalInstance.CurrentDevice != null && ( player == null || player.PlayState != PlayState.Run ) && DateTime.Now < shown.Value.AddSeconds( 10 ) )
          {
            return;
          }
          // Stopped before the check, so the check and the closing happen once.
          timer.Stop();
          try
          {
            check( tv );
          }
          catch( Exception e )
          {
            failure = e;
          }
          // The forms are copied to an array because closing them changes Application.OpenForms
          // during the loop.
          foreach( Form form in Application.OpenForms.Cast<Form>().ToArray() )
          {
            form.Close();
          }
        };
        timer.Start();
        // Main is a non-public static method; the arguments go in as its single string array
        // parameter, and it returns after the timer has closed every window.
        typeof( Program ).GetMethod( "Main", BindingFlags.NonPublic | BindingFlags.Static ).Invoke( null, new object[] { args } );
      }
      if( failure != null )
      {
        throw failure;
      }
    }

    /// <summary>
    /// The server's request lines (and anything else written to the console) since a mark.
    /// </summary>
    public static int LogMark { get { return sLog.Length; } }
    public static string LogSince( int mark ) { return sLog.Since( mark ); }

    /// <summary>
    /// Runs the message loop until the condition holds or 10 s are over.
    /// </summary>
    public static bool Pump( Func<bool> condition )
    {
      // The condition is evaluated again after the loop, so the result is the final state even
      // when the time ran out.
      DateTime end = DateTime.Now.AddSeconds( 10 );
      while( !condition() && DateTime.Now < end )
      {
        Application.DoEvents();
        Thread.Sleep( 10 );
      }
      return condition();
    }

    class LogWriter : StringWriter
    {
      /// <summary>
      /// Reads take the same lock as the writes, which can come from server threads while a test
      /// reads.
      /// </summary>
      public int Length { get { lock( this ) { return GetStringBuilder().Length; } } }
      /// <summary>
      /// Returns the text written from the mark to the current end. A mark taken with LogMark
      /// before an action limits the check to that action's requests.
      /// </summary>
      public string Since( int mark ) { lock( this ) { return GetStringBuilder().ToString( mark, GetStringBuilder().Length - mark ); } }
      public override void Write( char value ) { lock( this ) { base.Write( value ); } }
      public override void Write( string value ) { lock( this ) { base.Write( value ); } }
      public override void WriteLine( string value ) { lock( this ) { base.WriteLine( value ); } }
    }

    static bool sInitialized;
    static LogWriter sLog = new LogWriter();
    RemoteTvServer.Server mServer;
  }

  [Collection( "WinForms" )]
  public class RemoteTvAppTests : IClassFixture<RemoteTvServerFixture>
  {
    RemoteTvServerFixture mServer;

    public RemoteTvAppTests( RemoteTvServerFixture server )
    {
      mServer = server;
    }

    /// <summary>
    /// Searches depth first, trying each child before that child's descendants and then its
    /// siblings, and returns the first control of the type or a subclass of it.
    /// </summary>
    internal static T FindControl<T>( Control parent ) where T : Control
    {
      foreach( Control child in parent.Controls )
      {
        T found = child as T ?? FindControl<T>( child );
        if( found != null )
        {
          return found;
        }
      }
      return null;
    }

    /// <summary>
    /// Same search, matching a control whose text is exactly the given one and whose type fits.
    /// </summary>
    internal static T FindControl<T>( Control parent, string text ) where T : Control
    {
      foreach( Control child in parent.Controls )
      {
        T found = child.Text == text ? child as T : null;
        found = found ?? FindControl<T>( child, text );
        if( found != null )
        {
          return found;
        }
      }
      return null;
    }

    /// <summary>
    /// Raises a control's event as the toolkit does, through its protected On... method.
    /// </summary>
    static void Raise( Control control, string method )
    {
      // Finds the non-public method on Control, such as OnClick or OnValidated, and invokes it
      // with empty event data, so it only suits handlers taking plain EventArgs.
      typeof( Control ).GetMethod( method, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( control, new object[] { EventArgs.Empty } );
    }

    /// <summary>
    /// Joins the texts depth first with "|", e.g. a form "A" with children "B" and "C" gives
    /// "A|B|C".
    /// </summary>
    static string AllText( Control control )
    {
      string text = control.Text;
      foreach( Control child in control.Controls )
      {
        text += "|" + AllText( child );
      }
      return text;
    }

    [Fact]
    public void Program_UnreachableHost_ShowsConnectionFailedAndSelectsNone()
    {
      // No device is selected beforehand, so the only device tried is the one given by the
      // options.
      DeviceDiscovery.GlobalInstance.CurrentDevice = null;
      string message = null;
      // The message box is modal; it is read and closed from its own message loop.
      using( System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() )
      {
        timer.Interval = 100;
        timer.Tick += delegate
        {
          foreach( Form form in Application.OpenForms )
          {
            // The message box is found by its type name and read before being closed, which ends
            // its modal loop.
            if( form.GetType().Name == "GalrozaMessageBoxImpl" )
            {
              message = AllText( form );
              form.Close();
              return;
            }
          }
        };
        timer.Start();
        int closedPort = RemoteTvServerFixture.FreePort( SocketType.Stream, ProtocolType.Tcp );
        // The port was free a moment ago and nothing listens on it, so connecting to localhost
        // fails while the program is being built.
        Program program = new Program( new string[] { "-host", "localhost", "-port", closedPort.ToString(), "-local" } );
        program.GetSimpleTvForm( false ).Close();
      }

      Assert.Null( DeviceDiscovery.GlobalInstance.CurrentDevice );
      Assert.Contains( "localhost: Connection failed", message );
      Assert.Contains( "DistanTV", message );
    }

    [Fact]
    public void Program_TraceAndLocalOptions_OpenTheTraceWindowAndTurnDiscoveryOff()
    {
      RemoteTvServerFixture.RunProgram( tv =>
      {
        Form trace = Application.OpenForms.OfType<WELTETIX.Misc.Windows.Forms.TraceForm>().Single();
        // The local option turns device discovery off, and the trace option opens the one trace
        // window.
        Assert.Equal( DeviceDiscovery.AllowedDevices.None, DeviceDiscovery.Allowed );
        // A trace line written now has to reach the window; Pump waits until the window's text
        // shows it.
        WELTETIX.QUASL.PTrace.D1( "trace line {0}", 42 );
        Assert.True( RemoteTvServerFixture.Pump( () => AllText( trace ).Contains( "trace line 42" ) ) );
      }, "/TRACE", "-local" );
    }

    /// <summary>
    /// A control panel for the device in a shown window, with a player; the panel starts the
    /// channel it restores.
    /// </summary>
    internal static PlayControlPanel StartPanel( Form form, IRemoteDevice device )
    {
      // Order matters here: the view joins the form and the form is shown before the player gets
      // the view. The panel gets the device before the player, and then it chooses and starts a
      // channel, which makes the player's source non-null.
      PlayControlPanel panel = new PlayControlPanel( null, null );
      form.Controls.Add( panel );
      IMediaPlayer player = device.CreateMediaPlayer();
      Control view = (Control)player.CreateVideoView();
      form.Controls.Add( view );
      form.Show();
      player.VideoView = (IVideoView)view;
      panel.RemoteDevice = device;
      panel.MediaPlayer = player;
      Assert.True( RemoteTvServerFixture.Pump( () => player.Source != null ) );
      return panel;
    }

    [Fact]
    public void ControlPanel_RestoresListAndItsLastChannel_ChannelUpWrapsToTheFirstChannel()
    {
      RemoteTvDevice device = mServer.SelectDevice( "restore-host" );
      // Settings are kept per host name: the selected list, and a channel for each list, with the
      // list name URL-encoded in the key.
      UserSettings.Global.SetValue( "restore-host", "ChannelList", "My%20Favourites" );
      UserSettings.Global.SetValue( "restore-host", "Channel@My%20Favourites", "1_103" );
      // The ALL_VIDEO_CHANNELS entry is not the selected list, so its channel must not be the one
      // started.
      UserSettings.Global.SetValue( "restore-host", "Channel@ALL_VIDEO_CHANNELS", "2_21" );
      int mark = RemoteTvServerFixture.LogMark;

      using( Form form = new Form() )
      using( IMediaPlayer player = StartPanel( form, device ).MediaPlayer )
      {
        Assert.Equal( "1_103", ( (ITvChannel)player.Source ).Id );
        // The stored name is encoded again for the request, turning "%20" into "%2520".
        Assert.Contains( "GET /favorites.php?list=My%2520Favourites -> 200", RemoteTvServerFixture.LogSince( mark ) );

        mark = RemoteTvServerFixture.LogMark;
        // Channel up from 1_103 wraps to the list's first channel, 1_102, which is shown with its
        // name and the server's host.
        EventPool.SendCmd( this, "MediaPlayerChannelUp" );
        Assert.True( RemoteTvServerFixture.Pump( () => RemoteTvServerFixture.LogSince( mark ).Contains( "GET //PMS2/PSP?S=TV&ID=1_102" ) ) );
        Assert.Equal( "News 24 (S)@127.0.0.1", player.SourceDisplayText );
      }
    }

    [Fact]
    public void ChannelProvider_ListsNamesAndChannelsWithTunerSuffixes()
    {
      RemoteTvDevice device = new RemoteTvDevice( mServer.Uri, "channels-host" );
      Assert.True( device.Connect() );
      ITvChannelMediaProvider provider = (ITvChannelMediaProvider)device.GetMediaProviderOfType( typeof( ITvChannelMediaProvider ) );

      // List names come back as the server gives them, still URL-encoded, and lookups take the
      // encoded name.
      Assert.Equal( new string[] { "ALL_VIDEO_CHANNELS", "ALL_ANALOG_INPUTS", "My%20Favourites" }, provider.FavoriteListNames );
      ITvChannelCollection channels = provider.GetTvChannelsForName( "My%20Favourites" );
      List<string> names = new List<string>();
      foreach( ITvChannel channel in (IEnumerable<ITvChannel>)channels )
      {
        names.Add( channel.Name );
      }
      Assert.Equal( new string[] { "News 24 (S)", "Sport Live (T)", "Film & Serie (C)" }, names );
      // An unknown list name gives null rather than an empty collection.
      Assert.Null( provider.GetTvChannelsForName( "No list" ) );
    }

    [Fact]
    public void ProfileProvider_ReadsTheIniProfiles_DefaultFlagged()
    {
      RemoteTvDevice device = new RemoteTvDevice( mServer.Uri, "profiles-host" );
      Assert.True( device.Connect() );
      IStreamProfileMediaProvider provider = (IStreamProfileMediaProvider)device.GetMediaProviderOfType( typeof( IStreamProfileMediaProvider ) );

      List<string> ids = new List<string>();
      foreach( IStreamProfile profile in provider.Profiles )
      {
        ids.Add( profile.Id );
      }
      // The native profile needs a local decoder, which this machine has not.
      Assert.Equal( new string[] { "High", "Medium", "Low" }, ids );
      // Medium is flagged as the default profile, and its description joins the video and audio
      // lines with a newline.
      Assert.Equal( "Medium", provider.DefaultProfile.Id );
      Assert.Equal( ProfileFlag.Default, provider.DefaultProfile.Flags );
      Assert.Equal( "Video: 640x480 @ 1500 kbit/s VBR\nAudio: 48 kHz stereo @ 128 kbit/s ", provider.DefaultProfile.Description );
    }

    [Fact]
    public void DeviceDiscovery_AddsTheFoundServer_AndRemovesItAfterByebye()
    {
      int port = RemoteTvServerFixture.FreePort( SocketType.Stream, ProtocolType.Tcp );
      int ssdpPort = RemoteTvServerFixture.FreePort( SocketType.Dgram, ProtocolType.Udp );
      // This second server has its own ports and the name the Host setting gives, so discovery
      // selects it as the last used host.
      RemoteTvServer.Server server = RemoteTvServer.Server.Start( RemoteTvServer.Server.DefaultDataFolder, port, ssdpPort, "found" );
      UserSettings.Global.SetValue( "Application", "Host", "found" );
      // Points the discovery's announcement traffic at the server's UDP port on loopback.
      Environment.SetEnvironmentVariable( "UPNP_SSDP_ADDRESS", "127.0.0.1:" + ssdpPort );
      // RemoteTv is allowed only while this instance is created through its non-public
      // constructor; None is set again right after, the state the local start left.
      DeviceDiscovery.Allowed = DeviceDiscovery.AllowedDevices.RemoteTv;
      DeviceDiscovery discovery = (DeviceDiscovery)Activator.CreateInstance( typeof( DeviceDiscovery ), true );
      DeviceDiscovery.Allowed = DeviceDiscovery.AllowedDevices.None;
      IRemoteDevice added = null, removed = null;
      discovery.RemoteDeviceAdded += delegate( object sender, IRemoteDevice device ) { added = device; };
      discovery.RemoteDeviceRemoved += delegate( object sender, IRemoteDevice device ) { removed = device; };

      // The device is selected on the discovery thread just after it is announced.
      Assert.True( RemoteTvServerFixture.Pump( () => added != null && discovery.CurrentDevice != null ) );
      // "name:port" gives the name and the port; the last used host is selected again.
      Assert.Equal( "found", added.HostName );
      Assert.Equal( port, added.Uri.Port );
      Assert.Same( added, discovery.CurrentDevice );

      // Stopping the server ends its announcements, after which discovery removes the device and
      // clears the current device.
      server.Stop();
      Assert.True( RemoteTvServerFixture.Pump( () => removed != null ) );
      Assert.Same( added, removed );
      Assert.Empty( discovery.Devices );
      Assert.Null( discovery.CurrentDevice );
    }

    [Fact]
    public void Player_PlaysAChannel_ThenChangesChannelWithoutRebuild()
    {
      RemoteTvDevice device = mServer.SelectDevice( "player-host" );
      // With no profile stored, the stream request carries no Profile parameter; the settings test
      // shows one added once a profile is saved.
      UserSettings.Global.SetValue( "player-host", "Profile", (string)null );
      using( Form form = new Form() )
      using( RemoteTvPlayer player = new RemoteTvPlayer() )
      {
        Control view = (Control)player.CreateVideoView();
        form.Controls.Add( view );
        form.Show();
        player.VideoView = (IVideoView)view;
        List<BusyState> busyStates = new List<BusyState>();
        player.BusyStateChanged += delegate( object sender, BusyState state, TCCapabilities caps ) { lock( busyStates ) busyStates.Add( state ); };
        int mark = RemoteTvServerFixture.LogMark;

        // Setting the first source completes synchronously: the request is already logged, the
        // player runs, and it went Busy then Idle.
        player.Source = new RemoteTvChannel( "1_101", "Channel One (S)", device.Uri );
        Assert.Contains( "GET //PMS2/PSP?S=TV&ID=1_101 -> 200", RemoteTvServerFixture.LogSince( mark ) );
        Assert.Equal( PlayState.Run, player.PlayState );
        Assert.Equal( new List<BusyState> { BusyState.Busy, BusyState.Idle }, busyStates );

        List<PlayState> playStates = new List<PlayState>();
        player.PlayStateChanged += delegate( object sender, PlayState state ) { playStates.Add( state ); };
        mark = RemoteTvServerFixture.LogMark;
        player.Source = new RemoteTvChannel( "1_102", "News 24 (S)", device.Uri );
        // The channel change is not synchronous, so the loop is pumped until the new request is
        // logged.
        Assert.True( RemoteTvServerFixture.Pump( () => RemoteTvServerFixture.LogSince( mark ).Contains( "GET //PMS2/PSP?S=TV&ID=1_102 -> 200" ) ) );
        // A rebuild would stop the old graph first.
        Assert.Empty( playStates );
        Assert.Equal( PlayState.Run, player.PlayState );
      }
    }

    [Fact]
    public void Player_NoAnswer_ShowsTheFailureText()
    {
      mServer.SelectDevice( "noanswer-host" );
      int closedPort = RemoteTvServerFixture.FreePort( SocketType.Stream, ProtocolType.Tcp );
      using( Form form = new Form() )
      using( RemoteTvPlayer player = new RemoteTvPlayer() )
      {
        Control view = (Control)player.CreateVideoView();
        form.Controls.Add( view );
        form.Show();
        player.VideoView = (IVideoView)view;
        // The view's messages, in the order they are shown.
        List<string> messages = new List<string>();
        // Each control added to the view, and each later text change of it, is recorded in order.
        view.ControlAdded += delegate( object sender, ControlEventArgs e )
        {
          messages.Add( e.Control.Text );
          e.Control.TextChanged += delegate { messages.Add( e.Control.Text ); };
        };

        // The channel's address is a port nothing listens on, so the stream cannot start.
        player.Source = new RemoteTvChannel( "1_101", "Channel One (S)", new Uri( "http://127.0.0.1:" + closedPort ) );
        Assert.True( RemoteTvServerFixture.Pump( () => messages.Contains( "The tuner could not be started" ) ) );
        Assert.Contains( "Connecting...", messages );
        // The client's error fails the graph: nothing plays.
        Assert.Contains( "Connection failed", messages );
        Assert.NotEqual( PlayState.Run, player.PlayState );
      }
    }

    /// <summary>
    /// A shown TV window of the device selected for the host (of none for null), closed after the
    /// body.
    /// </summary>
    void WithTvWindow( string host, Action<SimpleTvForm, IMediaPlayer> body )
    {
      // A null host clears the current device, so the window opens with none.
      if( host == null )
      {
        DeviceDiscovery.GlobalInstance.CurrentDevice = null;
      }
      else
      {
        mServer.SelectDevice( host );
      }
      SimpleTvForm tv = new SimpleTvForm();
      try
      {
        tv.Show();
        // The panel's player is passed in; it may be null when no device is selected.
        body( tv, FindControl<PlayControlPanel>( tv ).MediaPlayer );
      }
      finally
      {
        tv.Close();
      }
    }

    /// <summary>
    /// Types the keys (xdotool's names) on the window as a user does, in a message loop like the
    /// program's: Mono's DoEvents hands no key to ProcessCmdKey.
    /// </summary>
    static void Type( Form form, string keys )
    {
      // Without a window manager the keys go to the window under the pointer.
      Cursor.Position = form.PointToScreen( new System.Drawing.Point( form.Width / 2, form.Height / 2 ) );
      // xdotool gets the key names separated by spaces after "key" and sends them to the window
      // under the pointer.
      System.Diagnostics.Process xdotool = System.Diagnostics.Process.Start( "xdotool", "key " + keys );
      // A context without a main form; ExitThread ends the Application.Run below.
      ApplicationContext loop = new ApplicationContext();
      using( System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() )
      {
        // The key-ups are read a few ticks after xdotool has sent them.
        int ticks = 0;
        timer.Interval = 100;
        timer.Tick += delegate
        {
          // Ticks are counted only after xdotool has exited, so the loop ends about 500 ms after
          // the last key was sent.
          if( xdotool.HasExited && ++ticks == 5 )
          {
            loop.ExitThread();
          }
        };
        timer.Start();
        Application.Run( loop );
      }
    }

    [Fact]
    public void Program_StartWithHostOption_SelectsTheServerInTheTvWindowWithTheLiquidTheme()
    {
      DeviceDiscovery.GlobalInstance.CurrentDevice = null;
      RemoteTvServerFixture.RunProgram( tv =>
      {
        IRemoteDevice device = DeviceDiscovery.GlobalInstance.CurrentDevice;
        // The device selected comes from the host and port options and is the one the panel uses.
        Assert.Equal( mServer.Port, device.Uri.Port );
        Assert.Same( device, FindControl<PlayControlPanel>( tv ).RemoteDevice );
        Assert.Equal( "Liquid", XmlThemeManager.GlobalInstance.CurrentThemeId );
        Assert.IsAssignableFrom<ImageRenderer>( Theme.GlobalInstance.GetObject( typeof( IButtonRenderer ), "Default" ) );
        // The schedules' table: dark header text on the theme's light header.
        Assert.Equal( System.Drawing.Color.Black.ToArgb(), new GalrozaTableView().HeaderForeColor.ToArgb() );
      }, "-host", "127.0.0.1", "-port", mServer.Port.ToString(), "-local" );
      // Kept for the next start.
      Assert.Equal( "Liquid", UserSettings.Global.GetValue( "Application", "CurrentThemeId", (string)null ) );
      // The host given on the command line is stored as the last used host.
      Assert.Equal( "127.0.0.1", UserSettings.Global.GetValue( "Application", "Host", (string)null ) );
    }

    [Fact]
    public void WindowKeys_SwitchTheWindowModeAndBack()
    {
      WithTvWindow( "keys-host", ( form, player ) =>
      {
        System.Drawing.Rectangle bounds = form.Bounds;

        // Fullscreen takes the screen's bounds, and toggling back restores the earlier bounds
        // exactly.
        Type( form, "ctrl+f" );
        Assert.Equal( FormMode.Fullscreen, form.FormMode );
        Assert.Equal( Screen.FromControl( form ).Bounds, form.Bounds );
        Type( form, "ctrl+f" );
        Assert.Equal( FormMode.Normal, form.FormMode );
        Assert.Equal( bounds, form.Bounds );

        // Mini mode keeps only the video: no caption, no panel.
        Type( form, "ctrl+m" );
        Assert.Equal( FormMode.Mini, form.FormMode );
        // Mini mode must shrink the window by more than 65 pixels.
        Assert.True( form.Height < bounds.Height - 65 );
        Type( form, "ctrl+m" );
        Assert.Equal( FormMode.Normal, form.FormMode );
        Assert.Equal( bounds, form.Bounds );
      } );
    }

    /// <summary>
    /// Converts a screen point to the control's client coordinates and invokes the named protected
    /// mouse method with one left-button click.
    /// </summary>
    static void Mouse( Control control, string method, System.Drawing.Point screen )
    {
      System.Drawing.Point client = control.PointToClient( screen );
      MouseEventArgs e = new MouseEventArgs( MouseButtons.Left, 1, client.X, client.Y, 0 );
      typeof( Control ).GetMethod( method, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( control, new object[] { e } );
    }

    [Fact]
    public void ControlPanel_DraggedOffDetaches_DroppedOnTheWindowsBottomAttaches()
    {
      WithTvWindow( null, ( tv, player ) =>
      {
        PlayControlPanel panel = FindControl<PlayControlPanel>( tv );
        System.Drawing.Point down = panel.PointToScreen( new System.Drawing.Point( 5, 5 ) );

        // A press at (5, 5) followed by a move 40 pixels down tears the panel off into its own
        // form.
        Mouse( panel, "OnMouseDown", down );
        Mouse( panel, "OnMouseMove", new System.Drawing.Point( down.X, down.Y + 40 ) );
        Form detached = panel.FindForm();
        Assert.IsType<PlayControlPanelForm>( detached );
        Assert.False( panel.IsAttached );
        Assert.True( detached.Visible );

        // The window follows the mouse; its top touching the middle of the TV window's bottom
        // edge docks the panel again.
        System.Drawing.Point drop = new System.Drawing.Point( tv.Left + tv.Width / 2, tv.Bottom - 10 );
        Mouse( panel, "OnMouseMove", drop );
        Mouse( panel, "OnMouseMove", drop );
        Assert.Same( tv, panel.FindForm() );
        Assert.True( panel.IsAttached );
        Assert.True( detached.IsDisposed );

        // The caption comes back across the window (Mono unmaps a window of width 0).
        EventPool.SendCmd( this, "VideoToggleFullscreen" );
        EventPool.SendCmd( this, "VideoToggleFullscreen" );
        Assert.Equal( tv.Width, FindControl<NoMaximizeCaptionPanel>( tv ).Width );
      } );
    }

    [Fact]
    public void SettingsForm_SavesJumpTimeAndProfile_AndTheStreamTakesTheNewProfile()
    {
      UserSettings.Global.SetValue( "settings-host", "Profile", (string)null );
      int mark = RemoteTvServerFixture.LogMark;
      WithTvWindow( "settings-host", ( tv, player ) =>
      {
        // The channel has to be streaming, first without a profile, before the settings change it.
        Assert.True( RemoteTvServerFixture.Pump( () => RemoteTvServerFixture.LogSince( mark ).Contains( "GET //PMS2/PSP?S=TV&ID=1_101 -> 200" ) ) );

        SettingsForm settings = new SettingsForm();
        settings.Show();
        GalrozaTypedTextBox jumpTime = FindControl<GalrozaTypedTextBox>( settings );
        jumpTime.Text = "0:05";
        Raise( jumpTime, "OnValidated" );
        // A jump time of five seconds is raised to 0:10, stored below as 10.
        Assert.Equal( "0:10", jumpTime.Text );
        GalrozaComboBox profiles = FindControl<GalrozaComboBox>( settings );
        // Index 2 is Low, in the High, Medium, Low order the profile test shows.
        profiles.SelectedIndex = 2;
        Assert.Equal( "Low", profiles.Text );

        mark = RemoteTvServerFixture.LogMark;
        // OK saves the settings and disposes the form, and the stream is requested again with the
        // new profile.
        Raise( FindControl<GalrozaButton>( settings, "OK" ), "OnClick" );
        Assert.True( settings.IsDisposed );
        Assert.Equal( 10, UserSettings.Global.GetValue( "General", "JumpTime", 0 ) );
        Assert.Equal( "Low", UserSettings.Global.GetValue( "settings-host", "Profile", (string)null ) );
        Assert.True( RemoteTvServerFixture.Pump( () => RemoteTvServerFixture.LogSince( mark ).Contains( "GET //PMS2/PSP?S=TV&ID=1_101&Profile=Low -> 200" ) ) );
      } );
    }

    [Fact]
    public void PlayingChannel_SourceInformationHasTheProfilesFormat_AndTheWindowTakesTheVideoSize()
    {
      UserSettings.Global.SetValue( "format-host", "Profile", "High" );
      WithTvWindow( "format-host", ( tv, player ) =>
      {
        Control view = (Control)player.VideoView;
        Assert.True( RemoteTvServerFixture.Pump( () => player.SourceInformation.ContainsKey( "Size" ) ) );
        SourceInformation info = player.SourceInformation;
        Assert.Equal( new System.Drawing.Size( 720, 576 ), info["Size"] );
        // The High profile's format: 720×576 at 4,000,000 bit/s, preferring 16:9.
        Assert.Equal( 4000000, info["VideoBitrate"] );
        Assert.Equal( AspectRatio.R16_9, info["PreferredAspectRatio"] );

        // Automatic window resize (on by default): the video keeps its width and takes 16:9.
        Assert.True( RemoteTvServerFixture.Pump( () => view.Height == (int)( view.Width / AspectRatio.R16_9.Ratio ) ) );
        EventPool.SendCmd( this, "VideoSetSize", 0.5 );
        // Half size gives 360 wide and 360 / 1.777… = 202.5, cut to 202.
        Assert.Equal( new System.Drawing.Size( 360, 202 ), view.Size );
      } );
    }

    [Fact]
    public void PlayControl_SpacePausesOnceAndTimeShifts_JumpsClampToTheBuffer_EscapeGoesBackToLive()
    {
      WithTvWindow( "playcontrol-host", ( tv, player ) =>
      {
        // Time-shift needs a running, idle player before the first pause.
        Assert.True( RemoteTvServerFixture.Pump( () => player.PlayState == PlayState.Run && player.BusyState == BusyState.Idle ) );
        // The key handler takes Space on its key-down; the focused pause button does not click
        // on the key-up.
        EpgWindowTests.Field( FindControl<PlayControlPanel>( tv ), "mButtonPause" ).Focus();

        // Pausing live TV turns time-shift on and holds the picture.
        Type( tv, "space" );
        Assert.True( player.Timeshift );
        Assert.Equal( PlayState.Stop, player.PlayState );
        Type( tv, "space" );
        Assert.Equal( PlayState.Run, player.PlayState );
        // Lets 300 ms of playback pass before the jumps.
        Thread.Sleep( 300 );

        // The buffer is shorter than the jump time: the jumps stop at its ends.
        int start, current, end;
        EventPool.SendCmd( this, "MediaPlayerJumpBack" );
        player.GetPositions( out start, out current, out end );
        // Jumping back further than the buffer holds stops at its start.
        Assert.Equal( start, current );
        EventPool.SendCmd( this, "MediaPlayerJumpForward" );
        player.GetPositions( out start, out current, out end );
        // Jumping forward stops at the buffer's end, within 50 position units.
        Assert.True( current > start && current >= end - 50 );

        Type( tv, "Escape" );
        Assert.False( player.Timeshift );
        Assert.Equal( PlayState.Run, player.PlayState );

        // In fullscreen the panel has its own window, where the key-up goes.
        Type( tv, "ctrl+f space" );
        Assert.Equal( FormMode.Fullscreen, tv.FormMode );
        Assert.Equal( PlayState.Stop, player.PlayState );
        Type( tv, "space" );
        Assert.Equal( PlayState.Run, player.PlayState );
        // Leaves fullscreen before the window closes.
        Type( tv, "ctrl+f" );
      } );
    }

    [Fact]
    public void VolumeKeys_StayWithinThePlayersBounds()
    {
      WithTvWindow( "volume-host", ( tv, player ) =>
      {
        // Volume runs from 0.0 to 1.0 in steps of 0.1 and starts at the top, so KP_Add has no
        // effect there.
        Assert.Equal( 1.0, player.Volume );
        Type( tv, "KP_Add" );
        Assert.Equal( 1.0, player.Volume );
        Type( tv, "minus" );
        Assert.Equal( 0.9, player.Volume );
        // From 0.9, twelve more steps down would reach -0.3, but the volume stops at 0.0.
        Type( tv, "KP_Subtract " + string.Join( " ", Enumerable.Repeat( "minus", 11 ) ) );
        Assert.Equal( 0.0, player.Volume );
      } );
    }

    [Fact]
    public void SelectedDeviceRemovedWhileTheContextMenuShows_DisposesThePlayer_AndTheWindowCloses()
    {
      // Kept so the window's disposal can be checked after the helper has closed it.
      SimpleTvForm shown = null;
      WithTvWindow( "menu-host", ( tv, player ) =>
      {
        shown = tv;
        Control view = (Control)player.VideoView;
        GalrozaContextMenu menu = (GalrozaContextMenu)view.ContextMenu;
        Message escape = new Message();
        bool forced = false;
        // The menu's loop runs until the menu closes; one still open after 10 s is closed here.
        using( new System.Threading.Timer( delegate { tv.BeginInvoke( (MethodInvoker)delegate { forced = true; menu.CallProcessCmdKey( ref escape, Keys.Escape ); } ); }, null, 10000, Timeout.Infinite ) )
        {
          // Queued so it runs inside the menu's own loop, which Show enters and stays in until the
          // menu closes.
          tv.BeginInvoke( (MethodInvoker)delegate { DeviceDiscovery.GlobalInstance.CurrentDevice = null; } );
          menu.Show( view, System.Drawing.Point.Empty );
        }
        // The menu was closed by the device removal, not by the ten-second fallback.
        Assert.False( forced );
        // Removing the selected device disposed the player and cleared it from the panel.
        Assert.Null( FindControl<PlayControlPanel>( tv ).MediaPlayer );
      } );
      Assert.True( shown.IsDisposed );
    }
  }
}
