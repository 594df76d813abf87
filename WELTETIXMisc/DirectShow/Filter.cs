using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WELTETIX.Misc.DirectShow
{
	/// <summary>
	/// One filter of a graph with its input and output pins, listed when it is wrapped.
	/// </summary>
	public class Filter : IDisposable
	{
		private IBaseFilter mIBaseFilter;
		private string mName;
		private List<Pin> mInPins = new List<Pin>();
		private List<Pin> mOutPins = new List<Pin>();

		public Filter(IBaseFilter filter, string name)
		{
			mIBaseFilter = filter;
			mName = name;

			if (filter == null)
				return;

			IEnumPins enumPins;
			DsError.ThrowExceptionForHR(filter.EnumPins(out enumPins));
			IPin[] pins = new IPin[1];
			int fetched;
			while (enumPins.Next(1, pins, out fetched) == 0 && fetched == 1)
			{
				Pin pin = new Pin(pins[0]);
				if (pin.Direction == PinDirection.Input)
					mInPins.Add(pin);
				else
					mOutPins.Add(pin);
			}
			Release(enumPins);
		}

		public IBaseFilter IBaseFilter
		{
			get { return mIBaseFilter; }
		}

		public string Name
		{
			get { return mName; }
		}

		public IList<Pin> InPins
		{
			get { return mInPins; }
		}

		public IList<Pin> OutPins
		{
			get { return mOutPins; }
		}

		public void Dispose()
		{
			foreach (Pin pin in mInPins)
				Release(pin.IPin);
			foreach (Pin pin in mOutPins)
				Release(pin.IPin);
			mInPins.Clear();
			mOutPins.Clear();

			Release(mIBaseFilter);
			mIBaseFilter = null;
		}

		/// <summary>
		/// Releases a COM object; a managed one is left to the garbage collector.
		/// </summary>
		internal static void Release(object o)
		{
			if (o != null && Marshal.IsComObject(o))
				Marshal.ReleaseComObject(o);
		}
	}

	/// <summary>
	/// One pin of a filter.
	/// </summary>
	public class Pin
	{
		private IPin mIPin;
		private PinDirection mDirection;
		private string mName;

		public Pin(IPin pin)
		{
			mIPin = pin;
			pin.QueryDirection(out mDirection);
			pin.QueryId(out mName);
		}

		public IPin IPin
		{
			get { return mIPin; }
		}

		public PinDirection Direction
		{
			get { return mDirection; }
		}

		public string Name
		{
			get { return mName; }
		}
	}
}
