/*
 * Hosts DirectShow video output in a WinForms panel and keeps the picture sized to the source's
 * aspect ratio. ResolveFilter picks the renderer filter for the graph: VMR9 in windowless mode
 * hands its control to IVMRWindowlessControl9 right away, while a windowed renderer is reached
 * through the graph's IVideoWindow once the wizard raises RenderDone. Resizes, moves, aspect-ratio
 * changes and graph notifications all run UpdateVideoViewPosition, which reads size and ratio from
 * the player's SourceInformation and places the video rectangle. Mouse input is only handled in
 * windowed mode, where a timer holds back single clicks for the system double-click time so they
 * can be told apart from double clicks.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Microsoft.Win32;

using WELTETIX.Misc.Drawing;
using WELTETIX.Misc.DirectShow;
using WELTETIX.QUASL;

namespace WELTETIX.MediaPlay
{
	/// <summary>
	/// Serves as the IVideoView for a player and as the destination object of a GraphWizard;
	/// DestroyFilter undoes what ResolveFilter set up.
	/// </summary>
	public class VideoViewForms : Panel, IVideoView, IGraphDestinationObject, IGraphObject
	{
		#region IVideoView Members

		public event FinalVideoSizeChangedEventHandler FinalVideoSizeChanged;

		/// <summary>
		/// Used with BeginInvoke so click events are raised after the current mouse message has
		/// been handled.
		/// </summary>
		private delegate void MouseClickDelegate(MouseEventArgs e);

		private IMediaPlayer mPlayer;

		private DestinationDisplayOptions mDestinationDisplayOptions;

		private Filter mFilter;

		private IVideoWindow mIVideoWindow;
		private IVMRWindowlessControl9 mIVMRWindowlessControl9;

		private VideoSizeMode mVideoSizeMode;
		private Vmr9VideoOSDForms mVmr9VideoOSDForms;
		/// <summary>
		/// Mouse-down arguments of a pending click; cleared when the pointer moves more than 2
		/// pixels or the click is resolved.
		/// </summary>
		private MouseEventArgs mMouseEventArgs;
		private Timer mDoubleClickTimer;
		private bool mWaitingForDoubleClick;
		private bool mWasDoubleClick;
		/// <summary>
		/// Automatic means GetVideoInfo takes the ratio from the source.
		/// </summary>
		private AspectRatio mVideoAspectRatio = AspectRatio.Automatic;
		private Label mLabelMessage;

		/// <summary>
		/// Area of the client rectangle outside the video, painted black by OnPaintBackground; null
		/// when the renderer letterboxes itself.
		/// </summary>
		private Region mRepaintRegion;
		private Point mMouseDownPos = Point.Empty;

		public VideoViewForms()
			:
			this(DestinationDisplayOptions.PreferVmr9 | DestinationDisplayOptions.UseWindowless)
		{
		}
		public VideoViewForms(DestinationDisplayOptions destinationDisplayOptions)
		{
			this.mDestinationDisplayOptions = destinationDisplayOptions;

			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.Selectable, true);

			this.mDoubleClickTimer = new Timer();
			// A click is only reported after this interval has passed without a second click.
			this.mDoubleClickTimer.Interval = SystemInformation.DoubleClickTime;
			this.mDoubleClickTimer.Tick += OnWaitDoubleClickTick;
		}

		public IMediaPlayer MediaPlayer
		{
			get { return mPlayer; }
			// Both renderer interfaces are detached first, and the graph Notify subscription moves
			// from the old player to the new one; only DsPlayerBase players deliver notifications.
			set { if (mPlayer != value) { IVideoWindow = null; IVMRWindowlessControl9 = null; DsPlayerBase p = mPlayer as DsPlayerBase; if (p != null) p.GraphWizard.Notify -= OnDsNotify; mPlayer = value; p = mPlayer as DsPlayerBase; if (p != null) p.GraphWizard.Notify += OnDsNotify; } }
		}
		public IVideoOSD VideoOSD
		{
			get
			{
				// The OSD is created lazily and only in windowless mode; the position update that
				// follows gives it its NativeSize.
				if (mVmr9VideoOSDForms == null && mIVMRWindowlessControl9 != null)
				{
					IVMRMixerBitmap9 mbmp = mIVMRWindowlessControl9 as IVMRMixerBitmap9;

					mVmr9VideoOSDForms = new Vmr9VideoOSDForms(mbmp);
					UpdateVideoViewPosition();
				}
				return mVmr9VideoOSDForms;
			}
		}
		public bool FullScreen
		{
			get
			{
				IVideoWindow i = IVideoWindow;
				if (i != null)
				{
					// A nonzero mode means full screen; the setter writes -1 (DirectShow's true)
					// or 0.
					int a; i.get_FullScreenMode(out a);
					return a != 0;
				}
				return false;
			}
			set
			{
				if (this.FullScreen == value) return;
				IVideoWindow i = IVideoWindow;
				if (i != null)
					i.put_FullScreenMode(value ? -1 : 0);
				UpdateVideoViewPosition();
			}
		}
		public VideoViewCapabilities VideoViewCapabilities
		{
			get
			{
				VideoViewCapabilities r = VideoViewCapabilities.None;
				// Full screen is only offered by the windowed renderer.
				if (IVideoWindow != null) r |= VideoViewCapabilities.CanFullScreen;
				return r;
			}
		}
		public AspectRatio VideoAspectRatio
		{
			get { return mVideoAspectRatio; }
			set
			{
				if (mVideoAspectRatio != value)
				{
					mVideoAspectRatio = value;
					UpdateVideoViewPosition();
					OnFinalVideoSizeChanged();
				}
			}
		}
		public VideoSizeMode VideoSizeMode
		{
			get { return mVideoSizeMode; }
			set { if (mVideoSizeMode != value) { mVideoSizeMode = value; OnFinalVideoSizeChanged(); } }
		}

		// 
		// Calculates the final Size of the Video; a width or height of 0
		// is recalculated from the other one and the aspect ratio
		//
		public Size GetFinalVideoSize(int width, int height)
		{
			// retrieve video size and aspect ratio, just needed here
			// so we do not need to copy the function.
			Size size; AspectRatio aspectRatio;
			GetVideoInfo(out size, out aspectRatio);

			// Without a player or with both values 0, the source size is returned unchanged. If
			// both are given, width wins and height is recalculated. Example: width 640 at 4:3
			// gives height (int)(640 / 1.333) = 480; height 480 at 16:9 gives width (int)(480 *
			// 1.777) = 853.
			if (mPlayer != null)
			{
				if (width != 0 || height != 0)
				{
					if (width == 0)
					{
						size.Width = (int)(height * aspectRatio.Ratio);
						size.Height = height;
					}
					else
					{
						size.Width = width;
						size.Height = (int)(width / aspectRatio.Ratio);
					}
				}
			}

			return size;
		}

		public void ShowMessage(string message)
		{
			// A null message removes the label; any other text creates it once and reuses it
			// afterwards.
			if (message != null)
			{
				if (mLabelMessage == null)
				{
					mLabelMessage = new Label();
					mLabelMessage.AutoSize = true;
					mLabelMessage.ForeColor = Color.White;
					mLabelMessage.BackColor = Color.Black;
					mLabelMessage.Font = new Font("Verdana", 10.0f);
					mLabelMessage.TextAlign = ContentAlignment.MiddleCenter;
					this.Controls.Add(mLabelMessage);
				}
				mLabelMessage.Text = message;

				// Centering comes after setting Text, because AutoSize has updated the label's
				// Size by then.
				mLabelMessage.Location = ObjectAlign.Align(ContentAlignment.MiddleCenter, mLabelMessage.Size, this.ClientRectangle);
                mLabelMessage.BringToFront();
			}
			else if (mLabelMessage != null)
			{
				this.Controls.Remove(mLabelMessage);
				mLabelMessage = null;
			}
		}

		#endregion

		public IVideoWindow IVideoWindow
		{
			get { return mIVideoWindow; }
			protected set
			{
				// The old window is released from this panel first. The new one becomes a clipped
				// child, and its message drain sends mouse messages here, which is what the click
				// handling relies on.
				if (mIVideoWindow == value) return;

				if (mIVideoWindow != null)
					mIVideoWindow.put_Owner(IntPtr.Zero);

				mIVideoWindow = value;

				if (mIVideoWindow != null)
				{
					// Using the windowed renderer drops any windowless control.
					IVMRWindowlessControl9 = null;

					mIVideoWindow.put_Owner(this.Handle);
					mIVideoWindow.put_MessageDrain(this.Handle);
					mIVideoWindow.put_WindowStyle((int)(WindowStyle.Child | WindowStyle.ClipChildren | WindowStyle.ClipSiblings));

					UpdateVideoViewPosition();
				}
			}
		}
		public IVMRWindowlessControl9 IVMRWindowlessControl9
		{
			get { return mIVMRWindowlessControl9; }
			protected set
			{
				if (this.mIVMRWindowlessControl9 == value)
					return;

				// The DisplaySettingsChanged subscription exists only while a windowless control
				// is set, so it is removed before the control is replaced.
				if (this.mIVMRWindowlessControl9 != null)
					SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;

				this.mIVMRWindowlessControl9 = value;

				if (this.mIVMRWindowlessControl9 != null)
				{
					SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;

					// UpdateWindowless later switches this to LetterBox; UpdateVideoViewPosition
					// reads the current mode back to choose how to place the video.
					mIVMRWindowlessControl9.SetAspectRatioMode(VMR9AspectRatioMode.None);

					UpdateVideoViewPosition();
				}
			}
		}

		void UpdateVideoViewPosition()
		{
			Size size; AspectRatio aspectRatio;
			GetVideoInfo(out size, out aspectRatio);

			// Nothing is placed until the source size is known, or while the form is minimized.
			if (size.IsEmpty) return; // we do not know anythig about source.

			// do not update if minimized
			if (FindForm().WindowState == FormWindowState.Minimized) return;

			Rectangle r = this.ClientRectangle;

			// -------------------------------------------------------
			// this code handles the dreaded aspect ratios.
			// -------------------------------------------------------

			double clientAR = (double)r.Width / (double)r.Height;
			double sourceAR = aspectRatio.Ratio;

			Rectangle s = this.ClientRectangle;

			// Example: a 16:9 source (1.777) in a 640x480 client (1.333) is wider, so it gets
			// Size(640, 360). A 4:3 source in 800x450 (1.777) is narrower and gets Size(600, 450).
			// ObjectAlign.FillWithRatio fits either size into r.
			if (aspectRatio.Ratio > clientAR)
			{
				// source is wider
				s = ObjectAlign.FillWithRatio(new Size(r.Width, (int)(r.Width / sourceAR)), r);
			}
			else
			{
				// input source is narrower
				s = ObjectAlign.FillWithRatio(new Size((int)(r.Height * sourceAR), r.Height), r);
			}

			// -------------------------------------------------------

			IVideoWindow ivw = IVideoWindow;
			if (ivw != null)
			{
				// The first call uses a size one pixel smaller, so the second call is a real
				// change even when s equals the current position.
				ivw.SetWindowPosition(s.Left, s.Top, s.Width - 1, s.Height - 1);
				ivw.SetWindowPosition(s.Left, s.Top, s.Width, s.Height);
				PTrace.D1("SetWindowPosition: {0}", s);
			}
			else
			{
				IVMRWindowlessControl9 ivmr9 = IVMRWindowlessControl9;
				if (ivmr9 != null)
				{
					VMR9AspectRatioMode arMode = VMR9AspectRatioMode.None;
					ivmr9.GetAspectRatioMode(out arMode);

					// In LetterBox mode the renderer gets the whole client area and paints its own
					// black border, so no repaint region is kept.
					if (arMode == VMR9AspectRatioMode.LetterBox)
					{
						// the renderer keeps the aspect ratio itself, so it gets
						// the whole client area
						ivmr9.SetVideoPosition(null, new DsRect(this.ClientRectangle));

						// the OSD covers the whole client area
						if (mVmr9VideoOSDForms != null) mVmr9VideoOSDForms.NativeSize = this.ClientRectangle.Size;

						mRepaintRegion = null;
					}
					else
					{
						ivmr9.SetVideoPosition(null, new DsRect(s));

						if (mVmr9VideoOSDForms != null) mVmr9VideoOSDForms.NativeSize = s.Size;

						// Client area XOR video rectangle leaves only the bars beside or above the
						// video for OnPaintBackground to fill.
						mRepaintRegion = new Region(this.ClientRectangle);
						mRepaintRegion.Xor(s);
						this.Invalidate();
					}
				}
			}
		}

		protected void GetVideoInfo(out Size size, out AspectRatio aspectRatio)
		{
			// Defaults: empty size and 4:3, which is also the result without a player.
			size = Size.Empty;
			aspectRatio = AspectRatio.R4_3;
			if (mPlayer != null)
			{
				SourceInformation si = mPlayer.SourceInformation;

				object o;
				if (si.TryGetValue("Size", out o))
					size = (Size)o;

				// In automatic mode the source's PreferredAspectRatio wins; otherwise the ratio
				// comes from the pixel size, for example 720x576 gives 1.25. A manual ratio
				// overrides both.
				if (VideoAspectRatio.IsAutomatic)
				{
					if (si.TryGetValue("PreferredAspectRatio", out o))
						aspectRatio = (AspectRatio)o;
					else if (!size.IsEmpty)
						aspectRatio = new AspectRatio(size.Width, size.Height);
				}
				else
					aspectRatio = this.VideoAspectRatio;
			}
		}


		/// <summary>
		/// Monitors Notifications from the DsGraph, reports video size changes
		/// and updates the windowless renderer when its render device was set
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="code"></param>
		/// <param name="param1"></param>
		/// <param name="param2"></param>
		private void OnDsNotify(object sender, EventCode code, int param1, int param2)
		{
			// The first switch raises the size event for both codes; only VMRRenderDeviceSet also
			// reapplies the windowless setup afterwards.
			switch (code)
			{
				// Renderer changed
				case EventCode.VMRRenderDeviceSet:
				case EventCode.VideoSizeChanged:
					OnFinalVideoSizeChanged();
					break;
			}

			switch (code)
			{
				case EventCode.VMRRenderDeviceSet:
					UpdateWindowless(mIVMRWindowlessControl9, this.Handle);
					break;
			}

		}

		protected virtual void OnFinalVideoSizeChanged()
		{
			if (FinalVideoSizeChanged != null)
				FinalVideoSizeChanged(this);
		}

		private void OnDisplaySettingsChanged(object sender, EventArgs e)
		{
			if (this.mIVMRWindowlessControl9 != null)
			{
				// Lets the windowless renderer adapt to the new display mode.
				this.mIVMRWindowlessControl9.DisplayModeChanged();
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			PTrace.D1("OnHandleCreated");
			// Covers renderers configured before the handle existed, since ConfigureWindowless
			// only attaches when Created is true.
			UpdateWindowless(mIVMRWindowlessControl9, this.Handle);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			PTrace.D1("OnHandleDestroyed");
			// The clipping window is cleared while the handle still exists, before the base class
			// destroys it.
			UpdateWindowless(this.mIVMRWindowlessControl9, IntPtr.Zero);
			base.OnHandleDestroyed(e);
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			UpdateVideoViewPosition();

			if (mLabelMessage != null) mLabelMessage.Location = ObjectAlign.Align(ContentAlignment.MiddleCenter, mLabelMessage.Size, this.ClientRectangle);
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			UpdateVideoViewPosition();
		}

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			PTrace.D1("OnPaintBackground");
			// In windowless mode the full background is not erased, which leaves the video area to
			// RepaintVideo in OnPaint.
			if (mIVMRWindowlessControl9 == null)
				base.OnPaintBackground(e);
			else
			{
				if (mRepaintRegion != null) e.Graphics.FillRegion(Brushes.Black, mRepaintRegion);
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			PTrace.D1("OnPaint");
			base.OnPaint(e);

			if (mIVMRWindowlessControl9 != null)
			{
				try
				{
					// RepaintVideo needs a device context, so the Graphics HDC is borrowed and
					// released again; exceptions are swallowed.
					IntPtr hdc = e.Graphics.GetHdc();
					int hr = mIVMRWindowlessControl9.RepaintVideo(this.Handle, hdc);
					e.Graphics.ReleaseHdc(hdc);
					PTrace.D1("RepaintVideo = {0}", hr);
				}
				catch
				{
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Clicks are only tracked with the windowed renderer.
			if (mIVideoWindow == null) return;

			mMouseEventArgs = e;
			if (e.Button == MouseButtons.Left)
			{
				// A second press cancels the pending single click, and the following mouse-up
				// raises a double click instead.
				if (e.Clicks == 2)
				{
					mDoubleClickTimer.Enabled = false;
					mWaitingForDoubleClick = false;
					mWasDoubleClick = true;
				}
				else
					mMouseDownPos = e.Location;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (mIVideoWindow == null) return;

			if (mWasDoubleClick)
			{
				this.BeginInvoke((MouseClickDelegate)(me => OnMouseDoubleClick(me)), new object[] { mMouseEventArgs });
				mWasDoubleClick = false;
			}
			else if (e.Button == MouseButtons.Left && mMouseEventArgs != null && !mWaitingForDoubleClick)
			{
				mWaitingForDoubleClick = true;
				mDoubleClickTimer.Enabled = true;
				return;
			}
			mMouseEventArgs = null;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (mMouseEventArgs != null)
			{
				// More than 2 pixels of movement on either axis turns the press into a drag, so no
				// click is raised.
				if (Math.Abs(e.X - mMouseEventArgs.X) > 2 || Math.Abs(e.Y - mMouseEventArgs.Y) > 2)
					mMouseEventArgs = null;
			}
		}

		private void OnWaitDoubleClickTick(object sender, EventArgs e)
		{
			mWaitingForDoubleClick = false;
			mDoubleClickTimer.Enabled = false;
			// The wait ended without a double click, so the held press is reported as a single
			// click.
			if (mMouseEventArgs != null)
				this.BeginInvoke((MouseClickDelegate)(me => OnMouseClick(me)), new object[] { mMouseEventArgs });
			mMouseEventArgs = null;
		}

		#region IGraphObject Members

		public event GraphObjectEventHandler WillResolveFilter;
		public event GraphObjectEventHandler FilterResolved;

		public Filter Filter
		{
			get
			{
				return mFilter;
			}
			set
			{
				// The filter is always chosen by ResolveFilter.
				throw new NotSupportedException("Setting a filter on VideoView is not allowed");
			}
		}

		public bool ResolveFilter(GraphWizard wizard)
		{
			VideoMixingRenderer9 vmr9 = null;

			// UseVmr9 requires VMR9, and its exceptions propagate. PreferVmr9 tries VMR9 and
			// ignores failures. With neither flag, or when VMR9 could not be created, the default
			// renderer is used.
			if ((mDestinationDisplayOptions & DestinationDisplayOptions.UseVmr9) != 0)
			{
				{
					vmr9 = new VideoMixingRenderer9();

					if ((mDestinationDisplayOptions & DestinationDisplayOptions.UseWindowless) != 0)
						ConfigureWindowless(vmr9);

					this.mFilter = new Filter((IBaseFilter)vmr9, "VMR9");
					this.Name = "VMR9";

					// A windowless control is taken over at once; otherwise IVideoWindow is
					// fetched from the graph after RenderDone.
					if ((vmr9 as IVMRWindowlessControl9) == null)
						wizard.RenderDone += OnRenderDone;
					else
						this.IVMRWindowlessControl9 = vmr9 as IVMRWindowlessControl9;

					return true;
				}
			}
			else if ((mDestinationDisplayOptions & DestinationDisplayOptions.PreferVmr9) != 0)
			{
				try
				{
					vmr9 = new VideoMixingRenderer9();

					if ((mDestinationDisplayOptions & DestinationDisplayOptions.UseWindowless) != 0)
						ConfigureWindowless(vmr9);
				}
				catch
				{
				}
			}

			if (vmr9 == null)
			{
				{
					VideoRendererDefault vr = new VideoRendererDefault();

					if (vr != null)
					{
						this.mFilter = new Filter((IBaseFilter)vr, "VideoRendererDefault");
						this.Name = "VideoRendererDefault";

						// VideoRendererDefault needs to be finalized
						wizard.RenderDone += OnRenderDone;
					}
				}
			}
			else
			{
				this.mFilter = new Filter((IBaseFilter)vmr9, "VMR9");
				this.Name = "VMR9";

				if ((vmr9 as IVMRWindowlessControl9) == null)
					wizard.RenderDone += OnRenderDone;
				else
					this.IVMRWindowlessControl9 = vmr9 as IVMRWindowlessControl9;
			}

			return this.Filter != null;
		}

		public void DestroyFilter(GraphWizard wizard)
		{
			// Both renderer interfaces are detached before the filter is disposed, so no window
			// ownership or display subscription points at a released filter.
			this.IVMRWindowlessControl9 = null;
			this.IVideoWindow = null;

			if (mFilter != null)
			{
				mFilter.Dispose();
				mFilter = null;
			}
		}

		private void OnRenderDone(object sender)
		{
			GraphWizard wizard = sender as GraphWizard;
			if (wizard != null)
				this.IVideoWindow = wizard.IGraphBuilder as IVideoWindow;
		}

		private void ConfigureWindowless(VideoMixingRenderer9 vmr9)
		{
			PTrace.D1("ConfigureWindowless {0} {1}", this.Created, this.Handle);

			int hr = 0;

			// Set the VMR9 to windowless mode
			IVMRFilterConfig9 filterConfig;

			filterConfig = vmr9 as IVMRFilterConfig9;
			// One stream and windowless mode are set on the filter config, and any failing HRESULT
			// throws through DsError.
			hr = filterConfig.SetNumberOfStreams(1);
			DsError.ThrowExceptionForHR(hr);

			hr = filterConfig.SetRenderingMode(VMR9Mode.Windowless);
			DsError.ThrowExceptionForHR(hr);

			if (this.Created) UpdateWindowless(vmr9 as IVMRWindowlessControl9, this.Handle);
		}

		private void UpdateWindowless(IVMRWindowlessControl9 control, IntPtr handle)
		{
			// Does nothing without a control. A zero handle detaches the clipping window;
			// otherwise the renderer letterboxes with a black border over the whole client area.
			if (control == null) return;

			PTrace.D1("UpdateWindowless");

			int hr = control.SetVideoClippingWindow(handle);
			DsError.ThrowExceptionForHR(hr);

			hr = control.SetAspectRatioMode(VMR9AspectRatioMode.LetterBox);
			DsError.ThrowExceptionForHR(hr);

			control.SetBorderColor(ColorTranslator.ToWin32(Color.Black));
			hr = control.SetVideoPosition(null, new DsRect(this.ClientRectangle));
		}

		/// <summary>
		/// Maps the graph object's name onto the control Name that ResolveFilter sets to the
		/// renderer type.
		/// </summary>
		string IGraphObject.Name
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		#endregion
	}
}
