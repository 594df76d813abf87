/*
 * Tests library controls in isolation. Each test builds a control, often a subclass here that
 * exposes a protected handler. It shows the control in a 500x300 form through Show, drives it by
 * direct handler calls, reflection or timed message pumping, and checks its state or painted
 * pixels. Pump spins the message loop for a fixed wall-clock time, so timer-driven behaviour such
 * as label scrolling and shuttle ticks can advance. Theme.GlobalInstance is shared, so renderers
 * registered under a test item id are removed again in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.Themes;
using Xunit;

namespace RemoteTv.Tests
{
  /// <summary>
  /// The controls the program does not use (the example shows them).
  /// </summary>
  [Collection( "WinForms" )]
  public class LibraryControlsTests
  {
    class Radio : GalrozaRadioButton
    {
      /// <summary>
      /// Runs the button's click handling without a real mouse press.
      /// </summary>
      public void ClickIt() { HandleClickEvent(); }
    }

    class Cycle : GalrozaCycleButton
    {
      public void Step() { Cycle(); }
    }

    class Navigator : GalrozaNavigator
    {
      public void Drag( Point from, Point to )
      {
        // The system cursor is put on the press point before the synthetic down, move and up
        // events are sent.
        Cursor.Position = PointToScreen( from );
        OnMouseDown( new MouseEventArgs( MouseButtons.Left, 1, from.X, from.Y, 0 ) );
        OnMouseMove( new MouseEventArgs( MouseButtons.Left, 0, to.X, to.Y, 0 ) );
        OnMouseUp( new MouseEventArgs( MouseButtons.Left, 1, to.X, to.Y, 0 ) );
      }
    }

    class Shuttle : GalrozaShuttleControl
    {
      public void Press( bool down )
      {
        MouseEventArgs e = new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 );
        if ( down )
          OnMouseDown( e );
        else
          OnMouseUp( e );
      }
    }

    class ScrollLabel : GalrozaScrollLabel
    {
      public void ClickIt() { OnClick( EventArgs.Empty ); }
    }

    /// <summary>
    /// Records what the label asks to draw.
    /// </summary>
    class LabelRecorder : ScrollLabelRenderer, IScrollLabelRenderer
    {
      public string Text;
      public int Pos;
      /// <summary>
      /// Implemented explicitly, so the label's draw calls through the interface land here. The
      /// method keeps only the last text and position and draws nothing.
      /// </summary>
      void IScrollLabelRenderer.Draw( PaintEventArgs e, Rectangle rc, ControlState state, double opacity, string text, int pos )
      {
        Text = text;
        Pos = pos;
      }
    }

    class Split : GalrozaSplitContainer
    {
      public void PaintTo( Graphics g ) { OnPaint( new PaintEventArgs( g, ClientRectangle ) ); }
    }

    class Picture : GalrozaPictureBox
    {
      public void PaintTo( Graphics g ) { OnPaint( new PaintEventArgs( g, ClientRectangle ) ); }
    }

    class Glass : GalrozaPseudoTransparentPanel
    {
      public void PaintTo( Graphics g )
      {
        // Background first, then content, as a real paint would order them.
        OnPaintBackground( new PaintEventArgs( g, ClientRectangle ) );
        OnPaint( new PaintEventArgs( g, ClientRectangle ) );
      }
    }

    /// <summary>
    /// Public with settable properties, so the property grid can read and write them.
    /// </summary>
    public class Recording
    {
      public string Title { get; set; }
      public int Channel { get; set; }
      public bool Repeat { get; set; }
    }

    static Form Show( params Control[] controls )
    {
      Form form = new Form();
      form.ClientSize = new Size( 500, 300 );
      form.Controls.AddRange( controls );
      form.Show();
      // Processes the pending show and layout messages before the test asserts.
      Application.DoEvents();
      return form;
    }

    internal static void Pump( int milliseconds )
    {
      // Busy-waits on the clock, calling DoEvents so timers and paints run meanwhile.
      DateTime until = DateTime.Now.AddMilliseconds( milliseconds );
      while ( DateTime.Now < until )
        Application.DoEvents();
    }

    [Fact]
    public void CheckedMenuButton_MenuItemTogglesItsEntry()
    {
      GalrozaCheckedMenuButton button = new GalrozaCheckedMenuButton();
      foreach ( string name in new string[] { "News", "Sport", "Films" } )
        button.Items.Add( new GalrozaCheckedMenuButtonItem( name, name == "News", null ) );
      int changed = 0;
      button.CheckedStateChanged += delegate { changed++; };
      // The menu the button shows holds one item per entry, in order.
      ContextMenu menu = new ContextMenu( new MenuItem[] { new MenuItem( "News" ), new MenuItem( "Sport" ), new MenuItem( "Films" ) } );
      // The handler is private, so it is reached by reflection with the test's own menu item as
      // sender.
      MethodInfo click = typeof( GalrozaCheckedMenuButton ).GetMethod( "OnMenuItemClick", BindingFlags.Instance | BindingFlags.NonPublic );

      click.Invoke( button, new object[] { menu.MenuItems[1], EventArgs.Empty } );
      Assert.True( ( (GalrozaCheckedMenuButtonItem)button.Items[1] ).IsChecked );
      // Checking "Sport" leaves "News" checked; entries toggle independently.
      Assert.True( ( (GalrozaCheckedMenuButtonItem)button.Items[0] ).IsChecked );
      click.Invoke( button, new object[] { menu.MenuItems[0], EventArgs.Empty } );
      Assert.False( ( (GalrozaCheckedMenuButtonItem)button.Items[0] ).IsChecked );
      // One change event per toggle: "Sport" on, then "News" off.
      Assert.Equal( 2, changed );
    }

    [Fact]
    public void CycleButton_StepsThroughItemsAndWraps()
    {
      Cycle cycle = new Cycle();
      cycle.DataSource = new string[] { "Normal", "Stretch", "Zoom" };
      Form form = Show( cycle );
      try
      {
        int changed = 0;
        cycle.SelectedIndexChanged += delegate { changed++; };
        List<int> seen = new List<int>();
        for ( int i = 0; i < 3; i++ )
        {
          cycle.Step();
          seen.Add( cycle.SelectedIndex );
        }
        // Starting from index 0, three steps give 1, 2, then wrap to 0, and each raises one
        // change.
        Assert.Equal( new int[] { 1, 2, 0 }, seen );
        Assert.Equal( 3, changed );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void RadioButton_ClickClearsTheCheckedSiblingOnly()
    {
      // a and b are siblings in one panel, while c sits alone in another.
      Panel group = new Panel(), other = new Panel();
      Radio a = new Radio(), b = new Radio(), c = new Radio();
      group.Controls.AddRange( new Control[] { a, b } );
      other.Controls.Add( c );
      Form form = Show( group, other );
      try
      {
        List<Radio> changed = new List<Radio>();
        foreach ( Radio r in new Radio[] { a, b, c } )
        {
          // A fresh variable per pass gives each handler its own radio to record.
          Radio radio = r;
          radio.CheckedChanged += delegate { changed.Add( radio ); };
        }
        a.ClickIt();
        c.ClickIt();
        b.ClickIt();
        Assert.False( a.Checked );
        Assert.True( b.Checked );
        Assert.True( c.Checked );
        // a is checked, then c in its own panel, then clicking b clears a (raising a's event
        // first) before b is checked.
        Assert.Equal( new Radio[] { a, c, a, b }, changed );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void Navigator_DragAndClickMoveTheScrollPosition()
    {
      GalrozaScrollContainer area = new GalrozaScrollContainer();
      area.SetBounds( 0, 0, 200, 100 );
      area.ScrollAreaSize = new Size( 800, 400 );
      Navigator navigator = new Navigator();
      navigator.SetBounds( 250, 0, 100, 50 );
      Form form = Show( area, navigator );
      try
      {
        navigator.ScrollControl = area;
        navigator.Image = new Bitmap( 800, 400 );
        // The thumbnail is 8 times smaller than the scroll area.
        navigator.Drag( new Point( 5, 5 ), new Point( 15, 10 ) );
        // A drag of (10, 5) in the thumbnail moves the area by (80, 40); the scroll position is
        // negative.
        Assert.Equal( new Point( -80, -40 ), area.ScrollPosition );

        // A press outside the frame brings the frame under the pointer.
        navigator.Drag( new Point( 60, 30 ), new Point( 60, 30 ) );
        Point p = area.ScrollPosition;
        // The area point under the press, (480, 240), must lie in the visible 200x100 window.
        Assert.InRange( 60 * 8, -p.X, -p.X + 200 );
        Assert.InRange( 30 * 8, -p.Y, -p.Y + 100 );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void ScrollLabel_ScrollsLongTextAndClickShowsNextItem()
    {
      LabelRecorder recorder = new LabelRecorder();
      recorder.ScrollMode = ScrollLabelScrollMode.HScroll;
      // Labels with this theme item id now draw through the recorder.
      Theme.GlobalInstance.SetObject( typeof( IScrollLabelRenderer ), "TestScrollLabel", recorder );
      ScrollLabel label = new ScrollLabel();
      label.ThemeItemID = "TestScrollLabel";
      // Only 60 pixels wide, so the first text overflows and scrolls.
      label.SetBounds( 0, 0, 60, 20 );
      Form form = Show( label );
      try
      {
        label.TextItems.Add( "Now: the evening news and the weather" );
        label.TextItems.Add( "Next: the late film" );
        label.Refresh();
        Assert.StartsWith( "Now:", recorder.Text );
        int pos = recorder.Pos;
        Pump( 300 );
        label.Refresh();
        // After 300 ms the scroll timer must have advanced the draw position.
        Assert.True( recorder.Pos > pos );

        label.ClickIt();
        label.Refresh();
        Assert.StartsWith( "Next:", recorder.Text );
      }
      finally
      {
        form.Dispose();
        Theme.GlobalInstance.RemoveObject( typeof( IScrollLabelRenderer ), "TestScrollLabel" );
      }
    }

    [Fact]
    public void Shuttle_HeldValueAddsUpAndReleaseSnapsBack()
    {
      Shuttle shuttle = new Shuttle();
      shuttle.Minimum = -5;
      shuttle.Maximum = 5;
      shuttle.ShuttleTimerInterval = 50;
      Form form = Show( shuttle );
      try
      {
        // The pointer is kept off the track, so the press only starts the shuttle.
        Cursor.Position = form.PointToScreen( new Point( 400, 250 ) );
        shuttle.Value = 3;
        shuttle.Press( true );
        Pump( 400 );
        int value = shuttle.ShuttleValue;
        // The held value 3 is added on every 50 ms tick. After 400 ms there have been at least two
        // ticks, so the sum is 6 or more and a multiple of 3.
        Assert.True( value >= 6 && value % 3 == 0, value.ToString() );

        shuttle.Press( false );
        // Release snaps Value back to 0 and stops the ticks, so ShuttleValue stays as it was.
        Assert.Equal( 0, shuttle.Value );
        value = shuttle.ShuttleValue;
        Pump( 200 );
        Assert.Equal( value, shuttle.ShuttleValue );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void SplitContainer_DrawsTheMovedSplitter()
    {
      Split split = new Split();
      split.SetBounds( 0, 0, 300, 100 );
      Form form = Show( split );
      try
      {
        int moved = 0;
        split.SplitterMoved += delegate { moved++; };
        split.SplitterDistance = 200;
        // Setting the distance raises SplitterMoved exactly once.
        Assert.Equal( 1, moved );
        Rectangle splitter = split.SplitterRectangle;
        Assert.Equal( 200, splitter.X );

        using ( Bitmap bitmap = new Bitmap( 300, 100 ) )
        {
          using ( Graphics g = Graphics.FromImage( bitmap ) )
          {
            g.Clear( Color.White );
            split.PaintTo( g );
          }
          // A pixel inside the splitter is painted, while two pixels to its left stays white.
          Assert.NotEqual( Color.White.ToArgb(), bitmap.GetPixel( splitter.X + 1, 50 ).ToArgb() );
          Assert.Equal( Color.White.ToArgb(), bitmap.GetPixel( splitter.X - 2, 50 ).ToArgb() );
        }
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void TreeView_ExpandResizesAndSelectionIsKept()
    {
      GalrozaScrollContainer container = new GalrozaScrollContainer();
      container.SetBounds( 0, 0, 200, 280 );
      GalrozaTreeView tree = new GalrozaTreeView();
      tree.Nodes.Add( "Favourites" ).Nodes.AddRange( new TreeNode[] { new TreeNode( "News" ), new TreeNode( "Sport" ), new TreeNode( "Films" ) } );
      tree.Nodes.Add( "Radio" );
      tree.AddToScrollContainer( container );
      Form form = Show( container );
      try
      {
        tree.Nodes[0].Expand();
        // Favourites expanded shows Favourites, its three children and Radio: 5 rows. The tree's
        // height follows its visible rows.
        Assert.Equal( 5 * tree.ItemHeight, tree.ClientSize.Height );
        TreeNode sport = tree.Nodes[0].Nodes[1];
        tree.SelectedNode = sport;
        // Setting SelectedNode leaves exactly that node in SelectedNodes.
        Assert.Equal( new TreeNode[] { sport }, tree.SelectedNodes );

        tree.Nodes[0].Collapse();
        Assert.Equal( 2 * tree.ItemHeight, tree.ClientSize.Height );
      }
      finally
      {
        form.Dispose();
      }
    }

    [Fact]
    public void PictureBox_StretchKeepsTheRatioAndPortraitTurnsTheImage()
    {
      Picture picture = new Picture();
      picture.Size = new Size( 200, 100 );
      // A 2:1 red image in a 200x100 box.
      Bitmap image = new Bitmap( 40, 20 );
      using ( Graphics g = Graphics.FromImage( image ) )
        g.Clear( Color.Red );
      picture.Image = image;
      picture.SizeMode = PictureBoxSizeMode.StretchImage;

      // Fitted into the centred square (50,0)-(150,100): landscape fills a 100x50 band, portrait a
      // 50x100 one.
      Point[] points = { new Point( 100, 50 ), new Point( 100, 10 ), new Point( 60, 50 ), new Point( 20, 50 ) };
      // The landscape band covers x 50–150 and y 25–75, so (100,50) and (60,50) are red. The
      // portrait band covers x 75–125 and y 0–100, so (100,50) and (100,10) are. (20,50) lies
      // outside the square either way.
      Assert.Equal( new bool[] { true, false, true, false }, RedAt( picture, points ) );
      picture.PortraitMode = true;
      Assert.Equal( new bool[] { true, true, false, false }, RedAt( picture, points ) );
    }

    static bool[] RedAt( Picture picture, params Point[] points )
    {
      using ( Bitmap bitmap = new Bitmap( picture.Width, picture.Height ) )
      {
        using ( Graphics g = Graphics.FromImage( bitmap ) )
          picture.PaintTo( g );
        // ARGB values are compared because Color equality also compares names, and a painted pixel
        // never equals the named Color.Red.
        return Array.ConvertAll( points, p => bitmap.GetPixel( p.X, p.Y ).ToArgb() == Color.Red.ToArgb() );
      }
    }

    [Fact]
    public void PseudoTransparentPanel_ShowsTheParentUnderItsBackground()
    {
      // Registers a half-transparent white fill (alpha 128) under the glass's theme id.
      Theme.GlobalInstance.SetObject( typeof( IPanelRenderer ), "TestGlass", new PanelRenderer() { Style = AreaRendererStyle.SolidColor, Color = Color.FromArgb( 128, Color.White ) } );
      Panel parent = new Panel();
      parent.SetBounds( 0, 0, 200, 100 );
      parent.Paint += delegate( object s, PaintEventArgs e ) { e.Graphics.FillRectangle( Brushes.Red, 0, 0, 200, 100 ); };
      Glass glass = new Glass();
      glass.ThemeItemID = "TestGlass";
      glass.SetBounds( 50, 25, 100, 50 );
      parent.Controls.Add( glass );
      Form form = Show( parent );
      try
      {
        parent.Refresh();
        using ( Bitmap bitmap = new Bitmap( 100, 50 ) )
        {
          using ( Graphics g = Graphics.FromImage( bitmap ) )
          {
            g.Clear( Color.Black );
            glass.PaintTo( g );
          }
          // Red from the parent, half covered by the white glass.
          Color c = bitmap.GetPixel( 50, 25 );
          // Red blended with half-alpha white gives about (255, 128, 128); the ranges allow for
          // rounding.
          Assert.True( c.R > 240 && c.G > 100 && c.G < 160 && c.B > 100 && c.B < 160, c.ToString() );
        }
      }
      finally
      {
        form.Dispose();
        Theme.GlobalInstance.RemoveObject( typeof( IPanelRenderer ), "TestGlass" );
      }
    }

    [Fact]
    public void PropertyGrid_EditSetsThePropertyAndUndoRestoresIt()
    {
      Recording recording = new Recording { Title = "News", Channel = 3 };
      GalrozaPropertyGrid grid = new GalrozaPropertyGrid();
      grid.DataSource = recording;
      // Only these three properties are edited, and the edits appear in this order.
      grid.DataMembers = GalrozaPropertyDescriptor.GetProperties( recording, new string[] { "Title", "Channel", "Repeat" } );
      Form form = Show( grid );
      try
      {
        List<GalrozaPropertyEdit> edits = new List<GalrozaPropertyEdit>();
        foreach ( Control c in grid.Controls )
          if ( c is GalrozaPropertyEdit )
            edits.Add( (GalrozaPropertyEdit)c );
        Assert.Equal( new string[] { "Title", "Channel", "Repeat" }, edits.ConvertAll( e => e.DataMember.Name ).ToArray() );
        // A bool is chosen from a menu of its two values.
        Assert.Equal( new bool[] { false, true }, edits[2].DataMemberValues );

        object oldValue = null, newValue = null;
        grid.ValueChanged += delegate( GalrozaPropertyEdit s, object source, System.ComponentModel.PropertyDescriptor member, object o, object n ) { oldValue = o; newValue = n; };
        // The text goes through the property's converter to an int before it is set.
        edits[1].DataValue = edits[1].DataMember.Converter.ConvertFromString( "7" );
        Assert.Equal( 7, recording.Channel );
        // ValueChanged reports the old and the new value.
        Assert.Equal( 3, oldValue );
        Assert.Equal( 7, newValue );

        Assert.True( grid.CanUndo );
        grid.Undo();
        // Undo writes the old value back to the object.
        Assert.Equal( 3, recording.Channel );
      }
      finally
      {
        form.Dispose();
      }
    }
  }
}
