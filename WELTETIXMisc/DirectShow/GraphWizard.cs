using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;

namespace WELTETIX.Misc.DirectShow
{
	public delegate void GraphNotifyEventHandler(object sender, EventCode code, int param1, int param2);
	public delegate void GraphWizardEventHandler(object sender);

	/// <summary>
	/// Builds a DirectShow graph from source and destination objects. The graph is created on
	/// first use; an object added to SourceObjects or DestinationObjects resolves its filter and
	/// the filter joins the graph at once, as does a Filter added to Filters. RenderSourceObjects
	/// connects the sources' output pins to the destinations' input pins. DestroyGraph destroys
	/// the objects' filters, empties the lists and drops the graph.
	/// </summary>
	public class GraphWizard : IDisposable
	{
		/// <summary>
		/// Graph events, raised on the thread that created the graph (the UI thread).
		/// </summary>
		public event GraphNotifyEventHandler Notify;

		/// <summary>
		/// Raised by EndRender; handlers are dropped with the graph.
		/// </summary>
		public event GraphWizardEventHandler RenderDone;

		private IGraphBuilder mGraphBuilder;
		private Timer mEventTimer;
		private GraphList<IGraphSourceObject> mSourceObjects;
		private GraphList<IGraphDestinationObject> mDestinationObjects;
		private GraphList<Filter> mFilters;

		public GraphWizard()
		{
			mSourceObjects = new GraphList<IGraphSourceObject>(AddObject);
			mDestinationObjects = new GraphList<IGraphDestinationObject>(AddObject);
			mFilters = new GraphList<Filter>(AddFilter);
		}

		public void Dispose()
		{
			DestroyGraph();
		}

		public IGraphBuilder IGraphBuilder
		{
			get
			{
				if (mGraphBuilder == null)
				{
					mGraphBuilder = (IGraphBuilder)new FilterGraph();

					// Graph events are fetched on this thread, when the graph offers them.
					if (mGraphBuilder is IMediaEvent)
					{
						mEventTimer = new Timer();
						mEventTimer.Interval = 100;
						mEventTimer.Tick += OnEventTimerTick;
						mEventTimer.Start();
					}
				}
				return mGraphBuilder;
			}
		}

		public IList<IGraphSourceObject> SourceObjects
		{
			get { return mSourceObjects; }
		}

		public IList<IGraphDestinationObject> DestinationObjects
		{
			get { return mDestinationObjects; }
		}

		public IList<Filter> Filters
		{
			get { return mFilters; }
		}

		#region Rendering

		public void BeginRender()
		{
			// Filters are connected in a stopped graph.
			IMediaControl mediaControl = IGraphBuilder as IMediaControl;
			if (mediaControl != null)
				mediaControl.Stop();
		}

		/// <summary>
		/// Connects every free output pin of the sources to the next free input pin of the
		/// destinations; pins left over stay unconnected.
		/// </summary>
		public void RenderSourceObjects()
		{
			foreach (IGraphSourceObject source in mSourceObjects)
			{
				if (source == null || source.Filter == null)
					continue;

				foreach (Pin outPin in source.Filter.OutPins)
				{
					if (IsConnected(outPin.IPin))
						continue;

					Pin inPin = FreeDestinationPin();
					if (inPin == null)
						return;

					DsError.ThrowExceptionForHR(IGraphBuilder.Connect(outPin.IPin, inPin.IPin));
				}
			}
		}

		public void EndRender()
		{
			if (RenderDone != null)
				RenderDone(this);
		}

		/// <summary>
		/// Puts the filter in front of the given input pin: what fed the pin feeds the filter's
		/// first input pin, and the filter's first output pin feeds the pin.
		/// </summary>
		public void RenderFilter(Filter filter, Pin inPin)
		{
			IPin upstream;
			if (inPin.IPin.ConnectedTo(out upstream) == 0 && upstream != null)
			{
				DsError.ThrowExceptionForHR(IGraphBuilder.Disconnect(upstream));
				DsError.ThrowExceptionForHR(IGraphBuilder.Disconnect(inPin.IPin));
				DsError.ThrowExceptionForHR(IGraphBuilder.Connect(upstream, filter.InPins[0].IPin));
				Filter.Release(upstream);
			}
			DsError.ThrowExceptionForHR(IGraphBuilder.Connect(filter.OutPins[0].IPin, inPin.IPin));
		}

		private Pin FreeDestinationPin()
		{
			foreach (IGraphDestinationObject destination in mDestinationObjects)
			{
				if (destination == null || destination.Filter == null)
					continue;

				foreach (Pin inPin in destination.Filter.InPins)
				{
					if (!IsConnected(inPin.IPin))
						return inPin;
				}
			}
			return null;
		}

		private static bool IsConnected(IPin pin)
		{
			IPin other;
			bool connected = pin.ConnectedTo(out other) == 0 && other != null;
			Filter.Release(other);
			return connected;
		}

		#endregion

		#region Graph objects

		private void AddObject(IGraphObject graphObject)
		{
			// A missing object (e.g. a view that renders nothing) is kept as a place holder.
			if (graphObject == null)
				return;

			if (graphObject.ResolveFilter(this) && graphObject.Filter != null)
				DsError.ThrowExceptionForHR(IGraphBuilder.AddFilter(graphObject.Filter.IBaseFilter, graphObject.Name));
		}

		private void AddFilter(Filter filter)
		{
			if (filter != null && filter.IBaseFilter != null)
				DsError.ThrowExceptionForHR(IGraphBuilder.AddFilter(filter.IBaseFilter, filter.Name));
		}

		public void DestroyGraph()
		{
			List<IGraphObject> graphObjects = new List<IGraphObject>();
			graphObjects.AddRange(mSourceObjects);
			graphObjects.AddRange(mDestinationObjects);

			foreach (IGraphObject graphObject in graphObjects)
			{
				if (graphObject == null)
					continue;
				if (graphObject.Filter != null)
					RemoveFromGraph(graphObject.Filter);
				graphObject.DestroyFilter(this);
			}

			foreach (Filter filter in mFilters)
			{
				if (filter == null)
					continue;
				RemoveFromGraph(filter);
				filter.Dispose();
			}

			mSourceObjects.Clear();
			mDestinationObjects.Clear();
			mFilters.Clear();
			RenderDone = null;

			if (mEventTimer != null)
			{
				mEventTimer.Dispose();
				mEventTimer = null;
			}

			Filter.Release(mGraphBuilder);
			mGraphBuilder = null;
		}

		private void RemoveFromGraph(Filter filter)
		{
			if (mGraphBuilder != null && filter.IBaseFilter != null)
				mGraphBuilder.RemoveFilter(filter.IBaseFilter);
		}

		#endregion

		/// <summary>
		/// Writes a text description of the graph: each filter with its pins and what they are
		/// connected to.
		/// </summary>
		public void SaveGraph(string path)
		{
			List<Filter> filters = new List<Filter>();
			foreach (IGraphObject graphObject in mSourceObjects)
				if (graphObject != null && graphObject.Filter != null) filters.Add(graphObject.Filter);
			foreach (IGraphObject graphObject in mDestinationObjects)
				if (graphObject != null && graphObject.Filter != null) filters.Add(graphObject.Filter);
			foreach (Filter filter in mFilters)
				if (filter != null) filters.Add(filter);

			using (StreamWriter writer = new StreamWriter(path))
			{
				foreach (Filter filter in filters)
				{
					writer.WriteLine(filter.Name);
					foreach (Pin pin in Pins(filter))
					{
						IPin other;
						string connection = "not connected";
						if (pin.IPin.ConnectedTo(out other) == 0)
						{
							foreach (Filter otherFilter in filters)
								foreach (Pin otherPin in Pins(otherFilter))
									if (otherPin.IPin == other)
										connection = (pin.Direction == PinDirection.Input ? "<- " : "-> ") + otherFilter.Name + "." + otherPin.Name;
							Filter.Release(other);
						}
						writer.WriteLine("\t{0} {1} {2}", pin.Direction, pin.Name, connection);
					}
				}
			}
		}

		private static List<Pin> Pins(Filter filter)
		{
			List<Pin> pins = new List<Pin>(filter.InPins);
			pins.AddRange(filter.OutPins);
			return pins;
		}

		private void OnEventTimerTick(object sender, EventArgs e)
		{
			IMediaEvent mediaEvent = mGraphBuilder as IMediaEvent;
			EventCode code;
			int param1, param2;

			while (mediaEvent != null && mediaEvent.GetEvent(out code, out param1, out param2, 0) == 0)
			{
				if (Notify != null)
					Notify(this, code, param1, param2);
				mediaEvent.FreeEventParams(code, param1, param2);
			}
		}

		/// <summary>
		/// A list that hands each added item to the wizard before keeping it.
		/// </summary>
		private class GraphList<T> : Collection<T>
		{
			private Action<T> mAdded;

			public GraphList(Action<T> added)
			{
				mAdded = added;
			}

			protected override void InsertItem(int index, T item)
			{
				base.InsertItem(index, item);
				mAdded(item);
			}
		}
	}
}
