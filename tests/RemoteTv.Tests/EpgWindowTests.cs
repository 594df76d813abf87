/*
 * Integration tests for the guide, the control panel, the main window and the TV form. They run
 * against the server of RemoteTvServerFixture, and TvData reads the same data folder
 * independently. Served formats the server's programmes and Shown formats the controls' entries as
 * the same "title start-stop state" text, so whole sequences compare with Assert.Equal. Each test
 * selects its own device name from the fixture. DeviceDiscovery.GlobalInstance.CurrentDevice is
 * process-wide, and tests that set it reset it. The last test starts a separate server on a copy
 * of only some data files to check that the app drops its guide features.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RemoteTvServer;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.TableView;
using WELTETIX.EpgControls;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.Util;
using WELTETIX.RemoteTv;
using WELTETIX.RemoteTvApp;
using Xunit;

namespace RemoteTv.Tests
{
  /// <summary>
  /// The EPG window, the guide and the scheduled recordings against the stand-in server, whose own
  /// data (TvData) tells what it serves.
  /// </summary>
  [Collection( "WinForms" )]
  public class EpgWindowTests : IClassFixture<RemoteTvServerFixture>
  {
    /// <summary>
    /// One fixture instance is shared by all tests of this class.
    /// </summary>
    RemoteTvServerFixture mServer;
    /// <summary>
    /// Reads the server's default folder, so expected values come from the same files the server
    /// serves.
    /// </summary>
    TvData mData = new TvData( Server.DefaultDataFolder );

    public EpgWindowTests( RemoteTvServerFixture server )
    {
      mServer = server;
    }

    IEpgMediaProvider Guide( RemoteTvDevice device )
    {
      // Null when the device has no guide, as the last test asserts.
      return (IEpgMediaProvider)device.GetMediaProviderOfType( typeof( IEpgMediaProvider ) );
    }

    // "title start-stop recording" of the server's programmes of a channel within [from, to].
    IEnumerable<string> Served( string channelId, DateTime from, DateTime to )
    {
      // Recording states are computed once against this instant, so every entry is judged at the
      // same time.
      DateTime now = DateTime.UtcNow;
      List<TvData.ScheduledRecording> recordings = mData.GetScheduledRecordings( now );
      // The local range is converted to UTC for the data, and times are printed back in local time
      // to match Shown. The state's name is parsed into RecordingState so it prints like the
      // entry's enum value.
      return mData.GetEntries( mData.GetChannel( channelId ), from.ToUniversalTime(), to.ToUniversalTime() ).Select( e =>
        string.Format( "{0} {1:t}-{2:t} {3}", e.Programme.Title, e.Start.ToLocalTime(), e.Stop.ToLocalTime(), Enum.Parse( typeof( RecordingState ), mData.GetRecordingState( e, recordings, now ) ) ) );
    }

    static IEnumerable<string> Shown( IEnumerable<IEpgChannelEntry> entries )
    {
      // Must use the same format string as Served, or equal data would compare unequal.
      return entries.Select( e => string.Format( "{0} {1:t}-{2:t} {3}", e.Title, e.StartTime, e.StopTime, e.RecordingState ) );
    }

    [Fact]
    public void Guide_ChannelsAndEntriesOfATimeRange_ComeFromTheServersData()
    {
      RemoteTvDevice device = mServer.SelectDevice( "guide-host" );
      IEpgMediaProvider guide = Guide( device );

      // The channels of the first list, each with its programmes of the guide's time.
      IEpgChannelCollection channels = guide.EpgChannels;
      // The guide's channels are the first favourites list's ids, in order.
      Assert.Equal( mData.Favorites[0].Value, channels.Select( c => c.Id ) );
      Assert.Equal( "Sport Live (T)", channels[3].Name );
      foreach( IEpgChannel channel in channels )
      {
        // Each channel's entries are compared over the guide's whole available time.
        Assert.Equal( Served( channel.Id, guide.AvailableTime.Start, guide.AvailableTime.End ), Shown( channel.EpgChannelEntries ) );
      }

      // Tomorrow from 20:00 to 23:00, a range that needs a fresh request instead of the preloaded
      // entries.
      DateTime from = DateTime.Today.AddDays( 1 ).AddHours( 20 ), to = from.AddHours( 3 );
      Assert.Equal( Served( "2_21", from, to ), Shown( guide.GetEpgChannelEntriesForChannel( channels[3], from, to ) ) );
      IEpgChannelEntry entry = channels[3].EpgChannelEntries[0];
      // Single requires the title to occur once on that channel. The lookup by id must bring back
      // the full extended description.
      Assert.Equal( mData.Epg["2_21"].Single( p => p.Title == entry.Title ).ExtendedDescription, guide.GetEpgChannelEntryForId( entry.Id ).ExtendedDescription );
    }

    [Fact]
    public void ControlPanel_ProgrammeLabelAndSlider_ShowTheRunningProgramme()
    {
      RemoteTvDevice device = mServer.SelectDevice( "label-host" );
      using( Form form = new Form() )
      {
        PlayControlPanel panel = RemoteTvAppTests.StartPanel( form, device );
        IMediaPlayer player = panel.MediaPlayer;
        EpgLabel label = RemoteTvAppTests.FindControl<EpgLabel>( panel );
        // The label is filled asynchronously, so the test waits for its entry.
        Assert.True( RemoteTvServerFixture.Pump( () => label.EpgChannelEntry != null ) );

        string id = ( (ITvChannel)player.Source ).Id;
        // A zero-length range at now; Single requires exactly one programme running.
        TvData.EpgEntry running = mData.GetEntries( mData.GetChannel( id ), DateTime.UtcNow, DateTime.UtcNow ).Single();
        Assert.Equal( running.Programme.Title, label.EpgChannelEntry.Title );
        // The time label is found by its text, start and stop in local short time.
        Assert.NotNull( RemoteTvAppTests.FindControl<Label>( panel, string.Format( "{0:t}-{1:t}", running.Start.ToLocalTime(), running.Stop.ToLocalTime() ) ) );
        GalrozaTrackBar slider = (GalrozaTrackBar)Field( panel, "mSliderTimeShift" );
        Assert.Equal( "TimeshiftSliderEPG", slider.ThemeItemID );
        // The share of the programme already elapsed, e.g. 20:15 in a 20:00–21:00 programme gives
        // 0.25. The slider must then sit within 5 of a quarter of its Maximum.
        double progress = ( DateTime.UtcNow - running.Start ).TotalSeconds / ( running.Stop - running.Start ).TotalSeconds;
        Assert.InRange( slider.Value, (int)( progress * slider.Maximum ) - 5, (int)( progress * slider.Maximum ) + 5 );
        // The EPG button, hidden until the device has a guide, shows beside the list button.
        Control epgButton = Field( panel, "mButtonEpg" );
        Assert.True( epgButton.Visible );
        Assert.Equal( Field( panel, "mButtonChannelLists" ).Right, epgButton.Left );
        // The player is detached from the panel before it is disposed.
        panel.MediaPlayer = null;
        player.Dispose();
      }
    }

    internal static Control Field( PlayControlPanel panel, string name )
    {
      // Reads a private field by name; a misspelt name makes GetField return null and the call
      // throw.
      return (Control)typeof( PlayControlPanel ).GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( panel );
    }

    [Fact]
    public void EpgWindow_ListsTheServersEntries_SchedulesHaveOneRowPerRecording()
    {
      // With no current device, the window opens with nothing selected.
      DeviceDiscovery.GlobalInstance.CurrentDevice = null;
      using( MainForm form = new MainForm() )
      {
        // As at a start with Shift held: the window opens before the server is selected.
        form.Show();
        GalrozaListBox entries = RemoteTvAppTests.FindControl<GalrozaListBox>( form );
        Assert.Empty( entries.Items );
        mServer.SelectDevice( "window-host" );
        // Selecting the device fills the list with its four entries.
        Assert.Equal( new[] { "Now playing", "EPG", "Schedules", "Live TV" }, Enumerable.Range( 0, entries.Items.Count ).Select( entries.GetItemText ) );
        // Now playing shows the guide's channels, with the programmes running now.
        IEpgChannelCollection channels = Assert.IsAssignableFrom<IEpgChannelCollection>( RemoteTvAppTests.FindControl<GalrozaGroupCellView>( form ).DataSource );
        Assert.Equal( mData.Favorites[0].Value.Count, channels.Count );

        entries.SelectedIndex = 1;
        // The EPG view shows the very channel collection that Now playing uses.
        Assert.Same( channels, RemoteTvAppTests.FindControl<EpgControl>( form ).EpgDataProvider.EpgChannels );

        entries.SelectedIndex = 2;
        GalrozaTableView table = RemoteTvAppTests.FindControl<GalrozaTableView>( form );
        List<TvData.ScheduledRecording> recordings = mData.GetScheduledRecordings( DateTime.UtcNow );
        // One row per scheduled recording, in the order the data returns them.
        Assert.Equal( recordings.Count, table.RowCount );
        for( int row = 0; row < recordings.Count; row++ )
        {
          DateTime start = recordings[row].Entry.Start.ToLocalTime();
          Assert.Equal( recordings[row].Entry.Programme.Title, table.GetCell( row, 0 ).GetDisplayText( new Position( row, 0 ) ) );
          // Starts on today show as "Today" plus the hour unpadded and two-digit minutes; other
          // days use the general "g" format.
          Assert.StartsWith( start.Date == DateTime.Today ? "Today " + start.Hour + ":" + start.ToString( "mm" ) : start.ToString( "g" ), table.GetCell( row, 1 ).GetDisplayText( new Position( row, 1 ) ) );
          Assert.Equal( recordings[row].RepeatMode, table.GetCell( row, 4 ).GetDisplayText( new Position( row, 4 ) ) );
        }
        form.Close();
      }
    }

    [Fact]
    public void PlaySource_Window_OpensATvFormPlayingTheChannel_KeepCurrentReusesIt()
    {
      RemoteTvDevice device = mServer.SelectDevice( "play-host" );
      IEpgChannelCollection channels = Guide( device ).EpgChannels;
      using( MainForm form = new MainForm() )
      {
        form.Show();
        IExternalServices view = RemoteTvAppTests.FindControl<MediaView>( form );
        // Marks the server log so LogSince sees only the requests made after this point.
        int mark = RemoteTvServerFixture.LogMark;

        // As a double click on a guide channel plays it.
        view.PlaySource( channels[1], device.PlayerType, VideoViewMode.KeepCurrent | VideoViewMode.Window );
        // Exactly one TV form must be open.
        TvForm tv = Application.OpenForms.OfType<TvForm>().Single();
        Assert.Equal( "1_102", ( (ITvChannel)tv.MediaPlayer.Source ).Id );
        Assert.True( RemoteTvServerFixture.Pump( () => RemoteTvServerFixture.LogSince( mark ).Contains( "GET //PMS2/PSP?S=TV&ID=1_102" ) ) );
        // The window title is the channel name, "@" and the host address, set once the server
        // answers.
        Assert.True( RemoteTvServerFixture.Pump( () => tv.Text == "News 24 (S)@127.0.0.1" ) );

        view.PlaySource( channels[2], device.PlayerType, VideoViewMode.KeepCurrent | VideoViewMode.Window );
        // KeepCurrent reuses the open TV form and switches its source instead of opening a second
        // form.
        Assert.Same( tv, Application.OpenForms.OfType<TvForm>().Single() );
        Assert.Equal( "1_103", ( (ITvChannel)tv.MediaPlayer.Source ).Id );
        tv.Close();
        form.Close();
      }
    }

    [Fact]
    public void ServerWithoutGuide_OffersNoGuideOrSchedules_NowPlayingListsTheChannels()
    {
      // A unique temp folder keeps parallel or repeated runs apart.
      string folder = Path.Combine( Path.GetTempPath(), "noguide" + Guid.NewGuid() );
      Directory.CreateDirectory( folder );
      // Only these three files are copied, and the test asserts the resulting server has no guide
      // and no schedules.
      foreach( string file in new[] { "channels.txt", "favorites.txt", "profiles.ini" } )
      {
        File.Copy( Path.Combine( Server.DefaultDataFolder, file ), Path.Combine( folder, file ) );
      }
      // Free TCP and UDP ports are taken so this second server does not clash with the fixture's.
      int port = RemoteTvServerFixture.FreePort( System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp );
      Server server = Server.Start( folder, port, RemoteTvServerFixture.FreePort( System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp ), "noguide" );
      try
      {
        RemoteTvDevice device = new RemoteTvDevice( new Uri( "http://127.0.0.1:" + port ), "noguide-host" );
        Assert.True( device.Connect() );
        Assert.Null( device.GetMediaProviderOfType( typeof( IEpgMediaProvider ) ) );
        Assert.Null( device.GetMediaProviderOfType( typeof( IScheduledRecordingMediaProvider ) ) );
        // The new main form picks up this device as current; finally resets it for the other
        // tests.
        DeviceDiscovery.GlobalInstance.CurrentDevice = device;
        using( MainForm form = new MainForm() )
        {
          form.Show();
          GalrozaListBox entries = RemoteTvAppTests.FindControl<GalrozaListBox>( form );
          // Without a guide, only two entries remain.
          Assert.Equal( new[] { "Now playing", "Live TV" }, Enumerable.Range( 0, entries.Items.Count ).Select( entries.GetItemText ) );
          // Now playing falls back to the plain channel collection.
          Assert.IsAssignableFrom<ITvChannelCollection>( RemoteTvAppTests.FindControl<GalrozaGroupCellView>( form ).DataSource );
          form.Close();
        }
      }
      finally
      {
        DeviceDiscovery.GlobalInstance.CurrentDevice = null;
        server.Stop();
        Directory.Delete( folder, true );
      }
    }
  }
}
