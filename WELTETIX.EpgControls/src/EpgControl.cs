/*
 * Shows program guide data from a provider as a scrollable grid: a timeline strip across the top,
 * a column of channel cells on the left, and one entry cell per program placed by its start time
 * and length. A single pixels-per-second scale ties time to x positions. UpdateLayoutCore turns
 * the provider's time range and channel count into the scroll area size. OnPaint maps the clip
 * rectangle back to a time range and a channel range so that only the cells it touches are drawn.
 * Mouse presses, releases and a timer tell single clicks from double clicks, and the arrow keys
 * move the focused cell. Suspend and Resume hold back layout while several settings change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
	/// <summary>
	/// EpgControl is a Control that visualizes the EPG data from an IEpgDataProvider. It's most
	/// likely that this control is the only usefull one from the EpgControls library for an end
	/// user application wishing to display EPG data.
	/// </summary>
	public class EpgControl : GalrozaScrollContainer
	{
		#region Data members

		/// <summary>
		/// State of one running scroll animation. The 20 ms timer moves ScrollPosition from
		/// StartPoint toward EndPoint over Duration, counted from StartTime. It is a struct held in
		/// a field, so assigning m_AnimationInfo.StartPoint and the other members changes the
		/// stored field directly.
		/// </summary>
		struct AnimationInfo
		{
			public Timer Timer;
			public Point StartPoint;
			public Point EndPoint;

			public DateTime StartTime;
			public TimeSpan Duration;
		}

		/// <summary>
		/// Zoom factor, kept within 0 to 1 by the TimelineZoom setter, which derives
		/// m_PixelsPerSecond from it.
		/// </summary>
		private double m_TimelineZoom = 0.5;
		private bool m_AllowAnimation = true;
		/// <summary>
		/// The now line is drawn as two one-pixel lines: this color on the left and the right color
		/// one pixel further right. The default triangle marker is also filled with this color.
		/// </summary>
		private Color m_ColorNowMarkerLineLeft = Color.FromArgb(80, Color.Blue);
		private Color m_ColorNowMarkerLineRight = Color.FromArgb(40, Color.Black);

		private IEpgDataProvider m_Provider;

		private IAreaRenderer m_Background;

		private IAreaRenderer m_NowMarker;

		private EpgTimelineCell m_TimelineCell;
		private EpgChannelCell m_ChannelCell;
		private EpgEntryCell m_EntryCell;

		/// <summary>
		/// The entry at m_FocusPosition, cached so OnPaint can mark the focused cell by reference
		/// comparison. It is null whenever the position is Empty.
		/// </summary>
		private IEpgChannelEntry m_FocusEntry;

		/// <summary>
		/// Empty means no cell has focus; the first arrow key then picks a default cell through
		/// SetFocusToDefault.
		/// </summary>
		private CellPosition m_FocusPosition = CellPosition.Empty;

		/// <summary>
		/// The provider's available time with its start moved back by the channel column's width in
		/// seconds, so x = 0 lies under the channel column. Example: a 150 px column at 300 px per
		/// hour moves the start back 1800 s, or 30 minutes.
		/// </summary>
		private Range<DateTime> m_TotalTimeRange;

		/// <summary>
		/// Nesting depth of Suspend calls; UpdateLayoutCore does nothing while this is above zero.
		/// </summary>
		private int m_SuspendCount;

		/// <summary>
		/// Horizontal scale shared by layout, painting and hit testing. It starts at 300 pixels per
		/// hour and is recomputed by the TimelineZoom setter.
		/// </summary>
		private double m_PixelsPerSecond = (double)300 / 3600;

		/// <summary>
		/// Layout rectangles in client coordinates. The entries rectangle starts at x = 0 under the
		/// channel column, which is painted over it. The visible entries rectangle leaves the
		/// column out and is the target area for MakeCellPositionVisible.
		/// </summary>
		private Rectangle m_TimelineRect;
		private Rectangle m_ChannelsRect;
		private Rectangle m_EntriesRect;
		private Rectangle m_EntriesVisibleRect;

		/// <summary>
		/// Single and double click tracking. m_MouseDownPos holds the last press that may still
		/// become a click, and Point.Empty means there is none, so a press at exactly (0,0) counts
		/// as none. While m_WaitingForDoubleClick is set, the timer is counting down toward the
		/// single-click events.
		/// </summary>
		private Timer m_DoubleClickTimer;
		private bool m_WaitingForDoubleClick;
		private Point m_MouseDownPos = Point.Empty;

		private AnimationInfo m_AnimationInfo = new AnimationInfo();

		#endregion

		#region Events

		public event TimeRangeChangedEventHandler VisibleTimeRangeChanged;
		public event EpgChannelCellClickedHandler EpgChannelCellClicked;
		public event EpgChannelCellClickedHandler EpgChannelCellDoubleClicked;
		public event EpgEntryCellClickedHandler EpgEntryCellClicked;
		public event EpgEntryCellClickedHandler EpgEntryCellDoubleClicked;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="EpgControl"/> class.
		/// </summary>
		public EpgControl()
		{
			// The control paints everything itself into a back buffer and can take keyboard focus.
			this.SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.Selectable |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
			// The standard click handling is turned off because OnMouseDown, OnMouseUp and the
			// double-click timer decide what counts as a click.
			this.SetStyle(
				ControlStyles.StandardClick |
				ControlStyles.StandardDoubleClick, false);
			EnableGrabScroll = true;
			EnableFastMouseScroll = true;
			CornerMode = ScrollContainerCornermode.None;

			// Each cell setter below calls UpdateLayoutCore. While suspended those calls return at
			// once, and Resume runs a single layout once all three cells exist.
			Suspend();

			m_Background = new AreaRenderer(AreaRendererStyle.DefinedGradientVertical,
				Color.White, Color.LightGray, 90);

			EpgTimelineCell = new EpgTimelineCell();
			EpgChannelCell = new EpgChannelCell();
			EpgEntryCell = new EpgEntryCell();

			Resume();

			// The wait for a second press lasts as long as the system double-click time.
			m_DoubleClickTimer = new Timer();
			m_DoubleClickTimer.Interval = SystemInformation.DoubleClickTime;
			m_DoubleClickTimer.Tick += new EventHandler(WaitDoubleClickTick);

			Timer t = new Timer();
			t.Interval = 20;
			t.Tick += new EventHandler(OnAnimationTimerTick);
			m_AnimationInfo.Timer = t;
			// 5,000,000 ticks of 100 ns each, so every scroll animation lasts half a second.
			m_AnimationInfo.Duration = new TimeSpan(5000000);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Setting a new renderer repaints the whole control. A null renderer makes OnPaint skip
		/// the background.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public IAreaRenderer Background
		{
			get { return m_Background; }
			set
			{
				m_Background = value;
				Invalidate();
			}
		}

		/// <summary>
		/// While this is null, OnPaint builds a small triangle marker through CreateNowMarkerImage
		/// the first time the current time is visible.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public IAreaRenderer NowMarker
		{
			get { return m_NowMarker; }
			set
			{
				m_NowMarker = value;
				Invalidate();
			}
		}

		public Color ColorNowMarkerLineLeft
		{
			get { return m_ColorNowMarkerLineLeft; }
			set
			{
				m_ColorNowMarkerLineLeft = value;
				Invalidate();
			}
		}

		public Color ColorNowMarkerLineRight
		{
			get { return m_ColorNowMarkerLineRight; }
			set
			{
				m_ColorNowMarkerLineRight = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Null is rejected. The old cell is detached from this view before the new one is
		/// attached, and then the layout is rebuilt because the timeline height sets the top of
		/// every other area.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public EpgTimelineCell EpgTimelineCell
		{
			get { return m_TimelineCell; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EpgTimelineCell must be set to a valid cell.");
				}
				if (m_TimelineCell != null)
				{
					m_TimelineCell.EpgView = null;
				}
				this.m_TimelineCell = value;
				if (m_TimelineCell != null)
				{
					m_TimelineCell.EpgView = this;
				}
				UpdateLayoutCore();
			}
		}

		/// <summary>
		/// Same pattern as the timeline cell. The channel cell size sets row height, column width
		/// and the time range offset, so layout is rebuilt.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public EpgChannelCell EpgChannelCell
		{
			get { return m_ChannelCell; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EpgChannelCell must be set to a valid cell.");
				}
				if (m_ChannelCell != null)
				{
					m_ChannelCell.EpgView = null;
				}
				this.m_ChannelCell = value;
				if (m_ChannelCell != null)
				{
					m_ChannelCell.EpgView = this;
				}
				UpdateLayoutCore();
			}
		}

		/// <summary>
		/// Only a repaint is needed here, because layout reads the timeline height and the channel
		/// cell size but nothing from the entry cell.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public EpgEntryCell EpgEntryCell
		{
			get { return this.m_EntryCell; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EpgEntryCell must be set to a valid cell.");
				}
				if (m_EntryCell != null)
				{
					m_EntryCell.EpgView = null;
				}
				this.m_EntryCell = value;
				if (m_EntryCell != null)
				{
					m_EntryCell.EpgView = this;
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Moves the DataChanged subscription from the old provider to the new one. Focus is
		/// cleared before the layout because the old indexes mean nothing for the new data.
		/// Listeners then get the new visible range, or Range.Empty when the provider is removed.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public IEpgDataProvider EpgDataProvider
		{
			get { return m_Provider; }
			set
			{
				if (m_Provider != null)
				{
					m_Provider.DataChanged -= new EventHandler(OnProviderDataChanged);
				}
				m_Provider = value;
				if (m_Provider != null)
				{
					m_Provider.DataChanged += new EventHandler(OnProviderDataChanged);
				}
				FocusPosition = CellPosition.Empty;
				UpdateLayoutCore();
				if (m_Provider != null)
				{
					OnVisibleTimeRangeChanged(this, new TimeRangeChangedEventArgs(this.VisibleTimeRange));
				}
				else
				{
					OnVisibleTimeRangeChanged(this, new TimeRangeChangedEventArgs(Range<DateTime>.Empty));
				}
			}
		}

		/// <summary>
		/// When false, ShowPosititionAnimated jumps straight to the target even when a caller asks
		/// for animation.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool EnableScrollAnimation
		{
			get { return m_AllowAnimation; }
			set { m_AllowAnimation = value; }
		}

		/// <summary>
		/// Setting the current value again does nothing; values outside 0 to 1 throw. The scale is
		/// 150 + 400 × zoom pixels per hour: 0 gives 150, 0.5 gives 350 and 1 gives 550.
		/// </summary>
		[Category("Behavior"), DefaultValue(0.5)]
		public double TimelineZoom
		{
			get { return m_TimelineZoom; }
			set
			{
				if (m_TimelineZoom == value)
				{
					return;
				}
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("TimelineZoom", value, "Allowed range is [0.0,1.0].");
				}
				m_TimelineZoom = value;
				m_PixelsPerSecond = ((double)150 + (400 * m_TimelineZoom)) / 3600;
				UpdateLayoutCore();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Range<DateTime> TotalTimeRange
		{
			get
			{
				if (m_Provider == null)
				{
					throw new InvalidOperationException("No EpgProvider set.");
				}
				return m_TotalTimeRange;
			}
		}

		/// <summary>
		/// Scroll positions are zero or negative, so offsetting by the negated position moves the
		/// timeline rectangle into scroll-area coordinates before converting it to time. Example:
		/// scroll X of −600 at 300 px per hour starts the range 2 hours after TotalTimeRange.Start.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Range<DateTime> VisibleTimeRange
		{
			get
			{
				Rectangle rect = m_TimelineRect;
				rect.Offset(-ScrollPosition.X, -ScrollPosition.Y);
				return TimeRangeForRectangle(rect);
			}
		}

		/// <summary>
		/// Computed the same way as the visible time range. The result can reach past the last
		/// channel index, so callers that index channels clamp it.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Range<int> VisibleEpgChannelIndexRange
		{
			get
			{
				if (m_Provider == null)
				{
					throw new InvalidOperationException("No EpgProvider set.");
				}
				Rectangle rect = m_ChannelsRect;
				rect.Offset(-ScrollPosition.X, -ScrollPosition.Y);
				return EpgChannelRangeForRectangle(rect);
			}
		}

		/// <summary>
		/// Empty clears the position and the cached entry. Otherwise each index is applied only if
		/// it is non-negative and differs from the current one, so a negative index keeps that part
		/// as it is. The channel is set first so the entry bound check uses the new channel.
		/// Indexes past the end throw, and the arrow-key handlers rely on catching that.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public CellPosition FocusPosition
		{
			get { return this.m_FocusPosition; }
			set
			{
				if (this.m_FocusPosition != value)
				{
					if (value.IsEmpty)
					{
						this.m_FocusPosition = value;
						this.m_FocusEntry = null;
					}
					else
					{
						if (m_Provider == null)
						{
							throw new InvalidOperationException("No EpgProvider set.");
						}
						int channelIndex = value.ChannelIndex;
						if (channelIndex >= 0 && channelIndex != m_FocusPosition.ChannelIndex)
						{
							if (channelIndex >= m_Provider.EpgChannels.Count)
							{
								throw new IndexOutOfRangeException("channelIndex is out of range.");
							}
							m_FocusPosition.ChannelIndex = channelIndex;
						}
						int entryIndex = value.EntryIndex;
						if (entryIndex >= 0 && entryIndex != m_FocusPosition.EntryIndex)
						{
							if (entryIndex >= m_Provider.EpgChannels[m_FocusPosition.ChannelIndex].EpgChannelEntries.Count)
							{
								throw new IndexOutOfRangeException("entryIndex is out of range.");
							}
							m_FocusPosition.EntryIndex = entryIndex;
						}
						this.m_FocusEntry = GetEpgEntry(this.m_FocusPosition);
						Invalidate();
					}
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Delegates to the channel's own lookup. The channel index is not range-checked here.
		/// </summary>
		public int GetEpgEntryIndex(int channelIndex, DateTime time)
		{
			if (m_Provider == null)
			{
				throw new InvalidOperationException("No EpgProvider set.");
			}
			IEpgChannel channel = m_Provider.EpgChannels[channelIndex];
			return channel.GetIndexForTime(time, false);
		}

		/// <summary>
		/// Returns null for an Empty position. Other indexes go unchecked to the provider's
		/// collections.
		/// </summary>
		public IEpgChannelEntry GetEpgEntry(CellPosition position)
		{
			if (m_Provider == null)
			{
				throw new InvalidOperationException("No EpgProvider set.");
			}
			if (position.IsEmpty)
			{
				return null;
			}
			return m_Provider.EpgChannels[position.ChannelIndex].EpgChannelEntries[position.EntryIndex];
		}

		/// <summary>
		/// The cell rectangle is in scroll-area coordinates; adding the zero or negative scroll
		/// position turns it into client coordinates. The code then finds the smallest shift that
		/// brings it inside the visible entries area, preferring the left or top edge when the cell
		/// is larger than the view. Example: a cell left at 100 with the column ending at 150
		/// shifts scroll X by +50.
		/// </summary>
		public void MakeCellPositionVisible(CellPosition position, bool animated)
		{
			Rectangle rect = GetRectForCellPosition(position);
			if (!rect.IsEmpty)
			{
				rect.Offset(ScrollPosition);
				int moveAmountX = 0;
				if (rect.Left < m_EntriesVisibleRect.Left)
				{
					moveAmountX = (m_EntriesVisibleRect.Left - rect.Left);
				}
				else if (rect.Right > m_EntriesVisibleRect.Right)
				{
					moveAmountX = (m_EntriesVisibleRect.Right - rect.Right);
				}
				int moveAmountY = 0;
				if (rect.Top < m_EntriesVisibleRect.Top)
				{
					moveAmountY = (m_EntriesVisibleRect.Top - rect.Top);
				}
				else if (rect.Bottom > m_EntriesVisibleRect.Bottom)
				{
					moveAmountY = (m_EntriesVisibleRect.Bottom - rect.Bottom);
				}
				if (moveAmountX != 0 || moveAmountY != 0)
				{
					Point pos = ScrollPosition;
					ShowPosititionAnimated(pos.X + moveAmountX, pos.Y + moveAmountY, animated);
				}
			}
		}

		/// <summary>
		/// Times outside the total range are ignored. Example: a time 3 hours after the range start
		/// at 300 px per hour lies at 900 px; with an 800 px timeline the code scrolls to x = −500,
		/// which puts that time in the middle.
		/// </summary>
		public void MakeTimeVisibleInCenter(DateTime time, bool animated)
		{
			if (m_Provider != null && m_TotalTimeRange.Contains(time))
			{
				double x = (time.Subtract(m_TotalTimeRange.Start).TotalSeconds * m_PixelsPerSecond) - (m_TimelineRect.Width / 2);
				ShowPosititionAnimated((int)-x, ScrollPosition.Y, animated);
			}
		}

		/// <summary>
		/// Invalid indexes and channels already on screen cause no scroll. Otherwise the channel's
		/// row is moved to the top of the channel area.
		/// </summary>
		public void MakeChannelVisible(int channelIndex, bool animated)
		{
			if (m_Provider == null || channelIndex < 0 || channelIndex >= m_Provider.EpgChannels.Count)
			{
				return; 
			}
			if (VisibleEpgChannelIndexRange.Contains(channelIndex))
			{
				return;
			}
			ShowPosititionAnimated(ScrollPosition.X, -(m_ChannelCell.Size.Height * channelIndex), animated);
		}

		/// <summary>
		/// Returns the cell in client coordinates, clipped to the visible entries area. The result
		/// may be empty when the cell is scrolled away or lies under the channel column.
		/// </summary>
		public Rectangle GetVisibleRectForCellPosition(CellPosition position)
		{
			Rectangle result = GetRectForCellPosition(position);
			if (result.IsEmpty)
			{
				return result;
			}
			result.Offset(ScrollPosition);
			result.Intersect(m_EntriesVisibleRect);
			return result;
		}

		#endregion

		#region Overrides

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Do nothing, we've got a back buffer.
		}

		/// <summary>
		/// Draws in layers: background, entries, now line, channels over the left part of the
		/// entries, timeline, and last the now marker. Each layer is limited to the part of the
		/// clip rectangle it overlaps.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle clipRect = e.ClipRectangle;
			if (clipRect.X >= DisplayRectangle.Width || clipRect.Y >= DisplayRectangle.Height)
			{
				// Not visible, return.
				return;
			}
			if (this.m_Background != null)
			{
				this.m_Background.Draw(e, ClientRectangle, this.Opacity);
			}
			if (this.m_Provider == null)
			{
				// No Provider set.
				return;
			}
			// Entry x positions are measured from the start of the visible range, which makes them
			// client x coordinates because the timeline and the entries both start at x = 0.
			Range<DateTime> timeRange = VisibleTimeRange;
			DateTime currentTime = DateTime.Now;

			// Entries
			Rectangle rect = clipRect;
			rect.Intersect(m_EntriesRect);
			if (!rect.IsEmpty)
			{				
				rect.Offset(-ScrollPosition.X, -ScrollPosition.Y);
				// The clip area is converted to a time range and a channel range, so only entries
				// that touch it are drawn.
				Range<DateTime> timeRangeVisible = TimeRangeForRectangle(rect);
				Range<int> channelRangeVisible = EpgChannelRangeForRectangle(rect);
				int channelIndexStart = Math.Max(channelRangeVisible.Start, 0);
				int channelIndexEnd = Math.Min(channelRangeVisible.End, this.m_Provider.EpgChannels.Count - 1);
				Rectangle cellRect = new Rectangle(0, 0, 0, this.m_ChannelCell.Size.Height);
				for (int i = channelIndexStart; i <= channelIndexEnd; i++)
				{
					cellRect.Y = this.m_EntriesRect.Top + i * cellRect.Height + ScrollPosition.Y;
					IEpgChannel channel = m_Provider.EpgChannels[i];
					Range<int> entryIndexRange = channel.GetIndexRangeForTimeRange(timeRangeVisible);
					IEpgChannelEntryCollection entryCollection =  channel.EpgChannelEntries;
					if (!entryIndexRange.IsEmpty)
					{
						for (int j = entryIndexRange.Start; j <= entryIndexRange.End; j++)
						{
							IEpgChannelEntry entry = entryCollection[j];
							Range<DateTime> entryTimeRange = entry.TimeRange;
							// Example: an entry starting 30 minutes after the visible start, at
							// 300 px per hour, begins at x = 150.
							cellRect.X = (int)((entryTimeRange.Start.Subtract(timeRange.Start).TotalSeconds) * this.m_PixelsPerSecond);
							cellRect.Width = (int)((entry.Duration.TotalSeconds) * this.m_PixelsPerSecond);
							EpgCellDrawFlags drawFlags = EpgCellDrawFlags.None;
							// Reference comparison against the cached focus entry. The entry
							// running at the current time is also highlighted.
							if (entry == m_FocusEntry)
							{
								drawFlags |= EpgCellDrawFlags.Focused;
							}
							if (entry.TimeRange.Contains(currentTime))
							{
								drawFlags |= EpgCellDrawFlags.Highlighted;
							}
							m_EntryCell.DrawCell(e, cellRect, drawFlags, entry);
						}
					}
				}
			}

			// NowMarker
			int timePos = 0;
			// timePos is kept for the marker triangle drawn after the timeline. Both uses depend
			// on the same condition, so its zero default is never drawn.
			if (timeRange.Contains(currentTime))
			{
				timePos = (int)(DateTime.Now.Subtract(timeRange.Start).TotalSeconds * m_PixelsPerSecond);
				Pen penLeft = new Pen(m_ColorNowMarkerLineLeft);
				Pen penRight = new Pen(m_ColorNowMarkerLineRight);
				e.Graphics.DrawLine(penLeft, timePos, m_EntriesRect.Top, timePos, m_EntriesRect.Bottom);
				e.Graphics.DrawLine(penRight, timePos + 1, m_EntriesRect.Top, timePos + 1, m_EntriesRect.Bottom);
				penLeft.Dispose();
				penRight.Dispose();
			}

			// Channels
			rect = clipRect;
			rect.Intersect(m_ChannelsRect);
			if (!rect.IsEmpty)
			{				
				rect.Offset(-ScrollPosition.X, -ScrollPosition.Y);
				Range<int> channelRange = EpgChannelRangeForRectangle(rect);
				int channelIndexStart = Math.Max(channelRange.Start, 0);
				int channelIndexEnd = Math.Min(channelRange.End, this.m_Provider.EpgChannels.Count - 1);
				Size cellRectSize = m_ChannelCell.Size;
				// Starts at the first channel row that overlaps the clip area and steps down one
				// cell height per channel. The focused entry's channel is drawn highlighted.
				Rectangle cellRect = new Rectangle(this.m_ChannelsRect.Left, this.m_ChannelsRect.Top + 
					channelIndexStart * cellRectSize.Height + ScrollPosition.Y, cellRectSize.Width, cellRectSize.Height);
				for (int i = channelIndexStart; i <= channelIndexEnd; i++)
				{
					if (i == m_FocusPosition.ChannelIndex)
					{
						m_ChannelCell.DrawCell(e, cellRect, EpgCellDrawFlags.Highlighted, m_Provider, i);
					}
					else
					{
						m_ChannelCell.DrawCell(e, cellRect, EpgCellDrawFlags.None, m_Provider, i);
					}
					cellRect.Y += cellRectSize.Height;
				}
				// When the last channel has been drawn, cellRect already points at the next row.
				// It is stretched to the bottom of the client area and drawn with index −1, so the
				// column below the last channel is painted too.
				if (channelIndexEnd == this.m_Provider.EpgChannels.Count - 1)
				{
					cellRect.Height += Math.Max(0, ClientRectangle.Bottom - cellRect.Bottom + 1);
					m_ChannelCell.DrawCell(e, cellRect, EpgCellDrawFlags.None, m_Provider, -1);
				}
			}

			// Timeline
			rect = clipRect;
			rect.Intersect(m_TimelineRect);
			if (!rect.IsEmpty)
			{
				rect.Offset(-ScrollPosition.X, -ScrollPosition.Y);
				// The clip is not reset afterwards, so the marker drawn next is also limited to
				// the timeline. This works because the marker sits at the timeline's bottom edge.
				e.Graphics.SetClip(m_TimelineRect);
				TimeRangeForRectangle(rect);
				m_TimelineCell.DrawCell(e, m_TimelineRect, timeRange);
			}

			if (timeRange.Contains(currentTime))
			{
				if (m_NowMarker == null)
				{
					// The default marker is a 7×7 triangle in the left now-line color. If building
					// it fails, the marker stays null and is tried again on the next paint.
					CreateNowMarkerImage(7, 7, m_ColorNowMarkerLineLeft);
				}
				if (m_NowMarker != null)
				{
					Size originalSize = m_NowMarker.OriginalSize;
					// Centered on the now line and resting on the bottom edge of the timeline.
					Rectangle markerRect = new Rectangle(
						timePos - (originalSize.Width / 2),
						m_TimelineRect.Bottom - originalSize.Height,
						originalSize.Width, originalSize.Height);
					m_NowMarker.Draw(e, markerRect, 1);
				}
			}
		}

		/// <summary>
		/// Converts scroll-area coordinates into row indexes by dividing the top and bottom edges
		/// by the row height. Example: top 0 and bottom 400 with 40 px rows give 0 to 10.
		/// </summary>
		protected Range<int> EpgChannelRangeForRectangle(Rectangle rect)
		{
			rect.Offset(-m_ChannelsRect.Left, -m_ChannelsRect.Top);
			int cellHeight = m_ChannelCell.Size.Height;
			return new Range<int>(rect.Top / cellHeight, rect.Bottom / cellHeight);
		}

		/// <summary>
		/// Works in scroll-area coordinates: the left edge becomes seconds after
		/// TotalTimeRange.Start and the width becomes the length.
		/// </summary>
		protected Range<DateTime> TimeRangeForRectangle(Rectangle rect)
		{
			Range<DateTime> timeRange = m_TotalTimeRange;
			DateTime start = timeRange.Start.AddSeconds(rect.Left / m_PixelsPerSecond);
			DateTime end = start.AddSeconds(rect.Width / m_PixelsPerSecond);
			return new Range<DateTime>(start, end);
		}

		/// <summary>
		/// Returns the cell in scroll-area coordinates, without the scroll offset. It is Empty when
		/// there is no provider or the position is Empty. Entries that start before the total range
		/// get a negative X.
		/// </summary>
		protected Rectangle GetRectForCellPosition(CellPosition position)
		{
			if (m_Provider == null)
			{
				return Rectangle.Empty;
			}
			Rectangle result = Rectangle.Empty;
			IEpgChannelEntry entry = GetEpgEntry(position);
			if (entry != null)
			{
				result.Height = m_ChannelCell.Size.Height;
				result.Y = m_EntriesRect.Top + position.ChannelIndex * result.Height;
				{
					result.Width = (int)(entry.Duration.TotalSeconds * m_PixelsPerSecond);
					result.X = m_EntriesRect.Left + (int)(entry.TimeRange.Start.Subtract(m_TotalTimeRange.Start).TotalSeconds * m_PixelsPerSecond);
				}
			}
			return result;
		}

		/// <summary>
		/// Only points inside the channel column give a hit. Subtracting the zero or negative
		/// scroll Y adds the scrolled distance. Example: scroll Y −80, 40 px rows, and a point 20
		/// px below the column top give (20 + 80) / 40 = 2. The result is not checked against the
		/// channel count; callers do that.
		/// </summary>
		protected int GetChannelIndexForPoint(Point location)
		{
			int result = -1;
			if (m_ChannelsRect.Contains(location))
			{
				int y = location.Y - m_ChannelsRect.Top - ScrollPosition.Y;
				result = y / m_ChannelCell.Size.Height;
			}
			return result;
		}

		/// <summary>
		/// Rows are measured from the channel column's top, which the entries share. The point's x
		/// plus the scrolled distance becomes a scroll-area x, then a time, then the entry at that
		/// time. Points in no channel, or with no entry at that time, give Empty.
		/// </summary>
		protected CellPosition GetCellPositionForPoint(Point location)
		{
			CellPosition result = CellPosition.Empty;
			if (m_Provider != null)
			{
				if (m_EntriesRect.Contains(location))
				{
					int channelIndex = (location.Y - m_ChannelsRect.Top - ScrollPosition.Y) / m_ChannelCell.Size.Height;
					if (channelIndex >= 0 && channelIndex < m_Provider.EpgChannels.Count)
					{
						DateTime time = m_TotalTimeRange.Start.AddSeconds(((m_EntriesRect.Left - ScrollPosition.X) + location.X) / m_PixelsPerSecond);
						int entryIndex = m_Provider.EpgChannels[channelIndex].GetIndexForTime(time, false);
						if (entryIndex >= 0)
						{
							result = new CellPosition(channelIndex, entryIndex);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Recomputes the area rectangles on every resize with the same formulas as
		/// UpdateLayoutCore. The scroll area size is left as it is.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (m_TimelineCell != null)
			{
				m_TimelineRect = new Rectangle(0, 0, ClientRectangle.Width, m_TimelineCell.Height);
			}
			if (m_ChannelCell != null)
			{
				m_ChannelsRect = new Rectangle(0, m_TimelineRect.Bottom, m_ChannelCell.Size.Width, DisplayRectangle.Height);
			}
			m_EntriesRect = new Rectangle(0, m_ChannelsRect.Top, DisplayRectangle.Width, m_ChannelsRect.Height);
			m_EntriesVisibleRect = new Rectangle(m_ChannelsRect.Right, m_ChannelsRect.Top, DisplayRectangle.Width - m_ChannelsRect.Right, m_ChannelsRect.Height);
		}

		/// <summary>
		/// Only horizontal scrolling changes the visible time, so only then is the timeline
		/// repainted and listeners told.
		/// </summary>
		protected override void OnScrollPositionChanged(ScrollPositionChangedEventArgs e)
		{
			base.OnScrollPositionChanged(e);
			Point newPos = e.NewValue;
			if (newPos.X != e.OldValue.X)
			{
				Invalidate(m_TimelineRect);
				OnVisibleTimeRangeChanged(this, new TimeRangeChangedEventArgs(this.VisibleTimeRange));
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Suspend and Resume nest; the count never drops below zero, and every Resume that leaves
		/// it at zero runs a layout.
		/// </summary>
		protected void Suspend()
		{
			++m_SuspendCount;
		}

		protected void Resume()
		{
			if (m_SuspendCount > 0)
			{
				--m_SuspendCount;
			}
			if (m_SuspendCount == 0)
			{
				UpdateLayoutCore();
			}
		}


		/// <summary>
		/// Needs a provider whose available start is set (not DateTime.MinValue); otherwise the
		/// scroll area shrinks to the client size, so there is nothing to scroll. Example: 24 hours
		/// of data at 300 px per hour plus the 30 minute column offset gives a width of 7350 px.
		/// The height is the channel count times the row height, and the top margin reserves the
		/// timeline strip.
		/// </summary>
		private void UpdateLayoutCore()
		{
			if (m_SuspendCount > 0)
			{
				return;
			}
			if (m_Provider != null && m_Provider.AvailableTime.Start != DateTime.MinValue)
			{
				DateTime start = m_Provider.AvailableTime.Start.AddSeconds(-m_ChannelCell.Size.Width / m_PixelsPerSecond);
				m_TotalTimeRange = new Range<DateTime>(start, m_Provider.AvailableTime.End);

				m_TimelineRect = new Rectangle(0, 0, ClientRectangle.Width, m_TimelineCell.Height);
				m_ChannelsRect = new Rectangle(0, m_TimelineRect.Bottom, m_ChannelCell.Size.Width, DisplayRectangle.Height);
				m_EntriesRect = new Rectangle(0, m_ChannelsRect.Top, DisplayRectangle.Width, m_ChannelsRect.Height);
				m_EntriesVisibleRect = new Rectangle(m_ChannelsRect.Right, m_ChannelsRect.Top, DisplayRectangle.Width - m_ChannelsRect.Right, m_ChannelsRect.Height);

				Range<DateTime> timeRange = m_TotalTimeRange;
				int width = (int)(this.m_PixelsPerSecond * timeRange.End.Subtract(timeRange.Start).TotalSeconds);
				int height = this.m_Provider.EpgChannels.Count * this.m_ChannelCell.Size.Height;

				DisplayMargin = new System.Drawing.Printing.Margins(0, 0, m_TimelineRect.Height, 0);
				ScrollAreaSize = new Size(width, height);
			}
			else
			{
				ScrollAreaSize = this.ClientRectangle.Size;
			}
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Left button only.
			if (e.Button == MouseButtons.Left)
			{
				// two clicks? Only after a press seen here (Mono keeps the count at 2 when a dialog
				// opened on the double click took the release).
				if (e.Clicks == 2 && !m_MouseDownPos.IsEmpty)
				{
					// Click happened within the double-click time, we're expecting a
					// _Down/_Up/_Down/_Up sequence
					// The double click itself was detected on the MouseDown event of
					// the second Click.
					m_DoubleClickTimer.Enabled = false;
					m_WaitingForDoubleClick = false;
					m_MouseDownPos = Point.Empty;
					// Now find out what was double-clicked.
					int channelIndex = GetChannelIndexForPoint(e.Location);
					if (channelIndex >= 0 && m_Provider != null && channelIndex < m_Provider.EpgChannels.Count)
					{
						IEpgChannel channel = m_Provider.EpgChannels[channelIndex];
						OnEpgChannelCellDoubleClicked(this, new EpgChannelCellClickedEventArgs(
							channelIndex, channel));
					}
					else
					{
						CellPosition position = GetCellPositionForPoint(e.Location);
						if (!position.IsEmpty)
						{
							// A non-empty position implies a provider, since
							// GetCellPositionForPoint returns Empty without one.
							IEpgChannel channel = m_Provider.EpgChannels[position.ChannelIndex];
							IEpgChannelEntry entry = GetEpgEntry(position);
							OnEpgEntryDoubleCellClicked(this, new EpgEntryCellClickedEventArgs(
								position, channel, entry));
						}
					}
				}
				else
				{
					// Remember that something happend at the current position.
					if (!Focused)
					{
						Focus();
					}
					// The press is recorded but nothing is acted on until the release.
					m_MouseDownPos = e.Location;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!m_MouseDownPos.IsEmpty)
			{
				// If there was a valid MouseDown position, we're expecting a
				// _Down/_Up/_Down/_Up sequence, in this case we check for a valid
				// double-click for max. double-click time, if there's no _Down
				// after this time, we treat it as a single "click", meaning we
				// set the current Focus on the item clicked.
				// If there's a _Down event within the double-click time, we experience
				// a double click.
				if (!m_WaitingForDoubleClick)
				{
					m_WaitingForDoubleClick = true;
					m_DoubleClickTimer.Enabled = true;
				}
				// A channel click does not move focus. An entry click moves focus at once, while
				// the click event itself waits for the double-click timer.
				int channelIndex = GetChannelIndexForPoint(m_MouseDownPos);
				if (channelIndex >= 0)
				{
					return;
				}
				// Next: Test if valid Epg entry was single-clicked.
				CellPosition position = GetCellPositionForPoint(m_MouseDownPos);
				if (!position.IsEmpty)
				{
					FocusPosition = position;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// If no double-click was detected, check if the
			// Mouse was really pressed (to avoid bypassing the _Up event)
			// and whether the mouse was moved. In this case disable
			// any click, because it's not a real click anymore.
			if (!m_WaitingForDoubleClick && !m_MouseDownPos.IsEmpty)
			{
				// Example: moving 3 px either way from the press cancels it, so a grab-scroll drag
				// is not reported as a click.
				if (Math.Abs(e.X - m_MouseDownPos.X) > 2 || Math.Abs(e.Y - m_MouseDownPos.Y) > 2)
				{
					m_MouseDownPos = Point.Empty;
				}
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Normal scrolling?
			if (Control.ModifierKeys == Keys.None)
			{
				// Vertical scroll only!
				try
				{
					// Only full notches of 120 count; smaller deltas are ignored. Each notch moves
					// 20 px per system scroll line, so 3 lines give 60 px. A positive delta moves
					// toward 0, the top, and the result is kept between −MaximumVScroll and 0.
					if (e.Delta >= 120 || e.Delta <= -120)
					{
						int newPos = ScrollPosition.Y + 20 * SystemInformation.MouseWheelScrollLines * Math.Sign(e.Delta);
						if (newPos > 0)
						{
							newPos = 0;
						}
						if (newPos < -MaximumVScroll)
						{
							newPos = -MaximumVScroll;
						}
						this.ScrollPosition = new Point(this.ScrollPosition.X, newPos);
					}
				}
				catch
				{
					// Ignore.
				}
			}
			// If the user hold CTRL and turned the wheel we change the zoom.
			// Steps are 5%, so it should be safe to have at max. 20 steps, which
			// IntelliMouse devices are capable of. (Means a 100% zoom change in 20 steps).
			else if (Control.ModifierKeys == Keys.Control)
			{
				if (Math.Abs(e.Delta) >= 120)
				{
					// The visible range is read before the zoom changes, because the new scale
					// changes its mapping; its old midpoint is then centered again.
					Range<DateTime> timePos = VisibleTimeRange;
					this.TimelineZoom = Math.Max(0, Math.Min(TimelineZoom + Math.Sign(e.Delta) * 0.05, 1));
					this.MakeTimeVisibleInCenter(GetMidOfRange(timePos), false);
				}
			}
			// Forward to GalrozaScrollContainer.
			else
			{
				base.OnMouseWheel(e);
			}
		}

		private void WaitDoubleClickTick(object sender, EventArgs e)
		{
			// The time for a double-click has expired. Do the single-click
			// activity that was postponed until now.
			m_WaitingForDoubleClick = false;
			m_DoubleClickTimer.Enabled = false;
			// The same hit order as a double click: channel column first, then entries. The
			// pending press is cleared at the end, so a later release cannot reuse it.
			int channelIndex = GetChannelIndexForPoint(m_MouseDownPos);
			if (channelIndex >= 0 && m_Provider != null && channelIndex < m_Provider.EpgChannels.Count)
			{
				IEpgChannel channel = m_Provider.EpgChannels[channelIndex];
				OnEpgChannelCellClicked(this, new EpgChannelCellClickedEventArgs(channelIndex, channel));
			}
			else
			{
				CellPosition position = GetCellPositionForPoint(m_MouseDownPos);
				if (!position.IsEmpty)
				{
					IEpgChannel channel = m_Provider.EpgChannels[position.ChannelIndex];
					IEpgChannelEntry entry = GetEpgEntry(position);
					OnEpgEntryCellClicked(this, new EpgEntryCellClickedEventArgs(position, channel, entry));
				}
			}
			m_MouseDownPos = Point.Empty;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			HandleKeyNavigation(e);
		}

		/// <summary>
		/// Arrow and page keys are claimed as input keys so they reach OnKeyDown instead of moving
		/// focus between controls.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Prior:
				case Keys.Next:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Space alone centers the current time; Ctrl+Space scrolls to the focused cell. With no
		/// focus, the first arrow key only sets a default focus. Failures inside the arrow cases
		/// are swallowed: Right on a channel's last entry throws in the FocusPosition setter and
		/// leaves focus as it was, while Left on entry 0 asks for −1, which the setter ignores.
		/// Keys not listed are marked unhandled.
		/// </summary>
		protected virtual void HandleKeyNavigation(KeyEventArgs e)
		{
			bool handled = true;
			switch (e.KeyCode)
			{
				case Keys.Space:
					if (e.Modifiers == 0)
					{
						MakeTimeVisibleInCenter(DateTime.Now, true);
					}
					else if (e.Modifiers == Keys.Control)
					{
						MakeCellPositionVisible(this.m_FocusPosition, true);
					}
					break;
				case Keys.Left:
				{
					try
					{
						if (!SetFocusToDefault())
						{
							FocusPosition = new CellPosition(m_FocusPosition.ChannelIndex, m_FocusPosition.EntryIndex - 1);
							MakeCellPositionVisible(m_FocusPosition, false);
						}
					}
					catch
					{
						// Ignore.
					}
				}
					break;
				case Keys.Right:
				{
					try
					{
						if (!SetFocusToDefault())
						{
							FocusPosition = new CellPosition(m_FocusPosition.ChannelIndex, m_FocusPosition.EntryIndex + 1);
							MakeCellPositionVisible(m_FocusPosition, false);
						}
					}
					catch
					{
						// Ignore.
					}
				}
					break;
				case Keys.Up:
				{
					try
					{
						if (!SetFocusToDefault())
						{
							// Channels with no entries are skipped. If the focused entry is
							// running now, the new row's current entry is chosen; otherwise the
							// one at the old entry's midpoint, so vertical moves stay aligned in
							// time.
							int channelCount = this.m_Provider.EpgChannels.Count;
							int nextChannelIndex = m_FocusPosition.ChannelIndex;
							do
							{
								nextChannelIndex--;
							}
							while (nextChannelIndex >= 0 && m_Provider.EpgChannels[nextChannelIndex].EpgChannelEntries.Count <= 0);
							if (nextChannelIndex >= 0)
							{
								IEpgChannelEntry entry = GetEpgEntry(m_FocusPosition);
								int entryIndex;
								if (entry.TimeRange.Contains(DateTime.Now))
								{
									entryIndex = m_Provider.EpgChannels[nextChannelIndex].GetIndexForTime(DateTime.Now, true);
								}
								else
								{
									entryIndex = m_Provider.EpgChannels[nextChannelIndex].GetIndexForTime(GetMidOfRange(entry.TimeRange), true);
								}
								FocusPosition = new CellPosition(nextChannelIndex, entryIndex);
								MakeCellPositionVisible(m_FocusPosition, false);
							}
						}
					}
					catch
					{
						// Ignore.
					}
				}
					break;
				case Keys.Down:
				{
					try
					{
						if (!SetFocusToDefault())
						{
							int channelCount = this.m_Provider.EpgChannels.Count;
							int nextChannelIndex = m_FocusPosition.ChannelIndex;
							do
							{
								nextChannelIndex++;
							}
							while (nextChannelIndex < channelCount && m_Provider.EpgChannels[nextChannelIndex].EpgChannelEntries.Count <= 0);
							if (nextChannelIndex < channelCount)
							{
								IEpgChannelEntry entry = GetEpgEntry(m_FocusPosition);
								int entryIndex;
								if (entry.TimeRange.Contains(DateTime.Now))
								{
									entryIndex = m_Provider.EpgChannels[nextChannelIndex].GetIndexForTime(DateTime.Now, true);
								}
								else
								{
									entryIndex = m_Provider.EpgChannels[nextChannelIndex].GetIndexForTime(GetMidOfRange(entry.TimeRange), true);
								}
								FocusPosition = new CellPosition(nextChannelIndex, entryIndex);
								MakeCellPositionVisible(m_FocusPosition, false);
							}
						}
					}
					catch
					{
						// Ignore.
					}
				}
					break;
				case Keys.Home:
				{
					if (m_Provider != null)
					{
						if (e.Modifiers == 0)
						{
							// Home and End scroll to the container's horizontal scroll limits;
							// with Ctrl they use the vertical limits. They are animated when
							// animation is enabled.
							this.ShowPosititionAnimated(-MinimumHScroll, ScrollPosition.Y, true);
						}
						else if (e.Modifiers == Keys.Control)
						{
							this.ShowPosititionAnimated(ScrollPosition.X, -MinimumVScroll, true);
						}
					}
				}
					break;
				case Keys.End:
				{
					if (m_Provider != null)
					{
						if (e.Modifiers == 0)
						{
							this.ShowPosititionAnimated(-MaximumHScroll, ScrollPosition.Y, true);
						}
						else if (e.Modifiers == Keys.Control)
						{
							this.ShowPosititionAnimated(ScrollPosition.X, -MaximumVScroll, true);
						}
					}
				}
					break;
				case Keys.Prior:
				{
					if (e.Modifiers == 0)
					{
						ScrollPageLeft();
					}
					else if (e.Modifiers == Keys.Control)
					{
						ScrollPageUp();
					}
				}
					break;
				case Keys.Next:
				{
					if (e.Modifiers == 0)
					{
						ScrollPageRight();
					}
					else if (e.Modifiers == Keys.Control)
					{
						ScrollPageDown();
					}
				}
					break;
				default:
					handled = false;
					break;
			}
			e.Handled = handled;
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Each raiser calls its event only when handlers are attached and passes the given sender
		/// through.
		/// </summary>
		protected virtual void OnVisibleTimeRangeChanged(object sender, TimeRangeChangedEventArgs e)
		{
			if (VisibleTimeRangeChanged != null)
			{
				VisibleTimeRangeChanged(sender, e);
			}
		}

		protected virtual void OnEpgChannelCellClicked(object sender, EpgChannelCellClickedEventArgs e)
		{
			if (EpgChannelCellClicked != null)
			{
				EpgChannelCellClicked(sender, e);
			}
		}

		protected virtual void OnEpgChannelCellDoubleClicked(object sender, EpgChannelCellClickedEventArgs e)
		{
			if (EpgChannelCellDoubleClicked != null)
			{
				EpgChannelCellDoubleClicked(sender, e);
			}
		}

		protected virtual void OnEpgEntryCellClicked(object sender, EpgEntryCellClickedEventArgs e)
		{
			if (EpgEntryCellClicked != null)
			{
				EpgEntryCellClicked(sender, e);
			}
		}

		protected virtual void OnEpgEntryDoubleCellClicked(object sender, EpgEntryCellClickedEventArgs e)
		{
			if (EpgEntryCellDoubleClicked != null)
			{
				EpgEntryCellDoubleClicked(sender, e);
			}
		}

		private void OnProviderDataChanged(object sender, EventArgs e)
		{
			// The old indexes may point past the new data, so focus is cleared before the layout
			// is rebuilt and listeners are told about the new visible range.
			FocusPosition = CellPosition.Empty;
			UpdateLayoutCore();
			OnVisibleTimeRangeChanged(this, new TimeRangeChangedEventArgs(VisibleTimeRange));
			Invalidate();
		}

		#endregion

		#region Extra Helpers

		/// <summary>
		/// GetMidOfRange - Get the midpoint in a range of DateTime values.
		/// </summary>
		/// <param name="range">The range from which the midpoint is wanted</param>
		/// <returns>The midpoint value</returns>
		protected DateTime GetMidOfRange(Range<DateTime> range)
		{
			// Example: 20:00 to 21:30 gives 20:45.
			return range.Start.AddSeconds(range.End.Subtract(range.Start).TotalSeconds / 2);
		}

		/// <summary>
		/// Focuses the entry at the middle of the visible time in the first visible channel and
		/// returns true, so the calling key skips its own move. Without a provider the property
		/// reads throw, which the key handlers catch.
		/// </summary>
		protected bool SetFocusToDefault()
		{
			if (m_FocusPosition.IsEmpty)
			{
				Range<int> channelRangeVis = VisibleEpgChannelIndexRange;
				FocusPosition = new CellPosition(channelRangeVis.Start,
					GetEpgEntryIndex(channelRangeVis.Start, GetMidOfRange(VisibleTimeRange)));
				MakeCellPositionVisible(m_FocusPosition, false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces any existing marker with a downward-pointing triangle. After the size is
		/// reduced by one, a 7×7 image gets points (0,0), (6,0) and (3,6). The top and left edges
		/// are drawn darker and the right edge lighter. The bitmap is handed to the new renderer. A
		/// failure leaves m_NowMarker null.
		/// </summary>
		protected virtual void CreateNowMarkerImage(int width, int height, Color BaseColor)
		{
			if (m_NowMarker != null)
			{
				m_NowMarker.Dispose();
				m_NowMarker = null;
			}
			try
			{
				Image img = new Bitmap(width, height);

				width--;
				height--;
				Graphics gfx = Graphics.FromImage(img);
				gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				Pen penDark = new Pen(ControlPaint.Dark(BaseColor));
				Pen penLight = new Pen(ControlPaint.Light(BaseColor));
				Brush brushFill = new SolidBrush(BaseColor);
				Point[] controlPoints =
					{
						new Point(0, 0),
						new Point(width, 0),
						new Point(width / 2, height)
					};
				System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(
					controlPoints,
					new byte[] { (byte)System.Drawing.Drawing2D.PathPointType.Start, (byte)System.Drawing.Drawing2D.PathPointType.Line,
			           (byte)System.Drawing.Drawing2D.PathPointType.Line });
				gfx.FillPath(brushFill, path);
				gfx.DrawLine(penDark, controlPoints[0], controlPoints[1]);
				gfx.DrawLine(penLight, controlPoints[1], controlPoints[2]);
				gfx.DrawLine(penDark, controlPoints[2], controlPoints[0]);

				path.Dispose();
				gfx.Dispose();
				brushFill.Dispose();

				AreaRenderer rend = new AreaRenderer();
				rend.Style = AreaRendererStyle.DefinedBitmap;
				rend.Image = img;
				m_NowMarker = rend;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Ease-out curve: the fraction of Duration elapsed goes through 1 − (1 − p)^5. At p = 0.5
		/// it gives 0.96875, so about 97% of the distance is covered in the first quarter second.
		/// Once p reaches 1 the position snaps to the end and the timer stops.
		/// </summary>
		private void OnAnimationTimerTick(object sender, EventArgs e)
		{
			double dPercent = (DateTime.Now.Subtract(m_AnimationInfo.StartTime).TotalMilliseconds / m_AnimationInfo.Duration.TotalMilliseconds);
			if (dPercent >= 1)
			{
				ScrollPosition = m_AnimationInfo.EndPoint;
				m_AnimationInfo.Timer.Enabled = false;
				return;
			}			
			Point start = m_AnimationInfo.StartPoint;
			Point end = m_AnimationInfo.EndPoint;
			ScrollPosition = new Point(
				start.X + (int)((end.X - start.X) * (1 - Math.Pow(1-dPercent, 5))),
				start.Y + (int)((end.Y - start.Y) * (1 - Math.Pow(1-dPercent, 5))));
		}

		/// <summary>
		/// Each coordinate is held at no less than the negated maximum scroll. A call made during
		/// an animation restarts it from the current position toward the new target.
		/// </summary>
		protected void ShowPosititionAnimated(int x, int y, bool bAnimate)
		{
			Point validPosition = new Point(
				Math.Max(x, -MaximumHScroll),
				Math.Max(y, -MaximumVScroll));
			
			if (!m_AllowAnimation || !bAnimate)
			{
				ScrollPosition = validPosition;
				return;
			}
			m_AnimationInfo.StartPoint = ScrollPosition;
			m_AnimationInfo.EndPoint = validPosition;
			m_AnimationInfo.StartTime = DateTime.Now;
			m_AnimationInfo.Timer.Enabled = true;
		}

		#endregion
	}
}
