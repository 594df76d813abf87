// Stand-in for the plumbing DirectShow gives every filter: the filter state driven by the graph
// (IMediaFilter), the graph it joined, the pins and their connections (IPin: a connection takes
// the type the output pin offers and the input pin's filter completes it) and the enumerators.
// The live stand-in filters (VideoRendererDefault, AsyncReader, GalrozaStreamingClient) are built
// on it.
using System.Collections.Generic;

namespace WELTETIX.Misc.DirectShow
{
	public abstract class StandInFilter : IBaseFilter
	{
		private readonly List<IPin> mPins = new List<IPin>();
		private FilterStates mState;
		private IGraphBuilder mGraph;

		protected IPin AddPin(string id, PinDirection direction, AMMediaType mediaType)
		{
			StandInPin pin = new StandInPin(this, id, direction, mediaType);
			mPins.Add(pin);
			return pin;
		}

		/// <summary>
		/// The graph the filter is in, null when in none.
		/// </summary>
		protected IGraphBuilder Graph
		{
			get { return mGraph; }
		}

		/// <summary>
		/// Called when an input pin of the filter has been connected with the given type.
		/// </summary>
		internal virtual void CompleteConnect(AMMediaType mediaType)
		{
		}

		/// <summary>
		/// The state the graph last set.
		/// </summary>
		protected FilterStates State
		{
			get { return mState; }
		}

		public virtual int Stop()
		{
			mState = FilterStates.State_Stopped;
			return 0;
		}

		public virtual int Pause()
		{
			mState = FilterStates.State_Paused;
			return 0;
		}

		public virtual int Run(long tStart)
		{
			mState = FilterStates.State_Running;
			return 0;
		}

		public int SetSyncSource(IReferenceClock clock)
		{
			return 0;
		}

		public int EnumPins(out IEnumPins ppEnum)
		{
			ppEnum = new PinEnum(mPins.ToArray());
			return 0;
		}

		public int JoinFilterGraph(IGraphBuilder pGraph, string pName)
		{
			mGraph = pGraph;
			return 0;
		}
	}

	internal class StandInPin : IPin
	{
		private const int S_FALSE = 1;
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
		private const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);

		private readonly StandInFilter mFilter;
		private readonly string mId;
		private readonly PinDirection mDirection;
		private readonly AMMediaType mMediaType;
		private StandInPin mConnected;
		private AMMediaType mConnectionType;

		public StandInPin(StandInFilter filter, string id, PinDirection direction, AMMediaType mediaType)
		{
			mFilter = filter;
			mId = id;
			mDirection = direction;
			mMediaType = mediaType;
		}

		public int Connect(IPin pReceivePin, AMMediaType pmt)
		{
			StandInPin receive = pReceivePin as StandInPin;
			if (receive == null || receive.mDirection == mDirection)
				return E_INVALIDARG;
			if (mConnected != null || receive.mConnected != null)
				return VFW_E_ALREADY_CONNECTED;
			mConnected = receive;
			receive.mConnected = this;
			mConnectionType = receive.mConnectionType = pmt ?? mMediaType;
			receive.mFilter.CompleteConnect(mConnectionType);
			return 0;
		}

		public int Disconnect()
		{
			if (mConnected == null)
				return S_FALSE;
			mConnected = null;
			mConnectionType = null;
			return 0;
		}

		public int ConnectedTo(out IPin ppPin)
		{
			ppPin = mConnected;
			return mConnected != null ? 0 : VFW_E_NOT_CONNECTED;
		}

		public int QueryDirection(out PinDirection pPinDir)
		{
			pPinDir = mDirection;
			return 0;
		}

		public int QueryId(out string id)
		{
			id = mId;
			return 0;
		}

		public int EnumMediaTypes(out IEnumMediaTypes ppEnum)
		{
			ppEnum = new MediaTypeEnum(mMediaType != null ? new AMMediaType[] { mMediaType } : new AMMediaType[0]);
			return 0;
		}

		public int ConnectionMediaType(out AMMediaType pmt)
		{
			pmt = mConnectionType;
			return mConnected != null ? 0 : VFW_E_NOT_CONNECTED;
		}
	}

	internal class Enumerator<T>
	{
		private readonly T[] mItems;
		private int mNext;

		public Enumerator(T[] items)
		{
			mItems = items;
		}

		public int Next(int count, T[] items, out int fetched)
		{
			fetched = 0;
			while (fetched < count && mNext < mItems.Length)
				items[fetched++] = mItems[mNext++];
			return fetched == count ? 0 : 1;
		}
	}

	internal class PinEnum : Enumerator<IPin>, IEnumPins
	{
		public PinEnum(IPin[] pins) : base(pins) { }
	}

	internal class MediaTypeEnum : Enumerator<AMMediaType>, IEnumMediaTypes
	{
		public MediaTypeEnum(AMMediaType[] mediaTypes) : base(mediaTypes) { }
	}
}
