/*
 * Drives the table view, the group cell view and the calendar panel with synthetic mouse input and
 * checks sorting, selection, grouping, double clicks, date ranges and saved column settings. Each
 * test builds a control, docks it in a shown 500×300 form via Show, then sends input through two
 * routes: the protected mouse handlers, which Table and GroupView expose as public methods, or
 * reflection (Invoke) for controls not subclassed here. Forms are disposed in finally, so a failed
 * assertion leaves no window open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.GCellView;
using WELTETIX.BaseControls.TableView;
using WELTETIX.Misc.Util;
using Xunit;

namespace RemoteTv.Tests
{
  /// <summary>
  /// xunit runs the tests of one collection one after another, so no two tests in "WinForms" drive
  /// controls at the same time.
  /// </summary>
  [Collection( "WinForms" )]
  public class CellViewTests
  {
    public class Recording
    {
      public string Title { get; set; }
      public int Channel { get; set; }
      public bool Repeat { get; set; }
    }

    /// <summary>
    /// A typed list (as the program binds) that can sort, so the table offers sorting.
    /// </summary>
    class SortableList : TypedBindingList<Recording>
    {
      PropertyDescriptor m_Sort;
      ListSortDirection m_Direction;
      protected override bool SupportsSortingCore { get { return true; } }
      protected override bool IsSortedCore { get { return m_Sort != null; } }
      protected override PropertyDescriptor SortPropertyCore { get { return m_Sort; } }
      protected override ListSortDirection SortDirectionCore { get { return m_Direction; } }
      /// <summary>
      /// Sorts a copy of the items by the property's value, negating the comparison for descending
      /// order, then rewrites the list and raises a single Reset (index -1) so bound views reload
      /// every row; every value of the sorted property must be a non-null IComparable.
      /// </summary>
      protected override void ApplySortCore( PropertyDescriptor prop, ListSortDirection direction )
      {
        List<Recording> items = new List<Recording>( Items );
        items.Sort( ( a, b ) => ( (IComparable)prop.GetValue( a ) ).CompareTo( prop.GetValue( b ) ) * ( direction == ListSortDirection.Ascending ? 1 : -1 ) );
        // Items is the inner collection, which raises no ListChanged per change; only the Reset
        // below tells the views.
        Items.Clear();
        items.ForEach( Items.Add );
        m_Sort = prop;
        m_Direction = direction;
        OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );
      }
    }

    class Table : GalrozaTableView
    {
      public void Click( Point p )
      {
        // A press and a release at the same point, with no move between them, as one click.
        OnMouseDown( new MouseEventArgs( MouseButtons.Left, 1, p.X, p.Y, 0 ) );
        OnMouseUp( new MouseEventArgs( MouseButtons.Left, 1, p.X, p.Y, 0 ) );
      }
    }

    class GroupView : GalrozaGroupCellView
    {
      public void Press( Point p, int clicks )
      {
        // The click count is passed through, so a press with 2 stands for the second press of a
        // double click.
        OnMouseDown( new MouseEventArgs( MouseButtons.Left, clicks, p.X, p.Y, 0 ) );
        OnMouseUp( new MouseEventArgs( MouseButtons.Left, clicks, p.X, p.Y, 0 ) );
      }
    }

    class ItemCell : GCell
    {
      /// <summary>
      /// Index of the last double click the cell received, -1 while it has received none.
      /// </summary>
      public int DoubleClicked = -1;
      public override void OnDoubleClick( IndexMouseEventArgs e )
      {
        DoubleClicked = e.Index;
      }
    }

    /// <summary>
    /// DoEvents pumps the queued messages once, so the control is created and laid out before the
    /// tests measure its rectangles.
    /// </summary>
    internal static Form Show( Control c )
    {
      Form form = new Form();
      form.ClientSize = new Size( 500, 300 );
      c.Dock = DockStyle.Fill;
      form.Controls.Add( c );
      form.Show();
      Application.DoEvents();
      return form;
    }

    static Point Center( Rectangle r )
    {
      // Integer division: Rectangle(10, 20, 30, 41) gives (25, 40).
      return new Point( r.X + r.Width / 2, r.Y + r.Height / 2 );
    }

    /// <summary>
    /// Settings are restored before any style or data source is set; null keeps the defaults.
    /// Columns are styled only for Title and Channel, under the item class's name "Recording".
    /// </summary>
    static Table BindTable( SortableList list, string settings )
    {
      Table table = new Table();
      table.RestoreSettings( settings );
      TableStyle style = new TableStyle();
      style.MappingName = "Recording";
      foreach ( string name in new string[] { "Title", "Channel" } )
      {
        GalrozaColumnStyle column = new GalrozaColumnStyle();
        column.MappingName = name;
        style.ColumnStyles.Add( column );
      }
      table.TableStyles.Add( style );
      table.DataSource = list;
      return table;
    }

    [Fact]
    public void TableView_ShowsMappedColumnsSortsOnHeaderClickAndRestoresColumnSettings()
    {
      SortableList list = new SortableList();
      list.Add( new Recording { Title = "News", Channel = 3 } );
      list.Add( new Recording { Title = "Film", Channel = 1 } );
      list.Add( new Recording { Title = "Sport", Channel = 2 } );
      Table table = BindTable( list, null );
      Form form = Show( table );
      try
      {
        // A row per item, a column per mapped property (Repeat has no column style).
        Assert.Equal( 3, table.RowCount );
        Assert.Equal( 2, table.Columns.Count );
        Assert.Equal( "Film", table.GetCell( 1, 0 ).GetDisplayText( new Position( 1, 0 ) ) );

        // Position(-1, 1) is the header of column 1 (Channel); the click is expected to sort
        // ascending by channel, so Film (channel 1) moves to row 0.
        table.Click( Center( table.DisplayPositionToDisplayRect( new Position( -1, 1 ) ) ) );
        Assert.Equal( new int[] { 1, 2, 3 }, new int[] { list[0].Channel, list[1].Channel, list[2].Channel } );
        Assert.Equal( 1, table.SortingColumn );
        Assert.Equal( "Film", table.GetCell( 0, 0 ).GetDisplayText( new Position( 0, 0 ) ) );

        // A click on a row selects it.
        table.Click( Center( table.DisplayPositionToDisplayRect( new Position( 2, 0 ) ) ) );
        // After the sort, row 2 holds News (channel 3).
        Assert.Equal( new int[] { 2 }, table.Selection.Selected );

        table.Columns[0].Width = 77;
        table.Columns[1].Visible = false;
        // The settings string is replayed into a new table bound to the same list, which must keep
        // the width and the hidden column.
        string settings = table.GetSettings();

        Table restored = BindTable( list, settings );
        Assert.Equal( 77, restored.Columns[0].Width );
        Assert.False( restored.Columns[1].Visible );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void GroupCellView_SelectsCellAndRaisesDoubleClick()
    {
      GroupView view = new GroupView();
      ItemCell cell = new ItemCell();
      // One fixed column with zero margins and zero spacing stacks the cells from the top, so y at
      // 2.5 cell heights falls in the third cell (index 2); x = 50 only has to lie inside a cell's
      // width.
      view.FixedColumns = 1;
      view.DataCell = cell;
      view.DataCellAreaMargins = new System.Drawing.Printing.Margins( 0, 0, 0, 0 );
      view.DataCellDistance = new Size( 0, 0 );
      view.Selection.AllowMultipleSelection = false;
      view.DataSource = new ArrayList( new string[] { "ARD", "ZDF", "Arte", "3sat" } );
      Form form = Show( view );
      try
      {
        Point third = new Point( 50, 2 * cell.Size.Height + cell.Size.Height / 2 );
        Assert.Equal( 2, view.HitTest( third ).Index );
        int doubleClicked = -1;
        view.CellDoubleClick += delegate( object s, IndexMouseCancelEventArgs e ) { doubleClicked = e.Index; };

        view.Press( third, 1 );
        Assert.Equal( new int[] { 2 }, view.Selection.Selected );
        Assert.Equal( 2, view.FocusIndex );

        // A second press with a click count of 2 must reach both the view's CellDoubleClick event
        // and the cell's own OnDoubleClick.
        view.Press( third, 2 );
        Assert.Equal( 2, doubleClicked );
        Assert.Equal( 2, cell.DoubleClicked );

        // A dialog opened on the double click took its release, so Mono counts the next press as
        // a second click: it selects the cell pressed and is no double click.
        doubleClicked = cell.DoubleClicked = -1;
        view.Press( new Point( 50, cell.Size.Height / 2 ), 2 );
        Assert.Equal( -1, doubleClicked );
        Assert.Equal( -1, cell.DoubleClicked );
        Assert.Equal( 0, view.FocusIndex );
      }
      finally
      {
        form.Dispose();
      }
    }

    class Rerun
    {
      public string Title { get; set; }
    }

    [Fact]
    public void GroupCellView_GroupsEveryItemWhateverItsGroupValue()
    {
      GroupView view = new GroupView();
      GHeaderCell header = new GHeaderCell();
      view.DataCell = new ItemCell();
      view.HeaderCell = header;
      view.EnableGrouping = true;
      view.GroupPropertyName = "Title";
      // A null title, and an item of another type with a title of its own.
      view.DataSource = new ArrayList( new object[] { new Recording { Title = "News" }, new Recording(), new Rerun { Title = "Film" }, new Recording { Title = "News" } } );

      List<string> groups = new List<string>();
      // Groups are recorded as "name:count" and sorted because their order is not under test. The
      // null title is expected as the empty name, and Rerun is grouped by its own Title although
      // it is another type.
      foreach ( GroupInfo group in header.GroupInfoList )
        groups.Add( group.DisplayName + ":" + group.CellCount );
      groups.Sort();
      Assert.Equal( new string[] { ":1", "Film:1", "News:2" }, groups );
    }

    [Fact]
    public void CellCalendarPanel_SelectsDraggedDateRange()
    {
      GalrozaCellCalendarPanel panel = new GalrozaCellCalendarPanel();
      // The panel spans January to March 2024; GetCalendar picks the calendar that shows 20
      // February.
      panel.SetTimes( new DateTime( 2024, 1, 1 ), new DateTime( 2024, 3, 31 ) );
      Form form = Show( panel );
      try
      {
        int changed = 0;
        panel.SelectionChanged += delegate { changed++; };
        GalrozaCellCalendar february = panel.GetCalendar( new DateTime( 2024, 2, 20 ) );

        Point start = PointOfDate( february, new DateTime( 2024, 2, 5 ) );
        Point end = PointOfDate( february, new DateTime( 2024, 2, 8 ) );
        // The press goes to the February calendar in its own coordinates, while the move and the
        // release go to the panel. The end point is therefore shifted by the calendar's Location
        // into panel coordinates, as when the panel follows the drag.
        Invoke( february, "OnMouseDown", new MouseEventArgs( MouseButtons.Left, 1, start.X, start.Y, 0 ) );
        end.Offset( february.Location );
        Invoke( panel, "OnMouseMove", new MouseEventArgs( MouseButtons.Left, 0, end.X, end.Y, 0 ) );
        Invoke( panel, "OnMouseUp", new MouseEventArgs( MouseButtons.Left, 1, end.X, end.Y, 0 ) );

        DateTimeRange[] selected = panel.SelectedDates;
        Assert.Single( selected );
        Assert.Equal( new DateTime( 2024, 2, 5 ), selected[0].Start );
        Assert.Equal( new DateTime( 2024, 2, 8 ), selected[0].End );
        Assert.True( changed > 0 );

        // A range over a month end is split between the calendars.
        panel.SelectedDates = new DateTimeRange[] { new DateTimeRange( new DateTime( 2024, 3, 2 ), new DateTime( 2024, 2, 28 ) ) };
        selected = panel.SelectedDates;
        Assert.Equal( 2, selected.Length );
        Assert.Equal( new DateTime( 2024, 2, 28 ), selected[0].Start );
        Assert.Equal( new DateTime( 2024, 2, 29 ), selected[0].End );
        Assert.Equal( new DateTime( 2024, 3, 1 ), selected[1].Start );
        Assert.Equal( new DateTime( 2024, 3, 2 ), selected[1].End );
      }
      finally
      {
        form.Dispose();
      }
    }

    static Point PointOfDate( GalrozaCellCalendar calendar, DateTime date )
    {
      int index = calendar.GetIndexFromDate( date );
      // Scans the calendar in 2-pixel steps and returns the first point whose date index matches;
      // it throws when no point does, such as for a date the calendar does not show.
      for ( int y = 0; y < calendar.Height; y += 2 )
        for ( int x = 0; x < calendar.Width; x += 2 )
          if ( calendar.GetDateIndexFromPoint( x, y ) == index )
            return new Point( x, y );
      throw new Exception( "no cell for " + date );
    }

    static void Invoke( Control c, string method, MouseEventArgs e )
    {
      // Looks up the protected instance handler by name and by its single MouseEventArgs
      // parameter; a name that matches nothing makes GetMethod return null, and the call then
      // throws.
      c.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof( MouseEventArgs ) }, null ).Invoke( c, new object[] { e } );
    }
  }
}
