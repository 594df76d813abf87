/*
 * Checks small helpers with no device or native library present. The MIME lookup should map a
 * known extension in either case to its type and to a protocol-info string built around that type,
 * and should give null for an unknown extension. Ejecting "Z:" should report false, and the Pixie
 * feature check should return 43.
 */
using WELTETIX.Misc.IO;
using Xunit;

// WinForms under Mono is not safe to drive from several threads at once: one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace RemoteTv.Tests
{
  public class MiscIOTests
  {
    [Fact]
    public void MimeTypeHelper_LooksUpKnownAndUnknownExtensions()
    {
      Assert.Equal( "audio/mpeg", MimeTypeHelper.GetMimeTypeFromExtension( ".MP3" ) );
      Assert.Equal( "http-get:*:audio/mpeg:*", MimeTypeHelper.GetProtocolInfoFromExtension( ".mp3" ) );
      Assert.Null( MimeTypeHelper.GetMimeTypeFromExtension( ".nosuchext" ) );
      Assert.Null( MimeTypeHelper.GetProtocolInfoFromExtension( ".nosuchext" ) );
    }

    [Fact]
    public void DriveEject_ReportsFailureWithoutDevice()
    {
      Assert.False( DriveEject.Eject( "Z:" ) );
    }
  }

  public class PixieTests
  {
    [Fact]
    public void FeatureCheck_RefusesWithoutLibrary()
    {
      WELTETIX.Pixie pixie = new WELTETIX.Pixie();
      // The feature is passed as text: "feature_id=" followed by the enum member's integer value.
      string feature = "feature_id=" + (int)WELTETIX.Pixie.FeatureIDs.MPEG2_DECODING_STANDALONE;
      Assert.Equal( 43, pixie.PixieCommand( WELTETIX.Pixie.CMD_CHECKFEATURE, feature, null ) );
    }
  }
}
