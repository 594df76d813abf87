// Stand-in for the maker's network source filter (the streaming client). Load(url) and a change
// of channel or profile send an HTTP GET of the stream URL on a worker thread and notify the
// registered callbacks: Buffering once the server answers, then Done once the first bytes of the
// stream have arrived; a failure notifies Error with its HRESULT (403 gives E_ACCESSDENIED, the
// tuner being busy). There is no decoder here, so the stream is not played: the connection is
// closed after the first 4 KB. When these hold an MPEG-2 video sequence header (in the first PES
// packet of a video stream of the transport stream), the output pin offers MPEG-2 video with the
// size, bit rate and aspect ratio read from it; otherwise a media type of unknown format.
// Time-shift is a flag with a buffer clock in ms. The filter always reports the demo version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace WELTETIX.Misc.DirectShow
{
	public class GalrozaStreamingClient : StandInFilter, IFileSourceFilter, IPspClientFilter, IGetSetParam
	{
		public enum ClientParam
		{
			ChannelId,
			Profile
		}

		public enum NotifyType
		{
			Done,
			Error,
			ConnectionLost,
			Buffering
		}

		public enum GetLParams
		{
			IsDemoVersion
		}

		public enum GetStrParams
		{
			ProfileSuggested
		}

		private const int E_FAIL = unchecked((int)0x80004005);
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int E_ACCESSDENIED = unchecked((int)0x80070005);

		private readonly List<IPspClientFilterCallback> mCallbacks = new List<IPspClientFilterCallback>();
		private readonly AMMediaType mMediaType = new AMMediaType();
		private string mUrl;
		private int mRequest;

		// Time-shift buffer: it starts when time-shift is switched on; the position moves on
		// while the graph runs.
		private bool mTimeshift;
		private DateTime mBufferStart;
		private int mPosition;
		private DateTime mRunningSince;

		public GalrozaStreamingClient()
		{
			AddPin("Output", PinDirection.Output, mMediaType);
		}

		#region IFileSourceFilter

		public int Load(string pszFileName, AMMediaType pmt)
		{
			mUrl = pszFileName;
			Request(mUrl);
			return 0;
		}

		#endregion

		#region IGetSetParam

		public int SetStrParam(int id, string value)
		{
			string name;
			switch ((ClientParam)id)
			{
				case ClientParam.ChannelId: name = "ID"; break;
				case ClientParam.Profile: name = "Profile"; break;
				default: return E_NOTIMPL;
			}
			if (mUrl == null)
				return E_FAIL;

			// The stream of the new channel or profile is requested at once, in the same graph.
			Regex parameter = new Regex("([?&]" + name + "=)[^&]*");
			string escaped = Uri.EscapeDataString(value ?? String.Empty);
			mUrl = parameter.IsMatch(mUrl) ? parameter.Replace(mUrl, "${1}" + escaped.Replace("$", "$$"), 1) : mUrl + "&" + name + "=" + escaped;
			Request(mUrl);
			return 0;
		}

		public int GetLParam(int id, out int value)
		{
			value = 0;
			// This filter is the demo version (IsDemoVersion = 0).
			return (GetLParams)id == GetLParams.IsDemoVersion ? 0 : E_NOTIMPL;
		}

		public int GetStrParam(int id, StringBuilder value, ref uint len)
		{
			// No profile to suggest.
			len = 0;
			return (GetStrParams)id == GetStrParams.ProfileSuggested ? 0 : E_NOTIMPL;
		}

		public int SetLParam(int id, int value)
		{
			return E_NOTIMPL;
		}

		#endregion

		#region IPspClientFilter

		public int Register(IPspClientFilterCallback callback)
		{
			lock (mCallbacks)
				mCallbacks.Add(callback);
			return 0;
		}

		public int UnRegister(IPspClientFilterCallback callback)
		{
			lock (mCallbacks)
				mCallbacks.Remove(callback);
			return 0;
		}

		public int GetTimeshift(out int timeshift)
		{
			timeshift = mTimeshift ? 1 : 0;
			return 0;
		}

		public int SetTimeshift(int timeshift)
		{
			lock (this)
			{
				mTimeshift = timeshift > 0;
				mBufferStart = DateTime.Now;
				mRunningSince = mBufferStart;
				mPosition = 0;
			}
			return 0;
		}

		public int GetPositions(out int min, out int cur, out int max)
		{
			lock (this)
			{
				min = 0;
				max = mTimeshift ? (int)(DateTime.Now - mBufferStart).TotalMilliseconds : 0;
				cur = Math.Min(Position, max);
			}
			return 0;
		}

		public int SetPosition(int offset, int origin)
		{
			int min, cur, max;
			GetPositions(out min, out cur, out max);
			lock (this)
			{
				int position = origin == 0 ? min + offset : origin == 1 ? cur + offset : max + offset;
				mPosition = Math.Max(min, Math.Min(max, position));
				mRunningSince = DateTime.Now;
			}
			return 0;
		}

		#endregion

		#region Filter state

		public override int Run(long tStart)
		{
			lock (this)
				mRunningSince = DateTime.Now;
			return base.Run(tStart);
		}

		public override int Pause()
		{
			lock (this)
				mPosition = Position;
			return base.Pause();
		}

		public override int Stop()
		{
			lock (this)
				mPosition = Position;
			return base.Stop();
		}

		private int Position
		{
			get
			{
				if (State != FilterStates.State_Running || !mTimeshift)
					return mPosition;
				return mPosition + (int)(DateTime.Now - mRunningSince).TotalMilliseconds;
			}
		}

		#endregion

		#region Connection

		private void Request(string url)
		{
			// A newer request makes the answer of an older one stale.
			int request = Interlocked.Increment(ref mRequest);
			Thread worker = new Thread(delegate () { Connect(url, request); });
			worker.IsBackground = true;
			worker.Start();
		}

		private void Connect(string url, int request)
		{
			try
			{
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
				using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
				{
					Notify(request, NotifyType.Buffering, 0);
					byte[] data = new byte[4096];
					int length = 0, read;
					using (Stream stream = response.GetResponseStream())
						while (length < data.Length && (read = stream.Read(data, length, data.Length - length)) > 0)
							length += read;
					// The stream is live and endless: stop receiving it.
					webRequest.Abort();
					if (request == mRequest)
						ReadFormat(data, length);
				}
				Notify(request, NotifyType.Done, 0);
			}
			catch (WebException ex)
			{
				HttpWebResponse response = ex.Response as HttpWebResponse;
				int hr = response != null && response.StatusCode == HttpStatusCode.Forbidden ? E_ACCESSDENIED : ex.HResult < 0 ? ex.HResult : E_FAIL;
				Notify(request, NotifyType.Error, hr);
			}
			catch (Exception ex)
			{
				Notify(request, NotifyType.Error, ex.HResult < 0 ? ex.HResult : E_FAIL);
			}
		}

		/// <summary>
		/// Finds the sequence header in the transport stream packets read: after the PES header of
		/// the first packet that starts a PES packet of a video stream (stream_id 0xE0-0xEF).
		/// </summary>
		private void ReadFormat(byte[] data, int length)
		{
			for (int i = 0; i + 188 <= length && data[i] == 0x47; i += 188)
			{
				int pid = (data[i + 1] & 0x1f) << 8 | data[i + 2];
				bool payloadUnitStart = (data[i + 1] & 0x40) != 0;
				// The payload follows the adaptation field, if there is one.
				int p = (data[i + 3] & 0x20) != 0 ? i + 5 + data[i + 4] : i + 4;
				if (pid == 0x1fff || !payloadUnitStart || (data[i + 3] & 0x10) == 0 || p + 9 > i + 188)
					continue;
				if (data[p] != 0 || data[p + 1] != 0 || data[p + 2] != 1 || (data[p + 3] & 0xf0) != 0xe0)
					continue;
				p += 9 + data[p + 8];
				if (p + 12 > i + 188 || data[p] != 0 || data[p + 1] != 0 || data[p + 2] != 1 || data[p + 3] != 0xb3)
					continue;

				// horizontal_size (12 bits), vertical_size (12), aspect_ratio_information (4),
				// frame_rate_code (4), bit_rate_value (18, in 400 bit/s), marker, vbv_buffer_size...
				VideoInfoHeader2 format = new VideoInfoHeader2();
				format.Width = data[p + 4] << 4 | data[p + 5] >> 4;
				format.Height = (data[p + 5] & 0x0f) << 8 | data[p + 6];
				format.BitRate = (data[p + 8] << 10 | data[p + 9] << 2 | data[p + 10] >> 6) * 400;
				switch (data[p + 7] >> 4)
				{
					case 2: format.PictAspectRatioX = 4; format.PictAspectRatioY = 3; break;
					case 3: format.PictAspectRatioX = 16; format.PictAspectRatioY = 9; break;
					case 4: format.PictAspectRatioX = 221; format.PictAspectRatioY = 100; break;
					default: format.PictAspectRatioX = format.Width; format.PictAspectRatioY = format.Height; break;	// 1: square pixels
				}
				mMediaType.majortype = MediaType.Video;
				mMediaType.subtype = MediaSubType.MPEG2_VIDEO;
				mMediaType.formattype = FormatType.Mpeg2Video;
				mMediaType.format = format;
				return;
			}
		}

		private void Notify(int request, NotifyType type, int param)
		{
			if (request != mRequest)
				return;
			IPspClientFilterCallback[] callbacks;
			lock (mCallbacks)
				callbacks = mCallbacks.ToArray();
			foreach (IPspClientFilterCallback callback in callbacks)
			{
				// A failing callback must not stop the others or the worker.
				try
				{
					callback.Notify((int)type, param);
				}
				catch
				{
				}
			}
		}

		#endregion
	}
}
