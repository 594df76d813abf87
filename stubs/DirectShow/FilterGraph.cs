// Stand-in for DirectShow's filter graph manager. It holds the filters and their connections,
// drives the filters' state (run, pause, stop), and keeps the volume and the video window
// settings; there is no native video window here, the view's own panel is the video area.
// IBasicVideo2 is forwarded to the video renderer in the graph; the events the filters send are
// queued for IMediaEvent, which answers at once (the caller polls).
using System;
using System.Collections.Generic;

namespace WELTETIX.Misc.DirectShow
{
	public class FilterGraph : IGraphBuilder, IMediaControl, IMediaFilter, IBasicAudio, IVideoWindow, IBasicVideo2, IMediaEvent, IMediaEventSink
	{
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		private const int E_ABORT = unchecked((int)0x80004004);
		private const int E_POINTER = unchecked((int)0x80004003);
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);

		private readonly List<IBaseFilter> mFilters = new List<IBaseFilter>();
		private readonly Queue<int[]> mEvents = new Queue<int[]>();
		private FilterStates mState;
		private int mVolume;
		private IntPtr mOwner;
		private IntPtr mMessageDrain;
		private int mWindowStyle;
		private int mFullScreenMode;
		private System.Drawing.Rectangle mWindowPosition;

		#region IGraphBuilder

		public int AddFilter(IBaseFilter pFilter, string pName)
		{
			if (pFilter == null)
				return E_POINTER;
			if (!mFilters.Contains(pFilter))
			{
				mFilters.Add(pFilter);
				pFilter.JoinFilterGraph(this, pName);
			}
			return 0;
		}

		public int RemoveFilter(IBaseFilter pFilter)
		{
			if (!mFilters.Remove(pFilter))
				return VFW_E_NOT_FOUND;

			// A filter leaves the graph stopped and with its pins disconnected.
			pFilter.Stop();
			pFilter.JoinFilterGraph(null, null);
			IEnumPins pins;
			pFilter.EnumPins(out pins);
			IPin[] pin = new IPin[1];
			int fetched;
			while (pins.Next(1, pin, out fetched) == 0)
			{
				IPin other;
				if (pin[0].ConnectedTo(out other) == 0)
				{
					other.Disconnect();
					pin[0].Disconnect();
				}
			}
			return 0;
		}

		public int Disconnect(IPin ppin)
		{
			return ppin != null ? ppin.Disconnect() : E_POINTER;
		}

		public int Connect(IPin ppinOut, IPin ppinIn)
		{
			if (ppinOut == null || ppinIn == null)
				return E_POINTER;
			// Only a direct connection of the two pins is tried here, unlike DirectShow's
			// IGraphBuilder.Connect, which falls back to intelligent connect and inserts
			// intermediate filters when the pins cannot connect directly.
			return ppinOut.Connect(ppinIn, null);
		}

		#endregion

		#region IMediaControl, IMediaFilter

		public int Run()
		{
			return SetState(FilterStates.State_Running);
		}

		public int Pause()
		{
			return SetState(FilterStates.State_Paused);
		}

		public int Stop()
		{
			return SetState(FilterStates.State_Stopped);
		}

		/// <summary>
		/// tStart is ignored in this stub; in DirectShow it is the reference time at which the
		/// stream starts.
		/// </summary>
		int IMediaFilter.Run(long tStart)
		{
			return Run();
		}

		/// <summary>
		/// Always answers at once with the last state set, ignoring msTimeout; DirectShow can
		/// instead report a transition still in progress with VFW_S_STATE_INTERMEDIATE.
		/// </summary>
		public int GetState(int msTimeout, out int pfs)
		{
			pfs = (int)mState;
			return 0;
		}

		public int SetSyncSource(IReferenceClock clock)
		{
			foreach (IBaseFilter filter in mFilters)
				filter.SetSyncSource(clock);
			return 0;
		}

		private int SetState(FilterStates state)
		{
			foreach (IBaseFilter filter in mFilters)
			{
				int hr = state == FilterStates.State_Running ? filter.Run(0) : state == FilterStates.State_Paused ? filter.Pause() : filter.Stop();
				if (hr < 0)
					return hr;
			}
			mState = state;
			return 0;
		}

		#endregion

		#region IBasicAudio

		public int put_Volume(int lVolume)
		{
			// -10000 (silence) to 0 (full), in hundredths of a decibel.
			if (lVolume < -10000 || lVolume > 0)
				return E_INVALIDARG;
			mVolume = lVolume;
			return 0;
		}

		#endregion

		#region IBasicVideo2

		private IBasicVideo2 VideoRenderer
		{
			get { return mFilters.Find(delegate(IBaseFilter filter) { return filter is IBasicVideo2; }) as IBasicVideo2; }
		}

		public int GetVideoSize(out int pWidth, out int pHeight)
		{
			pWidth = pHeight = 0;
			return VideoRenderer != null ? VideoRenderer.GetVideoSize(out pWidth, out pHeight) : E_NOINTERFACE;
		}

		public int BitRate(out int pBitRate)
		{
			pBitRate = 0;
			return VideoRenderer != null ? VideoRenderer.BitRate(out pBitRate) : E_NOINTERFACE;
		}

		public int GetPreferredAspectRatio(out int plAspectX, out int plAspectY)
		{
			plAspectX = plAspectY = 0;
			return VideoRenderer != null ? VideoRenderer.GetPreferredAspectRatio(out plAspectX, out plAspectY) : E_NOINTERFACE;
		}

		#endregion

		#region IMediaEvent, IMediaEventSink

		public int Notify(EventCode evCode, int param1, int param2)
		{
			lock (mEvents)
				mEvents.Enqueue(new int[] { (int)evCode, param1, param2 });
			return 0;
		}

		public int GetEvent(out EventCode lEventCode, out int lParam1, out int lParam2, int msTimeout)
		{
			int[] e = null;
			lock (mEvents)
			{
				if (mEvents.Count > 0)
					e = mEvents.Dequeue();
			}
			lEventCode = e != null ? (EventCode)e[0] : 0;
			lParam1 = e != null ? e[1] : 0;
			lParam2 = e != null ? e[2] : 0;
			return e != null ? 0 : E_ABORT;
		}

		public int FreeEventParams(EventCode lEventCode, int lParam1, int lParam2)
		{
			return 0;
		}

		#endregion

		#region IVideoWindow

		public int put_WindowStyle(int windowStyle)
		{
			mWindowStyle = windowStyle;
			return 0;
		}

		public int put_Owner(IntPtr owner)
		{
			mOwner = owner;
			return 0;
		}

		public int put_MessageDrain(IntPtr drain)
		{
			mMessageDrain = drain;
			return 0;
		}

		public int get_FullScreenMode(out int fullScreenMode)
		{
			fullScreenMode = mFullScreenMode;
			return 0;
		}

		public int put_FullScreenMode(int fullScreenMode)
		{
			mFullScreenMode = fullScreenMode;
			return 0;
		}

		public int SetWindowPosition(int left, int top, int width, int height)
		{
			mWindowPosition = new System.Drawing.Rectangle(left, top, width, height);
			return 0;
		}

		#endregion
	}
}
