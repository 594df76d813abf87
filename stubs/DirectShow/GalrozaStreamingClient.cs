// Stand-in for the maker's network source filter (the streaming client). Load(url) and a change
// of channel or profile send an HTTP GET of the stream URL on a worker thread and notify the
// registered callbacks: Buffering once the server answers, then Done once the first bytes of the
// stream have arrived; a failure notifies Error with its HRESULT (403 gives E_ACCESSDENIED, the
// tuner being busy). There is no decoder here, so the stream is not played: the connection is
// closed after the first bytes and the output pin offers a media type of unknown format.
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
			AddPin("Output", PinDirection.Output, new AMMediaType());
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
					using (Stream stream = response.GetResponseStream())
						stream.Read(new byte[4096], 0, 4096);
					// The stream is live and endless: stop receiving it.
					webRequest.Abort();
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
