// Stand-in for the plumbing DirectShow gives every filter: the filter state driven by the graph
// (IMediaFilter), the pins and their connections (IPin) and the enumerators. The live stand-in
// filters (VideoRendererDefault, AsyncReader, GalrozaStreamingClient) are built on it.
using System.Collections.Generic;

namespace WELTETIX.Misc.DirectShow
{
	public abstract class StandInFilter : IBaseFilter
	{
		private readonly List<IPin> mPins = new List<IPin>();
		private FilterStates mState;

		protected void AddPin(string id, PinDirection direction, AMMediaType mediaType)
		{
			mPins.Add(new StandInPin(id, direction, mediaType));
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
	}

	internal class StandInPin : IPin
	{
		private const int S_FALSE = 1;
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
		private const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);

		private readonly string mId;
		private readonly PinDirection mDirection;
		private readonly AMMediaType mMediaType;
		private StandInPin mConnected;

		public StandInPin(string id, PinDirection direction, AMMediaType mediaType)
		{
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
			return 0;
		}

		public int Disconnect()
		{
			if (mConnected == null)
				return S_FALSE;
			mConnected = null;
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
