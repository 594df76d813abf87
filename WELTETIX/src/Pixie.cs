using System;
using System.Text;								// StringBuilder
using System.IO;

namespace WELTETIX
{
	/// <summary>
	/// Provides managed interface to Pixie unmanaged core code
	/// </summary>
	public class Pixie
	{
		#region Constructor, Factory, Destructor
		/// <summary>
		/// Constructor for this wrapper object
		/// </summary>
		public Pixie()
      {
        // Any exception from path building or loading is swallowed. In that case m_Handle stays
        // Zero, and PixieCommand reports 43 instead of throwing, so construction itself never
        // fails.
        try 
        {
          // Find "Pixie.dll". First try the customer computer, then the developer computer
          string pixieDir = Path.Combine(System.Environment.GetFolderPath(
            System.Environment.SpecialFolder.CommonProgramFiles),"WELTETIX Systems");
          // With CommonProgramFiles at its usual place this gives "<CommonProgramFiles>\WELTETIX
          // Systems\Pixie\Pixie.dll", the installed copy. It is tried first so an installed
          // library wins over a working-directory copy.
          string pixieDll = Path.Combine(pixieDir,"Pixie\\Pixie.dll");
          // The DllImport for PixieCommandA names only the module "Pixie". Once a Pixie.dll is
          // loaded into the process, Windows resolves that name to the loaded module. Because of
          // this, the explicit load must happen before the first PixieCommandA call. The search
          // order here decides which copy of the library every later command runs against.
          m_Handle = LoadLibrary(pixieDll);
          if (m_Handle == System.IntPtr.Zero)
          {
            // relative path
            pixieDll = @".\PixieTool\Pixie.dll";
            // This relative path is resolved by the Windows loader, not by this code. The result
            // depends on the process's current directory at the moment the constructor runs.
            m_Handle = LoadLibrary(pixieDll);
          }
          if (m_Handle == System.IntPtr.Zero)
          {
            // relative to current directory
            pixieDir = Environment.CurrentDirectory;
            // This builds the same relative location as an absolute path from
            // Environment.CurrentDirectory. It is a last attempt if the relative form above was
            // not resolved.
            pixieDll = Path.Combine(pixieDir,"PixieTool\\Pixie.dll");
            m_Handle = LoadLibrary(pixieDll);
          }
        }
        catch {}
      }
      

		/// <summary>
		/// Factory function to create a new Pixie object
		/// </summary>
		/// <returns></returns>
		public static Pixie CreateInstance()
		{
			// The factory only calls the constructor, so a library load is attempted for every
			// instance created.
			return new Pixie();
		}

		/// <summary>
		/// Destructor for this wrapper class.
		/// </summary>
		~Pixie()
		{
      if (m_Handle != System.IntPtr.Zero)
      {
        // Each constructed wrapper holds its own LoadLibrary reference, and this releases only
        // that one. The module stays mapped while any other instance still holds a reference.
        // Calls made through PixieCommandA after the last reference is freed would no longer have
        // the library loaded.
        FreeLibrary(m_Handle);
      }
		}

		#endregion
		#region Interop to Pixie.dll

		/// <summary>
		/// Class wrapper to Pixie.dll. Use the PixieCommand to perform Pixie tasks. Use one of the CMD_ constants
		/// such as CMD_REGISTER or one of the more specific methods below.
		/// </summary>
    /// <param name="command">The command to perform: use one of the CMD_ constants.</param>
    /// <param name="param">Comma-delimited parameters appropriate for each command.</param>
    /// <param name="result">Holds the result if any from the command</param>
    /// <returns>Returns either a result code 0-10 or an error code 16-37.</returns>
		[System.Runtime.InteropServices.DllImport("Pixie", EntryPoint="PixieCommandA")]
		private static extern int PixieCommandA(string command, string param, StringBuilder result);
    /// <summary>
    /// Load and free library functions
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint="LoadLibrary")]
    private static extern IntPtr LoadLibrary(string name);
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint="FreeLibrary")]
    private static extern int FreeLibrary(IntPtr handle);
    /// <summary>
    /// Zero means no library was loaded. Both PixieCommand and the finalizer test for this before
    /// touching the library.
    /// </summary>
    private IntPtr m_Handle = System.IntPtr.Zero;

    /// <summary>
    /// Performs a Pixie command. Returns ErrorDllNotLoaded (43) when Pixie.dll could not be loaded.
    /// </summary>
    /// <param name="command">The command to perform: use one of the CMD_ constants.</param>
    /// <param name="param">Comma-delimited parameters appropriate for each command.</param>
    /// <param name="result">Holds the result if any from the command, may be null</param>
    /// <returns>Returns a result code or an error code.</returns>
    public int PixieCommand(string command, string param, StringBuilder result)
    {
      // Without a loaded handle the P/Invoke would try to find "Pixie" by the default search and
      // could throw. Returning 43 keeps failures as result codes; 43 is
      // ResultCodes.ErrorDllNotLoaded.
      if (m_Handle == System.IntPtr.Zero)
        return 43;
      // The native side writes its result text into this buffer and receives no separate length. A
      // 255-character buffer is supplied whenever the caller passes null and does not want the
      // output.
      if (result == null)
        result = new StringBuilder(255);
      // The "A" entry point takes narrow strings, and the StringBuilder is marshalled as a
      // writable output buffer. Its capacity is the room the native code has for its reply.
      return PixieCommandA(command, param, result);
    }

		#endregion
		#region Registration Details
		//--------------------------------------------------------------------
		// REGDATAENTRY 
		//--------------------------------------------------------------------
		// prepares for and enable the registration entry dialog.
		// produce automatically to the dialog when a product registration is required.
		// currently seemless flow expected so don't expect the pages to display
		// Usage: "product_id=value, registerpages=1, reminddays=2, ssprojectid=value"
		// Usage: "product_id=value, noname=1, noemail=0, nocountry=0, nooptin=0, reminderdays=2,"
		// parameters:
		//    product_id: 6 for WELTETIX Pro, 1432 for InstantPhoto
		//     registerpages: 0=launch register dialog (default), 1=launch register+free safestamp, 2=launch limited+serial
		//     reminddays: 0=will not ask, 1=ask everyday, 2=ask every two days
		//     ssprojectid: the project id from swap and stamp safestamp (don't need if wants skipped)
		//     altprojectids: alternate product ID that is allowed to unlock the same content
		// additonal parameters (for use by the register dialog when opened externally) default false
		//     noname: 0/1 will not display first and last name controls
		//     noemail: 0/1 will not display email control
		//     nocountry: 0/1 will not display countrycode
		//    nooptin: no optin control
		public static string PRM_PRODUCTID = "product_id";
		/// <summary>
		/// All PRM_ and CMD_ fields are public static but not readonly, so any code can reassign
		/// them. Every command string built afterwards uses the changed text.
		/// </summary>
		public static string PRM_LANGUAGEID = "language_id";
		public static string PRM_PRODNAME = "prodname";
		public static string CMD_REGDATAENTRY = "REGDATAENTRY";
		public static string PRM_NONAME = "noname";
		public static string PRM_NOEMAIL = "noemail";
		public static string PRM_NOCOUNTRY = "nocountry";
		public static string PRM_NOSERIAL = "noserial";
		public static string PRM_NOOPTIN = "nooptin";
		public static string PRM_REGISTERPAGES = "registerpages";
		public static string PRM_REMINDDAYS = "reminddays";
		public static string PRM_SSPROJECTID = "ssprojectid";
		public static string PRM_SSSTOREIT = "ssstoreit";
		public static string PRM_SSALTPROJECTIDS = "altprojectids";
		/// <summary>
		/// PRM_VOBPROJECTID has the same text as PRM_SSPROJECTID, and PRM_VOBSTOREIT has the same
		/// text as PRM_SSSTOREIT. The library cannot tell which name was used.
		/// </summary>
		public static string PRM_VOBPROJECTID = "ssprojectid";
		public static string PRM_VOBSTOREIT = "ssstoreit";
	
		//--------------------------------------------------------------------
		// STOREDATAENTRY
		//--------------------------------------------------------------------
		// Sets the current product registration data
		// Used for registering programmatically or to pass in pre-filled registration data
		// 
		// Parameters: "product_id=value, firstname=value, lastname=value, 
		//  email=value, country_id=value, serial=value, optin=0/1"
		public static string CMD_STOREDATAENTRY = "STOREDATAENTRY";
		public static string PRM_FIRSTNAME = "firstname";
		public static string PRM_LASTNAME = "lastname";
		public static string PRM_EMAIL = "email";
		public static string PRM_COUNTRYID = "country_id";
		public static string PRM_SERIAL = "serial";
		public static string PRM_OPTIN = "optin";

		//--------------------------------------------------------------------
		// REGISTER
    //--------------------------------------------------------------------
    // Tries to register, using the current registration data and return any error
    //
    // Params: "force=0/1"
    // force  - whether or not to force a registration, even if already done.
    // returns REGERROR_None if no problem
    //            
    // Note that registration depends on Internet connection.
    //
    /// <summary>
    /// Use STOREDATAENTRY to enter data, then REGISTER to perform the registration.
    /// result should be 0 (Good) or 42 (No Internet).
    /// </summary>
		public static string CMD_REGISTER = "REGISTER";
		public static string PRM_FORCE = "force";
	
		//--------------------------------------------------------------------
		// LINK
		//--------------------------------------------------------------------
		// Links the user to places on the web
		// Parameters: PRM_URL with urls appropriately set
		// Parameter: PRM_PRODUCTID as set earlier in this DLL.
		public static string CMD_LINK = "LINK";
		public static string PRM_URL = "url";
		public static string PRMVAL_SUPPORT = "support";
		public static string PRMVAL_WEBBOARD = "webboard";
		public static string PRMVAL_PRODUCT = "product";
		public static string PRMVAL_INSTANT = "instant";
		//--------------------------------------------------------------------
		// SETREGISTERED:
		//--------------------------------------------------------------------
		// Sets the product registered or not
		// Parameters: "isregistered=0/1"
    public static string CMD_SETREGISTERED = "SETREGISTERED";
		public static string PRM_ISREGISTERED = "isregistered";
		/// <summary>
		/// The PRMVAL_ values are strings, not numbers, because they are pasted straight into the
		/// comma-delimited parameter text.
		/// </summary>
		public static string PRMVAL_NOTREGISTERED = "0";
		public static string PRMVAL_REGISTERED = "1";
		
		#endregion
		#region Defs for ADDFEATURE
		//--------------------------------------------------------------------
		// ADDFEATURES
		//--------------------------------------------------------------------
		//
		// PRM_PRODUCTID - is provided by REGDATA or STOREDATA calls. 
		// Note that the STORE must also contain the serial_number id (as set with SETSERIALNUMBER) 
		//  for the encryption to work (ADDFEATURE is the first event that needs the serialnumber)
		// Required parameters (all fields are mandatory):
		//  PRM_FEATUREID for system-internal features, else obtained with AllocFeatureId
		//  PRM_FEATURENAME: As a result of the feature or featurealias, 
		//     must match the value used in NEWMEDIAPLAYBACK.Product.Param
		//  PRM_LICENSETYPE: 0=Full, 1=Demo
		//  PRM_EXPIRETYPE: how to interpret ExpireValue
		//  PRM_EXPIREVALUE: 0=Permanent, 1=Days,
		//  PRM_KEY: the activation code sent by server for this type and this media
		public static string PRM_FEATUREID = "feature_id";
		public static string PRM_FEATURENAME = "featurename";
		public static string PRM_FEATUREALIAS = "alias";
    /// <summary>
    /// Add a new licensed feature to the Pixie data store. Use an encryption KEY each time, then
    /// use ADDITEMs to add the various files or other resources associated with this feature.
    /// 
    /// parameters: "feature_id=value,featurename=value,alias=value,
    /// licensetype=0/1,expiretype=0/1,expirevalue=value,key=value"
    /// </summary>
		public static string CMD_ADDFEATURE = "ADDFEATURE";
		public static string PRM_LICENSETYPE = "licensetype";
		/// <summary>
		/// PRMVAL_FULL and PRMVAL_DEMO match LicenseTypes.Full and LicenseTypes.Demo as text.
		/// </summary>
		public static string PRMVAL_FULL = "0";
		public static string PRMVAL_DEMO = "1";
		public static string PRM_EXPIRETYPE = "expiretype";
		/// <summary>
		/// PRMVAL_PERMANENT and PRMVAL_DAYS match ExpireTypes.Permanent and ExpireTypes.Days as
		/// text.
		/// </summary>
		public static string PRMVAL_PERMANENT = "0";
		public static string PRMVAL_DAYS = "1";
		public static string PRM_EXPIREVALUE = "expirevalue";
		public static string PRM_KEY = "key";
		#endregion
		#region Defs for ADDITEM
		//--------------------------------------------------------------------
		// ADD ITEMS
		//--------------------------------------------------------------------
		//
		// PRM_PRODUCTID
		// Required parameters:
		//  PRM FEATUREID obtained with ADDFEATURE
		//  PRM_ITEMID: numbered sequentially from the zero
		//  PRM_FILENAME: name of the file, using Windows file name convention.
		//  PRM_UNLOCKTYPE: what kind of unlock and with what algorithm
		//  PRMVAL_APP: 0=App decrypt, load code will prepare resource for runtime
		//  PRMVAL_DECRYPT: 1=Decrypt a resource into an executable file
		//  PRM_FROM: From where to decrypt. Unnecessary if the filenme can be resolved to an existing file path
		//  PRM_TO: To where to put the decrypted output file
		//  PRM_DISKNAME: The requested disk name, else PRM_FROM may require user-interaction
		//  PRMVAL_SCRATCH: 2=Verify a resource at runtime by calculating a checksum
		//  PRMVAL_HARDFILE: 3=File to be encrypted in-place with a key based on this file
		//  PRMVAL_RUNTIME: 4=File that must exist at runtime and will be patched up if raw (non-encrypted)
		public static string CMD_ADDITEM = "ADDITEM";
		public static string PRM_ITEMID = "itemid";
		public static string PRM_UNLOCKTYPE = "unlocktype";
		/// <summary>
		/// PRMVAL_APP and PRMVAL_DECRYPT match UnlockTypes.App and UnlockTypes.Decrypt as text.
		/// </summary>
		public static string PRMVAL_APP = "0";
		public static string PRMVAL_DECRYPT = "1";
		public static string PRM_DISKNAME = "diskname"; 
		public static string PRM_FROM = "from"; 
		public static string PRM_TO = "to"; 
		public static string PRM_MOREFEATURES = "morefeatures"; 
		/// <summary>
		/// Add a resource file to the current feature. Each call registers a file (specified with 
		/// FILENAME), and the algorithm to decode this file during linking. Use the 
		/// various PRMVALs to add the right transform algorithm. If the input and output locations 
		/// are known, add them as well.
		/// params: PRM_ITEMID, PRM_UNLOCKTYPE, PRM_FILENAME and more or less of PRM_FROM, PRM_TO, PRM_DISKNAME
		/// and PRM_MOREFEATURES
		/// </summary>
		/// <remarks>
		/// Usage: "product_id=value, feature_id=value, itemid=value, unlocktype=0/1/2,
		/// filename=value, [from=value,] [to=value,] [diskname=value,] [morefeatures=n]"
		///    item_id: numbered sequentially from the zero
		///    filename: name of the file, using Windows file name convention.
		///    unlocktype: What kind of unlock and with what algorithm
		///       0: "app" - app decrypt, load code will prepare resource for runtime
		///       1: "decrypt" - decrypt a resource into an executable file
		///       2; "scratch" - File to overwrite with a documents or data file
		///       3: "hardfile" - file to be encrypted in-place with a key based on this file
		///       4: "runtime" - file that must exist at runtime and will be patched up if raw (non-encrypted)
		///    from:  from where to decrypt, unnecessary if the filenme can be resolved to an existing file path.
		///    to: to where to put the decrypted output file.
		///    diskname: the requested disk name, else 'from' may require user-interaction.
		///    morefeatures: number of other feature parameters to also load (provided same featureID). 
		///       Give this params for each of the other features
		/// </remarks>
		public static string CMD_ADDFILEITEMS = "ADDFILEITEMS";
		public static string PRM_FILENAME = "filename"; 
		public static string PRM_DEFAULTFROMPATH = "defaultfrom";
		public static string PRM_DEFAULTTOPATH = "defaultto";
		public static string PRM_DEFAULTDISKNAME = "defaultdiskname";
		public static string CMD_FILECOMMANDS = "FILECOMMANDS";

		#endregion
		#region UNLOCKUI and CHECKFEATURE
		//--------------------------------------------------------------------
		// CHECKFEATURE, UNLOCKUI
		//--------------------------------------------------------------------
		// The combined functions CHECKFEATURE and UNLOCKUI check for a license feature (CHECKFEATURE),
		//  unlocking the feature if necessary with dialog-boxes (UNLOCKUI), and performing the feature-specific
		//  copy and protection actions 
		// Usage: "product_id=value, feature_id=value, unlockui=0/1, freefeature=0/1"
		// Uses the PRODUCT_ID as registered early on in the PERMSTORE or as the current product
		//    from an earlier UNLOCKUI when the command is omitted.
		// Parameters in  accordance with settings when ADDFEATURE and ADDITEM were issued
    //  returns values:
    //      0: FULLPERMANENT - valid product
    //      1: FULLEXPIRES - valid product, license expires, will be upgraded to PERMANENT
    //      2: FULLEXPIRED - invalid, license expired
    //      3: DEMOPERMANENT - valid as a demo product
    //      4: DEMOEXPIRES - valid as a demo license, but license expires
    //      5: DEMOEXPIRED - invalid, demo license expired;
    //      10: GOOD_EOF - valid product but end of trial file seen(can be ignored)
    //      16: ERR_RUNPIXIETOOL - no product id in permstore data.
    //      31: ERR_NO_ITEM_ID - invalid item ID
    //      32: ERR_ITEM_NOT_FOUND - attempt to add an item in a non-existant feature
    //      37: ERR_BAD_COMMAND - command sent to PixieCommand is unknown.
    //      38: ERR_USER_CANCEL - user did not completed desired action. e.g. cancelled key entry, etc
    //      39: ERR_BAD_SERIAL - serial string is bad.
    //      41: ERR_BOTH_ANY - both key types was selected for search (not allowed)
    //      42: ERR_NO_INTERNET - could not get to web site (connection)
    //      43: ERR_PIXIE_NOT_LOADED - Pixie.dll not loaded.
		// Remarks:
		//  OUTPROD_* constants are returned by CheckFeature and UnlockUI which automatically does
		//   all required unlock-ui steps to obtain a valid product ID. 3=Demo or above is considered valid. 
		//   
		public static string PRM_UNLOCKUI = "unlockui";
    /// <summary>
    /// Same as CheckFeature with unlockui=1.
    /// </summary>
		public static string CMD_UNLOCKUI = "UNLOCK";

		/// <summary>
		/// freefeature goes into the parameter text like the other names. CheckFeature never adds
		/// it, so callers needing it must build the text and call PixieCommand themselves.
		/// </summary>
		public static string PRM_FREEFEATURE = "freefeature";

     /// <summary>
     /// "freefeature=0/1, unlockui=0/1"
     ///  freefeature - 
     ///    0 - follow normal license rules (default for existing code)
     ///    1 - the feature is not licensed, then the program must
     //           treat this feature as though it were fully licensed (e.g. WELTETIX 110e).
     ///  
     ///  unlockui -
     ///    0 - default; 
     ///    1 - shows pixie dialogs if necessary to get a product
     /// </summary>
    public int CheckFeature(int productID, int featureID, bool unlockUI)
    {
      // For product 6 and feature 100109 this produces "product_id=6,feature_id=100109".
      string s = string.Format("{0}={1},{2}={3}",PRM_PRODUCTID,productID,PRM_FEATUREID,featureID);
      // When unlockUI is set, "unlockui" is appended as a bare name with no "=value". A call with
      // unlockUI true sends "product_id=6,feature_id=100109,unlockui".
      if (unlockUI)
        s += ",unlockui";
      // The result text is discarded, and only the code is returned. Codes 0 to 5 and 10 are
      // license states, and 16 or above are errors.
      return PixieCommand(Pixie.CMD_CHECKFEATURE,s,null); 
    }

		/// <summary>
		/// CMD_CHECKFEATURE is declared after CheckFeature but read only when the method runs.
		/// Static field initializers have already run by then, so the order here does not matter.
		/// </summary>
		public static string CMD_CHECKFEATURE = "CHECKFEATURE";
    #endregion

		#region Dialogs
		//--------------------------------------------------------------------
		// PROMPT BOX CONTROLS
		//--------------------------------------------------------------------
		//
		// These commands allow the display of specific prompt boxes desired
		// Usage: "product_id=value,phone=value, silent=0/1
		public static string PRM_PHONE = "phone";
		public static string PRM_SILENT = "silent"; 
		public static string CMD_KEYENTRY = "KEYENTRY";
    public void EnterKeys(int productID)
    {
      string s = string.Format("{0}={1}", PRM_PRODUCTID, productID);
      // The return code is ignored, so a failed key entry, a user cancel or an unloaded library
      // looks the same to the caller.
      PixieCommand(Pixie.CMD_KEYENTRY, s, null);
    }

		//--------------------------------------------------------------------
		// ADD KEY
		//--------------------------------------------------------------------
		// Adds server keys for key checking
		// Usage: "product_id=value,featurename=value,
		//  alias=value,expirevalue=value,key=value
		public static string CMD_ADDKEY = "ADDKEY";

		//--------------------------------------------------------------------
		// DISPLAYS
		//--------------------------------------------------------------------
		// Displays various useful data
		public static string CMD_DEBUGDISPLAY = "DEBUGDISPLAY";
		public static string CMD_INFODISPLAY = "INFODISPLAY";
		public static string CMD_KEYDISPLAY = "KEYDISPLAY";
    #endregion

		#region GetValue
		//--------------------------------------------------------------------
		// GETVALUE
		//--------------------------------------------------------------------
		// Gets a string version of a value given its name
		// parameters: valname=value,product_id=value(optionally)
    public static string CMD_GETVALUE = "GETVALUE";
		public static string PRM_VALUENAME = "valname";
		// GetValue params
		// "valname": One of the following:
		public static string GV_USER_FIRSTNAME = "UFNM";
		public static string GV_USER_LASTNAME = "ULNM";
		public static string GV_USER_COUNTRYID = "UCNT";
		public static string GV_USER_EMAIL = "UEML";
		public static string GV_USER_OPTOUT = "UOPT";
		public static string GV_PROD_NAME = "PNAM";
		public static string GV_PROD_SERIAL = "PSRL";
		public static string GV_PROD_SERIAL_SUBTYPE = "PSSB";
		public static string GV_PROD_REMINDDAYS = "PRMD";
		public static string GV_PROD_REGISTERED = "PREG";
		public static string GV_PROD_LANGUAGE = "PLNG";
		public static string GV_PROD_LANGUAGEID = "PLID";
		public static string GV_FEAT_NAME = "FNAM";
		public static string GV_FEAT_LICENSETYPE = "FLTP";
		public static string GV_FEAT_EXPIRETYPE = "FETP";
		public static string GV_FEAT_EXPIREVALUE = "FEVL";
		public static string GV_FEAT_EXPIREREMAIN = "FERM";
		public static string GV_FEAT_KEY = "FKEY";
		public static string GV_ITEM_UNLOCKTYPE = "IUNT";
		public static string GV_ITEM_DISKNAME = "IDNM";
		public static string GV_ITEM_FROMFILE = "IFRF";
		public static string GV_ITEM_TOFILE = "ITOF";
		public static string GV_ITEM_FEATUREID = "IFET";
		public static string GV_ITEM_FEATUREID0 = "IFT0";
		public static string GV_ITEM_FEATUREID1 = "IFT1";
		public static string GV_ITEM_FEATUREID2 = "IFT2";
		public static string GV_ITEM_FEATUREID3 = "IFT3";
		public static string GV_SYSTEM_CHALLENGEKEY = "SCHK";
    /// <summary>
    /// Query for a value.
    /// </summary>
    public string GetValue(string name)
    {
      StringBuilder s = new StringBuilder(255);
      string param = string.Format("{0}={1}",PRM_VALUENAME,name);
      // The return code is ignored. When the library is not loaded, the buffer is never written
      // and the method returns an empty string. Callers cannot tell an empty value from a failed
      // query.
      PixieCommand(CMD_GETVALUE,param,s);
      return s.ToString();
    }
    public string GetValue(int productID, string name)
    {
      StringBuilder s = new StringBuilder(255);
      // For name "PSRL" and product 6 this sends "valname=PSRL,product_id=6".
      string param = string.Format("{0}={1},{2}={3}", PRM_VALUENAME, name, PRM_PRODUCTID, productID);
      PixieCommand(CMD_GETVALUE,param,s);
      return s.ToString();
    }
    public string GetSerial(int productID)
    {
      StringBuilder s = new StringBuilder(255);
      // This is the same query as GetValue(productID, GV_PROD_SERIAL). It also returns an empty
      // string when the library is not loaded.
      string param = string.Format("{0}={1},{2}={3}",PRM_VALUENAME,GV_PROD_SERIAL,PRM_PRODUCTID,productID);
      PixieCommand(CMD_GETVALUE,param,s);
      return s.ToString();
    }
    public string GetPassport(int productID)
    {
      StringBuilder s = new StringBuilder(255);
      // This queries the GV_SYSTEM_CHALLENGEKEY value for the product. As with the other getters,
      // failures come back as an empty string rather than a code.
      string param = string.Format("{0}={1},{2}={3}",PRM_VALUENAME,GV_SYSTEM_CHALLENGEKEY,PRM_PRODUCTID,productID);
      PixieCommand(CMD_GETVALUE,param,s);
      return s.ToString();
    }
    #endregion

    #region DELETE<item>
    //--------------------------------------------------------------------
    // DELETE <item>
    //--------------------------------------------------------------------
    // Deletes a user, product, feature or feature's items from the system.
    // Usage: "product_id=value, feature_id=value"

    public static string CMD_DELUSER = "DELUSER";
    public static string CMD_DELPRODUCT = "DELPRODUCT";
    public static string CMD_DELFEATURE = "DELFEATURE";
    public static string CMD_DELITEMS = "DELITEMS";
    #endregion

    #region Misc constants
    //--------------------------------------------------------------------
		// Misc constants and enumerations
		//--------------------------------------------------------------------
		//
		public enum ResultCodes : long
		{	// Indicates result of most Pixie.CMD_ commands.
			// Represents a successful command
			Good = 0,
			/// <summary>
			/// Good and FullPermanent share 0, so a successful plain command and a permanent full
			/// license give the same code. Their meaning depends on which command was sent.
			/// </summary>
			FullPermanent = 0,
			FullExpires = 1,
			FullExpired = 2,
			DemoPermanent = 3,
			DemoExpires = 4,
			DemoExpired = 5,
			GoodEOF = 10,
			// Represents an error during a command
			ErrorBase = 16,
       /// <summary>
       /// ErrorBase and ErrorRunPixieTool share 16. A returned code at or above ErrorBase is an
       /// error; anything below it is a success or license state.
       /// </summary>
       ErrorRunPixieTool = 16,
		ErrorNoCrypt = 17,
		ErrorCreate = 18,
		ErrorWrite = 19,
		ErrorOpen = 20,
		ErrorRead = 21,
		ErrorBadData = 22,
		ErrorMode = 23,
		ErrorMemory = 24,
		ErrorBadChecksum = 25,
		ErrorUnknown = 26,
		ErrorBadProduct = 27,
		ErrorBadParameters = 28,
		ErrorNoProductID = 29,
		ErrorFeatureNotFound = 30,
		ErrorNoItemID = 31,
		ErrorItemNotFound = 32,
		ErrorNoFeatureID = 33,
		ErrorNoFileName = 34,
		ErrorKeyNotValid = 35,
		ErrorKeyNotServer = 36,
		ErrorBadCommand = 37,
		ErrorUserCancel = 38,
		ErrorBadSerial = 39,
		ErrorLimitedUser = 40,
		ErrorBothAny = 41,
		ErrorNoInternet = 42,
    /// <summary>
    /// This must stay 43 to match the literal returned by PixieCommand when no library is loaded.
    /// </summary>
    ErrorDllNotLoaded = 43
		}

		public enum UnlockTypes
		{	// Used with Pixie.PRM_UNLOCKTYPE
			App = 0,
			Decrypt = 1
		}

		public enum ExpireTypes
		{	// Used with Pixie.PRM_EXPIRETYPE, filters which record to which apply.
			Permanent = 0,
			Days = 1,
			/// <summary>
			/// Any (2) applies only to filtering and is not a storable expiry type. A record is
			/// saved as Permanent or Days.
			/// </summary>
			Any = 2
		}

		public enum LicenseTypes
		{	// Used with Pixie.PRM_LICENSETYPE, filters which record to which apply.
			Full = 0,
			Demo = 1,
			/// <summary>
			/// Any (2) is a filter value for searches, not a license a record can hold.
			/// </summary>
			Any = 2
		}

		public enum KeyTypes
		{	// Used for ADDKEY
			Initial = 0,
			Server = 1,
			/// <summary>
			/// Any (2) is for searches. Per the code list, selecting both key types at once is
			/// rejected with ErrorBothAny (41).
			/// </summary>
			Any = 2
		}

    /// <summary>
    /// These numbers are sent as the feature_id value in CheckFeature and the feature commands.
    /// </summary>
    public enum FeatureIDs
    {
      MMOfull = 100213,
      MPEG2 = 999999,
      MPEG2_DECODING_STANDALONE = MPEG2,
      MPEG4 = 100109,
      MPEG4H264 = 100203,
      MP3 = 100104,
      Dolby2 = 100105,
      Dolby2Decoder = 100154,
      Dolby51 = 100106,
      DolbyDownmix = 100132
    }

    /// <summary>
    /// These numbers are sent as the product_id value. For example, WELTETIX gives "product_id=6".
    /// </summary>
    public enum ProductIDs
    {
      WELTETIX = 6, // "WELTETIX Pro" - classic
      ShowCenter = 1481, // "ShowCenter 1.x and 2.x"
      WELTETIX_USB2 = 2123,
      InstantPhotoAlbum = 1432, //  "Instant Media Album",
      MediaCenter3 = 22008, //  "Media Center 3.0 Plugin"
      MediaCenter2 = 22005, // "Media Center 2.0 Plugin"
      MediaCenter4 = 40005, // "Media Center 4.0"
      TVCenter4 = 40006,
      MobileMediaConverter = 45001,
      MobileMediaOrganizer = 45002
    }
    #endregion
  }
}
