// Stand-in for DirectShow's file source filter (File Source (Async.)). Load opens the file for
// reading and fails with the system's HRESULT when it cannot; the output pin offers the media
// type given to Load, else one of unknown type (there is no parser or decoder here to read the
// format or the duration from the file).
using System;
using System.IO;

namespace WELTETIX.Misc.DirectShow
{
	public class AsyncReader : StandInFilter, IFileSourceFilter
	{
		public int Load(string pszFileName, AMMediaType pmt)
		{
			try
			{
				File.OpenRead(pszFileName).Dispose();
			}
			catch (Exception ex)
			{
				return ex.HResult;
			}
			AddPin("Output", PinDirection.Output, pmt ?? new AMMediaType());
			return 0;
		}
	}
}
