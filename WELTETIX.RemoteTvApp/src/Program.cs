/*
 * Main configures tracing, visual styles, the UI language read from the registry, the translation
 * provider and the theme. It then runs a Program instance as the application context. The context
 * creates the simple TV form, and the main form as well when Shift is held. It sets which device
 * kinds discovery allows from the command-line options and can connect straight to a given host.
 * It also answers the settings and about commands. Each owned form's Closed handler disposes it
 * and clears its field. When the main, TV and settings forms are all gone, the message loop ends,
 * and Main stores the current device's host and saves the user settings.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
using WELTETIX.Misc.App;
using WELTETIX.BaseControls;
using WELTETIX.Translation;
using WELTETIX.Misc.Windows.Forms;
using WELTETIX.RemoteTv;
using WELTETIX.Misc.Util;

namespace WELTETIX.RemoteTvApp {

  //**************************************************
  //
  // Main program
  //
  //**************************************************

  public class Program: ApplicationContext, IPoolEventReceiver
  {
    #region Attributes

    //==========================================================
    [STAThread]
    static void Main( string[] args )
    {
      WELTETIX.QUASL.PTrace.Level = System.Diagnostics.TraceLevel.Info;
      WELTETIX.QUASL.PTrace.ShowLevel = false;
      WELTETIX.QUASL.PTrace.ShowCaller = true;
      WELTETIX.QUASL.PTrace.ShowMethod = true;

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault( false );
           
      // Saving is turned off automatically here; the settings are saved once, explicitly, after
      // the message loop returns.
      UserSettings userSettings = new UserSettings();
      userSettings.AutoSave = false;

      //----------------------------------------
      // Language
      //----------------------------------------

      RegistryKey weltetixKey = Registry.LocalMachine.OpenSubKey( "Software\\WELTETIX Systems\\DistanTV" );
      // The key or its value may be absent. The culture changes only when a value exists and the
      // translator helper accepts it.
      if( weltetixKey != null )
      {
        object value = weltetixKey.GetValue( "Language" );
        if( value != null && TranslatorHelper.IsValidLanguage( (string)value ) )
        {
          Translator.Global.CurrentCulture = new CultureInfo( (string)value );
        }
      }

      //----------------------------------------
      // Translator
      //----------------------------------------

      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      // This directory is used both for the translation files and for the Themes subfolder.
      string thisPath = Path.GetDirectoryName( executingAssembly.Location );

      // The provider is given the assembly's simple name as well as its directory.
      Translator.Global.Add( new XmlTranslatorProvider( thisPath, executingAssembly.GetName().Name ), true );

      //----------------------------------------
      // Themes
      //----------------------------------------

      string themeId = UserSettings.Global.GetValue( "Application", "CurrentThemeId", "Liquid" );

      XmlThemeManager themeManager = XmlThemeManager.GlobalInstance;
      // Theme descriptions are found by scanning the Themes folder for App.xml files before any
      // theme is loaded. If no theme was stored, "Liquid" is requested.
      themeManager.ScanThemeInfos( Path.Combine( thisPath, "Themes" ), "App.xml" );
      themeManager.LoadTheme( themeId, true );

      // What gets stored is the id the manager reports as current, not the one that was requested.
      UserSettings.Global.SetValue( "Application", "CurrentThemeId", themeManager.CurrentThemeId );

      //----------------------------------------
      // Start
      //----------------------------------------

      gGlobalInstance = new Program( args );
      // This blocks until the context's message loop ends, normally through ExitThread in
      // CheckExit.
      Application.Run( gGlobalInstance );

      DeviceDiscovery discovery = DeviceDiscovery.GlobalInstance;
      if( discovery.CurrentDevice != null )
      {
        // The host goes under the same Application/Host key that the host command-line option
        // writes.
        UserSettings.Global.SetValue( "Application", "Host", discovery.CurrentDevice.HostName );
      }

      userSettings.Save();
    }

    //==========================================================
    static public Program GlobalInstance { get{ return gGlobalInstance; } }
    
    //==========================================================
    public Program( string[] args )
    {
      CommandLineParser parser = new CommandLineParser( args );
      // The trace window opens when a trace option is given, or when Control is the only modifier
      // key held at startup.
      if( parser.GetOptionValue( "trace" ) != null || Control.ModifierKeys == Keys.Control )
      {
        mTraceForm = new TraceForm();
        mTraceForm.Show();
      }

      // LibTv and Pvr must be asked for explicitly, while RemoteTv is on unless "local" is given.
      // For example, "libtv" alone yields LibTv | RemoteTv, and "local" alone yields None.
      DeviceDiscovery.AllowedDevices allowedDevices = DeviceDiscovery.AllowedDevices.None;
      if( parser.GetOptionValue( "libtv" ) != null )
      {
        allowedDevices |= DeviceDiscovery.AllowedDevices.LibTv;
      }
      if( parser.GetOptionValue( "pvr" ) != null )
      {
        allowedDevices |= DeviceDiscovery.AllowedDevices.Pvr;
      }
      if( parser.GetOptionValue( "local" ) == null )
      {
        allowedDevices |= DeviceDiscovery.AllowedDevices.RemoteTv;
      }

      // This is set before any form is created below.
      DeviceDiscovery.Allowed = allowedDevices;
      
      // Holding Shift alone at startup also opens the main form; the TV form opens in every case.
      if( Control.ModifierKeys == Keys.Shift )
      {
        MainForm mainForm = GetMainForm( true );
        if( mainForm != null )
        {
          mainForm.Show();
        }
      }

      SimpleTvForm simpleTvForm = GetSimpleTvForm( true );
      if( simpleTvForm != null )
      {
        simpleTvForm.Show();
      }

      // The host is saved to the settings before the connection is attempted, so it is kept even
      // when the attempt fails. The host string is passed twice: in the port slot's neighbour and
      // again as the last argument. A missing port falls back to the discovery default.
      string host = parser.GetOptionValue( "host" );
      if( host != null )
      {
        UserSettings.Global.SetValue( "Application", "Host", host );

        string port = parser.GetOptionValue( "port" );
        if( port == null )
        {
          port = DeviceDiscovery.DefaultPort;
        }

        WELTETIX.QUASL.PTrace.D1( "Using command line: {0}", host );
        IRemoteDevice remoteDevice = DeviceDiscovery.GlobalInstance.AddDevice( host, port, host );
        if( remoteDevice != null )
        {
          DeviceDiscovery.GlobalInstance.CurrentDevice = remoteDevice;
        }
        else
        {
          GalrozaMessageBox.Show( string.Format( "{0}: {1}", host, Translator.Global.Localize( "Connection.Failed" ) ), Translator.Global.Localize( "RemoteTv.Caption" ) );
        }
      }
      // This registers for command events so that HandleEvent receives the settings and about
      // commands.
      EventPool.Global.Register( EventType.CmdExecute, this );
    }
    
    //==========================================================
    public void ShowMainForm()
    {
      MainForm mainForm = GetMainForm( true );
      if( mainForm != null )
      {
        mainForm.Show();
        mainForm.BringToFront();
      }
    }

    //==========================================================
    public MainForm GetMainForm( bool createIfNotExists )
    {
      // The form is created lazily, and its Closed handler is attached only once, at creation.
      // With createIfNotExists false, this returns null after the form has closed.
      if( mMainForm == null )
      {
        if( createIfNotExists )
        {
          mMainForm = new MainForm();
          mMainForm.Closed += OnMainFormClosed;
        }
      }
      return mMainForm;
    }

    //==========================================================
    public void ShowTvForm()
    {
      SimpleTvForm simpleTvForm = GetSimpleTvForm( true );
      if( simpleTvForm != null )
      {
        simpleTvForm.Show();
        simpleTvForm.BringToFront();
      }
    }

    //==========================================================
    public SimpleTvForm GetSimpleTvForm( bool createIfNotExists )
    {
      if( mSimpleTvForm == null )
      {
        if( createIfNotExists )
        {
          mSimpleTvForm = new SimpleTvForm();
          mSimpleTvForm.Closed += OnSimpleTvFormClosed;
        }
      }
      return mSimpleTvForm;
    }

    //==========================================================
    public void ShowSettingsForm()
    {
      // An open settings form is reused rather than created again.
      if( mSettingsForm == null )
      {
        mSettingsForm = new SettingsForm();
        mSettingsForm.Closed += OnSettingsFormClosed;
      }

      // When the TV form exists, the settings form opens at the same position. It is made topmost
      // when the TV form is fullscreen or topmost, so it does not end up behind it.
      if( mSimpleTvForm != null )
      {
        mSettingsForm.StartPosition = FormStartPosition.Manual;
        mSettingsForm.Location = mSimpleTvForm.Location;
        mSettingsForm.TopMost = mSimpleTvForm.Fullscreen || mSimpleTvForm.TopMost;
      }

      mSettingsForm.Show();
      mSettingsForm.BringToFront();
    }

    //==========================================================
    public void ShowAbout()
    {
      string filePath = Assembly.GetExecutingAssembly().Location;
      // The version shown is the file version of the executing assembly. The TV form is passed as
      // owner even when it is null.
      System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo( filePath );
      GalrozaMessageBox.Show( mSimpleTvForm, string.Format( "{0} {1}", Translator.Global.Localize( "RemoteTv.Version" ), fileVersion.FileVersion ), Translator.Global.Localize( "RemoteTv.Caption" ) );
    }

    //==========================================================
    void OnMainFormClosed( object sender, EventArgs e )
    {
      // Clearing the field makes the next GetMainForm call build a new form. CheckExit then
      // decides whether the application should end.
      mMainForm.Dispose();
      mMainForm = null;
      CheckExit();
    }

    //==========================================================
    void OnSimpleTvFormClosed( object sender, EventArgs e )
    {
      mSimpleTvForm.Dispose();
      mSimpleTvForm = null;
      CheckExit();
    }

    //==========================================================
    void OnSettingsFormClosed( object sender, EventArgs e )
    {
      mSettingsForm.Dispose();
      mSettingsForm = null;
      CheckExit();
    }

    //==========================================================
    private void CheckExit()
    {
      // The trace form is not checked, so an open trace window does not keep the application
      // running. ExitThread makes Application.Run in Main return.
      if( mMainForm == null && mSimpleTvForm == null && mSettingsForm == null )
      {
        ExitThread();
      }
    }

    #endregion

    #region IPoolEventReceiver Members

    //==========================================================
    public void HandleEvent( string eventType, IPoolEvent anEvent  )
    {
      // A Check request only marks the command as handled without running it. Command ids other
      // than these two leave Result unchanged.
      if( eventType == EventType.CmdExecute )
      {
        if( anEvent.ID == "CommonShowSettings" )
        {
          if( !anEvent.Check )
          {
            ShowSettingsForm();
          }
          anEvent.Result = PoolEventResult.EventOK;
        }
        else if( anEvent.ID == "CommonAbout" )
        {
          if( !anEvent.Check )
          {
            ShowAbout();
          }
          anEvent.Result = PoolEventResult.EventOK;
        }
      }
    }

    #endregion

    #region Member Attributes

    /// <summary>
    /// This is assigned once in Main, before the message loop starts.
    /// </summary>
    private static Program gGlobalInstance;

    private MainForm mMainForm;
    private SimpleTvForm  mSimpleTvForm = null;
    private SettingsForm mSettingsForm = null;
    private TraceForm mTraceForm = null;

    #endregion
  }
}
