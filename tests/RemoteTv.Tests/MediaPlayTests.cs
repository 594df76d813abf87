using System;
using System.IO;
using System.Windows.Forms;
using WELTETIX.MediaPlay;
using Xunit;

namespace RemoteTv.Tests
{
  public class MediaPlayTests
  {
    [Fact]
    public void FormsDsPlayerBase_PlaysFileAndStops()
    {
      string file = Path.GetTempFileName();
      using( Form form = new Form() )
      using( FormsDsPlayerBase player = new FormsDsPlayerBase() )
      {
        VideoViewForms view = (VideoViewForms)player.CreateVideoView();
        form.Controls.Add( view );
        form.Show();
        player.VideoView = view;

        player.Source = file;
        // The file source is rendered into the view's renderer, whose window the view now owns.
        Assert.NotNull( view.IVideoWindow );
        player.Run();
        Assert.Equal( PlayState.Run, player.PlayState );
        player.Stop();
        Assert.Equal( PlayState.Stop, player.PlayState );

        // A file that cannot be opened leaves no graph behind, and the caller is told.
        bool changed = false;
        player.SourceChanged += delegate { changed = true; };
        Assert.ThrowsAny<Exception>( () => player.Source = file + ".missing" );
        Assert.Null( view.IVideoWindow );
        Assert.False( changed );
      }
      File.Delete( file );
    }
  }
}
