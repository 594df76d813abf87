/*
 * Wraps a DirectShow filter graph as a media player. Setting Source tears down any previous graph,
 * builds a new one from a file path string and the attached video view through a lazily created
 * GraphWizard, and then reapplies volume and mute. Playback commands, position, state and audio
 * settings reach the graph by casting the wizard's graph builder to the DirectShow control,
 * seeking and audio interfaces. Each of these does nothing, or reports defaults, when the builder
 * lacks the interface. Changes are reported through events, and derived players override graph
 * creation, source information, timeshift and parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

using WELTETIX.QUASL;
using WELTETIX.Misc.DirectShow;

namespace WELTETIX.MediaPlay
	{
	/// <summary>
	/// Base class for DirectShow media players
	/// provides IVideoView management
	/// abstracts player specific graph building
	/// </summary>
	public class DsPlayerBase : IMediaPlayer, IDisposable, INotifyPropertyChanged
	{
		#region IMediaPlayer Implementation

		/// <summary>
		/// Every event stores its handlers in a private field. The Synchronized accessors lock on
		/// this instance while adding or removing, but the On methods below read the fields without
		/// that lock.
		/// </summary>
		public event MediaPlayerSourceChangedEventHandler SourceChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { mMediaPlayerSourceChangedEvent += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { mMediaPlayerSourceChangedEvent -= value; }
			}

		public event MediaPlayerTCCapabilitiesChangedEventHandler TCCapabilitiesChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { mMediaPlayerTCCapabilitiesChangedEvent += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { mMediaPlayerTCCapabilitiesChangedEvent -= value; }
			}

		public event MediaPlayerPlayStateChangedEventHandler PlayStateChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { mMediaPlayerPlayStateChangedEvent += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { mMediaPlayerPlayStateChangedEvent -= value; }
			}

		public event MediaPlayerBusyStateChangedEventHandler BusyStateChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { mMediaPlayerBusyStateChangedEvent += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { mMediaPlayerBusyStateChangedEvent -= value; }
			}

		public event MediaPlayerTimeShiftChangedEventHandler TimeShiftChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { mMediaPlayerTimeShiftChangedEvent += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { mMediaPlayerTimeShiftChangedEvent -= value; }
			}

		public event PropertyChangedEventHandler PropertyChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { mPropertyChangedEvent += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { mPropertyChangedEvent -= value; }
			}

		#endregion

		#region Constructor
		
		/// <summary>
		/// The SourceInformation instance is created once and reused. Its getter and DestroyGraph
		/// clear and refill it rather than replacing it.
		/// </summary>
		public DsPlayerBase()
		{
			mSourceInformation = new SourceInformation();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Stop runs outside the mDisposed guard, so every call to Dispose issues it. DestroyGraph
		/// inside Dispose(true) then calls Stop a second time.
		/// </summary>
		public virtual void Dispose()
			{
				// Critical cleanup needed to return the resources to the system even when
				// client is insane enough to call Stop on ActiveSync thread
				Stop(); 
				
				// Complete dispose of the object...
				Dispose(true);
				// tell GC that stuff been cleaned up already...(see IDisposible documentation)
				GC.SuppressFinalize(this); 
			}

		/// <summary>
		/// The view is detached whether or not bDisposing is true, but the graph and wizard are
		/// released only on the explicit Dispose path. mDisposed makes later calls do nothing.
		/// </summary>
		protected virtual void Dispose (bool bDisposing)
			{
				if (!mDisposed)	
					{
						// Set VideoView to null so that it gets a chance to unhook
						VideoView = null; 
							
						if (bDisposing)
							{
								DestroyGraph();
								if (mGraphWizard != null)
									{
										mGraphWizard.Dispose();
										mGraphWizard = null;
									}
							}
							
						mDisposed = true;
					}
			}
		
		private bool			mDisposed;

		#endregion

		#region Load and play

		public virtual object Source
			{
				get { return mSource; }
				set
					{
						if (mSource == value)
							return;

						// mSource is assigned before the graph is built, so if CreateGraph throws
						// for a null or non-string source or a graph that cannot be rendered, the
						// new value stays set and SourceChanged is not raised. The == here
						// compares object references, so an equal string held in a different
						// instance still rebuilds the graph.
						mSource = value;

						// The graph is rebuilt before SourceChanged is raised, so handlers see the
						// new graph already in place.
						SourceChangedCore(mSource);
						
						OnSourceChanged(this, mSource);
					}
			}

		private object				mSource;

		/// <summary>
		/// Only a string source has display text; any other source, and null, gives null.
		/// </summary>
		public virtual string SourceDisplayText
			{
				get
					{
						if (mSource is string)
							return mSource as string;

						return null;
					}
			}

		public IVideoView VideoView
			{
				get { return mVideoView; }
				set
					{
						// The reference check keeps a reassignment of the same view from detaching
						// and reattaching it. A view attached after Source is set is not added to
						// the current graph, because CreateGraph reads VideoView only while
						// building.
						if (mVideoView == value)
							return;

						// Unhook from previous view
						if (mVideoView != null)
							mVideoView.MediaPlayer = null;
												
						mVideoView = value;
						
						if (mVideoView != null)
							mVideoView.MediaPlayer = this;
					}
			}
		
		private IVideoView			mVideoView;
		
		public void Run()
			{
				PTrace.D1("Run");
				IMediaControl iMediaControl = IMediaControl;
					
				// Without an IMediaControl the call does nothing and raises no event.
				if (iMediaControl != null)
					{
						int hr = iMediaControl.Run();
						PTrace.D1("Run returned {0}", hr);

						// GetState waits up to 1000 ms for the transition, so that PlayState, read
						// again for the event, shows the new state. The returned state and the
						// HRESULTs are only traced.
						hr = iMediaControl.GetState(1000, out var state);
						PTrace.D1("GetState returned {0}", hr);

						OnPlayStateChanged(this, PlayState);
					}
			}

		public void Pause()
			{
				PTrace.D1("Pause");
				IMediaControl iMediaControl = IMediaControl;
					
				if (iMediaControl != null)
					{
						int hr = iMediaControl.Pause();
						PTrace.D1("Pause returned {0}", hr);

						hr = iMediaControl.GetState(1000, out var state);
						PTrace.D1("GetState returned {0}", hr);

						OnPlayStateChanged(this, PlayState);
					}
			}
		
		public void Stop()
			{
				PTrace.D1("Stop");
				IMediaControl iMediaControl = IMediaControl;
					
				if (iMediaControl != null)
					{
						// Stop is also called from DestroyGraph and Dispose, so PlayStateChanged
						// fires during teardown whenever a graph control is present.
						int hr = iMediaControl.Stop();
						PTrace.D1("Stop returned {0}", hr);

						hr = iMediaControl.GetState(1000, out var state);
						PTrace.D1("GetState returned {0}", hr);

						OnPlayStateChanged(this, PlayState);
					}
			}

		public PlayState PlayState
			{
				get
					{
						IMediaControl	iMediaControl = IMediaControl;
						
						if (iMediaControl != null)
							{
								int		state;
								// A timeout of 0 asks for the current state without waiting, and
								// the HRESULT is ignored. No IMediaControl, or any state other
								// than the three handled ones, yields Unknown. Reading this
								// property goes through GraphWizard, which creates the wizard if
								// there is none.
								iMediaControl.GetState(0, out state);
								switch ((FilterStates)state)
									{
										case FilterStates.State_Stopped :
											return PlayState.Stop;
										case FilterStates.State_Running :
											return PlayState.Run;
										case FilterStates.State_Paused :
											return PlayState.Pause;
									}
							}
						
						return PlayState.Unknown;
					}
			}
		
		public BusyState BusyState
			{
				// Changes only through SetBusyState.
				get { return mBusyState; }
			}

		private BusyState			mBusyState;

		/// <summary>
		/// The getter here is always false and any set throws; players that support timeshift
		/// override both accessors.
		/// </summary>
		public virtual bool Timeshift
			{
				get { return false; }
				set { throw new InvalidOperationException("Timeshift not supported by this player"); }
			}

		/// <summary>
		/// The base player provides no view of its own.
		/// </summary>
		public virtual IVideoView CreateVideoView()
			{
				// Override to create a custom view implementation

				return null;
			}

		#endregion

		#region Capabilities

		public TCCapabilities TCCapabilities
			{
				get { return mTCCapabilities; }
			}

		private TCCapabilities	mTCCapabilities;

		/// <summary>
		/// Holds the capabilities passed with the last SetBusyState call, kept apart from
		/// TCCapabilities.
		/// </summary>
		public TCCapabilities BusyTCCapabilities
			{
				get { return mBusyTCCapabilities; }
			}

		private TCCapabilities	mBusyTCCapabilities;

		#endregion

		#region Positioning

		public virtual void GetPositions(out int min, out int cur, out int max)
			{
				// Override if positioning is supported

				IMediaSeeking	iMediaSeeking = IMediaSeeking;
				
				if (iMediaSeeking != null)
					{
						long		duration;
						// DirectShow reports duration and position in 100 ns units, and the
						// HRESULTs of both calls are ignored. For example, a 90 s file has a
						// duration of 900,000,000, which gives max 90,000.
						iMediaSeeking.GetDuration(out duration);
						long		position;
						iMediaSeeking.GetCurrentPosition(out position);
						// The 100ns positions are reported in milliseconds so they fit in an int.
						cur = (int)(position / TimeSpan.TicksPerMillisecond);
						max = (int)(duration / TimeSpan.TicksPerMillisecond);
					}
				else
					{
						// Without seeking support all three outputs are 0.
						cur = 0;
						max = 0;
					}
				
				min = 0;
			}
		
		public virtual void SetPosition(int offset, int origin)
			{
				// Override if positioning is supported

				IMediaSeeking	iMediaSeeking = IMediaSeeking;
				
				if (iMediaSeeking != null)
					{
						// Multiplying by the long TicksPerMillisecond widens offset to long, so
						// 2,500 ms becomes 25,000,000 units without int overflow.
						long		current = offset * TimeSpan.TicksPerMillisecond;
						ulong		stop = 0;
						// The offset is an absolute position in milliseconds. A stop flag of 0 leaves the stop
						// position unchanged.
						iMediaSeeking.SetPositions(ref current, (uint)AMSeekingSeekingFlags.AbsolutePositioning, ref stop, 0);
					}
			}
		
		#endregion
		
		#region Sound
		
		public virtual double Volume
			{
				get { return mVolume; }
				set
					{
						// (value 0.0-1.0)
						if (mVolume == value)
							return;
						// The equality test comes first, so setting the current value returns
						// without raising PropertyChanged. An out-of-range value throws and leaves
						// mVolume unchanged.
						if (value < 0.0 || value > 1.0)
							throw new ArgumentOutOfRangeException("Volume must be in [0.0, 1.0]");
						// The value is stored before SyncVolume pushes it to the graph. While
						// muted, the graph stays silent and the stored volume takes effect on
						// unmute.
						mVolume = value;
						SyncVolume();
						OnPropertyChanged(this, new PropertyChangedEventArgs("Volume"));
					}
			}
		
		/// <summary>
		/// Starts at full volume, which SyncVolume maps to 0.
		/// </summary>
		private double			mVolume = 1.0;

		public virtual bool Mute
			{
				get { return mMute; }
				set
					{
						if (mMute == value)
							return;
						mMute = value;
						// SyncMute either silences the graph or reapplies the stored volume.
						SyncMute();
						OnPropertyChanged(this, new PropertyChangedEventArgs("Mute"));
					}
			}
		
		private bool			mMute;

		#endregion

		#region Parameters

		/// <summary>
		/// The base player exposes no parameters: reads give null, writes throw
		/// NotSupportedException, and derived players override both.
		/// </summary>
		public virtual object GetParam(string name)
			{
				return null; // no filterparameters to read
			}
		
		public virtual void SetParam(string name, object value)
			{
				// no filterparameters to set
				throw new NotSupportedException();
			}

		#endregion
		
		#region Graph wizard
		
		public GraphWizard GraphWizard
			{
				get
					{
						// Created on first access, including indirect access through
						// IGraphBuilder, IMediaControl and IMediaSeeking. Dispose(true) disposes
						// it and clears the field.
						if (mGraphWizard == null)
							mGraphWizard = new GraphWizard();
						return mGraphWizard;
					}
			}

		private GraphWizard		mGraphWizard;
		
		#endregion
		
		#region Video & thumb

		public void Snapshot()
			{
			}

		#endregion
		
		#region Source information

		public virtual SourceInformation SourceInformation
			{
				get
					{
						// Each read clears the shared instance and refills it from the current
						// graph, so a reference kept by a caller changes on the next read.
						mSourceInformation.Clear();
						UpdateSourceInformation(mSourceInformation);
						return mSourceInformation;
					}
			}

		private SourceInformation	mSourceInformation;

		#endregion

		#region Core interfaces

		/// <summary>
		/// The control, seeking, audio and video interfaces used in this class are obtained by
		/// casting this builder. The as casts give null when the builder does not support an
		/// interface.
		/// </summary>
		protected IGraphBuilder IGraphBuilder
			{
				get 
					{
						return GraphWizard.IGraphBuilder;
					}
			}

		protected IMediaControl IMediaControl
			{
				get { return IGraphBuilder as IMediaControl; }
			}
		
		protected IMediaSeeking IMediaSeeking
			{
				get { return IGraphBuilder as IMediaSeeking; }
			}
		
		#endregion

		#region Event generation

		private MediaPlayerSourceChangedEventHandler mMediaPlayerSourceChangedEvent;
		private MediaPlayerTCCapabilitiesChangedEventHandler mMediaPlayerTCCapabilitiesChangedEvent;
		private MediaPlayerPlayStateChangedEventHandler mMediaPlayerPlayStateChangedEvent;
		private MediaPlayerBusyStateChangedEventHandler mMediaPlayerBusyStateChangedEvent;
		private MediaPlayerTimeShiftChangedEventHandler mMediaPlayerTimeShiftChangedEvent;
		private PropertyChangedEventHandler mPropertyChangedEvent;

		protected virtual TCCapabilities TCCapabilitiesCore
			{
				set
					{
						// Only a different value is stored and reported; setting the same
						// capabilities raises nothing.
						if (mTCCapabilities != value)
							{
								mTCCapabilities = value;
								if (mMediaPlayerTCCapabilitiesChangedEvent != null)
									mMediaPlayerTCCapabilitiesChangedEvent(this, mTCCapabilities);
							}
					}
			}

		/// <summary>
		/// Unlike TCCapabilitiesCore, this raises BusyStateChanged on every call, even when state
		/// and capabilities are unchanged.
		/// </summary>
		protected virtual void SetBusyState(BusyState busyState, TCCapabilities caps)
			{
				mBusyState = busyState;
				mBusyTCCapabilities = caps;
				OnBusyStateChanged(this, mBusyState, mBusyTCCapabilities);
			}

		/// <summary>
		/// Each On method raises its event only when at least one handler is attached, passing
		/// sender and arguments through unchanged.
		/// </summary>
		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (mPropertyChangedEvent != null)
					mPropertyChangedEvent(sender, e);
			}

		protected virtual void OnPlayStateChanged(object sender, PlayState state)
			{
				if (mMediaPlayerPlayStateChangedEvent != null)
					mMediaPlayerPlayStateChangedEvent(sender, state);
			}

		protected virtual void OnBusyStateChanged(object sender, BusyState state, TCCapabilities caps)
			{
				if (mMediaPlayerBusyStateChangedEvent != null)
					mMediaPlayerBusyStateChangedEvent(sender, state, caps);
			}

		protected virtual void OnTimeShiftChanged(object sender, bool timeShift)
			{
				if (mMediaPlayerTimeShiftChangedEvent != null)
					mMediaPlayerTimeShiftChangedEvent(sender, timeShift);
			}

		protected virtual void OnSourceChanged(object sender, object source)
			{
				if (mMediaPlayerSourceChangedEvent != null)
					mMediaPlayerSourceChangedEvent(sender, source);
			}

		#endregion

		#region Graph management
		
		protected virtual void SourceChangedCore(object source)
			{
				CreateGraph(source);
			}

		protected virtual void CreateGraph(object source)
			{
   
				// Graph is recreated whenever source is changed, so we must destroy the old graph

				DestroyGraph();

				string fileSource = source as string;

				// Only a string source, treated as a file path, is handled here. Null or any other
				// type throws ArgumentException after the old graph has already been destroyed.
				if (fileSource == null)
					{
						if (source != null)
							throw new ArgumentException(string.Format("Can't create graph for {0}. Overide CreateGraph to customize graph building", source.ToString()));
        
						throw new ArgumentException("Can't create graph. Overide CreateGraph to customize graph building");
					}

				PTrace.D1("CreateGraph " + fileSource);

				try
					{
						// Simple idea: set the source and destination objects and let graph wizard do the graph construction

						GraphSourceFile			graphSourceFile = new GraphSourceFile(fileSource);
			
						// The view is added as a destination only when it implements
						// IGraphDestinationObject; otherwise no destination is added for it.
						IGraphDestinationObject	graphDestObj = VideoView as IGraphDestinationObject;
													  
						GraphWizard				graphWizard = GraphWizard;

						graphWizard.SourceObjects.Add(graphSourceFile);

						if (graphDestObj != null)
							graphWizard.DestinationObjects.Add(graphDestObj);
			
						// The three render calls come in this order, after the source and
						// destination lists are filled.
						graphWizard.BeginRender();
						graphWizard.RenderSourceObjects();
						graphWizard.EndRender();

						// GraphCreated runs only after rendering has succeeded.
						GraphCreated(source);
					}
				catch (Exception ex)
					{
						PTrace.DERR(ex.ToString());
						DestroyGraph(); // the graph is in an unknown state, so destroy it
						throw;
					}
			}

		protected virtual void GraphCreated(object source)
			{
				// Sync settings that are lost on recreate such as Volume/Mute
				SyncVolume();
				// SyncMute runs after SyncVolume so that, when muted, its silence level replaces
				// the volume just applied to the new graph.
				SyncMute();
			}

		protected virtual void DestroyGraph()
			{
				// Stop reaches the graph through the GraphWizard property, which creates the
				// wizard when needed, so mGraphWizard is set by the time it is used directly
				// below.
				Stop();

				// Resetting the capabilities raises TCCapabilitiesChanged only if they were not
				// already None.
				TCCapabilitiesCore	= TCCapabilities.None;
			
				mSourceInformation.Clear();

				mGraphWizard.DestroyGraph();
			}
		
		protected virtual void UpdateSourceInformation(SourceInformation sourceInformation)
			{
				IBasicVideo2		iBasicVideo = IGraphBuilder as IBasicVideo2;
				
				if (iBasicVideo != null)
					{
						int		iWidth;
						int		iHeight;
						
						// Each value is added only when its call returns 0 (S_OK), so a graph
						// without video, or a failing query, leaves that key out.
						if (iBasicVideo.GetVideoSize(out iWidth, out iHeight) == 0)
							sourceInformation.Add("Size", new Size(iWidth, iHeight));
						
						int iVideoBitRate;
						if (iBasicVideo.BitRate(out iVideoBitRate) == 0)
							sourceInformation.Add("VideoBitrate", iVideoBitRate);
						
						int		lAspectX;
						int		lAspectY;
						if (iBasicVideo.GetPreferredAspectRatio(out lAspectX, out lAspectY) == 0)
							{
								// An aspect ratio with a zero term is left out.
								if (lAspectX != 0 && lAspectY != 0)
									sourceInformation.Add("PreferredAspectRatio", new AspectRatio(lAspectX, lAspectY));
							}

						PTrace.D1("VideoSize: {0} x {1}",iWidth,iHeight);
						PTrace.D1("AspectRatio: {0} x {1}",lAspectX,lAspectY);
					}
			}

		#endregion

		#region Snippets
		
		private void SyncVolume()
			{
				IBasicAudio		iBasicAudio = IGraphBuilder as IBasicAudio;

				// Maps 0.0 to 1.0 onto -3000 to 0, in the hundredths of a decibel that IBasicAudio
				// uses. For example, 0.5 gives -3000 + 1500 = -1500, which is -15 dB. While muted
				// nothing is written, so the mute level stays in place.
				if (!mMute && iBasicAudio != null)
					iBasicAudio.put_Volume(-3000 + (int)(3000 * mVolume));
			}

		private void SyncMute()
			{
				IBasicAudio		iBasicAudio = IGraphBuilder as IBasicAudio;
				
				if (iBasicAudio != null)
					{
						// -10000 is the IBasicAudio level for silence. Unmuting restores the same
						// mapping that SyncVolume uses.
						if (mMute)
							iBasicAudio.put_Volume(-10000);
						else
							iBasicAudio.put_Volume(-3000 + (int)(3000 * mVolume));
					}
			}
			
		#endregion

	}
}
