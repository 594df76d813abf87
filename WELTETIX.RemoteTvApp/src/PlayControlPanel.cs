/*
 * A control panel that lets the user pick a remote TV device's channel list and channel, and
 * drives an IMediaPlayer with pause, stop, jump and time-shift seeking. The RemoteDevice and
 * MediaPlayer setters attach the panel to its data sources. Player events are marshalled to the UI
 * thread and funnel into a small set of Update* methods that recompute visibility, enable state
 * and labels. A one-second timer keeps the time-shift labels, slider and EPG info current. Per
 * device HostName, the last channel list and the last channel of each list are stored in
 * UserSettings and restored on change. The panel can also be dragged out of SimpleTvForm and
 * snapped back in, and it answers global CmdExecute shortcuts through the EventPool.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using WELTETIX.MediaPlay;
using WELTETIX.Misc.Util;
using WELTETIX.Misc.App;
using WELTETIX.Misc.Windows;
using WELTETIX.Misc.Windows.Forms;
using WELTETIX.QUASL;
using WELTETIX.RemoteTv;
using WELTETIX.Translation;
using WELTETIX.BaseControls;
using WELTETIX.EpgControls;


namespace WELTETIX.RemoteTvApp
{
	/// <summary>
	/// Control panel to switch channels and control the player which plays those channels
	/// </summary>
    public class PlayControlPanel : GalrozaUserControl, IPoolEventReceiver
	{
        /// <summary>
        /// Horizontal gap kept on each side inside mPlayControlsBox; it is added twice to the box
        /// width and used as the inset in AlignControlsInBox.
        /// </summary>
        private int mHorzMargin = 2;

        /// <summary>
        /// InitializeComponent must run before any child control is touched. The panel registers
        /// with the global EventPool here, and Dispose is where it unregisters.
        /// </summary>
        public PlayControlPanel(SimpleTvForm form, IRemoteDevice device)
		{
            Selectable = true;

			InitializeComponent();
            mButtonEpg.Visible = false;
            mSimpleTvForm = form;

            // The box spans from the back button to the forward button plus both margins. With the
            // designer layout (back at 203, forward at 283 and 30 wide) that is 313 - 203 + 4 =
            // 114 px wide.
            mPlayControlsBox   = new Rectangle( 0, 0, mButtonForward.Right-mButtonBack.Left + 2*mHorzMargin, Height );

            // The timer is only created here; the MediaPlayer setter enables it once a player is
            // attached, so ticks never run without a player.
            mUpdateTimer = new Timer();
            mUpdateTimer.Interval = 1000;
            mUpdateTimer.Tick += new EventHandler(OnUpdateTimerTick);

            mToolTip = new ToolTip();

            ClientToNonClientRedirection = false;
            ThemeItemID = "PlayerController";

            mComboBoxChannels.Button.ThemeItemID = "ComboBoxChannels";
            mComboBoxChannels.TextBox.TextAlign = HorizontalAlignment.Center;
            mComboBoxChannels.Button.Font = new Font("Verdana", 15, FontStyle.Bold );
            mComboBoxChannels.SelectionChangeCommitted += new EventHandler(OnSelectedChannelChanged);

            mPanelDisplay.ClientToNonClientRedirection = false;

            // This runs after InitializeComponent, so this 0–100 range replaces the designer's
            // 0–10. The slider value is the player volume times 100.
            mSliderVolume.Minimum = 0;
            mSliderVolume.Maximum = 100;
            mSliderVolume.Value = 100;
            mSliderVolume.LargeChange = 10;
            mSliderVolume.SmallChange = 5;
            mSliderVolume.InvertMouseWheel = true;

            mSliderTimeShift.ClipValue = true;
            mSliderTimeShift.InvertMouseWheel = true;

            mWorkIndicator.Visible = false;
            
            mButtonPause.ThemeItemID = "Pause";
            mButtonStop.ThemeItemID = "Stop";
            mButtonForward.ThemeItemID = "JumpForward";
            mButtonBack.ThemeItemID = "JumpBackward";
            mButtonChannelLists.ThemeItemID = "ChannelList";
            mButtonEpg.ThemeItemID = "ButtonEpg";

            mSliderVolume.ThemeItemID = "AudioVolume";
            mSliderTimeShift.ThemeItemID = "TimeshiftSlider";

            mButtonChannelLists.SelectedIndexChanged += new EventHandler(OnSelectedChannelListChanged);
            mButtonChannelUp.Click += new EventHandler(OnChannelUpDown);
            mButtonChannelDown.Click += new EventHandler(OnChannelUpDown);
            mButtonPause.Click += new EventHandler(OnPlayPause);
            mButtonStop.Click += new EventHandler(OnStop);
            mButtonBack.Click += new EventHandler(OnJumpBack);
            mButtonForward.Click += new EventHandler(OnJumpForward);
            mSliderVolume.ValueChanged += new EventHandler(OnVolumeChanged);
            mSliderTimeShift.ValueChanged += new EventHandler(OnTimeShiftPositionChanged);
            mSliderTimeShift.MouseDown += new MouseEventHandler(OnSliderTimeShiftMouseDown);
            mSliderTimeShift.MouseUp += new MouseEventHandler(OnSliderTimeShiftMouseUp);

            // With no device or player yet, these calls clear the channel controls and hide the
            // transport buttons.
            UpdateChannelControls();
            UpdateMediaPlayerControls();

            EventPool.Global.Register( EventType.CmdExecute, this );
		}

		/// <summary>
		/// Changing the device drops the cached channel list name, the current source and the EPG
		/// provider. RememberChannel and RememberChannelList then write nothing under the new
		/// device's HostName until the user makes a new choice.
		/// </summary>
		public IRemoteDevice RemoteDevice
		{
			get { return mRemoteDevice; }
			set
			{
				if( mRemoteDevice != value )
				{
                    mEpgProvider = null;
                    mCurrentChannelList = null;
					mCurrentSource = null;
					mRemoteDevice = value;

					if( mRemoteDevice != null )
					{
                        // The provider stays null when the device offers no EPG provider;
                        // UpdateEpgControls then hides the EPG button and shows only the clock.
                        mEpgProvider = mRemoteDevice.GetMediaProviderOfType(typeof(IEpgMediaProvider)) as IEpgMediaProvider;
					}
                    UpdateEpgControls();
					UpdateChannelControls();
				}
			}
		}
		/// <summary>
		/// Swapping players pauses the timer, saves the channel selection, moves every event
		/// subscription from the old player to the new one, and restarts the timer only when the
		/// new player is non-null.
		/// </summary>
		public IMediaPlayer MediaPlayer
		{
		    get { return mMediaPlayer; }
		    set
		    {
		        if( mMediaPlayer != value )
		        {
                    // pause the update timer
		            mUpdateTimer.Enabled = false;

                    // remember the settings for this media player
		            RememberChannelList();
		            // Both Remember calls run before mMediaPlayer changes, so they store the
		            // selection made while the previous player was attached.
		            RememberChannel();

                    // detach from old media player
		            if( mMediaPlayer != null )
		            {
		                mMediaPlayer.TCCapabilitiesChanged -= OnTCCapabilitiesChanged;
		                mMediaPlayer.PlayStateChanged -= OnPlayStateChanged;
		                mMediaPlayer.BusyStateChanged -= OnBusyStateChanged;
		                mMediaPlayer.TimeShiftChanged -= OnTimeShiftChanged;
		                mMediaPlayer.SourceChanged -= OnSourceChanged;
		                mMediaPlayer.PropertyChanged -= OnMediaPlayerPropertyChanged;
		            }

		            mMediaPlayer = value;

                    // attach to new media player
		            if( mMediaPlayer != null )
		            {
		                // Player volume 0.0–1.0 maps to the slider's 0–100; for example, 0.45
		                // becomes 45.
		                mSliderVolume.Value = (int)(mMediaPlayer.Volume * 100.0);
                        mMediaPlayer.TCCapabilitiesChanged += OnTCCapabilitiesChanged;
		                mMediaPlayer.PlayStateChanged += OnPlayStateChanged;
		                mMediaPlayer.BusyStateChanged += OnBusyStateChanged;
		                mMediaPlayer.TimeShiftChanged += OnTimeShiftChanged;
		                mMediaPlayer.SourceChanged += OnSourceChanged;
		                mMediaPlayer.PropertyChanged += OnMediaPlayerPropertyChanged;
		                
                        // restart our update timer
                        mUpdateTimer.Enabled = true;
		            }
		            // These run for a null player too, hiding the transport buttons and disabling
		            // the channel controls.
		            UpdateMediaPlayerControls();
		            UpdateChannelControlsEnableState();
		        }
		    }
		}
		/// <summary>
		/// Tells whether the panel is docked inside SimpleTvForm or floats in its own form. The
		/// mouse handlers use it to choose between detach-on-drag and moving the floating form.
		/// </summary>
		public bool IsAttached
		{
            get { return mIsAttached;  }
            set { mIsAttached = value; }
		}

		#region event handlers
        #region channel management handlers
        /// <summary>
        /// The work is posted with BeginInvoke so it runs after the combo box finishes committing
        /// its selection. It is skipped while the control has no handle, because BeginInvoke needs
        /// one.
        /// </summary>
        private void OnSelectedChannelChanged(object sender, EventArgs e)
		{
			if(Created)
			{
                BeginInvoke( new EventHandler( OnSelectedChannelChangedAsync ), new object[] { sender, e } );
			}
		}

        /// <summary>
        /// Makes the selected item the player's Source and sets the channel up/down tooltips to the
        /// neighbouring channel names.
        /// </summary>
        private void OnSelectedChannelChangedAsync(object sender, EventArgs e)
		{
            if( mComboBoxChannels.SelectedItem == null )
            {
                return;
            }
            // Refresh repaints at once, so the new selection is drawn before the player's Source
            // is assigned.
            Refresh();
		    
            mCurrentSource = mComboBoxChannels.SelectedItem;
			if( mMediaPlayer != null )
			{
			    mMediaPlayer.Source = mCurrentSource;
			}

		    int index = mComboBoxChannels.SelectedIndex;
            int count = mComboBoxChannels.Items.Count;
            if ( index < 0 || count == 0)
            {
                return;
            }
		    // Both neighbours wrap like ChannelUp and ChannelDown. For example, with index 0 and 5
		    // items, prev is 4 and next is 1, so the down button names the last channel.
		    int prev = index > 0 ? index - 1 : count - 1;
		    int next = index < count-1 ? index + 1 : 0;
		    mToolTip.SetToolTip(mButtonChannelDown, (mComboBoxChannels.Items[prev] as ITvChannel).Name);
		    mToolTip.SetToolTip(mButtonChannelUp, (mComboBoxChannels.Items[next] as ITvChannel).Name);	
		}

        /// <summary>
        /// The current channel is stored under the old list name before mCurrentChannelList
        /// changes. After the new list is bound, RestoreChannel first looks for the same channel Id
        /// in it.
        /// </summary>
        private void OnSelectedChannelListChanged(object sender, EventArgs e)
        {
            RememberChannel();

            if (mButtonChannelLists.SelectedIndex >= 0)
            {
                mCurrentChannelList = mChannelListNames[mButtonChannelLists.SelectedIndex].Value as string;
            }
            else
            {
                mCurrentChannelList = null;
            }
            UpdateChannelsForListName(mCurrentChannelList);
            
            // mCurrentSource still holds the channel from the old list, which lets a channel
            // present in both lists stay selected.
            RestoreChannel(mCurrentSource);
        }

        private void OnChannelUpDown(object sender, EventArgs e)
        {
            if (sender == mButtonChannelDown)
            {
                ChannelDown();
            }
            else
            {
                ChannelUp();
            }
        }

        /// <summary>
        /// Slider 0–100 becomes player volume 0.0–1.0; for example, 45 becomes 0.45.
        /// </summary>
        private void OnVolumeChanged(object sender, EventArgs e)
        {
            if (mMediaPlayer != null)
            {
                mMediaPlayer.Volume = mSliderVolume.Value / 100.0;
            }
        }

        /// <summary>
        /// Acts only during a left-button drag (mIsTimeShiftSeek). Players with TCSeek are
        /// repositioned live; players that only report start and end times just get a preview of
        /// the target time in mLabelTime.
        /// </summary>
        private void OnTimeShiftPositionChanged(object sender, EventArgs e)
        {
            int start, end, current;

            if (mIsTimeShiftSeek && mMediaPlayer != null)
            {
                if ((mMediaPlayer.TCCapabilities & TCCapabilities.TCSeek) != 0)
                {
                    // Refreshes the start, end and current labels before the position is read.
                    OnUpdateTimerTick( this, EventArgs.Empty );
                    mMediaPlayer.GetPositions( out start, out current, out end );
                    // The slider fraction is applied to the buffer length. For example, end -
                    // start = 600000 with value 250 of 1000 gives 150000, passed to SetPosition
                    // with mode 0.
                    int pos = (int)((end - start) * mSliderTimeShift.Value
                        / (double)mSliderTimeShift.Maximum);
                    mMediaPlayer.SetPosition(pos, 0);
                }
                else if ((mMediaPlayer.TCCapabilities & (TCCapabilities.TCGetStartTime | TCCapabilities.TCGetEndTime)) != 0)
                {
                    // The target time is interpolated between the buffer's wall-clock start and
                    // end. For example, a 10-minute buffer at slider 500 shows 5 minutes before
                    // now.
                    DateTime startTime = TimeshiftStartTime;
                    DateTime endTime = TimeshiftEndTime;
                    DateTime newTime = startTime.AddSeconds(
                        endTime.Subtract(startTime).TotalSeconds * mSliderTimeShift.Value 
                        / mSliderTimeShift.Maximum);
                    mLabelTime.Text = newTime.ToString("T");
                }
            }
        }

        /// <summary>
        /// Ends a left-button drag: applies the final slider position with the same fraction
        /// formula, then clears mIsTimeShiftSeek so timer ticks move the slider again.
        /// </summary>
        private void OnSliderTimeShiftMouseUp(object sender, MouseEventArgs e)
        {
            int start, end, current;

            if (mIsTimeShiftSeek && e.Button == MouseButtons.Left)
            {
                // Here the final seek is applied when the player reports start or end times.
                // TCSeek players are already positioned during the drag.
                if ((mMediaPlayer.TCCapabilities & (TCCapabilities.TCGetStartTime | TCCapabilities.TCGetEndTime)) != 0)
                {
                    mMediaPlayer.GetPositions(out start, out current, out end);
                    int pos = (int)((end - start)*mSliderTimeShift.Value
                        /(double)mSliderTimeShift.Maximum);
                    mMediaPlayer.SetPosition(pos, 0);
                }
                mIsTimeShiftSeek = false;
            }
        }

        /// <summary>
        /// Seeking starts only on the left button; the immediate call applies the pressed position
        /// at once.
        /// </summary>
        private void OnSliderTimeShiftMouseDown(object sender, MouseEventArgs e)
        {
            mIsTimeShiftSeek = e.Button == MouseButtons.Left;
            OnTimeShiftPositionChanged(this, EventArgs.Empty);
        }

        #endregion

        #region media player related handlers
        /// <summary>
        /// A player that can time-shift but is not doing so has time-shift turned on and is then
        /// stopped. Otherwise a player with TCPlayControl toggles between Run and Stop.
        /// </summary>
        private void OnPlayPause(object sender, System.EventArgs e)
        {
            if( mMediaPlayer == null )
            {
                return;
            }
            TCCapabilities caps = mMediaPlayer.TCCapabilities;
            if( (caps & TCCapabilities.TCUseTimeshift) != 0 && !mMediaPlayer.Timeshift )
            {
                mMediaPlayer.Timeshift = true;
                // Sleep blocks the UI thread for 300 ms between enabling time-shift and calling
                // Stop.
                System.Threading.Thread.Sleep( 300 );
                mMediaPlayer.Stop();
            }
            else if( (caps & TCCapabilities.TCPlayControl) != 0 )
            {
                // Any PlayState other than Run counts as stopped, so the click starts playback.
                if( mMediaPlayer.PlayState == PlayState.Run )
                {
                    mMediaPlayer.Stop();
                }
                else
                {
                    mMediaPlayer.Run();
                }
            }
        }

        /// <summary>
        /// Acts only while time-shifting: it switches time-shift off, waits 300 ms on the UI
        /// thread, and resumes playback if the player is not running.
        /// </summary>
        private void OnStop(object sender, System.EventArgs e)
        {
            if( mMediaPlayer == null )
            {
                return;
            }
            TCCapabilities caps = mMediaPlayer.TCCapabilities;
            if( (caps & TCCapabilities.TCUseTimeshift) != 0 && mMediaPlayer.Timeshift )
            {
                mMediaPlayer.Timeshift = false;
                System.Threading.Thread.Sleep( 300 );
                if( mMediaPlayer.PlayState != PlayState.Run )
                {
                    mMediaPlayer.Run();
                }
            }
        }

        /// <summary>
        /// JumpTime is read in seconds (default 60) and converted to milliseconds, giving a delta
        /// of -60000 by default.
        /// </summary>
        private void OnJumpBack(object sender, System.EventArgs e)
        {
            OnJump( -1000 * UserSettings.Global.GetValue("General", "JumpTime", 60) );
        }
        
        private void OnJumpForward(object sender, System.EventArgs e)
        {
            OnJump( 1000 * UserSettings.Global.GetValue("General", "JumpTime", 60) );
        }
        
        /// <summary>
        /// Moves the position by delta milliseconds and clamps at the buffer ends. For example,
        /// with start 0, current 30000 and delta -60000, the sum -30000 is at or below start, so
        /// SetPosition(0, 0) is called. A sum at or past end calls SetPosition(0, 2); otherwise the
        /// delta is passed with mode 1.
        /// </summary>
        private void OnJump(int delta)
        {
            if( mMediaPlayer == null )
            {
                return;
            }
            int start, end, current;
            mMediaPlayer.GetPositions( out start, out current, out end );
            if( current + delta <= start )
            {
                mMediaPlayer.SetPosition( 0, 0 );
            }
            else if( current + delta >= end )
            {
                mMediaPlayer.SetPosition( 0, 2 );
            }
            else 
            {
                mMediaPlayer.SetPosition( delta, 1 );
            }
        }

        /// <summary>
        /// Runs every 1000 ms while a player is attached, and synchronously from
        /// OnTimeShiftPositionChanged. It requires mMediaPlayer to be non-null.
        /// </summary>
        private void OnUpdateTimerTick(object sender, EventArgs e)
        {
            if( mMediaPlayer.Timeshift )        // TimeShifting?
            {
                DateTime startTime = TimeshiftStartTime;
                DateTime endTime = TimeshiftEndTime;
                DateTime currentTime = TimeshiftTime;
                mLabelTimeStart.Text = startTime.ToString( "T" );
                mLabelTimeEnd.Text = endTime.ToString( "T" );
                // The slider is left alone while the user drags it and while the player is busy,
                // so the thumb does not jump under the cursor.
                if (!mIsTimeShiftSeek)
                {
                    if ((mMediaPlayer.BusyState == BusyState.Idle))
                    {
                        // For example, with start 0, current 450000 and end 600000 ms, startTime
                        // is now minus 10 minutes and currentTime is now minus 2.5 minutes. The
                        // fraction is 0.75, so the slider is set to 750 of 1000.
                        mSliderTimeShift.Value = (int)
                            (currentTime.Subtract(startTime).TotalMilliseconds
                            / endTime.Subtract(startTime).TotalMilliseconds
                            * mSliderTimeShift.Maximum);
                    }                        
                }
                else if ((mMediaPlayer.TCCapabilities & (TCCapabilities.TCGetStartTime | TCCapabilities.TCGetEndTime)) != 0)
                {
                    // user seeking
                    currentTime = startTime.AddSeconds(
                        endTime.Subtract(startTime).TotalSeconds
                        * mSliderTimeShift.Value / mSliderTimeShift.Maximum);        
                }
                // During a drag this shows the interpolated target time; otherwise it shows the
                // live playback time.
                mLabelTime.Text = currentTime.ToString( "T" );
            }
            else                               // no TimeShifting
            {
                // Outside time-shift, EPG info is refreshed as soon as the shown programme's
                // StopTime has passed. With no programme shown, it is refreshed every 60 ticks,
                // about once a minute.
                if (mLabelEpgTitle.EpgChannelEntry != null)
                {
                    if (mLabelEpgTitle.EpgChannelEntry.StopTime < DateTime.Now)
                    {
                        UpdateEpgControls();
                    }
                }
                else if (++mUpdateCount == 60)
                {
                    // Resetting the counter makes the 60-tick retry repeat for as long as no EPG
                    // entry is found.
                    mUpdateCount = 0;
                    UpdateEpgControls();                    
                }
            }
        }

        /// <summary>
        /// Like each player event handler below, this re-posts itself to the UI thread with
        /// BeginInvoke when raised from another thread, then returns; the real work runs only on
        /// the UI thread.
        /// </summary>
        private void OnTCCapabilitiesChanged(object sender, TCCapabilities caps)
        {
            if( InvokeRequired )
            {
                BeginInvoke( new MediaPlayerTCCapabilitiesChangedEventHandler(OnTCCapabilitiesChanged), new object[] { sender, caps } );
                return;
            }
            UpdateMediaPlayerControls();
            UpdateTimeshiftControls();
        }

        private void OnPlayStateChanged(object sender, PlayState state)
        {
            if( InvokeRequired )
            {
                BeginInvoke( new MediaPlayerPlayStateChangedEventHandler(OnPlayStateChanged), new object[] { sender, state } );
                return;
            }
            PTrace.D1( "{0}", state );
            UpdateMediaPlayerControls();
        }
        
        private void OnBusyStateChanged(object sender, BusyState state, TCCapabilities caps)
        {
            if( InvokeRequired )
            {
                BeginInvoke( new MediaPlayerBusyStateChangedEventHandler(OnBusyStateChanged), new object[] { sender, state, caps } );
                return;
            }
            PTrace.D1( "{0}", state );
            // The busy wheel shares its location with mButtonEpg, so BringToFront puts it above
            // the button while work is in progress.
            mWorkIndicator.Visible = (state != BusyState.Idle);
            if (mWorkIndicator.Visible)
            {
                mWorkIndicator.BringToFront();
            }
            UpdateMediaPlayerControls();
        }
        
        private void OnTimeShiftChanged(object sender, bool timeShift)
        {
            if( InvokeRequired )
            {
                BeginInvoke( new MediaPlayerTimeShiftChangedEventHandler(OnTimeShiftChanged), new object[] { sender, timeShift } );
                return;
            }
            // The time labels are cleared so values from the previous mode are not shown before
            // the next timer tick refills them.
            mLabelTimeStart.Text = string.Empty;
            mLabelTime.Text = string.Empty;
            mLabelTimeEnd.Text = string.Empty;
            UpdateChannelControlsEnableState();
            UpdateMediaPlayerControls();
            UpdateTimeshiftControls();
            UpdateEpgControls();
        }
        
        private void OnSourceChanged(object sender, object source)
        {
            if( InvokeRequired )
            {
                BeginInvoke( new MediaPlayerSourceChangedEventHandler(OnSourceChanged), new object[] { sender, source } );
                return;
            }
            UpdateEpgControls();
        }
        
        private void OnMediaPlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if( InvokeRequired )
            {
                BeginInvoke( new System.ComponentModel.PropertyChangedEventHandler(OnMediaPlayerPropertyChanged), new object[] { sender, e } );
                return;
            }
            // Keeps the slider in step with volume changes made elsewhere, using the same
            // times-100 scaling.
            if( e.PropertyName == "Volume" && mMediaPlayer != null )
            {
                mSliderVolume.Value = (int)(mMediaPlayer.Volume * 100.0);
            }
        }

	    private void OnShowEpg(object sender, EventArgs e)
	    {
            Program.GlobalInstance.ShowMainForm();
	    }

	    /// <summary>
	    /// Private accessor for the EPG provider that the RemoteDevice setter resolves;
	    /// UpdateEpgControls reads it.
	    /// </summary>
	    private IEpgMediaProvider IEpgMediaProvider
        {
            get { return mEpgProvider; }
        }

        /// <summary>
        /// Wall-clock time of the oldest buffered point: now plus (start - end) ms. For example, a
        /// 600000 ms buffer gives now minus 10 minutes. Without a player it returns now.
        /// </summary>
        private DateTime TimeshiftStartTime
        {
            get
            {
                if( mMediaPlayer != null )
                {
                    int start, current, end;
                    mMediaPlayer.GetPositions( out start, out current, out end );
                    return DateTime.Now.AddMilliseconds((start - end) );        // (pos - length)
                }
                return DateTime.Now;
            }
        }

        /// <summary>
        /// The live end of the buffer is taken as the current wall-clock time.
        /// </summary>
        private DateTime TimeshiftEndTime
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Wall-clock time of the playback position, offset from now by (current - end) ms. For
        /// example, a current position 150000 ms before end gives now minus 2.5 minutes.
        /// </summary>
        private DateTime TimeshiftTime
        {
            get
            {
                if( mMediaPlayer != null )
                {
                    int start, current, end;
                    mMediaPlayer.GetPositions( out start, out current, out end );
                    return DateTime.Now.AddMilliseconds( (current - end) );     // (pos - length)
                }
                return DateTime.Now;
            }
        }
        #endregion 
        #endregion

        #region private functions
        /// <summary>
        /// Pins back and forward to the inner edges and centres pause and stop on the box width.
        /// For example, a box at X 206 and 114 wide gives left 208 and right 318, so forward is at
        /// 288 and the 38 px pause button is at 208 + 38 = 246.
        /// </summary>
        private void AlignControlsInBox(Rectangle rect)
        {
            int left  = rect.Left + mHorzMargin;
            int right = rect.Right - mHorzMargin;
            mButtonBack.Left     = left;
            mButtonForward.Left  = right - mButtonForward.Width;
            mButtonPause.Left    = left + ((rect.Width - mButtonPause.Width) >> 1 );
            mButtonStop.Left     = left + ((rect.Width - mButtonStop.Width) >> 1); 
        }

        /// <summary>
        /// Wraps from the last channel to the first. With SelectedIndex -1, the increment selects
        /// item 0.
        /// </summary>
        private void ChannelUp()
        {
            if( mChannelList == null )
            {
                return;
            }
            int index = mComboBoxChannels.SelectedIndex;
            if( ++index > (mChannelList.Count-1) )
            {
                index = 0;
            }
            mComboBoxChannels.SelectedIndex = index;
        }

        /// <summary>
        /// Wraps from the first channel to the last. With SelectedIndex -1, the decrement gives -2,
        /// so the last channel is selected.
        /// </summary>
        private void ChannelDown()
        {
            if( mChannelList == null )
            {
                return;
            }
            int index = mComboBoxChannels.SelectedIndex;
            if( --index < 0 )
            {
                index = mChannelList.Count - 1;
            }
            mComboBoxChannels.SelectedIndex = index;
        }

        /// <summary>
        /// Update stuff depending on remote tv device
        /// </summary>
        private void UpdateChannelControls()
        {
            // The enable state is computed first; the combo box's Enabled is then overwritten near
            // the end of this method by whether any channel lists exist.
            UpdateChannelControlsEnableState();
            IRemoteDevice device = RemoteDevice;

            if( device == null )
            {
                mComboBoxChannels.DataSource = null;
                mComboBoxChannels.Text = String.Empty;
                mButtonChannelLists.DataSource = null;
                return;
            }
            bool formsEnabled = false;
            bool showChannelLists = false;

            mButtonChannelLists.DataSource = null;
            // The channel list menu is rebuilt from the device's favorite list names on each call;
            // with no channel provider the channel controls are cleared further down.
            ITvChannelMediaProvider tvChannels = device.GetMediaProviderOfType( typeof(ITvChannelMediaProvider) ) as ITvChannelMediaProvider;
            if( tvChannels != null )
            {
                mChannelListNames = new NamedObjectList();

                if( tvChannels.FavoriteListNames != null )
                {
                    foreach (string name in tvChannels.FavoriteListNames)
                    {
                        // Display names are unescaped, while the raw name is kept as Value. That
                        // raw name is what UpdateChannelsForListName and the settings keys use.
                        string listName = Uri.UnescapeDataString(name);
                        if (listName == "ALL_VIDEO_CHANNELS")
                        {
                            mChannelListNames.Add(
                                new NamedObject(Translator.Global.Localize("RemoteTv.AllChannels"), name));
                        }
                        else if (listName == "ALL_ANALOG_INPUTS")
                        {
                            mChannelListNames.Add(
                                new NamedObject(Translator.Global.Localize("RemoteTv.AllAnalogInputs"), name));
                        }
                        else
                        {
                            mChannelListNames.Add(new NamedObject(listName, name));
                        }
                    }
                    // The menu is bound and shown only when at least one list name exists.
                    if (mChannelListNames.Count > 0)
                    {
                        mButtonChannelLists.DataSource = mChannelListNames;
                        // Selects the stored list for this device, or the first list.
                        RestoreChannelList();
                        formsEnabled = true;
                        showChannelLists = true;
                    }
                }
            }
            // Without lists no channel data remains, so ChannelUp and ChannelDown return early on
            // a null mChannelList.
            if (!showChannelLists)
            {
                mComboBoxChannels.DataSource = null;
                mChannelList = null;
                mCurrentChannelList = null;
            }
		    // Overrides the combo box state that UpdateChannelControlsEnableState set at the top
		    // of this method.
		    mComboBoxChannels.Enabled = showChannelLists;
            mButtonChannelLists.Visible = formsEnabled;
        }

        /// <summary>
        /// Update channels combo box on list name selection change
        /// </summary>
        /// <param name="listName"></param>
        private void UpdateChannelsForListName(string listName)
        {
            // A null list name unbinds the combo box and clears mChannelList.
            if( listName == null )
            {
                mComboBoxChannels.DataSource = null;
                mChannelList = null;
                return;
            }
            // The channel provider is looked up again from RemoteDevice, so this method expects a
            // device to be set.
            ITvChannelMediaProvider tvChannels = RemoteDevice.GetMediaProviderOfType(typeof(ITvChannelMediaProvider)) as ITvChannelMediaProvider;
            if( tvChannels != null )
            {
                // get channels for a selected list name
                mChannelList = tvChannels.GetTvChannelsForName(listName) as IList;

                // bind channels to combo box
                mComboBoxChannels.DataSource = mChannelList;
                // Items are shown by their Name property, the same one the channel tooltips use.
                mComboBoxChannels.DisplayMember = "Name";
            }
        }

        /// <summary>
        /// Update stuff depending on remote tv device and media player state
        /// </summary>
		private void UpdateChannelControlsEnableState()
		{
            IRemoteDevice device  = RemoteDevice;
            IMediaPlayer  player  = MediaPlayer;
			// Channel switching needs both a device and a player and is locked while
			// time-shifting. For example, a time-shifting player disables all four channel
			// controls.
			bool enabled = (device != null && player != null && !player.Timeshift);
            mComboBoxChannels.Enabled = enabled;
            mButtonChannelUp.Enabled = enabled;
            mButtonChannelDown.Enabled = enabled;
            mButtonChannelLists.Enabled = enabled;
		}

        /// <summary>
        /// Update controls depending on media player state and capabilities
        /// </summary>
        private void UpdateMediaPlayerControls()
        {
            // Recomputes the transport buttons from the player's capabilities, busy state, play
            // state and Timeshift flag. With no player, all four buttons are hidden and the volume
            // slider is disabled.
            IMediaPlayer mediaPlayer = MediaPlayer;
            TCCapabilities caps = TCCapabilities.None;

            if( mediaPlayer == null )
            {
                // no media player -> disable
                mButtonPause.Visible = false;
                mButtonForward.Visible = false;
                mButtonBack.Visible = false;
                mButtonStop.Visible = false;
                mSliderVolume.Enabled = false;
                return;
            }
            caps = mediaPlayer.TCCapabilities;

            // media player state machine
            bool canTimeShift = mediaPlayer.BusyState == BusyState.Idle;
            // canTimeShift is true only while the player is Idle; every transport button uses it
            // as its enable state.
            bool hasTimeshiftCaps = (caps & TCCapabilities.TCUseTimeshift) != 0;
            bool hasTimeshift = mediaPlayer.Timeshift;
            bool hasPlayControl = (caps & TCCapabilities.TCPlayControl) != 0;
            bool showPlay = mediaPlayer.PlayState != PlayState.Run;

            // enable volume control
            mSliderVolume.Enabled = true;

            // TimeShifting is enabled
            mButtonForward.Visible = hasTimeshift;
            // Forward, back and stop exist only in time-shift mode.
            mButtonForward.Enabled = canTimeShift;
            mButtonBack.Visible = hasTimeshift;
            mButtonBack.Enabled = canTimeShift;
            mButtonStop.Visible = hasTimeshift;
            mButtonStop.Enabled = canTimeShift;
            
            // TimeShifting is disabled, but pause interface is still possible
            mButtonPause.Visible = ((hasTimeshiftCaps && !hasTimeshift) || hasPlayControl);
            // Pause shows either when time-shift is available but inactive, or when the player
            // supports plain play control. For example, a time-shifting player without
            // TCPlayControl hides it.
            mButtonPause.Enabled = canTimeShift;

            // update theme item if necessary
            string newThemeItem = hasTimeshift && showPlay? "Play": "Pause";
            // The theme is "Play" only while time-shifting and not running; every other case shows
            // "Pause". It is assigned only on change.
            if( mButtonPause.ThemeItemID != newThemeItem )
            {
                mButtonPause.ThemeItemID = newThemeItem;
            }
        }

        /// <summary>
        /// Update controls depending on whether media player is timeshifting or not
        /// </summary>
        private void UpdateTimeshiftControls()
        {
            // Requires mMediaPlayer to be non-null; both callers are handlers of the attached
            // player's events. The time labels and slider replace the EPG title and time while
            // time-shifting.
            bool hasTimeshift = mMediaPlayer.Timeshift;
            mLabelTimeStart.Visible = hasTimeshift;
            mLabelTime.Visible = hasTimeshift;
            mLabelTimeEnd.Visible = hasTimeshift;
            mSliderTimeShift.Enabled = hasTimeshift;
            mLabelEpgTitle.Visible = !hasTimeshift;
            mLabelEpgTime.Visible = !hasTimeshift;            
        }

        /// <summary>
        /// Update controls depending on EPG info for current source
        /// </summary>
        private void UpdateEpgControls()
        {
            // Shows the programme running now on the player's Source. If there is none, it falls
            // back to the current clock time and the plain slider theme.
            IEpgMediaProvider epgProvider = IEpgMediaProvider;
            IMediaPlayer player = MediaPlayer;
            if (epgProvider != null && player != null)
            {
                // Querying from now to now asks for entries covering the current instant; only the
                // first one is used.
                IEpgChannelEntryCollection list = epgProvider.GetEpgChannelEntriesForChannel(player.Source, DateTime.Now, DateTime.Now);
                if (list != null && list.Count > 0)
                {
                    IEpgChannelEntry entry = list[0];
                    mLabelEpgTitle.EpgChannelEntry = entry;
                    mLabelEpgTime.Text = String.Format("{0}-{1}", entry.StartTime.ToString("t"), entry.StopTime.ToString("t"));
                    // Outside time-shift, the slider shows programme progress. For example, a
                    // 60-minute show that started 15 minutes ago gives rate 0.25, so the slider is
                    // set to 250 of 1000.
                    if( !mMediaPlayer.Timeshift)
                    {
                        mSliderTimeShift.ThemeItemID = "TimeshiftSliderEPG";
                        TimeSpan timePassed = DateTime.Now - mLabelEpgTitle.EpgChannelEntry.StartTime;
                        double rate = timePassed.TotalSeconds / mLabelEpgTitle.EpgChannelEntry.Duration.TotalSeconds;
                        mSliderTimeShift.Value = (int)(mSliderTimeShift.Maximum * rate);
                    }
                    return;
                }
            }
            // The EPG button is visible whenever a provider exists, even without a current entry.
            // The early return above leaves its visibility unchanged.
            mButtonEpg.Visible = epgProvider != null;
            mLabelEpgTitle.EpgChannelEntry = null;
            mLabelEpgTime.Text = DateTime.Now.ToString("t");
            mSliderTimeShift.ThemeItemID = "TimeshiftSlider";
        }

        #region settings 
        /// <summary>
        /// Stores the raw list name under key "ChannelList" in the section named by the device's
        /// HostName.
        /// </summary>
        private void RememberChannelList()
        {
            IRemoteDevice dev = RemoteDevice;
            if (dev != null && mCurrentChannelList != null)
            {
                UserSettings.Global.SetValue(dev.HostName, "ChannelList", mCurrentChannelList);
            }
        }

        /// <summary>
        /// Selects the saved list by its raw name. An unknown or missing name falls back to index
        /// 0, so some list is always selected when any exist.
        /// </summary>
        private void RestoreChannelList()
        {
            IRemoteDevice dev = RemoteDevice;
            if( dev != null && mChannelListNames != null && mChannelListNames.Count > 0 )
            {
                // A null default means "nothing saved"; index then stays -1 and becomes 0 below.
                string channelList = UserSettings.Global.GetValue(dev.HostName, "ChannelList", (string)null);
                int index = -1;
                if (channelList != null)
                {
                    index = mChannelListNames.IndexOfObject(channelList);
                }
                if( index < 0 )
                {
                    index = 0;
                }
                // mCurrentSource is cleared before the selection changes, so RememberChannel,
                // which needs a source, stores nothing until a channel is chosen again.
                mCurrentSource = null;
                mButtonChannelLists.SelectedIndex = index;
                mCurrentChannelList = mChannelListNames[index].Value as string;
            }
        }

        /// <summary>
        /// remember the current channel for a channel list
        /// </summary>
        private void RememberChannel()
        {
            // Saves the channel Id under key "Channel@" followed by the raw list name, giving one
            // saved channel per list and per host. Sources that are not ITvChannel are not saved.
            IRemoteDevice dev = RemoteDevice;
            if (dev != null && mCurrentChannelList != null && mCurrentSource != null)
            {
                ITvChannel ch = mCurrentSource as ITvChannel;
                if (ch != null)
                {
                    UserSettings.Global.SetValue(dev.HostName, "Channel@" + mCurrentChannelList, ch.Id);
                }
            }
        }

        /// <summary>
        /// restor the current channel for a channel list
        /// </summary>
        private void RestoreChannel(object lastSource)
        {
            // Picks a channel in three steps. First it matches lastSource's Id in the new list,
            // then the Id saved for this list, and finally it takes the first channel. An empty or
            // missing list leaves the selection unchanged.
            IRemoteDevice dev = RemoteDevice;
            if (dev == null || mChannelList == null || mChannelList.Count == 0)
            {
                return;
            }
            // This step keeps the same channel across list switches when both lists contain it.
            ITvChannel channel = lastSource as ITvChannel;
            if (channel != null)
            {
                for (int i = 0; i < mChannelList.Count; i++)
                {
                    ITvChannel ch = mChannelList[i] as ITvChannel;
                    if (ch != null && ch.Id == channel.Id)
                    {
                        mComboBoxChannels.SelectedIndex = i;
                        mCurrentSource = mChannelList[i];
                        return;                        
                    }
                }
            }
            // An empty string is the default for a missing setting and skips this lookup.
            string id = UserSettings.Global.GetValue(dev.HostName, "Channel@" + mCurrentChannelList, String.Empty);
            if ( id != String.Empty )
            {
                for (int i = 0; i < mChannelList.Count; i++)
                {
                    ITvChannel ch = mChannelList[i] as ITvChannel;
                    if (ch != null && String.Compare(ch.Id, id) == 0)
                    {
                        mComboBoxChannels.SelectedIndex = i;
                        mCurrentSource = mChannelList[i];
                        return;
                    }
                }
            }
            // no valid channel id
            if( mChannelList.Count > 0 )
            {
                // Falls back to the first channel when neither Id matched.
                mComboBoxChannels.SelectedIndex = 0;
                mCurrentSource = mChannelList[0];
            }
        }
        #endregion
        #endregion

        #region forwared windows events
        /// <summary>
        /// Sizes the display panel into the width left after the play box and clamps it to 195–300
        /// px, then centres the play box without letting it overlap the panel. For example, at
        /// width 320 the room is 320 - 2 - 114 = 204, so the panel is 204 wide. The centred X of
        /// 103 is under the panel's right edge at 206, so the box starts at 206.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            int avail = Width - mPanelDisplay.Left - mPlayControlsBox.Width;
            mPanelDisplay.Width = Math.Max(Math.Min(avail, mPanelDisplay.MaximumSize.Width), mPanelDisplay.MinimumSize.Width);
            // Mono moves no hidden anchored control when its parent resizes: the EPG button and the
            // busy wheel, hidden at first, are put at their place 22 px from the right edge.
            mButtonEpg.Left = mWorkIndicator.Left = mPanelDisplay.Width - 22 - mButtonEpg.Width;
            // Centres the play box on the whole control; the check below pushes it right of the
            // display panel.
            mPlayControlsBox.X = Width / 2 - mPlayControlsBox.Width / 2;
            if( mPlayControlsBox.X < mPanelDisplay.Right )
            {
                mPlayControlsBox.X = mPanelDisplay.Right;
            }
            AlignControlsInBox( mPlayControlsBox );
        }

		#region mouse management
        /// <summary>
        /// Records the drag start for the left button: the cursor in screen coordinates, and the
        /// window origin the drag will move. That origin is the panel's screen origin when docked
        /// and the host form's location when floating.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
            if( e.Button == MouseButtons.Left )
            {
                mMouseDownEventsArgs = e;
                mGlobalMouseDownPos = PointToScreen( e.Location);
                if (mIsAttached)
                {
                    mStartWindowPos = PointToScreen(new Point(0, 0));
                }
                else
                {
                    Form form = FindForm();
                    if (form != null)
                    {
                        mStartWindowPos = form.Location;
                    }
                    else
                    {
                        mStartWindowPos = Point.Empty;
                    }
                }
            }
		}

        /// <summary>
        /// Ends any drag and clears the snap target; OnMouseMove builds the target again on the
        /// next drag.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp( e );
            mMouseDownEventsArgs = null;
            mSnapInRect = Rectangle.Empty;
        }

        /// <summary>
        /// While the left button is held, a docked panel detaches once moved more than 30 px on
        /// either axis. A floating panel moves its form with the cursor and re-docks when its top
        /// edge reaches the snap zone. Both apply only when SimpleTvForm is in FormMode.Normal.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e );
            if (mMouseDownEventsArgs != null)
            {
                Point globalPos = PointToScreen(e.Location);
                if (mIsAttached)
                {
                    if (mSimpleTvForm.FormMode == FormMode.Normal 
                        && (Math.Abs(mMouseDownEventsArgs.X - e.X) > 30
                            || Math.Abs(mMouseDownEventsArgs.Y - e.Y) > 30))
                    {
                        mSimpleTvForm.DetachPlayController();
                        Form form = FindForm();
                        if (form != null)
                        {
                            mGlobalMouseDownPos = globalPos;
                            // The detached form is placed centred horizontally on the cursor and 2
                            // px above it. The drag origin is reset to the cursor, so movement
                            // continues from here.
                            mStartWindowPos = new Point(globalPos.X - form.Width/2, globalPos.Y - 2);
                            form.Show();
                            // Capture keeps mouse events coming to this control while the form is
                            // moved under the cursor.
                            Capture = true;
                        }
                    }
                }
                else
                {
                    Form form = FindForm();
                    if (form != null)
                    {
                        // The form moves by the cursor's offset since the drag began. For example,
                        // a start at (500, 400) and a cursor 30 px right of the press point gives
                        // (530, 400).
                        form.Location = new Point(mStartWindowPos.X - (mGlobalMouseDownPos.X - globalPos.X),
                                                  mStartWindowPos.Y - (mGlobalMouseDownPos.Y - globalPos.Y));
                        if (mSimpleTvForm.FormMode == FormMode.Normal)
                        {
                            // On the first move the snap zone is built: the middle third of a 20
                            // px strip along the parent's bottom edge. For example, parent bounds
                            // (100, 100, 900, 600) give (400, 680, 300, 20). Later moves only test
                            // against it.
                            if( mSnapInRect == Rectangle.Empty)
                            {
                                Rectangle parentRect = mSimpleTvForm.Bounds;
                                mSnapInRect = new Rectangle(
                                    parentRect.Left + (parentRect.Width / 3), parentRect.Bottom - 20, parentRect.Width / 3, 20);
                            }
                            else
                            {
                                Rectangle playerRect = form.Bounds;
                                // The probe is a 6 px strip over the middle third of the floating
                                // form's top edge, centred on that edge.
                                playerRect = new Rectangle(playerRect.Left + playerRect.Width / 3, playerRect.Top - 3, playerRect.Width / 3, 6 );
                                if (playerRect.IntersectsWith(mSnapInRect))
                                {
                                    // chancel resizing so the user will have to click again 
                                    mMouseDownEventsArgs = null;
                                    mSnapInRect = Rectangle.Empty;
                                    mSimpleTvForm.AttachPlayController();
                                }
                            }
                        }
                    }
                }
            }
        }
		#endregion

		#region keyboard support
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // Key presses go to the media player key handler first, and only unhandled ones take
            // the normal path.
            if( m.Msg == Messages.WM_KEYDOWN && MediaPlayerKeyHandler.GlobalInstance.HandleMessage(m) )
            {
                return true;
            }
            return base.ProcessKeyPreview (ref m);
        }
		#endregion
        #endregion

		#region implement interfaces
        /// <summary>
        /// Handles global shortcuts. When anEvent.Check is set, the panel only answers Yes to say
        /// it handles the command and does nothing else. Jump commands are claimed only while a
        /// player exists; without time-shift, they switch channels instead of seeking.
        /// </summary>
        public void HandleEvent(string eventType, IPoolEvent anEvent)
        {
            // check for shortcuts related to media player
            if( eventType == EventType.CmdExecute )
            {
                if (anEvent.ID == "MediaPlayerChannelUp")
                {
                    // Check set means a query; the action runs only for a real execute.
                    if( !anEvent.Check)
                    {
                        ChannelUp();
                    }
                    anEvent.Result = PoolEventResult.Yes;
                }
                else if (anEvent.ID == "MediaPlayerChannelDown")
                {
                    if (!anEvent.Check)
                    {
                        ChannelDown();
                    }
                    anEvent.Result = PoolEventResult.Yes;
                }
                else if (anEvent.ID == "MediaPlayerTogglePause")
                {
                    if (!anEvent.Check)
                    {
                        OnPlayPause(this, EventArgs.Empty);
                    }
                    anEvent.Result = PoolEventResult.Yes;
                }
                else if (anEvent.ID == "MediaPlayerStop")
                {
                    if (!anEvent.Check)
                    {
                        OnStop(this, EventArgs.Empty);
                    }
                    anEvent.Result = PoolEventResult.Yes;
                }
                else if (anEvent.ID == "MediaPlayerJumpForward")
                {
                    // With no player, Result is not set, so the jump commands are reported as
                    // unhandled.
                    if (MediaPlayer != null)
                    {
                        if (!anEvent.Check)
                        {
                            if (MediaPlayer.Timeshift)
                            {
                                OnJumpForward(this, EventArgs.Empty);
                            }
                            else
                            {
                                ChannelUp();
                            }
                        }
                        anEvent.Result = PoolEventResult.Yes;
                    }
                }
                else if (anEvent.ID == "MediaPlayerJumpBack")
                {
                    if (MediaPlayer != null)
                    {
                        if (!anEvent.Check)
                        {
                            if (MediaPlayer.Timeshift)
                            {
                                OnJumpBack(this, EventArgs.Empty);
                            }
                            else
                            {
                                ChannelDown();
                            }
                        }
                        anEvent.Result = PoolEventResult.Yes;
                    }
                }

            }            
        }
		#endregion
        
        #region public / protected functions

        /// <summary>
        /// Unregisters from the EventPool on every call, including from a finalizer, before
        /// disposing the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Undoes the registration made in the constructor so the global pool no longer calls
            // HandleEvent.
            EventPool.Global.Unregister( EventType.CmdExecute, this );
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlayControlPanel));
            this.mPanelDisplay = new WELTETIX.BaseControls.GalrozaPanel();
            this.mWorkIndicator = new WELTETIX.BaseControls.GalrozaWorkIndicator();
            this.mLabelEpgTitle = new WELTETIX.RemoteTvApp.EpgLabel();
            this.mSliderVolume = new WELTETIX.BaseControls.GalrozaTrackBar();
            this.mLabelEpgTime = new System.Windows.Forms.Label();
            this.mSliderTimeShift = new WELTETIX.BaseControls.GalrozaTrackBar();
            this.mComboBoxChannels = new WELTETIX.BaseControls.GalrozaComboBox();
            this.mButtonChannelUp = new WELTETIX.BaseControls.GalrozaButton();
            this.mButtonChannelDown = new WELTETIX.BaseControls.GalrozaButton();
            this.mButtonChannelLists = new WELTETIX.BaseControls.GalrozaMenuButton();
            this.mLabelTimeStart = new System.Windows.Forms.Label();
            this.mLabelTime = new System.Windows.Forms.Label();
            this.mLabelTimeEnd = new System.Windows.Forms.Label();
            this.mButtonEpg = new WELTETIX.BaseControls.GalrozaButton();
            this.mButtonStop = new WELTETIX.BaseControls.GalrozaButton();
            this.mButtonBack = new WELTETIX.BaseControls.GalrozaButton();
            this.mButtonPause = new WELTETIX.BaseControls.GalrozaButton();
            this.mButtonForward = new WELTETIX.BaseControls.GalrozaButton();
            this.mPanelDisplay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mSliderVolume)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSliderTimeShift)).BeginInit();
            this.SuspendLayout();
            // 
            // mPanelDisplay
            // 
            this.mPanelDisplay.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.mPanelDisplay.BackColor = System.Drawing.Color.Transparent;
            this.mPanelDisplay.Controls.Add(this.mWorkIndicator);
            this.mPanelDisplay.Controls.Add(this.mLabelEpgTitle);
            this.mPanelDisplay.Controls.Add(this.mSliderVolume);
            this.mPanelDisplay.Controls.Add(this.mLabelEpgTime);
            this.mPanelDisplay.Controls.Add(this.mSliderTimeShift);
            this.mPanelDisplay.Controls.Add(this.mComboBoxChannels);
            this.mPanelDisplay.Controls.Add(this.mButtonChannelUp);
            this.mPanelDisplay.Controls.Add(this.mButtonChannelDown);
            this.mPanelDisplay.Controls.Add(this.mButtonChannelLists);
            this.mPanelDisplay.Controls.Add(this.mLabelTimeStart);
            this.mPanelDisplay.Controls.Add(this.mLabelTime);
            this.mPanelDisplay.Controls.Add(this.mLabelTimeEnd);
            this.mPanelDisplay.Controls.Add(this.mButtonEpg);
            this.mPanelDisplay.Location = new System.Drawing.Point(2, 2);
            this.mPanelDisplay.MaximumSize = new System.Drawing.Size(300, 60);
            this.mPanelDisplay.MinimumSize = new System.Drawing.Size(195, 60);
            this.mPanelDisplay.Name = "mPanelDisplay";
            this.mPanelDisplay.Selectable = false;
            this.mPanelDisplay.Size = new System.Drawing.Size(195, 60);
            this.mPanelDisplay.TabIndex = 8;
            this.mPanelDisplay.ThemeItemID = "ChannelSelectPanel";
            // 
            // mWorkIndicator
            // 
            this.mWorkIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mWorkIndicator.BackColor = System.Drawing.Color.Transparent;
            this.mWorkIndicator.Location = new System.Drawing.Point(156, 4);
            this.mWorkIndicator.Name = "mWorkIndicator";
            this.mWorkIndicator.Selectable = false;
            this.mWorkIndicator.Size = new System.Drawing.Size(17, 17);
            this.mWorkIndicator.TabIndex = 19;
            this.mWorkIndicator.ThemeItemID = "BusyWheel";
            // 
            // mLabelEpgTitle
            // 
            this.mLabelEpgTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLabelEpgTitle.EpgChannelEntry = null;
            this.mLabelEpgTitle.Location = new System.Drawing.Point(3, 35);
            this.mLabelEpgTitle.Margin = new System.Windows.Forms.Padding(0);
            this.mLabelEpgTitle.Name = "mLabelEpgTitle";
            this.mLabelEpgTitle.Size = new System.Drawing.Size(108, 12);
            this.mLabelEpgTitle.TabIndex = 18;
            // 
            // mSliderVolume
            // 
            this.mSliderVolume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mSliderVolume.AutoSize = false;
            this.mSliderVolume.BackColor = System.Drawing.Color.Transparent;
            this.mSliderVolume.ClickToValue = true;
            this.mSliderVolume.LargeChange = 5;
            this.mSliderVolume.Location = new System.Drawing.Point(177, 3);
            this.mSliderVolume.Margin = new System.Windows.Forms.Padding(0);
            this.mSliderVolume.Maximum = 10;
            this.mSliderVolume.Minimum = 0;
            this.mSliderVolume.Name = "mSliderVolume";
            this.mSliderVolume.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.mSliderVolume.Size = new System.Drawing.Size(13, 54);
            this.mSliderVolume.SmallChange = 1;
            this.mSliderVolume.TabIndex = 5;
            this.mSliderVolume.Text = "mSliderVolume";
            this.mSliderVolume.TickFrequency = 1;
            this.mSliderVolume.TickStyle = System.Windows.Forms.TickStyle.None;
            this.mSliderVolume.Value = 0;
            // 
            // mLabelEpgTime
            // 
            this.mLabelEpgTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mLabelEpgTime.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mLabelEpgTime.ForeColor = System.Drawing.Color.Black;
            this.mLabelEpgTime.Location = new System.Drawing.Point(112, 35);
            this.mLabelEpgTime.Margin = new System.Windows.Forms.Padding(0);
            this.mLabelEpgTime.Name = "mLabelEpgTime";
            this.mLabelEpgTime.Size = new System.Drawing.Size(65, 12);
            this.mLabelEpgTime.TabIndex = 17;
            this.mLabelEpgTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // mSliderTimeShift
            // 
            this.mSliderTimeShift.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSliderTimeShift.AutoSize = false;
            this.mSliderTimeShift.BackColor = System.Drawing.Color.Transparent;
            this.mSliderTimeShift.ClickToValue = true;
            this.mSliderTimeShift.Enabled = false;
            this.mSliderTimeShift.LargeChange = 200;
            this.mSliderTimeShift.Location = new System.Drawing.Point(4, 22);
            this.mSliderTimeShift.Maximum = 1000;
            this.mSliderTimeShift.Minimum = 0;
            this.mSliderTimeShift.Name = "mSliderTimeShift";
            this.mSliderTimeShift.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.mSliderTimeShift.Size = new System.Drawing.Size(170, 7);
            this.mSliderTimeShift.SmallChange = 50;
            this.mSliderTimeShift.TabIndex = 15;
            this.mSliderTimeShift.Text = "galrozaTrackBar1";
            this.mSliderTimeShift.TickFrequency = 1;
            this.mSliderTimeShift.TickStyle = System.Windows.Forms.TickStyle.None;
            this.mSliderTimeShift.Value = 0;
            // 
            // mComboBoxChannels
            // 
            this.mComboBoxChannels.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mComboBoxChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxChannels.DropDownWidth = 105;
            this.mComboBoxChannels.IntegralHeight = false;
            this.mComboBoxChannels.ItemHeight = 14;
            this.mComboBoxChannels.Location = new System.Drawing.Point(42, 3);
            this.mComboBoxChannels.MaxDropDownItems = 16;
            this.mComboBoxChannels.MaxLength = 32767;
            this.mComboBoxChannels.Name = "mComboBoxChannels";
            this.mComboBoxChannels.Size = new System.Drawing.Size(93, 18);
            this.mComboBoxChannels.TabIndex = 2;
            // 
            // mButtonChannelUp
            // 
            this.mButtonChannelUp.BackColor = System.Drawing.Color.Transparent;
            this.mButtonChannelUp.DialogResult = System.Windows.Forms.DialogResult.None;
            this.mButtonChannelUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonChannelUp.Location = new System.Drawing.Point(21, 4);
            this.mButtonChannelUp.Name = "mButtonChannelUp";
            this.mButtonChannelUp.Size = new System.Drawing.Size(17, 17);
            this.mButtonChannelUp.TabIndex = 1;
            this.mButtonChannelUp.ThemeItemID = "ChannelUp";
            this.mButtonChannelUp.UseVisualStyleBackColor = false;
            // 
            // mButtonChannelDown
            // 
            this.mButtonChannelDown.BackColor = System.Drawing.Color.Transparent;
            this.mButtonChannelDown.DialogResult = System.Windows.Forms.DialogResult.None;
            this.mButtonChannelDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonChannelDown.Location = new System.Drawing.Point(3, 4);
            this.mButtonChannelDown.Name = "mButtonChannelDown";
            this.mButtonChannelDown.Size = new System.Drawing.Size(17, 17);
            this.mButtonChannelDown.TabIndex = 0;
            this.mButtonChannelDown.ThemeItemID = "ChannelDown";
            this.mButtonChannelDown.UseVisualStyleBackColor = false;
            // 
            // mButtonChannelLists
            // 
            this.mButtonChannelLists.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mButtonChannelLists.AutoCheck = true;
            this.mButtonChannelLists.BackColor = System.Drawing.Color.Transparent;
            this.mButtonChannelLists.DataSource = ((object)(resources.GetObject("mButtonChannelLists.DataSource")));
            this.mButtonChannelLists.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonChannelLists.ImageDisplayMember = null;
            this.mButtonChannelLists.Location = new System.Drawing.Point(136, 2);
            this.mButtonChannelLists.Name = "mButtonChannelLists";
            this.mButtonChannelLists.Size = new System.Drawing.Size(20, 20);
            this.mButtonChannelLists.TabIndex = 3;
            this.mButtonChannelLists.TextDisplayMember = null;
            this.mButtonChannelLists.ThemeItemID = "ChannelList";
            this.mButtonChannelLists.UseVisualStyleBackColor = false;
            // 
            // mLabelTimeStart
            // 
            this.mLabelTimeStart.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mLabelTimeStart.Location = new System.Drawing.Point(3, 35);
            this.mLabelTimeStart.Margin = new System.Windows.Forms.Padding(0);
            this.mLabelTimeStart.Name = "mLabelTimeStart";
            this.mLabelTimeStart.Size = new System.Drawing.Size(55, 12);
            this.mLabelTimeStart.TabIndex = 13;
            this.mLabelTimeStart.Text = "TimeStart";
            this.mLabelTimeStart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mLabelTimeStart.Visible = false;
            // 
            // mLabelTime
            // 
            this.mLabelTime.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.mLabelTime.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mLabelTime.Location = new System.Drawing.Point(62, 35);
            this.mLabelTime.Margin = new System.Windows.Forms.Padding(0);
            this.mLabelTime.Name = "mLabelTime";
            this.mLabelTime.Size = new System.Drawing.Size(55, 12);
            this.mLabelTime.TabIndex = 12;
            this.mLabelTime.Text = "TimeCurrent";
            this.mLabelTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.mLabelTime.Visible = false;
            // 
            // mLabelTimeEnd
            // 
            this.mLabelTimeEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mLabelTimeEnd.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mLabelTimeEnd.Location = new System.Drawing.Point(117, 35);
            this.mLabelTimeEnd.Margin = new System.Windows.Forms.Padding(0);
            this.mLabelTimeEnd.Name = "mLabelTimeEnd";
            this.mLabelTimeEnd.Size = new System.Drawing.Size(55, 12);
            this.mLabelTimeEnd.TabIndex = 14;
            this.mLabelTimeEnd.Text = "TimeEnd";
            this.mLabelTimeEnd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.mLabelTimeEnd.Visible = false;
            // 
            // mButtonEpg
            // 
            this.mButtonEpg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mButtonEpg.BackColor = System.Drawing.Color.Transparent;
            this.mButtonEpg.DialogResult = System.Windows.Forms.DialogResult.None;
            this.mButtonEpg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonEpg.Location = new System.Drawing.Point(156, 4);
            this.mButtonEpg.Name = "mButtonEpg";
            this.mButtonEpg.Size = new System.Drawing.Size(17, 17);
            this.mButtonEpg.TabIndex = 4;
            this.mButtonEpg.ThemeItemID = "ButtonEpg";
            this.mButtonEpg.UseVisualStyleBackColor = false;
            this.mButtonEpg.Click += new System.EventHandler(this.OnShowEpg);
            // 
            // mButtonStop
            // 
            this.mButtonStop.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.mButtonStop.BackColor = System.Drawing.Color.Transparent;
            this.mButtonStop.DialogResult = System.Windows.Forms.DialogResult.None;
            this.mButtonStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonStop.Location = new System.Drawing.Point(249, 42);
            this.mButtonStop.Name = "mButtonStop";
            this.mButtonStop.Size = new System.Drawing.Size(18, 18);
            this.mButtonStop.TabIndex = 3;
            this.mButtonStop.ThemeItemID = "Stop";
            this.mButtonStop.UseVisualStyleBackColor = false;
            // 
            // mButtonBack
            // 
            this.mButtonBack.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.mButtonBack.BackColor = System.Drawing.Color.Transparent;
            this.mButtonBack.DialogResult = System.Windows.Forms.DialogResult.None;
            this.mButtonBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonBack.Location = new System.Drawing.Point(203, 8);
            this.mButtonBack.Name = "mButtonBack";
            this.mButtonBack.Size = new System.Drawing.Size(30, 30);
            this.mButtonBack.TabIndex = 0;
            this.mButtonBack.ThemeItemID = "JumpBackward";
            this.mButtonBack.UseVisualStyleBackColor = false;
            // 
            // mButtonPause
            // 
            this.mButtonPause.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.mButtonPause.BackColor = System.Drawing.Color.Transparent;
            this.mButtonPause.DialogResult = System.Windows.Forms.DialogResult.None;
            this.mButtonPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonPause.Location = new System.Drawing.Point(239, 4);
            this.mButtonPause.Name = "mButtonPause";
            this.mButtonPause.Size = new System.Drawing.Size(38, 38);
            this.mButtonPause.TabIndex = 1;
            this.mButtonPause.ThemeItemID = "PlayPause";
            this.mButtonPause.UseVisualStyleBackColor = false;
            // 
            // mButtonForward
            // 
            this.mButtonForward.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.mButtonForward.BackColor = System.Drawing.Color.Transparent;
            this.mButtonForward.DialogResult = System.Windows.Forms.DialogResult.None;
            this.mButtonForward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonForward.Location = new System.Drawing.Point(283, 8);
            this.mButtonForward.Name = "mButtonForward";
            this.mButtonForward.Size = new System.Drawing.Size(30, 30);
            this.mButtonForward.TabIndex = 2;
            this.mButtonForward.ThemeItemID = "JumpForward";
            this.mButtonForward.UseVisualStyleBackColor = false;
            // 
            // PlayControlPanel
            // 
            this.Controls.Add(this.mButtonStop);
            this.Controls.Add(this.mButtonBack);
            this.Controls.Add(this.mButtonPause);
            this.Controls.Add(this.mButtonForward);
            this.Controls.Add(this.mPanelDisplay);
            this.MinimumSize = new System.Drawing.Size(200, 65);
            this.Name = "PlayControlPanel";
            this.Size = new System.Drawing.Size(320, 65);
            this.mPanelDisplay.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mSliderVolume)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSliderTimeShift)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        #region private vars
        private IRemoteDevice mRemoteDevice;            // currently selected remote device
        /// <summary>
        /// The device's EPG provider, or null; it is set by the RemoteDevice setter.
        /// </summary>
        private IEpgMediaProvider mEpgProvider;
        private SimpleTvForm mSimpleTvForm;             // parent form
        private bool mIsAttached;                       // is control attached to simple tv form?

        private IMediaPlayer mMediaPlayer;              // needed for, hm, playing music / video ...
        private IList mChannelList;                     // data list for channel combobox
        private NamedObjectList mChannelListNames;      // data list for channel lists button
        
        private string mCurrentChannelList;             // name of current channel list
        /// <summary>
        /// Item selected in the channel combo box and given to the player as Source; it is also the
        /// channel RememberChannel saves.
        /// </summary>
        private object mCurrentSource;

        /// <summary>
        /// Non-null exactly while a left-button drag is in progress; OnMouseMove acts only then.
        /// </summary>
        private MouseEventArgs mMouseDownEventsArgs = null;
        private Point mStartWindowPos;                  // window pos when left mouse button was pressed
        private Point mGlobalMouseDownPos;              // global mouse position when left mouse button was pressed
        /// <summary>
        /// Snap zone in screen coordinates; Rectangle.Empty means it is not yet built for the
        /// current drag.
        /// </summary>
        private Rectangle mSnapInRect;

        private Rectangle mPlayControlsBox;             // bounding rectangle for play/forward/back buttons

        private Timer mUpdateTimer;                     // time shift position update
        /// <summary>
        /// Counts timer ticks without an EPG entry, up to 60.
        /// </summary>
        private int mUpdateCount;
        private bool mIsTimeShiftSeek;                  // user seeking in timeshift buffer?

        private ToolTip mToolTip;                       // tool tip for channel up/down buttons
        #endregion

        private System.ComponentModel.IContainer components;
        private GalrozaTrackBar mSliderVolume;
		private GalrozaButton mButtonChannelUp;
		private GalrozaMenuButton mButtonChannelLists;
		private GalrozaButton mButtonChannelDown;
		private GalrozaPanel mPanelDisplay;
		private GalrozaComboBox mComboBoxChannels;
        private Label mLabelTime;
        private Label mLabelTimeEnd;
        private Label mLabelTimeStart;
        private GalrozaButton mButtonStop;
        private GalrozaButton mButtonBack;
        private GalrozaButton mButtonPause;
        private GalrozaButton mButtonForward;
        private GalrozaTrackBar mSliderTimeShift;
        private Label mLabelEpgTime;
        private EpgLabel mLabelEpgTitle;
        private GalrozaButton mButtonEpg;
        private GalrozaWorkIndicator mWorkIndicator;
	}
}
