using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.Themes;
using System.Threading;
using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
	/// <summary>
	/// UserControl for showing a TvGuide
	/// </summary>
	public class TvGuideControl : GalrozaScrollContainer
	{
		/// <summary>
		/// Boundary times of the visible day, from the hours in DayTimeZoneHours; length is one
		/// more than the number of time zones.
		/// </summary>
		private DateTime[] m_DayTimeZones;
		private IAreaRenderer m_DropShadow;
		private int m_DropShadowHeight = 7;
		private IEpgChannelEntry m_FocusEntry;
		/// <summary>
		/// When false, m_EntryIndexRanges, m_DayTimeZoneHeights, m_DayTimeZonePos and
		/// m_NeededHeight must be rebuilt before use.
		/// </summary>
		private bool m_RangCachesValid;
		/// <summary>
		/// One element per provider channel, holding each channel's entry index range per time zone
		/// for the visible day.
		/// </summary>
		private EntryIndexRange[] m_EntryIndexRanges;
		private int m_NeededHeight;
		private int[] m_DayTimeZoneHeights;
		/// <summary>
		/// Pixel spans of the time zones inside the entry area, before scrolling; Range end equals
		/// the next zone's start.
		/// </summary>
		private Range<int>[] m_DayTimeZonePos;
		/// <summary>
		/// Nesting count for Suspend/Resume; layout updates are skipped while it is above zero.
		/// </summary>
		private int m_SuspendCount;
		private Rectangle m_ChannelsRect;
		private Rectangle m_EntriesRect;
		private System.Windows.Forms.Timer m_DoubleClickTimer;
		private bool m_WaitingForDoubleClick;
		private Point m_MouseDownPos = Point.Empty;
		private AnimationInfo m_AnimationInfo;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public TvGuideControl()
		{
			// For painting optimization
			base.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			base.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			base.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);

			// For keyboard focus
			base.SetStyle(System.Windows.Forms.ControlStyles.Selectable, true);

			// Don't allow mouse clicks to inhibit other click events
			base.SetStyle(System.Windows.Forms.ControlStyles.StandardClick | System.Windows.Forms.ControlStyles.StandardDoubleClick, false);

			// Enable scrolling with mouse
			base.EnableGrabScroll = true;

			// Allow faster scrolling with mouse
			base.EnableFastMouseScroll = true;

			// Don't show corner field
			base.CornerMode = ScrollContainerCornermode.Hidden;

			// Suspend layout while initializing
			Suspend();

			// Setup renderers
			m_DropShadow = new WELTETIX.BaseControls.Themes.AreaRenderer(WELTETIX.BaseControls.Themes.AreaRendererStyle.FourColorShadedGradient | WELTETIX.BaseControls.Themes.AreaRendererStyle.RoundedCorners,
				Color.FromArgb(30, 0, 0, 0), Color.FromArgb(0, 0, 0, 0), 270);

			// Use light gray border
			BorderColor = Color.LightGray;
			BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

			// Create time zone cell
			this.TvGuideTimeZoneCell = new TvGuideTimeZoneCell();

			// Create channel cell
			this.TvGuideChannelCell = new TvGuideChannelCell();

			// Create guide cell
			this.TvGuideEntryCell = new TvGuideEntryCell();

			// Create time zones
			this.DayTimeZoneHours = new int[] { 5, 9, 15, 19, 22, 29};

			// Get current date
			VisibleDay = System.DateTime.Now;

			// Update layout
			Resume();

			// Initialize Double Click Timer

            m_DoubleClickTimer = new System.Windows.Forms.Timer();
			m_DoubleClickTimer.Interval = SystemInformation.DoubleClickTime;
			m_DoubleClickTimer.Tick += new EventHandler(WaitDoubleClickTick);

			// A single timer is reused for every animation; starting a new animation only
			// overwrites the start, end and time, so a running scroll is redirected rather than
			// stacked.
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 20;
			t.Tick += new EventHandler(OnAnimationTimerTick);
			m_AnimationInfo.Timer = t;
			// 50 * 10 milliseconds gives a 500 ms scroll animation; with the 20 ms tick that is
			// about 25 frames.
			m_AnimationInfo.Duration = new TimeSpan(50 * TimeSpan.TicksPerMillisecond * 10);
		}

		/// <summary>
		/// Gets the current date/time of the visible entries.
		/// </summary>
		public DateTime VisibleTime
		{
			get
			{
				// Calculate visible piece of guide
				int iTimeZoneIndex = GetTimeZoneIndexForPoint(new Point(0, m_EntriesRect.Top));

				// The top edge is outside any zone (no zones, or scrolled past the last one), so
				// the start of the day is used instead.
				if (iTimeZoneIndex < 0)
				{
					return VisibleDay;
				}
				else
				{
					return m_DayTimeZones[iTimeZoneIndex];
				}
			}
		}

		private DateTime m_VisibleDay;
		/// <summary>
		/// Gets or sets current date of the visible entries.
		/// </summary>
		public DateTime VisibleDay
		{
			get
			{
				return m_VisibleDay;
			}
			set
			{
				// Only the date counts; the time part of value is discarded.
				DateTime newDay = value.Date;

				if (m_VisibleDay != newDay)
				{
					// Clear focus
					FocusPosition = CellPosition.Empty;

					if (!m_DisplayableDayRange.IsEmpty)
					{
						// Check if we give us the chance
						DateTime currentDayStart = m_DisplayableDayRange.Start;

						// Only the date parts are compared, so any time on the range's first or
						// last day is accepted.
						if ((currentDayStart.Date > newDay) ||
							(m_DisplayableDayRange.End.Date < newDay))
							throw new System.ArgumentOutOfRangeException("VisibleDay", "VisibleDay must be within DisplayableDayRange.");
					}

					// The top zone index is read before the day changes, so the same part of the
					// day stays at the top afterwards.
					int iPrevVisibleTimeZoneIndex = GetTimeZoneIndexForPoint(new Point(0, m_EntriesRect.Top));

					// Now set the property
					m_VisibleDay = newDay;

					CalculateDayTimeZones();
					OnVisibleDayChanged(this, EventArgs.Empty);

					MakeTimeZoneVisible(iPrevVisibleTimeZoneIndex, false);
				}
			}
		}

		private Range<DateTime> m_DisplayableDayRange = Range<DateTime>.Empty;
		/// <summary>
		/// An empty Range means everything is displayable
		/// </summary>
		public Range<DateTime> DisplayableDayRange
		{
			get
			{
				return m_DisplayableDayRange;
			}
			set
			{
				m_DisplayableDayRange = value;

				// Setting VisibleDay here can raise VisibleDayChanged and move the scroll
				// position.
				if (!m_DisplayableDayRange.IsEmpty)
				{
					if (VisibleDay < m_DisplayableDayRange.Start)
						VisibleDay = m_DisplayableDayRange.Start;
					else if (VisibleDay > m_DisplayableDayRange.End)
						VisibleDay = m_DisplayableDayRange.End;
				}
			}
		}

		private int[] m_DayTimeZoneHours;
		/// <summary>
		/// Gets or sets the hour of the starts of each time zones of a day
		/// </summary>
		public int[] DayTimeZoneHours
		{
			get
			{
				return m_DayTimeZoneHours;
			}
			set
			{
				int iLength = value.Length;

				// At least two hours are needed to form one zone, and strictly increasing hours
				// keep zone heights and positions non-negative.
				if (iLength < 2) 
				{
					throw new System.ArgumentException("Array length must be at least 2.");
				}
				else
				{
					for (int i = 0; i < iLength - 1; i++)
					{
						if (value[i] >= value[i + 1])
						{
							throw new System.ArgumentException("Array must be ordered ascending.");
						}
					}
				}

				m_DayTimeZoneHours = value;
				CalculateDayTimeZones();
			}
		}

		/// <summary>
		/// Gets the date/time range which is visible for a VisibleDay
		/// </summary>
		public Range<DateTime> VisibleDayDateTimeRange
		{
			get
			{
				DateTime start = m_DayTimeZones[0];
				// The last boundary starts the following day's portion, so one second is taken off
				// to make the end inclusive.
				DateTime end = m_DayTimeZones[m_DayTimeZones.Length - 1].AddSeconds(-1);
				return new Range<DateTime>(start, end);
			}
		}

		private int m_ChannelColumnWidth = 200;
		/// <summary>
		/// Gets or sets the width of the channel columns
		/// </summary>
		public int ChannelColumnWidth
		{
			get
			{
				return m_ChannelColumnWidth;
			}
			set
			{
				m_ChannelColumnWidth = value;
				UpdateLayoutCore();
			}
		}

		private IAreaRenderer m_Background;
		/// <summary>
		/// Gets or sets the background
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IAreaRenderer Background
		{
			get
			{
				return m_Background;
			}
			set
			{
				m_Background = value;
				Invalidate();
			}
		}

		private TvGuideTimeZoneCell m_TimeZoneCell;
		/// <summary>
		/// Gets or sets the TvGuideTimeZoneCell which is used to draw the time zone area
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TvGuideTimeZoneCell TvGuideTimeZoneCell
		{
			get
			{
				return m_TimeZoneCell;
			}
			set
			{
				if (m_TimeZoneCell != null)
				{
					m_TimeZoneCell.TvGuideControl = null;
				}

				m_TimeZoneCell = value;

				if (m_TimeZoneCell != null)
				{
					m_TimeZoneCell.TvGuideControl = this;
				}
			}
		}

		private TvGuideChannelCell m_ChannelCell;
		/// <summary>
		/// Gets or sets the TvGuideChannelCell which is used to draw the channel header
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TvGuideChannelCell TvGuideChannelCell
		{
			get
			{
				return m_ChannelCell;
			}
			set
			{
				// Null is rejected because layout and painting use the cell's Height without a
				// check.
				if (value == null)
				{
					throw new System.ArgumentNullException("TvGuideChannelCell must be set to a valid cell.");
				}

				if (m_ChannelCell != null)
				{
					m_ChannelCell.TvGuideControl = null;
				}

				m_ChannelCell = value;

				if (m_ChannelCell != null)
				{
					m_ChannelCell.TvGuideControl = this;
				}

				UpdateLayoutCore();
			}
		}

		private TvGuideEntryCell m_EntryCell;
		/// <summary>
		/// Gets or sets the TvGuideEntryCell which is used to draw the entries of the guide
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TvGuideEntryCell TvGuideEntryCell
		{
			get
			{
				return m_EntryCell;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("TvGuideEntryCell must be set to a valid cell.");
				}

				if (m_EntryCell != null)
				{
					m_EntryCell.TvGuideControl = null;
				}

				m_EntryCell = value;

				if (m_EntryCell != null)
				{
					m_EntryCell.TvGuideControl = this;
				}

				this.Invalidate();
			}
		}

		private IEpgDataProvider m_Provider;
		/// <summary>
		/// Gets or sets the IEpgDataProvider the TvGuide should use
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEpgDataProvider EpgDataProvider
		{
			get
			{
				return m_Provider;
			}
			set
			{
				// Unsubscribe from the previous provider so its data changes no longer reset this
				// control.
				if (m_Provider != null)
				{
					m_Provider.DataChanged -= new EventHandler(OnProviderDataChanged);
				}

				m_Provider = value;

				if (m_Provider != null)
				{
					m_Provider.DataChanged += new EventHandler(OnProviderDataChanged);
				}

				// Focus and cached ranges refer to the old provider's indices, so both are reset
				// before the layout is rebuilt.
				FocusPosition = CellPosition.Empty;
				InvalidateRangeCaches();
				UpdateLayoutCore();
			}
		}

		private bool m_AllowAnimation = true;
		/// <summary>
		/// Gets or sets whether animations are allowed when scrolling the TvGuide
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool EnableScrollAnimation
		{
			get
			{
				return m_AllowAnimation;
			}
			set
			{
				m_AllowAnimation = value;
			}
		}

		/// <summary>
		/// Gets the indices of the channels which are currently have a visible part.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Range<int> VisibleChannelIndexRange
		{
			get
			{
				if (m_Provider == null)
				{
					throw new InvalidOperationException("No EpgProvider set.");
				}

				// Calculate the currently visible channels
				Rectangle visibleChannelsRect = m_ChannelsRect;
				// Offsetting by minus the scroll position maps the on-screen channel strip to
				// unscrolled content coordinates.
				visibleChannelsRect.Offset(-ScrollPosition.X, -ScrollPosition.Y);

				return ChannelRangeForRectangle(visibleChannelsRect);
			}
		}

		private CellPosition m_FocusPosition = CellPosition.Empty;
		/// <summary>
		/// Gets or sets the focused cell.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CellPosition FocusPosition
		{
			get
			{
				return m_FocusPosition;
			}
			set
			{
				// Check if really changed
				if (m_FocusPosition != value)
				{
					// Check if reset is wanted
					if (value.IsEmpty)
					{
						// Don't check channel and entry index as resetting focus must always succeed
						m_FocusPosition = value;
						m_FocusEntry = null;
					}
					else
					{
						// EpgProvider must be set before this is possible
						if (m_Provider == null)
						{
							throw new InvalidOperationException("No EpgProvider set.");
						}

						// Check if we have a different channel index
						int channelIndex = value.ChannelIndex;

						// A negative index keeps the current channel, so channel and entry can be
						// changed separately. The entry check below uses the channel that was just
						// set.
						if ((channelIndex >= 0) && (channelIndex != m_FocusPosition.ChannelIndex))
						{
							if (channelIndex >= m_Provider.EpgChannels.Count)
							{
								throw new System.IndexOutOfRangeException("channelIndex is out of range.");
							}

							m_FocusPosition.ChannelIndex = channelIndex;
						}

						// Check if we have a different entry index
						int entryIndex = value.EntryIndex;

						if ((entryIndex >= 0) && (entryIndex != m_FocusPosition.EntryIndex))
						{
							// Bounds are checked against all the channel's entries, not just those
							// on the visible day.
							if (entryIndex >= m_Provider.EpgChannels[m_FocusPosition.ChannelIndex].EpgChannelEntries.Count)
							{
								throw new System.IndexOutOfRangeException("entryIndex is out of range.");
							}

							m_FocusPosition.EntryIndex = entryIndex;
						}

						// Focus is also held by entry reference, so painting can match it by
						// identity.
						m_FocusEntry = GetEpgEntry(m_FocusPosition);
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Gets the entry index for the specified channel and time.
		/// </summary>
		/// <param name="channelIndex"></param>
		/// <param name="time"></param>
		/// <returns></returns>
		public int GetEpgEntryIndex(int channelIndex, System.DateTime time)
		{
			// EpgProvider must be set before this is possible
			if (m_Provider == null)
			{
				throw new InvalidOperationException("No EpgProvider set.");
			}

			IEpgChannel channel = m_Provider.EpgChannels[channelIndex];
			return channel.GetIndexForTime(time, false);
		}

		/// <summary>
		/// Gets the IEpgChannelEntry for a CellPosition;
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public IEpgChannelEntry GetEpgEntry(CellPosition position)
		{
			// EpgProvider must be set before this is possible
			if (m_Provider == null)
			{
				throw new InvalidOperationException("No EpgProvider set.");
			}

			if (position.IsEmpty)
				return null;

			return m_Provider.EpgChannels[position.ChannelIndex].EpgChannelEntries[position.EntryIndex];
		}

		/// <summary>
		/// Scrolls the TvGuide so that it show the specified position
		/// </summary>
		/// <param name="position"></param>
		/// <param name="animated"></param>
		public void MakeCellPositionVisible(CellPosition position, bool animated)
		{
			// Get absolute rectangle
			var absPosRect = GetRectForCellPosition(position);

			if (absPosRect.IsEmpty)
				return;

			// Calculate the new scroll position
			absPosRect.Offset(ScrollPosition);
			int iXOffset = 0;

			// Shift by exactly the overflow on each axis, so the cell ends up just inside the
			// nearest edge with no extra movement.
			if (absPosRect.Left < m_EntriesRect.Left)
			{
				iXOffset = m_EntriesRect.Left - absPosRect.Left;
			}
			else if (absPosRect.Right > m_EntriesRect.Right)
			{
				iXOffset = m_EntriesRect.Right - absPosRect.Right;
			}

			int iYOffset = 0;

			if (absPosRect.Top < m_EntriesRect.Top)
			{
				iYOffset = m_EntriesRect.Top - absPosRect.Top;
			}
			else if (absPosRect.Bottom > m_EntriesRect.Bottom)
			{
				iYOffset = m_EntriesRect.Bottom - absPosRect.Bottom;
			}

			if ((iXOffset != 0) || (iYOffset != 0))
			{
				Point scrollPos = ScrollPosition;
				ShowPosititionAnimated(scrollPos.X + iXOffset, scrollPos.Y + iYOffset, animated);
			}
		}

		/// <summary>
		/// Scrolls the TvGuide so that it show the specified channel
		/// </summary>
		/// <param name="channelIndex"></param>
		/// <param name="animated"></param>
		public void MakeChannelVisible(int channelIndex, bool animated)
		{
			if ((m_Provider == null) ||
				(channelIndex < 0) ||
				(channelIndex >= m_Provider.EpgChannels.Count))
			{
				return;
			}

			if (!VisibleChannelIndexRange.Contains(channelIndex))
			{
				// Scrolls so the channel becomes the leftmost column; negative because scroll
				// positions are negative.
				ShowPosititionAnimated(-(this.ChannelColumnWidth * channelIndex), ScrollPosition.Y, animated);
			}
		}

		/// <summary>
		/// Scrolls the TvGuide so that it shows the specified time
		/// </summary>
		/// <param name="time"></param>
		/// <param name="animated"></param>
		public void MakeTimeVisible(DateTime time, bool animated)
		{
			if (m_Provider == null)
				return;

			// Only the time of day is used; it is matched against the zones of the visible day.
			int iIndex = GetTimeZoneIndexForTime(time);

			if (iIndex >= 0)
			{
				MakeTimeZoneVisible(iIndex, animated);
			}
		}

		/// <summary>
		/// Gets the absolute, current intersected Rectangle showing a CellPosition
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public Rectangle GetVisibleRectForCellPosition(CellPosition position)
		{
			var rect = GetRectForCellPosition(position);

			if (rect.IsEmpty)
				return rect;

			rect.Offset(ScrollPosition);
			rect.Intersect(m_EntriesRect);
			return rect;
		}

		#region Drawing stuff

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// No background
			// This is handled by OnPaint() because it can throw off speed
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Clip coordinates are in screen space; each area below intersects with it so only
			// invalidated parts are painted.
			var ClipRectangle = e.ClipRectangle;

			// Check if ClipRectangle is completely out of View
			if ((ClipRectangle.X >= this.DisplayRectangle.Width) ||
				(ClipRectangle.Y >= this.DisplayRectangle.Height))
				return;

			// Draw background covering the whole control
			if (m_Background != null)
			{
				m_Background.Draw(e, ClientRectangle, Opacity);
			}

			// If no EpgProvider is set, do nothing
			if (m_Provider == null)
				return;

			// Get scroll position
			Point scrollPos = ScrollPosition;

			// Find the currently active entry
			DateTime currentDateTime = DateTime.Now;

			// Draw the entry area
			Rectangle entriesRect = ClipRectangle;
			Range<int> visibleTimeZoneRange = VisibleTimeZoneIndexRange;
			entriesRect.Intersect(m_EntriesRect);

			if (!entriesRect.IsEmpty)
			{
				// Get offset relative to absolute position
				entriesRect.Offset(-scrollPos.X, -scrollPos.Y);

				// Get the range of cannels which are visible
				Range<int> visibleChannelsRange = ChannelRangeForRectangle(entriesRect);
				int iVisibleStart = Math.Max(visibleChannelsRange.Start, 0);
				// The rectangle can extend past the last channel, so the range is cut at the
				// channel count.
				int iVisibleEnd = Math.Min(visibleChannelsRange.End, m_Provider.EpgChannels.Count - 1);

				Rectangle cellRect = new Rectangle(0, 0, m_ChannelColumnWidth, m_EntryCell.Height);
				int iTimeZonesCount = m_DayTimeZoneHours.Length;

				for (int iChannel = iVisibleStart; iChannel <= iVisibleEnd; iChannel++)
				{
					// Get the channel
					IEpgChannel channel = m_Provider.EpgChannels[iChannel];
					IEpgChannelEntryCollection entries = channel.EpgChannelEntries;
					EntryIndexRange channelEntryIndexRange = m_EntryIndexRanges[iChannel];

					int iTimeZoneBottom = 0;

					// Because of empty TimeZoneCell, we can skip this channel if it has no EPG data at all
					if (channelEntryIndexRange.HasRange || (m_TimeZoneCell != null))
					{
						// Draw the channel column
						int iChannelLeft = m_EntriesRect.Left + (iChannel * ChannelColumnWidth) + ScrollPosition.X;
						Range<int>[] channelTimeZoneRanges = channelEntryIndexRange.IndexRanges;
						cellRect.X = iChannelLeft;

						if (!visibleTimeZoneRange.IsEmpty)
						{
							// Optimization - draw only partially visible channels
							for (var iTimeZone = visibleTimeZoneRange.Start; iTimeZone <= visibleTimeZoneRange.End; iTimeZone++)
							{
								// Get block height
								int timeZoneHeight = m_DayTimeZoneHeights[iTimeZone];
								// Zone positions are relative to the entry area; adding its top
								// and the scroll Y gives the screen position.
								int timeZoneTop = m_DayTimeZonePos[iTimeZone].Start + m_EntriesRect.Top + scrollPos.Y;
								iTimeZoneBottom = m_DayTimeZonePos[iTimeZone].End;

								// Draw the block
								if (m_TimeZoneCell != null)
								{
									m_TimeZoneCell.DrawCell(e, new Rectangle(iChannelLeft, timeZoneTop, m_ChannelColumnWidth, timeZoneHeight),
										TvGuideCellDrawFlags.None, iChannel, iTimeZone);
								}

								// Continue if we have EPG data for this timezone
								if (channelEntryIndexRange.HasRange)
								{
									// Draw the entries of the channel column above
									Range<int> timeZoneEntryRange = channelTimeZoneRanges[iTimeZone];

									if (!timeZoneEntryRange.IsEmpty)
									{
										int iStart = timeZoneEntryRange.Start;
										int iEnd = timeZoneEntryRange.End;
										cellRect.Y = timeZoneTop;

										for (int iEntry = iStart; iEntry <= iEnd; iEntry++)
										{
											// Get channel data
											var entry = entries[iEntry];
											Range<DateTime> entryRange = entry.TimeRange;

											TvGuideCellDrawFlags drawFlags = TvGuideCellDrawFlags.None;

											// Check for focus
											if (entry == m_FocusEntry)
											{
												drawFlags |= TvGuideCellDrawFlags.Focused;
											}

											// Check for highlighting
											if (entry.TimeRange.Contains(currentDateTime))
											{
												drawFlags |= TvGuideCellDrawFlags.Highlighted;
											}

											// Draw the entry
											m_EntryCell.DrawCell(e, cellRect, drawFlags, entry);
											// Entries within a zone are stacked from the zone's
											// top; any remaining zone height is left to the zone
											// cell drawn first.
											cellRect.Y += cellRect.Height;
										}
									}
								}
							}
						}

						// Fills the area below the last visible zone with the zone cell, using -1
						// as the zone index.
						if (iTimeZoneBottom < m_EntriesRect.Height)
						{
							if (m_TimeZoneCell != null)
							{
								m_TimeZoneCell.DrawCell(e, new Rectangle(iChannelLeft, m_EntriesRect.Top + iTimeZoneBottom,
									m_ChannelColumnWidth, m_EntriesRect.Height - iTimeZoneBottom),
									TvGuideCellDrawFlags.None, iChannel, -1);
							}
						}
					}
				}

				// Draw TimeZoneCell after last channel if is last channel is visible and is TimeZoneCell is visible
				if ((iVisibleEnd++ == (m_Provider.EpgChannels.Count - 1)) && (m_TimeZoneCell != null))
				{
					cellRect = m_EntriesRect;

					if (iVisibleEnd > 0)
					{
						cellRect.X = m_EntriesRect.Left + (iVisibleEnd * ChannelColumnWidth) + ScrollPosition.X;
						cellRect.Width = m_EntriesRect.Right - cellRect.X;
					}

					m_TimeZoneCell.DrawCell(e, cellRect, TvGuideCellDrawFlags.None, -1, -1);
				}
			}

			// Draw the channel header line
			Rectangle headersRect = ClipRectangle;
			headersRect.Intersect(m_ChannelsRect);

			if (!headersRect.IsEmpty)
			{
				// Get offset relative to absolute position
				headersRect.Offset(-ScrollPosition.X, -ScrollPosition.Y);

				// Get the range of channels
				Range<int> visibleChannelsRange = ChannelRangeForRectangle(headersRect);
				int iVisibleStart = Math.Max(visibleChannelsRange.Start, 0);
				int iVisibleEnd = Math.Min(visibleChannelsRange.End, m_Provider.EpgChannels.Count - 1);
				Rectangle headerRect = new Rectangle(m_ChannelsRect.Left + (iVisibleStart * m_ChannelColumnWidth) + ScrollPosition.X,
					m_ChannelsRect.Top, m_ChannelColumnWidth, m_ChannelCell.Height);

				for (int iChannel = iVisibleStart; iChannel <= iVisibleEnd; iChannel++)
				{
					if (iChannel == m_FocusPosition.ChannelIndex)
					{
						m_ChannelCell.DrawCell(e, headerRect, TvGuideCellDrawFlags.Highlighted, m_Provider, iChannel);
					}
					else
					{
						m_ChannelCell.DrawCell(e, headerRect, TvGuideCellDrawFlags.None, m_Provider, iChannel);
					}

					headerRect.X += m_ChannelColumnWidth;
				}

				if (iVisibleEnd == (m_Provider.EpgChannels.Count - 1))
				{
					// The header for the last channel is widened to the client's right edge, and a
					// -1 channel index draws the filler.
					headerRect.Width += Math.Max(0, (ClientRectangle.Right - headerRect.Right + 1));
					m_ChannelCell.DrawCell(e, headerRect, TvGuideCellDrawFlags.None, m_Provider, -1);
				}
			}

			if ((m_DropShadow != null) && (m_DropShadowHeight != 0))
			{
				// Draw shadow below channel header
				Rectangle shadowRect = new Rectangle(m_EntriesRect.Location, new Size(m_EntriesRect.Width, m_DropShadowHeight));
				entriesRect = ClipRectangle;
				entriesRect.Intersect(shadowRect);

				if (!entriesRect.IsEmpty)
				{
					m_DropShadow.Draw(e, shadowRect, 1);
				}
			}
		}

		protected Range<int> ChannelRangeForRectangle(Rectangle rect)
		{
			rect.Offset(-m_ChannelsRect.Left, -m_ChannelsRect.Top);
			// Integer division maps pixels to column indices. Example: width 200 with left 450 and
			// right 1050 gives channels 2 to 5.
			return new Range<int>(rect.Left / m_ChannelColumnWidth, rect.Right / m_ChannelColumnWidth);
		}
		#endregion

		#region Mapping stuff

		protected Rectangle GetRectForCellPosition(CellPosition position)
		{
			if ((m_Provider == null) ||
				(position.IsEmpty))
			{
				return Rectangle.Empty;
			}

			var entryIndexRanges = m_EntryIndexRanges[position.ChannelIndex];

			if (entryIndexRanges.HasRange)
			{
				var tzEntryRanges = entryIndexRanges.IndexRanges;
				int tzEntryRangesLength = tzEntryRanges.Length;

				for (int iTimeZone = 0; iTimeZone < tzEntryRangesLength; iTimeZone++)
				{
					Range<int> tzEntryRange = tzEntryRanges[iTimeZone];

					if (tzEntryRange.Contains(position.EntryIndex))
					{
						int iX = m_EntriesRect.Left + m_ChannelColumnWidth * position.ChannelIndex;
						// Y is the zone's top plus one row for each entry before this one in that
						// zone.
						int iY = m_EntriesRect.Top + m_DayTimeZonePos[iTimeZone].Start +
							((position.EntryIndex - tzEntryRange.Start) * m_EntryCell.Height);
						return new Rectangle(iX, iY, m_ChannelColumnWidth, m_EntryCell.Height);
					}
				}
			}

			return Rectangle.Empty;
		}

		/// <summary>
		/// Returns the index of the channel on the provided point
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		protected int GetChannelIndexForPoint(Point location)
		{
			int iChannelIndex = -1;

			// Check if is within channel rect
			if (m_ChannelsRect.Contains(location))
			{
				// calculate the distance between the absolute location and the visible left border of the client area
				int iSourceToLeft = location.X - m_ChannelsRect.Left - base.ScrollPosition.X;

				// Calculate the distance in Rows
				iChannelIndex = iSourceToLeft / m_ChannelColumnWidth;
			}

			return iChannelIndex;
		}

		/// <summary>
		/// Gets the index of the timezone for the specified DateTime
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		protected int GetTimeZoneIndexForTime(DateTime time)
		{
			DateTime timeLocal = this.VisibleDay.Add(time.TimeOfDay);
			int iIndex = -1;

			if (DisplayableDayRange.IsEmpty || DisplayableDayRange.Contains(timeLocal))
			{
				for (int i = 0; i < m_DayTimeZones.Length - 1; i++)
				{
					if ((timeLocal >= m_DayTimeZones[i]) && (timeLocal < m_DayTimeZones[i + 1]))
					{
						iIndex = i;
						break;
					}
				}
			}

			return iIndex;
		}

		/// <summary>
		/// Gets the index of the DayTimeZone on the provided point
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		protected int GetTimeZoneIndexForPoint(Point location)
		{
			int iTimeZoneIndex = -1;

			// Check if is within entry rect (zone positions are not there while the constructor
			// holds layout back, and under Mono the handle made there gives a 1x1 entry rect)
			if (m_EntriesRect.Contains(location) && m_DayTimeZonePos != null)
			{
				// calculate the distance between the absolute location and the visible upper border of the client area
				int iSourceToTop = location.Y - m_EntriesRect.Top - base.ScrollPosition.Y + 1;

				// Go through positions of timezones
				for (int i = 0; i < m_DayTimeZonePos.Length; i++)
				{
					if (m_DayTimeZonePos[i].Contains(iSourceToTop))
					{
						// Found correct index
						iTimeZoneIndex = i;
						break;
					}
				}
			}

			return iTimeZoneIndex;
		}

		protected void MakeTimeZoneVisible(int index, bool animated)
		{
			if ((index >= 0) && (index < m_DayTimeZonePos.Length))
			{
				// Calculate the distance between the source column and the left border of the client area
				int iOffSetTop = Math.Max(0, m_DayTimeZonePos[index].Start);

				// Make the point visible within the client area
				ShowPosititionAnimated(ScrollPosition.X, -iOffSetTop, animated);
			}
		}

		/// <summary>
		/// Returns the cell position for the provided location point.
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		protected CellPosition GetCellPositionForPoint(Point location)
		{
			CellPosition position = CellPosition.Empty;

			// Only return position if source is on entry area and channels were set
			if ((m_Provider != null) &&
				(m_EntriesRect.Contains(location)))
			{
				// Calculate the distance between the absolute location and the visible left border of the client area
				int iChannelIndex = (location.X - m_ChannelsRect.Left - base.ScrollPosition.X) / m_ChannelColumnWidth;

				if (iChannelIndex >= 0 && iChannelIndex < m_Provider.EpgChannels.Count)
				{
					// Calculate the distance between the absolute location and the visible upper border of the client area
					int iSourceToTop = location.Y - m_EntriesRect.Top - base.ScrollPosition.Y + 1;

					// Go through positions of timezones
					for (int iTimeZone = 0; iTimeZone < m_DayTimeZonePos.Length; iTimeZone++)
					{
						if (m_DayTimeZonePos[iTimeZone].Contains(iSourceToTop))
						{
							// Found correct index
							var entryIndexRanges = m_EntryIndexRanges[iChannelIndex];

							if (entryIndexRanges.HasRange)
							{
								var tzEntryRange = entryIndexRanges.IndexRanges[iTimeZone];

								if (!tzEntryRange.IsEmpty)
								{
									// The row within the zone; rows past the zone's entry count
									// are zone filler and give no position.
									int iEntryIndex = (iSourceToTop - m_DayTimeZonePos[iTimeZone].Start) / m_EntryCell.Height;

									if (iEntryIndex <= (tzEntryRange.End - tzEntryRange.Start))
									{
										position = new CellPosition(iChannelIndex, tzEntryRange.Start + iEntryIndex);
										break;
									}
								}
							}
						}
					}
				}
			}

			return position;
		}

		/// <summary>
		/// Gets the next valid CellPosiiton for the specified CellPosition and delta row / col
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		/// <returns></returns>
		protected CellPosition GetNextValidPosition(CellPosition pos, int deltaX, int deltaY)
		{
			if (pos.IsEmpty)
				return CellPosition.Empty;

			// The entry is read before Y changes pos, so a combined move would use the original
			// entry's start time for the horizontal search.
			var posEntry = this.GetEpgEntry(pos); // Beware of the switching order of Y and X calculation

			// Change Y (that's fairly easy - we don't not need to handle day changes)
			if (deltaY != 0)
			{
				var channelEntryIndexRange = m_EntryIndexRanges[pos.ChannelIndex];
				var totalRange = channelEntryIndexRange.TotalRange;

				// If there is no entry range, we won't find a vertical position
				if (totalRange.IsEmpty)
					return CellPosition.Empty;

				if (deltaY < 0) // Up
				{
					// Vertical moves stay inside the channel's entries for the visible day; they
					// never move into the previous or next day.
					pos.EntryIndex = Math.Max(pos.EntryIndex + deltaY, totalRange.Start);
				}
				else // Down
				{
					pos.EntryIndex = Math.Min(pos.EntryIndex + deltaY, totalRange.End);
				}
			}

			// Change X - easy, to, but we should see if we can find a similar relative position in neighbor channels
			if (deltaX != 0)
			{
				// Handle day changes and invalid channels
				EntryIndexRange channelEntryIndexRange;
				WELTETIX.Misc.Util.Range<int> totalRange;

				// Skip channels with no entries on the visible day, continuing in the same
				// direction until a channel with data is found or the channel list ends, which
				// gives Empty.
				do
				{
					pos.ChannelIndex = pos.ChannelIndex + deltaX;
					if ((pos.ChannelIndex < 0) || (pos.ChannelIndex >= m_Provider.EpgChannels.Count))
					{
						return CellPosition.Empty;
					}

					channelEntryIndexRange = m_EntryIndexRanges[pos.ChannelIndex];
					totalRange = channelEntryIndexRange.TotalRange;
				}
				while (totalRange.IsEmpty);

				// The search covers the channel's entries of the visible day, End included.
				int iIndex = BinarySearch<IEpgChannelEntry, DateTime>.Find(m_Provider.EpgChannels[pos.ChannelIndex].EpgChannelEntries,
					totalRange.Start, totalRange.End - totalRange.Start + 1, posEntry.StartTime,
						CompareDateWithEntry);

				if (iIndex < 0)
				{
					// Not found: ~iIndex is the insertion point, so minus one selects the entry
					// that starts before posEntry's start time, which is the programme running at
					// that moment. Example: entries starting at 18:00 and 19:00 with a target of
					// 18:30 give insertion point 1, so index 0 is chosen.
					iIndex = ~iIndex - 1;
				}
				// Clamp into the target channel's entries for the visible day, so a time before
				// its first entry or after its last still selects an existing cell.
				pos.EntryIndex = Math.Min(Math.Max(totalRange.Start, iIndex), totalRange.End);
			}

			return pos;
		}
		#endregion 

		#region Layout code

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout (levent);

			if (m_ChannelCell != null)
			{
				// Only allow for as much room as needed
				m_ChannelsRect = new Rectangle(0, 0, ClientRectangle.Width, m_ChannelCell.Height);
			}

			// The entry area starts under the channel header; its size comes from the base
			// container's display rectangle.
			m_EntriesRect = new Rectangle(0, m_ChannelsRect.Bottom, (DisplayRectangle.Width), (DisplayRectangle.Height));
		}

		protected override void OnScrollPositionChanged(ScrollPositionChangedEventArgs e)
		{
			// Redraw always whole channel area
			Point scrollPos = e.NewValue;
			// The header only scrolls horizontally, so it is repainted only when X changes.
			if (scrollPos.X != e.OldValue.X)
				Invalidate(m_ChannelsRect);

			base.OnScrollPositionChanged (e);
		}

		protected void Suspend()
		{
			m_SuspendCount++;
		}

		protected void Resume()
		{
			// An unmatched Resume leaves the count at zero instead of going negative.
			if (m_SuspendCount > 0)
			{
				m_SuspendCount--;
			}

			if (m_SuspendCount == 0)
			{
				UpdateLayoutCore();
			}
		}

		private void UpdateLayoutCore()
		{
			if (m_SuspendCount > 0)
			{
				return;
			}

			CalculateRangeCaches();

			if (m_Provider == null)
			{
				base.ScrollAreaSize = ClientRectangle.Size;
			}
			else
			{
				base.DisplayMargin = new Margins(0, 0, m_ChannelsRect.Height, 0);
				// Width is columns times channel width minus one; height is the summed entry
				// height plus the header.
				base.ScrollAreaSize = new Size(m_Provider.EpgChannels.Count * m_ChannelColumnWidth - 1, m_NeededHeight + m_EntriesRect.Top);
			}

			Invalidate();
		}
		#endregion

		#region Mouse code

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if (e.Button == MouseButtons.Left)
			{
				// Check double click
				if (e.Clicks == 2)
				{
					m_DoubleClickTimer.Enabled = false;
					m_WaitingForDoubleClick = false;
					m_MouseDownPos = Point.Empty;
					
					// Check if double clicked on channel
					int iChannelIndex = GetChannelIndexForPoint(e.Location);

					if (m_Provider != null && iChannelIndex >= 0 && iChannelIndex < m_Provider.EpgChannels.Count)
					{
						IEpgChannel channel = m_Provider.EpgChannels[iChannelIndex];
						OnTvGuideChannelCellDoubleClicked(this, new TvGuideChannelCellClickedEventArgs(iChannelIndex, channel));
					}
					else
					{
						// Check if double clicked on entry
						CellPosition clickPos = GetCellPositionForPoint(e.Location);

						if (!clickPos.IsEmpty)
						{
							IEpgChannel channel = m_Provider.EpgChannels[clickPos.ChannelIndex];
							IEpgChannelEntry entry = GetEpgEntry(clickPos);
							OnTvGuideEntryDoubleCellClicked(this, new TvGuideEntryCellClickedEventArgs(clickPos, channel, entry));
						}
					}
				}
				else
				{
					// Handle normal clicks
					// Focus Control if needed
					if (!this.Focused)
						this.Focus();

					// Wait for double clicks
					m_MouseDownPos = e.Location;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			// Check if clicked on cell
			if (!m_MouseDownPos.IsEmpty)
			{
				// The first mouse-up starts the timer; a second one inside the double-click time
				// does not restart it.
				if (!m_WaitingForDoubleClick)
				{
					m_WaitingForDoubleClick = true;
					m_DoubleClickTimer.Enabled = true;
				}

				// Check if we clicked a channel
				if (m_Provider != null && GetChannelIndexForPoint(m_MouseDownPos) >= 0 && GetChannelIndexForPoint(m_MouseDownPos) < m_Provider.EpgChannels.Count)
					return;

				// Check if clicked on Entry
				CellPosition clickPos = GetCellPositionForPoint(m_MouseDownPos);

				if (!clickPos.IsEmpty)
				{
					this.FocusPosition = clickPos;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			if (!m_WaitingForDoubleClick && !m_MouseDownPos.IsEmpty)
			{
				// Check if mouse has moved more than some pixels so double click should be canceled
				if ((Math.Abs(e.X - m_MouseDownPos.X) > 2) || (Math.Abs(e.Y - m_MouseDownPos.Y) > 2))
				{
					// Clear mouse focus
					m_MouseDownPos = Point.Empty;
				}
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (Control.ModifierKeys != 0)
			{
				base.OnMouseWheel(e);
				return;
			}

			try
			{
                // Scroll only vertically
                int newScrollY;

                // Smaller deltas, such as from high-resolution wheels, are ignored.
                if (e.Delta >= SystemInformation.MouseWheelScrollDelta ||
                    e.Delta <= -SystemInformation.MouseWheelScrollDelta)
                {
                    // Each notch scrolls 20 px per configured wheel line; a positive Delta moves
                    // toward 0, the top.
                    newScrollY = this.ScrollPosition.Y + 20 * SystemInformation.MouseWheelScrollLines * Math.Sign(e.Delta);

                    // Clamped between 0 and minus the maximum vertical scroll.
                    if (newScrollY > 0)
                        newScrollY = 0;

                    if (newScrollY < -this.MaximumVScroll)
                        newScrollY = -this.MaximumVScroll;

                    this.ScrollPosition = new Point(this.ScrollPosition.X, newScrollY);
                }
            }
			catch { }
		}

		private void WaitDoubleClickTick(object sender, EventArgs e)
		{
			m_WaitingForDoubleClick = false;
			m_DoubleClickTimer.Enabled = false;
			
			// Check if single clicked on channel
			int iChannelIndex = GetChannelIndexForPoint(m_MouseDownPos);

			// Uses the position saved at mouse-down, so the event refers to where the click
			// started.
			if (m_Provider != null && iChannelIndex >= 0 && iChannelIndex < m_Provider.EpgChannels.Count)
			{
				IEpgChannel channel = m_Provider.EpgChannels[iChannelIndex];

				OnTvGuideChannelCellClicked(this, new TvGuideChannelCellClickedEventArgs(iChannelIndex, channel));
			}
			else
			{
				CellPosition clickPos = GetCellPositionForPoint(m_MouseDownPos);

				if (!clickPos.IsEmpty)
				{
					IEpgChannel channel = m_Provider.EpgChannels[clickPos.ChannelIndex];
					IEpgChannelEntry entry = GetEpgEntry(clickPos);
					OnTvGuideEntryCellClicked(this, new TvGuideEntryCellClickedEventArgs(clickPos, channel, entry));
				}
			}

			m_MouseDownPos = Point.Empty;
		}
		#endregion

		#region Keyboard handling
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			HandleKeyNavigation(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
					// Scrlling keys
				case Keys.Left:
				case Keys.Right:
				case Keys.Down:
				case Keys.Up:
				case Keys.PageDown:
				case Keys.PageUp:
					return true;
			}

			return base.IsInputKey (keyData);
		}

		protected virtual void HandleKeyNavigation(KeyEventArgs e)
		{
			bool handled = true;

			switch (e.KeyCode)
			{
				case Keys.Space:
					// Make current time visible
					if (e.Modifiers == Keys.None)
					{
						// Switch to today before finding the time, because the zone lookup uses
						// the visible day. Today outside DisplayableDayRange throws, and the key
						// does nothing, as with Ctrl+Left/Right.
						try
						{
							this.VisibleDay = DateTime.Now;
							this.MakeTimeVisible(DateTime.Now, true);
						}
						catch (ArgumentOutOfRangeException) {}
					}
                    // Make the center of the focused cell visible
                    else if (e.Modifiers == Keys.Control)
                    {
						this.MakeCellPositionVisible(m_FocusPosition, true);
                    }
                    
                    break;
				case Keys.Left:
					try
					{
						// Move focus to previous entry cell if possible
						if (e.Modifiers == Keys.None)
						{
							if (!SetFocusToDefault())
							{
								var nextPos = GetNextValidPosition(m_FocusPosition, -1, 0);

								if (!nextPos.IsEmpty)
								{
									FocusPosition = nextPos;
									MakeCellPositionVisible(m_FocusPosition, false);
								}
							}
						}
						// Move to previous day
						else if (e.Modifiers == Keys.Control)
						{
							// Throws if outside DisplayableDayRange; the catch below ignores it,
							// so the key does nothing.
							VisibleDay = VisibleDay.AddDays(-1);
						}
					}
					catch {}
					break;
				case Keys.Right:
					try
					{
						// Move focus to next entry cell if possible
						if (e.Modifiers == Keys.None)
						{
							if (!SetFocusToDefault())
							{
								var nextPos = GetNextValidPosition(m_FocusPosition, 1, 0);

								if (!nextPos.IsEmpty)
								{
									FocusPosition = nextPos;
									MakeCellPositionVisible(m_FocusPosition, false);
								}
							}
						}
						// Move to to next day
						else if (e.Modifiers == Keys.Control)
						{
							VisibleDay = VisibleDay.AddDays(1);
						}
					}
					catch {}
					break;
				case Keys.Up:
					try
					{
						// Move vertical focus
						if (e.Modifiers == Keys.None)
						{
							if (!SetFocusToDefault())
							{
								var nextPos = GetNextValidPosition(m_FocusPosition, 0, -1);

								if (!nextPos.IsEmpty)
								{
									FocusPosition = nextPos;
									MakeCellPositionVisible(m_FocusPosition, false);
								}
							}
						}
						// Move viaible timezone to top
						else if (e.Modifiers == Keys.Control)
						{
							// Find visible time zone
							int iTimeZoneIndex = GetTimeZoneIndexForPoint(new Point(0, m_EntriesRect.Top));

							// Next index
							MakeTimeZoneVisible(iTimeZoneIndex - 1, true);
						}
					}
					catch {}
					break;
				case Keys.Down:
					try
					{
						// Move vertical focus
						if (e.Modifiers == Keys.None)
						{
							if (!SetFocusToDefault())
							{
								var nextPos = GetNextValidPosition(m_FocusPosition, 0, 1);

								if (!nextPos.IsEmpty)
								{
									FocusPosition = nextPos;
									MakeCellPositionVisible(m_FocusPosition, false);
								}
							}
						}
						// Move visible timezone to top
						else if (e.Modifiers == Keys.Control)
						{
							// Find visible time zone
							int iTimeZoneIndex = GetTimeZoneIndexForPoint(new Point(0, m_EntriesRect.Top));

							// Next index
							MakeTimeZoneVisible(iTimeZoneIndex + 1, true);
						}
					}
					catch {}
					break;
				case Keys.Home:
					if (m_Provider != null)
					{
						// Horizontally
						if (e.Modifiers == Keys.Control)
						{
							ShowPosititionAnimated(-this.MinimumHScroll, ScrollPosition.Y, true);
						}
						// Vertically
						else if (e.Modifiers == Keys.None)
						{
							ShowPosititionAnimated(ScrollPosition.X, -this.MinimumVScroll, true);
						}
					}

					break;
				case Keys.End:
					if (m_Provider != null)
					{
						// Horizontally
						if (e.Modifiers == Keys.Control)
						{
							ShowPosititionAnimated(-this.MaximumHScroll, ScrollPosition.Y, true);
						}
						// Vertically
						else if (e.Modifiers == Keys.None)
						{
							ShowPosititionAnimated(ScrollPosition.X, -this.MaximumVScroll, true);
						}
					}
					break;
				case Keys.PageUp:
					if (e.Modifiers == Keys.None)
					{
						this.ScrollPageUp();
					}
					else if (e.Modifiers == Keys.Control)
					{
						this.ScrollPageLeft();
					}
					break;
				case Keys.PageDown:
					if (e.Modifiers == Keys.None)
					{
						this.ScrollPageDown();
					}
					else if (e.Modifiers == Keys.Control)
					{
						this.ScrollPageRight();
					}
					break;
				default:
					handled = false;
					break;
			}

			e.Handled = handled;
		}
		#endregion

		#region Event handling
		protected virtual void OnTvGuideChannelCellClicked(object sender, TvGuideChannelCellClickedEventArgs e)
		{
			if (this.TvGuideChannelCellClicked != null)
			{
				this.TvGuideChannelCellClicked(sender, e);
			}
		}

		protected virtual void OnTvGuideChannelCellDoubleClicked(object sender, TvGuideChannelCellClickedEventArgs e)
		{
			if (this.TvGuideChannelCellDoubleClicked != null)
			{
				this.TvGuideChannelCellDoubleClicked(sender, e);
			}
		}

		protected virtual void OnTvGuideEntryCellClicked(object sender, TvGuideEntryCellClickedEventArgs e)
		{
			if (this.TvGuideEntryCellClicked != null)
			{
				this.TvGuideEntryCellClicked(sender, e);
			}
		}

		protected virtual void OnTvGuideEntryDoubleCellClicked(object sender, TvGuideEntryCellClickedEventArgs e)
		{
			if (this.TvGuideEntryCellDoubleClicked != null)
			{
				this.TvGuideEntryCellDoubleClicked(sender, e);
			}
		}

		public event EventHandler VisibleDayChanged;
		public event TvGuideChannelCellClickedHandler TvGuideChannelCellClicked;
		public event TvGuideChannelCellClickedHandler TvGuideChannelCellDoubleClicked;
		public event TvGuideEntryCellClickedHandler TvGuideEntryCellClicked;
		public event TvGuideEntryCellClickedHandler TvGuideEntryCellDoubleClicked;

		protected virtual void OnVisibleDayChanged(object sender, EventArgs e)
		{
			if (this.VisibleDayChanged != null)
			{
				this.VisibleDayChanged(sender, e);
			}
		}

		private void OnProviderDataChanged(object sender, EventArgs e)
		{
			// Indices may not match the new data, so focus is cleared before the caches are
			// rebuilt.
			FocusPosition = CellPosition.Empty;
			InvalidateRangeCaches();
			UpdateLayoutCore();
		}
		#endregion
		
		#region General Helper functions

		protected void CalculateDayTimeZones()
		{
			m_DayTimeZones = new DateTime[m_DayTimeZoneHours.Length];
			DateTime today = m_VisibleDay.Date;

			for (int i = 0; i < m_DayTimeZones.Length; i++)
			{
				// Hours past 23 roll into the next day.
				m_DayTimeZones[i] = today.AddHours(m_DayTimeZoneHours[i]);
			}

			InvalidateRangeCaches();
			UpdateLayoutCore();
		}

		protected void InvalidateRangeCaches()
		{
			// Only clears the flag; the work happens in the next CalculateRangeCaches, which
			// UpdateLayoutCore calls. Callers pair the two so the caches are never read stale.
			m_RangCachesValid = false;
		}

		protected void CalculateRangeCaches()
		{
			if (m_RangCachesValid)
			{
				// All calculated already. Nothing to do here.
				return;
			}

			// The caches are rebuilt from scratch each time. Heights start at zero and grow with
			// every channel in CalcEntryIndexRanges, so channels must be processed before
			// positions are summed below.
			m_EntryIndexRanges = null;

			// N boundary hours give N - 1 time zones; the last hour only closes the final zone.
			int iTimeZonesCount = m_DayTimeZones.Length - 1;
			m_DayTimeZoneHeights = new int[iTimeZonesCount];

			for (int i = 0; i < iTimeZonesCount; i++)
			{
				m_DayTimeZoneHeights[i] = 0;
			}

			// Pre calculate the indices of the entries that are between the time zones for every channel
			if (m_Provider != null)
			{
				// Create entry index ranges for every channel - create index ranges for every time zone
				int iCount = m_Provider.EpgChannels.Count;
				m_EntryIndexRanges = new EntryIndexRange[iCount];

				for (int iChannel = 0; iChannel < iCount; iChannel++)
				{
					CalcEntryIndexRanges(iChannel);
				}
			}

			m_DayTimeZonePos = new Range<int>[iTimeZonesCount];
			int iTimeZonePos = 0;

			// Calculate positions of time zones
			for (int i = 0; i < iTimeZonesCount; i++)
			{
				// Positions are cumulative heights starting at 0. Example: heights 120, 0, 60 give
				// 0..120, 120..120, 120..180. A zone with no entries has zero height and takes no
				// room.
				m_DayTimeZonePos[i] = new Range<int>(iTimeZonePos, iTimeZonePos + m_DayTimeZoneHeights[i]);
				iTimeZonePos += m_DayTimeZoneHeights[i];
			}

			// Every zone takes the height of its fullest channel, so the entries need the summed
			// zone heights.
			m_NeededHeight = iTimeZonePos;

			// Everything is cached now
			m_RangCachesValid = true;
		}

		protected void CalcEntryIndexRanges(int channelIndex)
		{
			// NOTE: This function is quite performance critical

			IEpgChannelEntryCollection entries = m_Provider.EpgChannels[channelIndex].EpgChannelEntries;
			int iCount = entries.Count;

			// Find indices of first and last EPG entries for the visible day
			Range<int> indexRange = GetIndexRangeForDateTimeRange(entries, 0, iCount, this.VisibleDayDateTimeRange);

			// Check if we have no data at all for this day - may be because day is empty or because fill isn't done
			if (indexRange.IsEmpty)
			{
				// Default EntryIndexRange has HasRange false and IndexRanges null; readers must
				// check HasRange before indexing.
				m_EntryIndexRanges[channelIndex] = new EntryIndexRange();
				return;
			}

			// Create index ranges for every time zone - we want to cache this things to have better performance
			int iTimeZonesMinusOne = m_DayTimeZones.Length - 1;
			Range<int>[] TimeZoneEntryRanges = new Range<int>[iTimeZonesMinusOne];
			int iSearchStartIndex = indexRange.Start;

			for (int i = 0; i < iTimeZonesMinusOne; i++)
			{
				// Create timezones
				Range<DateTime> timeZone = new Range<DateTime>(m_DayTimeZones[i], m_DayTimeZones[i + 1].AddSeconds(-1));

				// Find entries within visible area
				Range<int> TimeZoneEntryRange = GetIndexRangeForDateTimeRange(entries, iSearchStartIndex, indexRange.End - iSearchStartIndex + 1, timeZone);
				TimeZoneEntryRanges[i] = TimeZoneEntryRange;

				if (!TimeZoneEntryRange.IsEmpty)
				{
					// Cache the height needed for this entry as well
					m_DayTimeZoneHeights[i] = Math.Max(m_DayTimeZoneHeights[i], (TimeZoneEntryRange.End - TimeZoneEntryRange.Start + 1) * this.TvGuideEntryCell.Height);
					// Entries are sorted by start time, so each later time zone's search begins
					// after the previous zone's last entry, and the window shrinks as the loop
					// advances.
					iSearchStartIndex = TimeZoneEntryRange.End + 1;
				}
			}

			// Cache the results
			m_EntryIndexRanges[channelIndex] = new EntryIndexRange(TimeZoneEntryRanges);
		}

		protected Range<int> GetIndexRangeForDateTimeRange(IEpgChannelEntryCollection entries, int searchStartIndex, int searchLength, Range<DateTime> timeRange)
		{
			// NOTE: This function is quite performance critical

			// Find indices of first and last EPG entries for the specified date time range
			int iCount = entries.Count;

			if (iCount == 0 || searchStartIndex >= iCount)
				return Range<int>.Empty;

			// Get last index to search in
			int iSearchMax = Math.Min(searchStartIndex + searchLength, iCount) - 1;

			// Search first entry index
			int iStart = BinarySearch<IEpgChannelEntry, DateTime>.Find(entries, searchStartIndex, searchLength, timeRange.Start, CompareDateWithEntry);

			if (iStart < 0)
			{
				iStart = ~iStart;

				// Insertion at the search start with that entry beginning after the range end, or
				// insertion past the last searched index, means no entry starts inside the time
				// range.
				if ((iStart == searchStartIndex && entries[searchStartIndex].StartTime > timeRange.End) || iStart > iSearchMax)
				{
					// All entries are out of our needed time range
					return Range<int>.Empty;
				}
			}

			int iEnd = BinarySearch<IEpgChannelEntry, DateTime>.Find(entries, iStart, iSearchMax - iStart + 1, timeRange.End, CompareDateWithEntry);

			if (iEnd < 0)
			{
				// An end time between two starts resolves to the entry that starts before it, i.e.
				// the last entry beginning inside the range.
				iEnd = ~iEnd - 1;
			}

			// Never leave searchArea
			iEnd = Math.Max(searchStartIndex, (Math.Min(iSearchMax, iEnd)));

			// Return the range
			return new Range<int>(iStart, iEnd);
		}

		/// <summary>
		/// HasRange is false for channels with no entries on the visible day; otherwise IndexRanges
		/// holds one range per time zone, and a zone with no entries has an empty range.
		/// </summary>
		protected struct EntryIndexRange
		{
			public EntryIndexRange(Range<int>[] indexRanges)
			{
				this.HasRange = true;
				this.IndexRanges = indexRanges;
			}

			public bool HasRange;
			public Range<int>[] IndexRanges;

			public Range<int> TotalRange
			{
				get
				{
					if (!this.HasRange)
						return Range<int>.Empty;

					// -1 is used only if no zone has entries; TotalRange is then (-1, -1) rather
					// than Empty.
					int start = -1; int end = -1;

				// Find first start entry
					int index = 0;
					// The search for the last end continues from the first non-empty zone, so both
					// loops together pass over the array once.
					for (; index < IndexRanges.Length; index++)
				{
						if (!IndexRanges[index].IsEmpty)
						{
							start = IndexRanges[index].Start;
							break;
						}
					}

				// Find last end entry
					for (; index < IndexRanges.Length; index++)
					{
						if (!IndexRanges[index].IsEmpty)
					{
							end = IndexRanges[index].End;
						}
					}

					return new Range<int>(start, end);
				}
			}
		}

		private int CompareDateWithEntry(IEpgChannelEntry entry, DateTime date)
		{
			return entry.StartTime.CompareTo(date);
		}

		protected Range<int> VisibleTimeZoneIndexRange
		{
			// Returns the range of visible time zone by their indices
			get
			{
				// Get vertical scroll posiiton
				Point point = ScrollPosition;

				// Get boundaries
				Range<int> boundaries = new Range<int>(-point.Y, m_EntriesRect.Height - point.Y);
				// Inclusive last index, so the loops below use <= and cover every zone.
				int timeZonesLength = m_DayTimeZoneHeights.Length - 1;
				int start = 0;
				int startIndex = -1;
				int endIndex;

				// Get first time zone index
				for (; start <= timeZonesLength; start++)
				{
					Range<int> intersection = (m_DayTimeZonePos[start]).Intersect(boundaries);
					
					if (!intersection.IsEmpty)
					{
						startIndex = start;
						break;
					}
				}

				// Return empty range if start was not found
				if (startIndex < 0)
					return Range<int>.Empty;

				// Convert 0 based value for reset
				endIndex = start++;

				// Get last time zone index
				for (; start <= timeZonesLength; start++)
				{
					Range<int> intersection = m_DayTimeZonePos[start].Intersect(boundaries);

					if (intersection.IsEmpty)
						break;

					endIndex = start;
				}

				// Return range
				return new Range<int>(startIndex, endIndex);
			}
		}

		/// <summary>
		/// Returns true only when it placed a focus, in which case the arrow key has been used for
		/// that and moves no further.
		/// </summary>
		protected bool SetFocusToDefault()
		{
			if (m_FocusPosition.IsEmpty)
			{
				// Calculate possible visible channels
				Range<int> visibleChannelRange = this.VisibleChannelIndexRange;
				Range<int> visibleTimeZoneRange = this.VisibleTimeZoneIndexRange;

				// Only runs with no focus. The default focus is the first entry of the leftmost
				// visible channel in the top visible time zone; if that cell is empty, nothing is
				// focused and false lets the caller try a normal move.
				var entryIndexRanges = m_EntryIndexRanges[visibleChannelRange.Start];
				if (entryIndexRanges.HasRange)
				{
					var visibleEntryRange = entryIndexRanges.IndexRanges[visibleTimeZoneRange.Start];

					if (!visibleEntryRange.IsEmpty)
					{
						this.FocusPosition = new CellPosition(visibleChannelRange.Start, visibleEntryRange.Start);
						this.MakeCellPositionVisible(m_FocusPosition, false);
						return true;
					}
				}
			}

			return false;
		}
		#endregion

		#region Animation code

		/// <summary>
		/// Handles the actual scrolling animation
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAnimationTimerTick(object sender, EventArgs e)
		{
			// Fraction of the animation elapsed, measured in wall-clock time rather than tick
			// count, so a late timer tick still lands on the right point of the curve. It reaches
			// 1 at or after Duration.
			double timeDelta = DateTime.Now.Subtract(m_AnimationInfo.StartTime).TotalMilliseconds / m_AnimationInfo.Duration.TotalMilliseconds;

			// Snap exactly to EndPoint and stop the timer, so integer rounding of the eased
			// positions never leaves the scroll short of the target.
			if (timeDelta >= 1)
			{
				// Animation is done
				ScrollPosition = m_AnimationInfo.EndPoint;
				m_AnimationInfo.Timer.Enabled = false;
			}
			else
			{
				// Animate to target

				// Slow down out animation
				var startPos = m_AnimationInfo.StartPoint;
				var endPos = m_AnimationInfo.EndPoint;
				// Ease-out curve: progress is 1 - (1 - t)^5, so motion is fast at first and slows
				// near the target. At t = 0.5 the scroll has covered 1 - 0.03125, about 97% of the
				// distance.
				ScrollPosition = new Point(startPos.X + (int)((endPos.X - startPos.X) * (1 - Math.Pow((1 - timeDelta), 5))),
					startPos.Y + (int)((endPos.Y - startPos.Y) * (1 - Math.Pow((1 - timeDelta), 5))));
			}
		}

		/// <summary>
		/// Initializes the movement animation
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="bAnimate"></param>
		protected void ShowPosititionAnimated(int x, int y, bool bAnimate)
		{
			// Get postion
			Point pos = new Point(Math.Max(x, -this.MaximumHScroll), Math.Max(y, -this.MaximumVScroll));

			if (!m_AllowAnimation || !bAnimate)
			{
				// Animations are disallowed. Just shows new position
				ScrollPosition = pos;
			}
			else
			{
				// Start animation
				m_AnimationInfo.StartPoint = ScrollPosition;
				m_AnimationInfo.EndPoint = pos;
				m_AnimationInfo.StartTime = System.DateTime.Now;
				m_AnimationInfo.Timer.Enabled = true;
			}
		}

		struct AnimationInfo
		{
			public System.Windows.Forms.Timer Timer;
			public Point StartPoint;
			public Point EndPoint;
			public DateTime StartTime;
			public TimeSpan Duration;
		}
		#endregion
	}
}
