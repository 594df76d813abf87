/*
 * Plays a remote TV channel or URL through a DirectShow graph whose source is a streaming client
 * filter wrapped in GraphSourceRemoteTv. A source change retunes an existing client filter by
 * channel id; without a graph, CreateGraph builds one from the source's URL, adds format-specific
 * filters, sets a clock and hands over to GraphCreated, which starts playback. While a graph
 * exists the player is registered for the filter's notifications and shows errors in the view.
 * Timeshift, positions and the profile go to the client filter when a graph exists.
 */
namespace WELTETIX.RemoteTvApp
{
	using System;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;
	using WELTETIX.BaseControls;
	using WELTETIX.EpgControls;
	using WELTETIX.Misc.App;
	using WELTETIX.Misc.DirectShow;
	using WELTETIX.Misc.Drawing;
	using WELTETIX.MediaPlay;
	using WELTETIX.QUASL;
	using WELTETIX.RemoteTv;
	using WELTETIX.Translation;

	public class RemoteTvPlayer : DsPlayerBase, IPspClientFilterCallback
	{
		GraphSourceRemoteTv mGraphSourceRemoteTv = null;

		public RemoteTvPlayer()
		{
			// The handler is attached to a static system event, so Dispose must detach it with an
			// equal delegate or the event keeps this instance referenced.
			Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);
		}

		protected override void Dispose(bool bDisposing)
		{
			Microsoft.Win32.SystemEvents.PowerModeChanged -= new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);
			base.Dispose (bDisposing);
		}

		private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			PTrace.D1("{0}", e.Mode);
			// Only a suspend with timeshift on changes anything; resume and other modes are just
			// traced.
			if ((e.Mode == Microsoft.Win32.PowerModes.Suspend) && (Timeshift == true))
			{
				// Periodic check (KeepAlive) to the PVR will fail and the galroza.exe process
				// is killed so timeshift should be stopped before entering suspend
				Timeshift = false;
			}
		}

		public override IVideoView CreateVideoView()
		{
			return new RemoteTvVideoView();
		}

		protected override void SourceChangedCore(object source)
		{
			// With a graph present the stream is retuned by setting the channel id on the client
			// filter; Source is read rather than the argument, and a source that isn't a channel
			// changes nothing.
			if (mGraphSourceRemoteTv != null)
			{
                RemoteTvChannel channel = Source as RemoteTvChannel;
                if (channel != null)
                {
                    IGetSetParam ClientFilter = mGraphSourceRemoteTv.IPspClientFilter as IGetSetParam;
                    ClientFilter.SetStrParam((int)GalrozaStreamingClient.ClientParam.ChannelId, channel.Id);
                }
			}
			else
			{
				// Without a graph the view shows a connecting message, and Refresh paints it
				// before CreateGraph runs; any exception from CreateGraph is caught here and
				// replaced by a failure message.
				VideoViewForms form = VideoView as VideoViewForms;
				if (form != null)
				{
					form.ShowMessage(Translator.Global.Localize("Connection.Connecting"));
					form.Refresh();
				}
				try
				{
					CreateGraph(source);
				}
				catch (Exception)
				{
					if (form != null)
					{
						form.ShowMessage(Translator.Global.Localize("Connection.Failed"));
					}
				}
			}
		}

		public override string SourceDisplayText
		{
			get
			{
				if (this.Source is RemoteTvChannel)
				{
					RemoteTvChannel channel = this.Source as RemoteTvChannel;
					// For a channel named News on host tvbox this gives News@tvbox.
					return string.Format("{0}@{1}", channel.Name, channel.Uri.Host);
				}
				return base.SourceDisplayText;
			}
		}

		public override bool Timeshift
		{
			get 
			{ 
				// Without a graph or client filter timeshift reads as off and writes are ignored;
				// any positive value from the filter means on.
				if (mGraphSourceRemoteTv == null || mGraphSourceRemoteTv.IPspClientFilter == null)
				{
					return false; 
				}
				int timeShift;
				mGraphSourceRemoteTv.IPspClientFilter.GetTimeshift(out timeShift);
				return timeShift > 0 ? true : false;
			}
			set 
			{
				if (mGraphSourceRemoteTv == null || mGraphSourceRemoteTv.IPspClientFilter == null)
				{
					return;
				}
				// The comparison reads the filter's state, so setting the current value sends
				// nothing and raises no change event; turning timeshift on also enables
				// positioning, turning it off leaves only Stop.
				if (Timeshift != value)
				{
					mGraphSourceRemoteTv.IPspClientFilter.SetTimeshift(value == true ? 1 : 0);
					OnTimeShiftChanged(this, value);
					if (value == true)
					{
						TCCapabilitiesCore = TCCapabilities.Stop | TCCapabilities.Position;
					}
					else
					{
						TCCapabilitiesCore = TCCapabilities.Stop;
					}
				}
			}
		}

		public override void GetPositions(out int min, out int cur, out int max)
		{
			if (mGraphSourceRemoteTv != null)
			{
				// With a graph the positions come only from the client filter; the base player
				// answers only when no graph exists.
				mGraphSourceRemoteTv.IPspClientFilter.GetPositions(out min, out cur, out max);
				return;
			}
			base.GetPositions (out min, out cur, out max);
		}

		public override void SetPosition(int offset, int origin)
		{
			if (mGraphSourceRemoteTv != null)
			{
				mGraphSourceRemoteTv.IPspClientFilter.SetPosition(offset, origin);
				// The seek is sent first; when not playing, the graph is then paused, held for 500
				// ms and stopped.
				if (PlayState != PlayState.Playing)
				{
					Pause();
					System.Threading.Thread.Sleep(500);
					Stop();
				}
			}
			else
			{
				base.SetPosition (offset, origin);
			}
		}

		public override object GetParam(string name)
		{
			if (name == "profile")
			{
				// We don't expose more info that necessary
				return null;
			}
			if (name == "ClientFilter") 
			{
				// Null when no graph exists, so callers must check the result.
				if (mGraphSourceRemoteTv == null)
				{
					return null;
				}
				return mGraphSourceRemoteTv.IPspClientFilter;
			}
			return base.GetParam (name);
		}

		public override void SetParam(string name, object value)
		{
			if (name == "profile")
			{
                // The client filter is updated only when a graph exists.
                if (mGraphSourceRemoteTv != null)
                {
                    IGetSetParam ClientFilter = mGraphSourceRemoteTv.IPspClientFilter as IGetSetParam;
                    ClientFilter.SetStrParam((int)GalrozaStreamingClient.ClientParam.Profile, (string)value);
                }
                return;
			}
			base.SetParam(name, value);
		}

        #region IPspClientFilterCallback Members
        /// <summary>
        /// Error and ConnectionLost messages are posted with BeginInvoke, so ShowMessage runs on
        /// the view's thread without blocking the notifying call; Buffering marks the player busy
        /// with no transport capabilities, and Done or any other type restores Done with the
        /// current capabilities.
        /// </summary>
        public void Notify(int type, int param)
        {
            PTrace.D1("{0} {1:x}", (GalrozaStreamingClient.NotifyType)type, param);
            switch ((GalrozaStreamingClient.NotifyType)type)
            {
                case GalrozaStreamingClient.NotifyType.Error:
                    {
                        // An Error whose param equals 0x80070005 selects Connection.HardwareInUse;
                        // any other code selects Connection.HardwareInitFailed.
                        string key = param == E_ACCESSDENIED ? "Connection.HardwareInUse" : "Connection.HardwareInitFailed";
                        VideoViewForms videoView = VideoView as VideoViewForms;
                        if (videoView != null)
                        {
                            videoView.BeginInvoke(new ShowMessageHandler(videoView.ShowMessage), Translator.Global.Localize(key));
                        }
                        break;
                    }
                case GalrozaStreamingClient.NotifyType.ConnectionLost:
                    {
                        VideoViewForms videoView = VideoView as VideoViewForms;
                        if (videoView != null)
                        {
                            videoView.BeginInvoke(new ShowMessageHandler(videoView.ShowMessage), Translator.Global.Localize("Connection.Lost"));
                        }
                        break;
                    }
                case GalrozaStreamingClient.NotifyType.Buffering:
                    SetBusyState(BusyState.Busy, TCCapabilities.None);
                    break;
                case GalrozaStreamingClient.NotifyType.Done:
                default:
                    SetBusyState(BusyState.Done, TCCapabilities);
                    break;
            }
        }
        #endregion

		/// <summary>
		/// Returns null instead of throwing when the decoder can't be created, and AddMpeg2Decoder
		/// then leaves the graph without it.
		/// </summary>
		public static Object CreateDecoderMPEG2()
		{
			try
			{
				return new GalrozaMpeg2Decoder();
			}
			catch
			{
			}
			return null;
		}

        private string GetUrlForSource(object source)
        {
            // A string source is used as the URL unchanged; a channel gets a URL built from its
            // URI and id, and any other source yields null, which CreateGraph turns into an
            // ArgumentException.
            string Url = source as string;
            if (Url == null)
            {
                RemoteTvChannel channel = source as RemoteTvChannel;
                if (channel != null)
                {
                    // The base uri doesn't have the correct protocol (it has http:, and we
                    // need a pmss:) so ToString gives http: instead
                    Url = string.Format("{0}/PMS2/PSP?S=TV&ID={1}", channel.Uri.AbsoluteUri, channel.Id);
                    // The profile is stored per current device host name and written by
                    // GraphCreated from the filter's suggestion; e.g. Id 7 with stored profile P2
                    // gives a URL ending ID=7&Profile=P2, while an empty value adds nothing.
                    string profile = UserSettings.Global.GetValue(DeviceDiscovery.GlobalInstance.CurrentDevice.HostName, "Profile", String.Empty);
                    if (profile != String.Empty)
                    {
                        Url += string.Format("&Profile={0}", profile);
                    }
                }
            }
            return Url;
        }
        
        protected override void CreateGraph(object source)
		{
			// Dropping any previous graph first also unregisters this player from the old client
			// filter, so notifications come only from the new one.
			DestroyGraph();
			
			string UrlString = GetUrlForSource(source);
            if (UrlString == null)
            {
                if (source != null)
                {
                    throw new ArgumentException(string.Format("Can't create graph for {0}. Overide CreateGraph to customize graph building", source.ToString()));
                }
                else
                {
                    throw new ArgumentException("Can't create graph. Overide CreateGraph to customize graph building");
                }
            }
            PTrace.D1(UrlString);

			try
			{
				GraphWizard wizard = GraphWizard;

                mGraphSourceRemoteTv = new GraphSourceRemoteTv(UrlString);
				// Registering before the source is added lets Notify receive errors and buffering
				// reports raised while the graph is being built.
				mGraphSourceRemoteTv.IPspClientFilter.Register(this);

				IGraphDestinationObject renderer = VideoView as IGraphDestinationObject;

				// Add Source and Destination objects
				wizard.SourceObjects.Add(mGraphSourceRemoteTv);
				wizard.DestinationObjects.Add(renderer);

				// The first media type the source offers picks which filter is added before
				// rendering and which one is connected after it.
				AMMediaType mt = GetSourceMediaType(wizard);

				if (mt.subtype == MediaSubType.MPEG2_VIDEO )
				{
					// The decoder is added before RenderSourceObjects, whereas the converter or
					// helper below is added after rendering and connected to the renderer's first
					// input pin.
					AddMpeg2Decoder(wizard);
				}

				wizard.BeginRender();
				wizard.RenderSourceObjects();

				if (mt.subtype == MediaSubType.MPEG2_VIDEO)
				{
					AddImageConverter(wizard);
				}
				else if (mt.subtype == MediaSubType.WMV3)
				{
					AddStreamingHelper(wizard);
				}

				wizard.EndRender();

				// Sets reference clock, or 120Hz PC scenes will be distorted
				SetReferenceClock(wizard);

				GraphCreated(source);

				// A description of each newly built graph is saved as RemoteGraph.txt under the
				// user's local app data folder.
				string path = System.IO.Path.Combine(Application.LocalUserAppDataPath, "RemoteGraph.txt");
				wizard.SaveGraph(path);
			}
			catch (Exception ex)
			{
				// Any failure is logged, the partial graph is torn down and the exception
				// rethrown; SourceChangedCore catches it and shows Connection.Failed.
				PTrace.DERR(ex.ToString());
				DestroyGraph();
				throw ex;
			}
		}

		private AMMediaType GetSourceMediaType(GraphWizard wizard)
		{
			try
			{
				// Map source output formats to renderer input formats 
				AMMediaType[] mediaTypes = new AMMediaType[1];
				// Only the first output pin and its first type are examined; any failure returns
				// an empty media type instead of throwing, so a failed probe doesn't stop
				// CreateGraph.
				Pin p = wizard.SourceObjects[0].Filter.OutPins[0];
				IEnumMediaTypes enumTypes;
				p.IPin.EnumMediaTypes(out enumTypes);
				int fetched;
				enumTypes.Next(1, mediaTypes, out fetched);
				return mediaTypes[0];
			}
			catch (Exception ex)
			{
				PTrace.DERR(ex.ToString());
				return new AMMediaType();
			}
		}

		private void AddMpeg2Decoder(GraphWizard wizard)
		{
			try
			{
				Object decoder = CreateDecoderMPEG2();
				if (decoder != null)
				{
					Filter f = new Filter(decoder as IBaseFilter, "Mpeg2Decoder");
					wizard.Filters.Add(f);

                    // Check that MPEG2 decoding is allowed
                    Pixie P = new Pixie();
                    string parm = string.Format("{0}={1}", Pixie.PRM_FEATUREID, Pixie.FeatureIDs.MPEG2_DECODING_STANDALONE);
                    int status = P.PixieCommand(Pixie.CMD_CHECKFEATURE, parm, null);
					// Any nonzero status from the feature check counts as not allowed.
					if (status != 0)
					{
                        GalrozaMessageBox.Show(Translator.Global.Localize("RemoteTv.MPEG2"), Translator.Global.Localize("RemoteTv.Caption"));
                        // At least for now we don't abort here (in case same PC used as both
                        // remote and local)
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged, so rendering goes on without the decoder.
				PTrace.DERR(ex.ToString());
			}
		}

		private void AddStreamingHelper(GraphWizard wizard)
		{
			try
			{
				Filter f = new Filter((IBaseFilter)(object)new GalrozaStreamingHelper(), "GalrozaStreamingHelper");

                IGetSetParam h = f.IBaseFilter as IGetSetParam;
                // The helper is configured as an enabled receiver before it is connected in front
                // of the renderer's first input pin.
                h.SetLParam((int)GalrozaStreamingHelper.SetLParams.Id, 2);
                h.SetLParam((int)GalrozaStreamingHelper.SetLParams.Type, (int)GalrozaStreamingHelper.TypeFlags.Receiver);
                h.SetLParam((int)GalrozaStreamingHelper.SetLParams.Enabled, 1);

				Pin InPin = wizard.DestinationObjects[0].Filter.InPins[0];

				wizard.Filters.Add(f);
				wizard.RenderFilter(f, InPin);
			}
			catch (Exception ex)
			{
				// As in the other helpers, errors are logged and swallowed, so the graph is
				// finished without this filter.
				PTrace.DERR(ex.ToString());
			}
		}

		private void AddImageConverter(GraphWizard wizard)
		{
			try
			{
				Filter f = new Filter((IBaseFilter)(object)new GalrozaImageConverter(), "GalrozaImageConverter");
				Pin InPin = wizard.DestinationObjects[0].Filter.InPins[0];

				wizard.Filters.Add(f);
				wizard.RenderFilter(f, InPin);
			}
			catch (Exception ex)
			{
				PTrace.DERR(ex.ToString());
			}
		}

		private void SetReferenceClock(GraphWizard wizard)
		{
			try
			{
				Filter f = new Filter((IBaseFilter)(object)new GalrozaWallClock(), "WallClock");
                // Addref the filter or it will stop working after 1 min or so
				wizard.Filters.Add(f);
				// The new filter's reference clock becomes the graph's sync source through
				// IMediaFilter.SetSyncSource.
				IReferenceClock refClock = f.IBaseFilter as IReferenceClock;
        	    IMediaFilter mediaFilter = wizard.IGraphBuilder as IMediaFilter;
				mediaFilter.SetSyncSource(refClock);
			}
			catch (Exception ex)
			{
				PTrace.DERR(ex.ToString());
			}
		}

		protected override void GraphCreated(object source)
		{
            base.GraphCreated(source);

            // Only Stop is offered at first; turning timeshift on widens this to Stop and
            // Position.
            TCCapabilitiesCore = TCCapabilities.Stop;

            #region IsDemoVersion
            string text = null;
            int demo = 0;
            IGetSetParam ClientFilter = mGraphSourceRemoteTv.IPspClientFilter as IGetSetParam;
            ClientFilter.GetLParam((int)GalrozaStreamingClient.GetLParams.IsDemoVersion, out demo);
            // A zero IsDemoVersion value selects the demo text, with the literal used when the
            // translation is missing or shorter than 10 characters; otherwise text stays null and
            // null is passed to ShowMessage.
            if (demo == 0)
            {
                text = Translator.Global.Localize("RemoteTv.Demo");
                if (text == null || text.Length < 10)
                {
                    text = "Demo version";
                }
            }
            VideoViewForms videoView = VideoView as VideoViewForms;
            if (videoView != null)
            {
                videoView.ShowMessage(text);
            }
            #endregion
            #region ProfileSuggested
            // len goes in as the 40-character buffer capacity and comes back as the filled length;
            // a nonzero length stores the suggestion under the current device's host name, where
            // GetUrlForSource reads it when building the next URL.
            StringBuilder sb = new StringBuilder(40);
            UInt32 len = (UInt32)sb.Capacity;
            ClientFilter.GetStrParam((int)GalrozaStreamingClient.GetStrParams.ProfileSuggested, sb, ref len);
            if (len > 0)
            {
                UserSettings.Global.SetValue(DeviceDiscovery.GlobalInstance.CurrentDevice.HostName, "Profile", sb.ToString());
            }
            #endregion

            // Playback starts only after the demo message and the suggested profile have been
            // handled.
            Run();
		}

		protected override void DestroyGraph()
		{
			if (mGraphSourceRemoteTv != null)
			{
                // Unregistering before dropping the reference keeps the old filter from calling
                // Notify after its graph is gone.
                mGraphSourceRemoteTv.IPspClientFilter.UnRegister(this);
				mGraphSourceRemoteTv = null;
			}
			base.DestroyGraph();
		}

		protected override void UpdateSourceInformation(SourceInformation sourceInformation)
		{
			base.UpdateSourceInformation(sourceInformation);
            IVMRWindowlessControl9 VMRWindowlessControl9  = null;
            RemoteTvVideoView videoView = VideoView as RemoteTvVideoView;
            if (videoView != null)
            {
                VMRWindowlessControl9 = videoView.IVMRWindowlessControl9;
            }
            int width, height, aspectX, aspectY;
            // Size and aspect ratio are recorded only when the windowless control exists and
            // GetNativeVideoSize returns 0, and zero parts are skipped; e.g. 720x576 with aspect
            // 16:9 stores both values, while an aspect of 0:0 stores only the size.
            if (VMRWindowlessControl9 != null && VMRWindowlessControl9.GetNativeVideoSize(out width, out height, out aspectX, out aspectY) == 0)
            {
                if (width != 0 && height != 0)
                {
                    sourceInformation["Size"] = new Size(width, height);
                }
                if (aspectX != 0 && aspectY != 0)
                {
                    sourceInformation["PreferredAspectRatio"] = new AspectRatio(aspectX, aspectY);
                }
                PTrace.D1("VideoSize9: {0} x {1}", width, height);
                PTrace.D1("AspectRatio9: {0} x {1}", aspectX, aspectY);
            }
		}

		#region private
		private const int E_ACCESSDENIED = unchecked((int)0x80070005);

		/// <summary>
		/// Matches ShowMessage's signature so Notify can pass that method to BeginInvoke.
		/// </summary>
		private delegate void ShowMessageHandler(string message);
		#endregion private
	}
}
