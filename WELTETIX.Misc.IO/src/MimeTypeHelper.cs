/*
 * Maps file extensions to MIME strings from MimeTypes and back, using two static Hashtables that
 * InitTables fills lazily on the first lookup, and wraps a MIME string into an http-get protocol
 * info string.
 */
using System;
using System.Collections;

namespace WELTETIX.Misc.IO
{
	public class MimeTypeHelper
	{
		static Hashtable	s_ExtToMime;
		static Hashtable	s_MimeToExt;

		/// <summary>
		/// Builds the tables once under a lock on the type, then looks up the lowercased extension
		/// with its dot, so ".MP3" gives "audio/mpeg" and an unknown extension gives null.
		/// </summary>
		public static string GetMimeTypeFromExtension(string ext)
		{
			lock(typeof(MimeTypeHelper))
			{
				if(s_ExtToMime==null)
					InitTables();
			}
			return s_ExtToMime[ext.ToLower()] as string;
		}

		public static string GetProtocolInfoFromExtension(string ext)
		{
			string mime=GetMimeTypeFromExtension(ext);
			if(mime==null)
				return null;
			else
				return GetProtocolInfoFromMimeType(mime);
		}

		/// <summary>
		/// MIME keys were stored lowercased, so "Video/MP2T" still finds ".ts".
		/// </summary>
		public static string GetExtensionFromMimeType(string mime)
		{
			if(s_MimeToExt==null)
				InitTables();
			return s_MimeToExt[mime.ToLower()] as string;
		}	

		public static string GetProtocolInfoFromMimeType(string mime)
		{
			// For "audio/mpeg" this returns "http-get:*:audio/mpeg:*".
			return string.Format("http-get:*:{0}:*",mime);
		}

		private static void AddToMimeTables(string mimeType, string ext)
		{
			// Hashtable.Add throws on a repeated key, so each extension and each lowercased MIME
			// string may be registered only once.
			s_ExtToMime.Add(ext, mimeType);
			s_MimeToExt.Add(mimeType.ToLower(), ext);
		}

		static void InitTables()
		{
			// Extension keys are added as written below, so they must stay lowercase to match the
			// lowercased lookup.
			s_ExtToMime	= new Hashtable();
			s_MimeToExt = new Hashtable();
			
            AddToMimeTables(MimeTypes.Audio_MPEG,   ".mp3" );
			AddToMimeTables(MimeTypes.Audio_MP4,    ".m4a");
			AddToMimeTables(MimeTypes.Audio_WMA,    ".wma");
			AddToMimeTables(MimeTypes.Audio_WAV,    ".wav");
			AddToMimeTables(MimeTypes.Audio_LPCM,   ".raw");
			AddToMimeTables(MimeTypes.Audio_OGG,    ".ogg");
			AddToMimeTables(MimeTypes.Video_AVI,    ".avi");
			AddToMimeTables(MimeTypes.Video_ASF,    ".asf");
			AddToMimeTables(MimeTypes.Video_WMV,    ".wmv");
			AddToMimeTables(MimeTypes.Video_MPEG2,  ".mpg");
			AddToMimeTables(MimeTypes.Video_MPEG4,  ".mp4");
			AddToMimeTables(MimeTypes.Video_MOV,    ".mov");
			AddToMimeTables(MimeTypes.Video_3GPP2,  ".3g2");
			AddToMimeTables(MimeTypes.Video_3GPP,   ".3gp");
			AddToMimeTables(MimeTypes.Video_DVRMS,  ".dvr-ms");
			AddToMimeTables(MimeTypes.Video_TS,     ".ts");
			AddToMimeTables(MimeTypes.Image_PNG,    ".png");
			AddToMimeTables(MimeTypes.Image_TIF,    ".tif");
			AddToMimeTables(MimeTypes.Image_GIF,    ".gif");
			AddToMimeTables(MimeTypes.Image_BMP,    ".bmp");
			AddToMimeTables(MimeTypes.Image_JPEG,   ".jpg");
			AddToMimeTables(MimeTypes.Playlist_M3U, ".m3u");
			AddToMimeTables(MimeTypes.Playlist_M3U8,".m3u8");
			AddToMimeTables(MimeTypes.Playlist_ASX, ".asx");
			AddToMimeTables(MimeTypes.Text,         ".txt");
			AddToMimeTables(MimeTypes.Text_HTML,    ".html");
        }
	}
}
