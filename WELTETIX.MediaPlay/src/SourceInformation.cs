/*
 * String-keyed property bag for a media source. The constants give the key names, and callers cast
 * the stored objects themselves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace WELTETIX.MediaPlay
{
	public class SourceInformation : Dictionary<string, Object>
	{
		public const string Size = "Size";
		public const string VideoBitrate = "VideoBitrate";
		public const string PreferredAspectRatio = "PreferredAspectRatio";
	}
}
