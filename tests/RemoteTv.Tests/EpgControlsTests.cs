/*
 * Tests the programme guide controls against in-memory fakes. Entries have a fixed start and
 * length, each channel is a sorted entry list that answers index lookups by time, and a provider
 * hands out those channels. Small subclasses expose the controls' protected paint, mouse and key
 * handlers, so each test can drive them directly on a form from CellViewTests.Show. A cell
 * subclass records each entry it draws. The tests check drawing and centring on now, click and
 * double-click hit testing, focus moves between channels by time, scroll area height, repainting,
 * and the displayable day range, and each disposes its form in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WELTETIX.EpgControls;
using WELTETIX.Misc.Util;
using Xunit;

namespace RemoteTv.Tests
{
  /// <summary>
  /// Tests in the same xUnit collection never run in parallel, so these share the WinForms message
  /// loop with the other collection members one at a time.
  /// </summary>
  [Collection( "WinForms" )]
  public class EpgControlsTests
  {
    /// <summary>
    /// Programme entry with fixed times; its Id is its title, it has no descriptions, and it always
    /// reports no recording.
    /// </summary>
    class Entry : IEpgChannelEntry
    {
      public Entry( string title, DateTime start, int minutes )
      {
        Title = title;
        StartTime = start;
        // The stop time is derived from the length, e.g. a start at 13:30 with 30 minutes stops at
        // 14:00.
        StopTime = start.AddMinutes( minutes );
      }
      public string Id { get { return Title; } }
      public Range<DateTime> TimeRange { get { return new Range<DateTime>( StartTime, StopTime ); } }
      public DateTime StartTime { get; private set; }
      public DateTime StopTime { get; private set; }
      public TimeSpan Duration { get { return StopTime - StartTime; } }
      public string Title { get; private set; }
      public string ShortDescription { get { return null; } }
      public string ExtendedDescription { get { return null; } }
      public RecordingState RecordingState { get { return RecordingState.None; } }
    }

    /// <summary>
    /// A channel is its own entry list, sorted by start time.
    /// </summary>
    class Channel : List<IEpgChannelEntry>, IEpgChannel, IEpgChannelEntryCollection
    {
      public Channel( string name, params Entry[] entries ) : base( entries )
      {
        Name = name;
      }
      public object WrappedObject { get { return this; } }
      public string Id { get { return Name; } }
      public string Name { get; private set; }
      /// <summary>
      /// Spans the first entry's start to the last entry's stop, which relies on the list being
      /// sorted by start and needs at least one entry, since an empty list makes this[0] throw.
      /// </summary>
      public Range<DateTime> AvailableTime { get { return new Range<DateTime>( this[0].StartTime, this[Count - 1].StopTime ); } }
      public IEpgChannelEntryCollection EpgChannelEntries { get { return this; } }

      /// <summary>
      /// Takes the last entry starting at or before the time. Without the nearest rule, that entry
      /// must still be running. On channel Two of the index test, 13:15 finds the 12:00 entry,
      /// which stopped at 13:00, so the result is -1, or 0 with the nearest rule. A time before the
      /// first start is always -1.
      /// </summary>
      public int GetIndexForTime( DateTime time, bool allowNearestIndex )
      {
        int index = FindLastIndex( e => e.StartTime <= time );
        return ( index >= 0 && ( allowNearestIndex || this[index].StopTime > time ) ) ? index : -1;
      }

      /// <summary>
      /// Returns the entries overlapping the half-open range: from the first that stops after its
      /// start to the last that starts before its end. With hourly entries from S, the range S+2.5h
      /// to S+4h gives 2 to 3, because entry 4 starts exactly at S+4h. When no entry overlaps, the
      /// result is Range&lt;int&gt;.Empty.
      /// </summary>
      public Range<int> GetIndexRangeForTimeRange( Range<DateTime> range )
      {
        int start = FindIndex( e => e.StopTime > range.Start );
        int end = FindLastIndex( e => e.StartTime < range.End );
        return start < 0 || end < start ? Range<int>.Empty : new Range<int>( start, end );
      }
    }

    /// <summary>
    /// Provider whose channel list is itself; DataChanged is never raised and id lookups return
    /// null.
    /// </summary>
    class Provider : List<IEpgChannel>, IEpgDataProvider, IEpgChannelCollection
    {
      public event EventHandler DataChanged;
      public Range<DateTime> AvailableTime { get; set; }
      public IEpgChannelCollection EpgChannels { get { return this; } }
      /// <summary>
      /// Ignores the requested times and returns the whole channel, so the control's own range
      /// selection decides what is drawn.
      /// </summary>
      public IEpgChannelEntryCollection GetEpgChannelEntriesForChannel( object channel, DateTime start, DateTime end ) { return ( (IEpgChannel)channel ).EpgChannelEntries; }
      public IEpgChannelEntry GetEpgChannelEntryForId( string id ) { return null; }
    }

    class Epg : EpgControl
    {
      /// <summary>
      /// Runs the control's paint code over the full client area onto any Graphics, such as a
      /// bitmap, without waiting for a window paint message.
      /// </summary>
      public void Paint( Graphics g )
      {
        OnPaint( new PaintEventArgs( g, ClientRectangle ) );
      }
      /// <summary>
      /// A press is a down followed by an up at the same point carrying the given click count, so a
      /// count of 2 reaches the control as a second click.
      /// </summary>
      public void Press( Point p, int clicks )
      {
        OnMouseDown( new MouseEventArgs( MouseButtons.Left, clicks, p.X, p.Y, 0 ) );
        OnMouseUp( new MouseEventArgs( MouseButtons.Left, clicks, p.X, p.Y, 0 ) );
      }
    }

    class RecordingCell : EpgEntryCell
    {
      public List<IEpgChannelEntry> Drawn = new List<IEpgChannelEntry>();
      /// <summary>
      /// Records the entry before drawing it as the base cell does, so a test can check exactly
      /// which entries one paint touched.
      /// </summary>
      public override void DrawCell( PaintEventArgs e, Rectangle drawRect, EpgCellDrawFlags drawFlags, IEpgChannelEntry entry )
      {
        Drawn.Add( entry );
        base.DrawCell( e, drawRect, drawFlags, entry );
      }
    }

    /// <summary>
    /// Counts paints so a test can wait for a repaint, and sends key-downs straight to the guide's
    /// handler.
    /// </summary>
    class Guide : TvGuideControl
    {
      public int Paints;
      protected override void OnPaint( PaintEventArgs e )
      {
        Paints++;
        base.OnPaint( e );
      }
      public void Key( Keys key )
      {
        OnKeyDown( new KeyEventArgs( key ) );
      }
    }

    /// <summary>
    /// Two channels of hour-long programmes around now, the second a half hour later.
    /// </summary>
    static Provider HoursAroundNow()
    {
      // Starts six hours before the current hour on today's date. At 14:20, start is 08:00:
      // channel 0 runs 08:00 to 20:00 and channel 1 runs 08:30 to 20:30, so now always lies inside
      // an entry of each. Before six o'clock, the negative hours move start to the previous day.
      DateTime start = DateTime.Now.Date.AddHours( DateTime.Now.Hour - 6 );
      Provider provider = new Provider();
      // Thirteen hours covers the half-hour offset of channel 1's last entry, which ends 12.5
      // hours after start.
      provider.AvailableTime = new Range<DateTime>( start, start.AddHours( 13 ) );
      for ( int c = 0; c < 2; c++ )
      {
        List<Entry> entries = new List<Entry>();
        for ( int i = 0; i < 12; i++ )
          entries.Add( new Entry( c + ":" + i, start.AddMinutes( 60 * i + 30 * c ), 60 ) );
        provider.Add( new Channel( "Channel " + c, entries.ToArray() ) );
      }
      return provider;
    }

    /// <summary>
    /// Requires an entry running at the time: an index of -1 makes the list indexer throw.
    /// </summary>
    static IEpgChannelEntry EntryAt( IEpgChannel channel, DateTime time )
    {
      return channel.EpgChannelEntries[channel.GetIndexForTime( time, false )];
    }

    [Fact]
    public void EpgControl_DrawsBothChannelsEntriesOfVisibleRangeAndScrollsToNow()
    {
      Provider provider = HoursAroundNow();
      Epg epg = new Epg();
      RecordingCell cell = new RecordingCell();
      epg.EpgEntryCell = cell;
      epg.EpgDataProvider = provider;
      Form form = CellViewTests.Show( epg );
      try
      {
        DateTime now = DateTime.Now;
        epg.MakeTimeVisibleInCenter( now, false );
        Range<DateTime> visible = epg.VisibleTimeRange;
        // The midpoint is start plus half the span; centring must land within two minutes of now.
        DateTime middle = visible.Start.AddTicks( ( visible.End - visible.Start ).Ticks / 2 );
        Assert.InRange( ( middle - now ).TotalMinutes, -2, 2 );

        // Drops the draws made while the form was shown, so only this bitmap paint is checked.
        cell.Drawn.Clear();
        using ( Bitmap bitmap = new Bitmap( epg.Width, epg.Height ) )
        using ( Graphics g = Graphics.FromImage( bitmap ) )
          epg.Paint( g );
        Assert.Contains( EntryAt( provider[0], now ), cell.Drawn );
        Assert.Contains( EntryAt( provider[1], now ), cell.Drawn );
        // Each drawn entry must overlap the visible range; the title is the failure message.
        Assert.All( cell.Drawn, e => Assert.True( e.StopTime > visible.Start && e.StartTime < visible.End, e.Title ) );
        // Entry 0 stops at least five hours before now, so with the view centred on now it stays
        // undrawn while the view is under ten hours wide.
        Assert.DoesNotContain( provider[0].EpgChannelEntries[0], cell.Drawn );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void EpgControl_RaisesClickAndDoubleClickForEntryUnderPoint()
    {
      Provider provider = HoursAroundNow();
      Epg epg = new Epg();
      // With scroll animation off, the centring below has taken effect by the time the point is
      // computed.
      epg.EnableScrollAnimation = false;
      epg.EpgDataProvider = provider;
      Form form = CellViewTests.Show( epg );
      try
      {
        DateTime now = DateTime.Now;
        epg.MakeTimeVisibleInCenter( now, false );
        EpgEntryCellClickedEventArgs clicked = null, doubleClicked = null;
        epg.EpgEntryCellClicked += delegate( object s, EpgEntryCellClickedEventArgs e ) { clicked = e; };
        epg.EpgEntryCellDoubleClicked += delegate( object s, EpgEntryCellClickedEventArgs e ) { doubleClicked = e; };
        // The middle of the view is now; the second row is the second channel.
        Point p = new Point( epg.ClientSize.Width / 2, epg.EpgTimelineCell.Height + epg.EpgChannelCell.Size.Height * 3 / 2 );

        // A single press followed by one with a click count of 2 makes the double click on the
        // second channel's entry running now.
        epg.Press( p, 1 );
        epg.Press( p, 2 );
        Assert.NotNull( doubleClicked );
        Assert.Same( EntryAt( provider[1], now ), doubleClicked.EpgChannelEntry );

        // As after a dialog opened on the double click took the release: Mono counts the next
        // press as a second click, the view as the single click it is.
        doubleClicked = null;
        epg.Press( p, 2 );
        // The single click may arrive later through the message loop, so the loop is pumped until
        // it has come or ten seconds pass.
        RemoteTvServerFixture.Pump( () => clicked != null );
        Assert.Null( doubleClicked );
        Assert.NotNull( clicked );
        Assert.Same( provider[1], clicked.EpgChannel );
        Assert.Same( EntryAt( provider[1], now ), clicked.EpgChannelEntry );
        // Clicking also moves the focus to the clicked cell.
        Assert.Equal( clicked.CellPosition, epg.FocusPosition );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void TvGuideControl_FindsEntryIndexForTimeWithAndWithoutNearestStart()
    {
      DateTime day = DateTime.Today;
      Provider provider = new Provider();
      provider.AvailableTime = new Range<DateTime>( day, day.AddDays( 1 ) );
      provider.Add( new Channel( "One", new Entry( "12", day.AddHours( 12 ), 60 ), new Entry( "13", day.AddHours( 13 ), 60 ),
        new Entry( "14", day.AddHours( 14 ), 60 ), new Entry( "15", day.AddHours( 15 ), 60 ), new Entry( "16", day.AddHours( 16 ), 60 ) ) );
      provider.Add( new Channel( "Two", new Entry( "12", day.AddHours( 12 ), 60 ), new Entry( "13:30", day.AddHours( 13.5 ), 30 ),
        new Entry( "14", day.AddHours( 14 ), 60 ), new Entry( "15:30", day.AddHours( 15.5 ), 60 ), new Entry( "17", day.AddHours( 17 ), 60 ) ) );
      provider.Add( new Channel( "Three", new Entry( "10", day.AddHours( 10 ), 60 ), new Entry( "11", day.AddHours( 11 ), 60 ),
        new Entry( "12", day.AddHours( 12 ), 60 ), new Entry( "13", day.AddHours( 13 ), 60 ), new Entry( "20", day.AddHours( 20 ), 60 ) ) );
      Guide guide = new Guide();
      guide.EpgDataProvider = provider;
      Form form = CellViewTests.Show( guide );
      try
      {
        // Without the nearest rule a time between two programmes has no entry.
        Assert.Equal( -1, guide.GetEpgEntryIndex( 1, day.AddHours( 13.25 ) ) );
        // At 13:45, channel Two's 13:30 entry, index 1, is running.
        Assert.Equal( 1, guide.GetEpgEntryIndex( 1, day.AddHours( 13.75 ) ) );

        // Moving to the next channel finds the programme starting at the same time...
        guide.FocusPosition = new CellPosition( 0, 2 );
        // Channel One index 2 starts at 14:00, and channel Two's index 2 starts at the same time.
        guide.Key( Keys.Right );
        Assert.Equal( new CellPosition( 1, 2 ), guide.FocusPosition );
        // ...or else the one that started before it.
        guide.FocusPosition = new CellPosition( 0, 3 );
        // Channel One's 15:00 entry has no start match on channel Two; the last start before it is
        // 14:00, index 2.
        guide.Key( Keys.Right );
        Assert.Equal( new CellPosition( 1, 2 ), guide.FocusPosition );
        guide.FocusPosition = new CellPosition( 1, 3 );
        // Channel Two's 15:30 start maps back to channel One's 15:00 entry, index 3.
        guide.Key( Keys.Left );
        Assert.Equal( new CellPosition( 0, 3 ), guide.FocusPosition );
        // A start after the neighbour's last programme finds that last one.
        guide.FocusPosition = new CellPosition( 1, 4 );
        // Channel Two's 17:00 start falls after channel One's last entry (16:00, index 4), which
        // is then taken.
        guide.Key( Keys.Left );
        Assert.Equal( new CellPosition( 0, 4 ), guide.FocusPosition );

        // Each time zone is as tall as its fullest channel (9-15: four rows, 15-19: two, 19-22:
        // one), and the scroll area holds them all under the channel header.
        Assert.Equal( 7 * guide.TvGuideEntryCell.Height + guide.TvGuideChannelCell.Height, guide.ScrollAreaSize.Height );

        // The bordered guide keeps repainting once shown (Mono sends no paint after an unhandled
        // frame message).
        int paints = guide.Paints;
        // A new column width has to repaint the guide; the count taken before it shows whether any
        // paint followed.
        guide.ChannelColumnWidth = 150;
        Assert.True( RemoteTvServerFixture.Pump( () => guide.Paints > paints ) );

        // Space cannot go to today when only the next day is displayable.
        guide.DisplayableDayRange = new Range<DateTime>( day.AddDays( 1 ), day.AddDays( 2 ) );
        // Space would go to today, but the displayable range starts tomorrow, so the visible day
        // stays tomorrow.
        guide.Key( Keys.Space );
        Assert.Equal( day.AddDays( 1 ), guide.VisibleDay );
      }
      finally
      {
        form.Dispose();
      }
    }
  }
}
