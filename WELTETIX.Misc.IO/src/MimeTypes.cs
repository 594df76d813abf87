/*
 * Holds the MIME type strings that MimeTypeHelper uses, as static readonly fields that are read at
 * run time rather than compiled into callers the way constants would be.
 */
namespace WELTETIX.Misc.IO
{
	/// <summary>
	/// Summary description for MimeTypes.
	/// </summary>
	public class MimeTypes
	{
		public static readonly string Audio_MPEG	= "audio/mpeg";
		public static readonly string Audio_MP4		= "audio/mp4";
		public static readonly string Audio_WMA		= "audio/x-ms-wma";
		public static readonly string Audio_WAV		= "audio/wav";
		/// <summary>
		/// Carries its sample rate and channel parameters inside the string, and this whole string
		/// is the key for the reverse lookup to ".raw".
		/// </summary>
		public static readonly string Audio_LPCM	= "audio/L16;rate=44100;channels=2";
		public static readonly string Audio_OGG		= "audio/x-ogg";
		public static readonly string Video_AVI		= "video/x-msvideo";
		public static readonly string Video_ASF		= "video/x-ms-asf";
		public static readonly string Video_WMV		= "video/x-ms-wmv";
		public static readonly string Video_MPEG2	= "video/mpeg";
		public static readonly string Video_MPEG4	= "video/mp4";
		public static readonly string Video_MPEG4TS	= "video/x-mpeg";
		public static readonly string Video_MOV		= "video/quicktime";
		public static readonly string Video_3GPP	= "video/3gpp";
		public static readonly string Video_3GPP2	= "video/3gpp2";
		public static readonly string Video_DVRMS	= "video/x-ms-dvr";
		/// <summary>
		/// The mixed case is kept when this is returned from an extension lookup, while the reverse
		/// table stores it lowercased.
		/// </summary>
		public static readonly string Video_TS		= "video/MP2T";
		public static readonly string Video_FLV		= "video/x-flv";
		/// <summary>
		/// Maps to the generic binary content type rather than to a video subtype.
		/// </summary>
		public static readonly string Video_IPHONE	= "application/octet-stream";
		public static readonly string Image_PNG		= "image/png";
		public static readonly string Image_TIF		= "image/tif";
		public static readonly string Image_GIF		= "image/gif";
		public static readonly string Image_JPEG	= "image/jpeg";
		public static readonly string Image_BMP		= "image/bmp";
		public static readonly string Playlist_M3U	= "audio/x-mpegurl";
		/// <summary>
		/// Also mixed case, so GetExtensionFromMimeType finds ".m3u8" for any casing of it.
		/// </summary>
		public static readonly string Playlist_M3U8	= "application/x-mpegURL";
		public static readonly string Playlist_ASX	= "audio/x-ms-asx";
		public static readonly string Text_HTML		= "text/html";
		public static readonly string Text			= "text/plain";
		public static readonly string Text_XML		= "text/xml";
        public static readonly string Text_UTF8     = "application/x-www-form-urlencoded";
	    public static readonly string Application_XML = "application/xml";
        public static readonly string Application_JSON = "application/json";


		/// <summary>
		/// All members are static, so instances carry no state.
		/// </summary>
		public MimeTypes()
		{
		}
	}
}
