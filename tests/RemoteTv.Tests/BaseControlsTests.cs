/*
 * Tests the program's own WinForms controls (message box, track bar, combo box, scroll container,
 * typed text box) by driving them as a user would. Input arrives as window messages sent to the
 * handles, through protected handlers invoked by reflection, or from a WinForms timer that answers
 * a modal box. Between steps the tests pump messages with helpers from other test classes. The
 * xUnit collection "WinForms" keeps these tests from running in parallel with other tests in that
 * collection.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WELTETIX.BaseControls;
using WELTETIX.Misc.Windows;
using Xunit;

namespace RemoteTv.Tests
{
  [Collection( "WinForms" )]
  public class BaseControlsTests
  {
    [Fact]
    public void MessageBox_ReturnsButtonResultAndKeepsDontAskAgainAnswer()
    {
      // A fresh key each run means no answer kept under this key by an earlier run can let the
      // first Show return without opening the box.
      string key = "Test." + Guid.NewGuid().ToString( "N" );
      int shown = 0;
      Timer timer = new Timer();
      timer.Interval = 100;
      // A WinForms timer ticks on the UI thread inside the modal box's message loop; each tick
      // answers at most one visible box, first checking its check box and then pressing its No
      // button.
      timer.Tick += delegate
      {
        foreach ( Form f in Application.OpenForms )
        {
          if ( f.GetType().Name != "GalrozaMessageBoxImpl" || !f.Visible )
            continue;
          shown++;
          foreach ( Control c in f.Controls )
          {
            if ( c is GalrozaCheckBox )
              ( (GalrozaCheckBox)c ).Checked = true;
          }
          foreach ( Control c in f.Controls )
          {
            GalrozaButton b = c as GalrozaButton;
            // OnClick is protected, so reflection calls it with the same effect as a user's click
            // on No.
            if ( b != null && b.DialogResult == DialogResult.No )
              typeof( Control ).GetMethod( "OnClick", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( b, new object[] { EventArgs.Empty } );
          }
          return;
        }
      };
      timer.Start();
      try
      {
        Assert.Equal( DialogResult.No, GalrozaMessageBox.Show( key, null, "Delete?", "Test", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0 ) );
        // The timer keeps running, so a count of exactly 1 shows the box was opened once and
        // closed by the answer.
        Assert.Equal( 1, shown );
        // The kept answer comes back without the box showing again.
        Assert.Equal( DialogResult.No, GalrozaMessageBox.Show( key, null, "Delete?", "Test", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0 ) );
        Assert.Equal( 1, shown );
      }
      finally
      {
        // Disposing stops the timer, so it does not keep scanning open forms during later tests.
        timer.Dispose();
      }
    }

    [Fact]
    public void TrackBar_ClickSetsTheValueAtThePointAndNoPageStepFollows()
    {
      Form form = new Form();
      GalrozaTrackBar bar = new GalrozaTrackBar();
      bar.ClickToValue = true;
      bar.Maximum = 100;
      bar.SetBounds( 10, 10, 212, 30 );
      form.Controls.Add( bar );
      form.Show();
      try
      {
        bar.Refresh();
        // The track bar reads the cursor; the button stays down past the page repeat's delay.
        Point at = new Point( 6 + ( bar.Width - 12 ) * 3 / 10, bar.Height / 2 );
        Cursor.Position = bar.PointToScreen( at );
        // lParam packs x into the low word and y into the high word (66 | 15 << 16); wParam 1 is
        // MK_LBUTTON.
        Messages.SendMessage( bar.Handle, Messages.WM_LBUTTONDOWN, (IntPtr)1, (IntPtr)( at.X | ( at.Y << 16 ) ) );
        // Any page step following the click while the button is held would move the value out of
        // the asserted range.
        LibraryControlsTests.Pump( 500 );
        Messages.SendMessage( bar.Handle, Messages.WM_LBUTTONUP, IntPtr.Zero, (IntPtr)( at.X | ( at.Y << 16 ) ) );

        // The range 27 to 33 leaves room for rounding in the mapping from pixel to value.
        Assert.InRange( bar.Value, 27, 33 );
      }
      finally
      {
        form.Close();
      }
    }

    [Fact]
    public void ComboBox_SelectionSetsTextAndCommits()
    {
      GalrozaComboBox combo = new GalrozaComboBox();
      combo.Items.Add( "Channel A" );
      combo.Items.Add( "Channel B" );
      int committed = 0;
      combo.SelectionChangeCommitted += delegate { committed++; };

      // The index is set from code, yet the test expects exactly one SelectionChangeCommitted
      // along with the new text and item.
      combo.SelectedIndex = 1;

      Assert.Equal( "Channel B", combo.Text );
      Assert.Equal( "Channel B", combo.SelectedItem );
      Assert.Equal( 1, committed );
    }

    [Fact]
    public void ScrollContainer_ScrollsChildIntoView()
    {
      GalrozaScrollContainer container = new GalrozaScrollContainer();
      container.AutoScroll = true;
      container.Size = new Size( 120, 100 );
      Label child = new Label();
      child.SetBounds( 10, 300, 50, 20 );
      container.Controls.Add( child );
      Point reported = Point.Empty;
      container.ScrollManager.ScrollPositionChanged += delegate( object s, ScrollPositionChangedEventArgs e ) { reported = e.NewValue; };

      // The child's bottom is at 300 + 20 = 320, below the 100-pixel-high container, so the
      // container must scroll down.
      container.ScrollControlIntoView( child );

      Rectangle display = container.DisplayRectangle;
      Assert.True( child.Top >= display.Top && child.Bottom <= display.Bottom );
      // The child ends up at the bottom edge: with a display height of 100 the position would be
      // (0, -220). X stays 0 because the child (10 to 60) already fits within the width of 120.
      Assert.Equal( new Point( 0, -( 320 - display.Height ) ), container.ScrollPosition );
      Assert.Equal( container.ScrollPosition, reported );
    }

    [Fact]
    public void ScrollContainer_FastScrollingEndsWithTheContainer()
    {
      Form form = new Form();
      GalrozaScrollContainer container = new GalrozaScrollContainer();
      container.AutoScroll = true;
      container.EnableFastMouseScroll = true;
      container.Size = new Size( 120, 100 );
      Label child = new Label();
      child.SetBounds( 10, 300, 50, 20 );
      container.Controls.Add( child );
      form.Controls.Add( container );
      form.Show();
      // A middle click alone turns fast scrolling on; the window closes while it runs.
      typeof( Control ).GetMethod( "OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( container, new object[] { new MouseEventArgs( MouseButtons.Middle, 1, 50, 50, 0 ) } );
      // The test has no assert: it passes if pumping the queued messages after the close raises
      // nothing.
      form.Close();

      // A tick left running on the closed container would throw out of the message loop.
      LibraryControlsTests.Pump( 300 );
    }

    [Fact]
    public void TypedTextBox_ClickedTakesTypedTextShowsItAndGivesItsValue()
    {
      Form form = new Form();
      // With the button on the form, the box is not the only control that can take the focus, so
      // its focus afterwards follows from the click.
      form.Controls.Add( new Button() );
      GalrozaTypedTextBox box = new GalrozaTypedTextBox( typeof( int ) );
      box.BackColor = SystemColors.Window;
      box.PatternMode = GalrozaTypedTextBox.PatternModes.Digits;
      box.SetBounds( 10, 40, 80, 20 );
      form.Controls.Add( box );
      form.Show();
      try
      {
        // The box shows itself in a picture lying over it, which hands a click on to the box.
        PictureBox picture = (PictureBox)box.Controls[0];
        Messages.SendMessage( picture.Handle, Messages.WM_LBUTTONDOWN, (IntPtr)1, (IntPtr)( 5 | ( 5 << 16 ) ) );
        Messages.SendMessage( picture.Handle, Messages.WM_LBUTTONUP, IntPtr.Zero, (IntPtr)( 5 | ( 5 << 16 ) ) );
        Assert.True( RemoteTvServerFixture.Pump( () => box.Focused ) );

        // Typed keys go to the focused control; the key pattern turns away the letter.
        foreach( char c in "4x2" )
          Messages.SendMessage( form.ActiveControl.Handle, WM.CHAR, (IntPtr)c, IntPtr.Zero );
        // Digits mode drops the x, so "4x2" yields "42", and because the box was made for int,
        // Value is the int 42.
        Assert.Equal( "42", box.Text );
        Assert.Equal( 42, box.Value );

        // The picture shows the box's own painting: its background and the text.
        box.Refresh();
        Bitmap shown = (Bitmap)picture.Image;
        // A pixel three from the right edge at mid height has to show the plain Window background.
        Assert.Equal( SystemColors.Window.ToArgb(), shown.GetPixel( shown.Width - 3, shown.Height / 2 ).ToArgb() );
        // Counts dark pixels (brightness under 0.5) as ink from the drawn text.
        int ink = 0;
        for( int x = 0; x < shown.Width; x++ )
          for( int y = 0; y < shown.Height; y++ )
            if( shown.GetPixel( x, y ).GetBrightness() < 0.5f )
              ink++;
        // More than twice the font height in ink pixels (above 26 for a 13-pixel font) shows that
        // glyphs were drawn, not merely a few stray pixels.
        Assert.True( ink > 2 * box.Font.Height );
      }
      finally
      {
        form.Close();
      }
    }
  }
}
