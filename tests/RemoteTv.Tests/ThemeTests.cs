/*
 * Exercises the theme and XML resource layer end to end. Each test writes themes or markup into a
 * fresh temporary root, drives XmlThemeManager or XmlResourceManager, and then checks live
 * controls and the global Theme. The constructor creates the root. Dispose removes the root and
 * any global image locations under it, so every load must happen between the two. A folder theme
 * is a directory holding App.xml, and a zip theme is an archive named after its id.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.XmlResource;
using Xunit;

namespace RemoteTv.Tests
{
  // The theme store is global: these tests run one after the other.
  [Collection( "Theme" )]
  public class ThemeTests : IDisposable
  {
    /// <summary>
    /// A new GUID per test instance gives each test its own root, and the "N" format leaves out
    /// dashes.
    /// </summary>
    string mRoot = Path.Combine( Path.GetTempPath(), "themes" + Guid.NewGuid().ToString( "N" ) );

    public ThemeTests()
    {
      Directory.CreateDirectory( mRoot );
    }

    public void Dispose()
    {
      // The themes' folders leave the global image locations their loads added them to.
      foreach( string location in XmlResourceManager.GlobalInstance.ImageLocations.ToArray() )
      {
        // The prefix match catches each theme folder under the root and any nested image folder
        // added while loading.
        if( location.StartsWith( mRoot ) )
        {
          XmlResourceManager.GlobalInstance.ImageLocations.Remove( location );
        }
      }
      // The recursive delete removes folder themes and zip files together.
      Directory.Delete( mRoot, true );
    }

    void WriteFolderTheme( string id, string xml )
    {
      Directory.CreateDirectory( Path.Combine( mRoot, id ) );
      // The description file name must match the one later passed to ScanThemeInfos.
      File.WriteAllText( Path.Combine( mRoot, id, "App.xml" ), xml );
    }

    // Entries are name/content pairs; a name ending in '/' is a folder entry, as zip tools write them.
    void WriteZipTheme( string id, params object[] entries )
    {
      using( ZipOutputStream zip = new ZipOutputStream( File.Create( Path.Combine( mRoot, id + ".zip" ) ) ) )
      {
        // Entries are read two at a time as name and content, so an odd count makes entries[i + 1]
        // run past the end.
        for( int i = 0; i < entries.Length; i += 2 )
        {
          zip.PutNextEntry( new ZipEntry( (string)entries[i] ) );
          // Byte arrays are written as they are. Anything else is cast to string and UTF-8
          // encoded, so a folder entry given "" writes zero bytes.
          byte[] data = entries[i + 1] as byte[] ?? Encoding.UTF8.GetBytes( (string)entries[i + 1] );
          zip.Write( data, 0, data.Length );
        }
      }
    }

    /// <summary>
    /// Encodes a blank bitmap as PNG so a loaded image's size can be checked; Png( 3, 2 ) is later
    /// read back as Size( 3, 2 ).
    /// </summary>
    static byte[] Png( int width, int height )
    {
      using( Bitmap bmp = new Bitmap( width, height ) )
      using( MemoryStream ms = new MemoryStream() )
      {
        bmp.Save( ms, System.Drawing.Imaging.ImageFormat.Png );
        return ms.ToArray();
      }
    }

    [Fact]
    public void FolderAndZipThemes_LoadAndReplaceEachOther_ControlsFollow()
    {
      WriteFolderTheme( "Dark",
        "<Theme><Table type=\"Color\"><Entry id=\"TreeBackground\" value=\"#102030\"/></Table>" +
        "<Table type=\"Font\"><Entry id=\"Default\" value=\"Verdana, 9pt\"/></Table></Theme>" );
      // The renderer's image sits two folders deep inside the zip.
      WriteZipTheme( "Light",
        "App.xml",
        "<?mapping namespace=\"WELTETIX.BaseControls.Themes;System.Collections\"?>" +
        "<Theme><Table type=\"Color\"><Entry id=\"TreeBackground\" value=\"White\"/></Table>" +
        "<ArrayList Name=\"Renderers\"><PanelRenderer Name=\"Boxed\" Style=\"StretchedImage\" Image=\"img/sub/box.png\"/></ArrayList></Theme>",
        "img/", "", "img/sub/", "", "img/sub/box.png", Png( 3, 2 ) );

      XmlThemeManager manager = new XmlThemeManager();
      // Scanning indexes the themes under the root, and LoadTheme can only find ids found here.
      manager.ScanThemeInfos( mRoot, "App.xml" );
      // The tree is created before any load, so matching its BackColor after each load shows
      // controls follow theme changes.
      GalrozaTreeView tree = new GalrozaTreeView();

      manager.LoadTheme( "Dark", false );
      Assert.Equal( "Dark", manager.CurrentThemeId );
      // "#102030" gives red 0x10, green 0x20 and blue 0x30, and ARGB integers are compared so the
      // alpha channel counts too.
      Assert.Equal( Color.FromArgb( 0x10, 0x20, 0x30 ).ToArgb(), tree.BackColor.ToArgb() );
      Assert.Equal( 9f, ( (Font)Theme.GlobalInstance.GetObject( typeof( Font ), "Default" ) ).Size );

      manager.LoadTheme( "Light", false );
      Assert.Equal( "Light", manager.CurrentThemeId );
      Assert.Equal( Color.White.ToArgb(), tree.BackColor.ToArgb() );
      // The Font table from Dark is gone after loading Light, so a load replaces earlier entries
      // rather than merging with them.
      Assert.Null( Theme.GlobalInstance.GetObject( typeof( Font ), "Default" ) );
      PanelRenderer boxed = Theme.GlobalInstance.GetObject( typeof( IPanelRenderer ), "Boxed" ) as PanelRenderer;
      Assert.NotNull( boxed );
      // A 3 by 2 image shows that "img/sub/box.png" resolved inside the zip.
      Assert.Equal( new Size( 3, 2 ), boxed.Image.Size );
    }

    [Fact]
    public void LoadTheme_MissingId_FallsBackOnlyWhenAllowed()
    {
      // This folder has no App.xml, and the fallback below still lands on Only.
      Directory.CreateDirectory( Path.Combine( mRoot, "NoDescription" ) );
      WriteFolderTheme( "Only", "<Theme/>" );

      XmlThemeManager manager = new XmlThemeManager();
      manager.ScanThemeInfos( mRoot, "App.xml" );

      manager.LoadTheme( "Gone", false );
      // Without fallback, an unknown id leaves no theme current.
      Assert.Null( manager.CurrentThemeId );
      manager.LoadTheme( "Gone", true );
      Assert.Equal( "Only", manager.CurrentThemeId );
    }

    [Fact]
    public void CreateObject_BuildsControlTree_AndRejectsUnknownProperty()
    {
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(
        "<?mapping namespace=\"WELTETIX.BaseControls;System.Windows.Forms\"?>" +
        "<Form><GalrozaPanel Name=\"Root\" ThemeItemID=\"Box\">" +
        "<GalrozaButton Name=\"Ok\" Text=\"OK\" Size=\"40, 20\"/>" +
        "<Label Name=\"Note\" ForeColor=\"#FF0000\"><Padding All=\"3\"/></Label>" +
        "</GalrozaPanel></Form>" );
      XmlResourceManager resources = new XmlResourceManager();

      // The processing instruction lists the namespaces that element names such as GalrozaPanel
      // and Label are resolved in.
      GalrozaPanel root = (GalrozaPanel)resources.CreateObject( doc, "Root" );

      Assert.Equal( "Box", root.ThemeItemID );
      GalrozaButton ok = (GalrozaButton)root.Controls[0];
      Assert.Equal( "OK", ok.Text );
      Assert.Equal( new Size( 40, 20 ), ok.Size );
      Label note = (Label)root.Controls[1];
      Assert.Equal( Color.Red.ToArgb(), note.ForeColor.ToArgb() );
      // The nested Padding element sets the Label's Padding from its own attribute, All=3.
      Assert.Equal( new Padding( 3 ), note.Padding );

      doc.LoadXml( "<?mapping namespace=\"System.Windows.Forms\"?><Label Name=\"Bad\" Colour=\"Red\"/>" );
      // An attribute matching no property is rejected with an exception rather than skipped.
      Assert.Throws<XmlException>( () => resources.CreateObject( doc, "Bad" ) );
    }

    [Fact]
    public void UpdateXmlFromControl_ThenUpdateControlFromXml_RoundTripsProperties()
    {
      GalrozaPanel panel = new GalrozaPanel();
      // Both trees use the same ControlIDs, which is how saved elements are matched back to
      // controls.
      panel.ControlID = "Panel";
      GalrozaButton button = new GalrozaButton();
      button.ControlID = "Ok";
      button.Text = "Saved";
      button.Location = new Point( 7, 9 );
      panel.Controls.Add( button );

      XmlDocument doc = XmlResourceHelper.CreateDocument();
      XmlResourceManager resources = new XmlResourceManager();
      Assert.True( resources.UpdateXmlFromControl( doc, panel ) );

      GalrozaPanel panel2 = new GalrozaPanel();
      panel2.ControlID = "Panel";
      GalrozaButton button2 = new GalrozaButton();
      button2.ControlID = "Ok";
      panel2.Controls.Add( button2 );
      Assert.True( resources.UpdateControlFromXml( panel2, doc ) );
      Assert.Equal( "Saved", button2.Text );
      Assert.Equal( new Point( 7, 9 ), button2.Location );

      // Saving again changes the control's element in place.
      button.Text = "Again";
      resources.UpdateXmlFromControl( doc, panel );
      // The XPath counts every element in the document carrying ControlID "Ok", so exactly one
      // proves no duplicate was appended.
      Assert.Single( doc.SelectNodes( "//*[@ControlID='Ok']" ) );
      resources.UpdateControlFromXml( panel2, doc );
      Assert.Equal( "Again", button2.Text );
    }
  }
}
