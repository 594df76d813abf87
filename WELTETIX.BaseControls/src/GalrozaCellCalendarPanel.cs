/*
 * Shows one GalrozaCellCalendar child per month, from the month of StartTime through EndTime, laid
 * out in a grid, and treats their selections as one panel-wide selection. UpdateCalendars rebuilds
 * the children whenever the range changes, and UpdateCalendarLocations places them from
 * CalendarSize, the spacings and CalendarsPerRow. A left press on any child starts a drag that the
 * panel captures, and mouse moves over the panel turn it into date ranges pushed to every child
 * through SelectedDates. Arrow and page keys inside a child are routed to OnLayoutGetNext, which
 * lets focus cross month boundaries. m_nSuspendCount gates SelectionChanged so that a batch of
 * child updates raises it once.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;


using WELTETIX.Misc.Util;
using WELTETIX.Misc.Windows;
using WELTETIX.BaseControls.GCellView;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Provides a cell calendar panel to be positioned in a window.
	/// </summary>
	public class GalrozaCellCalendarPanel : GalrozaScrollContainer
	{
		/// <summary>
		/// Raised only from OnSelectionChanged, and only when m_nSuspendCount is zero.
		/// </summary>
		[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] public event EventHandler SelectionChanged;

		private DateTime	m_StartTime = DateTime.Now;
		private DateTime	m_EndTime = DateTime.Now;
		private Size		m_CalendarSize = new Size(212, 140);
		private int			m_nHorizontalSpacing = 2;
		private int			m_nVerticalSpacing = 2;
		/// <summary>
		/// Depth of nested batch updates; while above zero, child Selection.Changed events do not
		/// reach SelectionChanged.
		/// </summary>
		private int			m_nSuspendCount;
		private bool		m_bMouseDown;
		/// <summary>
		/// Anchor date of a drag or Shift extension, kept between presses and keyboard moves.
		/// </summary>
		private DateTime	m_DragStartTime;
		/// <summary>
		/// Last date reached by the drag; reset to DateTime.MinValue on each press, so the first
		/// move over any date counts as a change.
		/// </summary>
		private DateTime	m_DragCurrentTime;
		/// <summary>
		/// Zero here puts all calendars in a single row, and zero in either count lifts the limit
		/// on how many months are created.
		/// </summary>
		private int			m_nCalendarsPerRow;
		private int			m_nCalendarsPerColumn;
		/// <summary>
		/// Selection at the moment of the press; a Ctrl drag adds its new range in front of these
		/// ranges rather than replacing them.
		/// </summary>
		private DateTimeRange[]	m_DragBaseSelection = new DateTimeRange[0];

		public GalrozaCellCalendarPanel()
		{
			AutoScroll				= true;
			EnableSelectionScroll	= true;
			EnableFastMouseScroll	= true;
		}

		public override Type RendererType
		{
			get { return typeof(ICalendarPanelRenderer); }
		}
		#region Desing-time Properties

		public DateTime StartTime
		{
			get { return m_StartTime; }
			set
			{
				if (m_StartTime != value)
				{
					m_StartTime = value;
					UpdateCalendars();
				}
			}
		}

		public DateTime EndTime
		{
			get { return m_EndTime; }
			set
			{
				if (m_EndTime != value)
				{
					m_EndTime = value;
					UpdateCalendars();
				}
			}
		}

		/// <summary>
		/// Concatenates the non-empty ranges of every calendar child, in Controls order.
		/// </summary>
		public DateTimeRange[] SelectedDates
		{
			get
			{
				ArrayList regions = new ArrayList();
				foreach (Control ctrl in Controls)
				{
					GalrozaCellCalendar cal = ctrl as GalrozaCellCalendar;
					if (cal != null)
					{
						foreach (DateTimeRange r in cal.SelectedDates)
						{
							if (r.IsEmpty == false)
								regions.Add(r);
						}
					}
				}
				return (DateTimeRange[])regions.ToArray(typeof(DateTimeRange));
			}

			set
			{
				// The count is raised so that each child's Selection.Changed during the loop is
				// swallowed and a single event follows. When this runs inside CalendarOnMouseDown,
				// the outer count is still held, so the raise below is also suppressed.
				++m_nSuspendCount;

				foreach (Control ctrl in Controls)
				{
					GalrozaCellCalendar cal = ctrl as GalrozaCellCalendar;
					if (cal != null)
						cal.SelectedDates = value;
				}

				--m_nSuspendCount;
				OnSelectionChanged(this, EventArgs.Empty);
			}
		}

		[DefaultValue(typeof(Size), "212,140")]
		public Size CalendarSize
		{
			get { return m_CalendarSize; }
			set
			{
				if (m_CalendarSize == value)
					return;

				m_CalendarSize = value;
				UpdateCalendarLocations();
				Invalidate();
			}
		}

		[DefaultValue(2)]
		public int HorizontalSpacing
		{
			get { return m_nHorizontalSpacing; }
			set
			{
				if (m_nHorizontalSpacing == value)
					return;

				m_nHorizontalSpacing = value;
				UpdateCalendarLocations();
				Invalidate();
			}
		}

		[DefaultValue(2)]
		public int VerticalSpacing
		{
			get { return m_nVerticalSpacing; }
			set
			{
				if (m_nVerticalSpacing == value)
					return;

				m_nVerticalSpacing = value;
				UpdateCalendarLocations();
				Invalidate();
			}
		}

		[DefaultValue(0)]
		public int CalendarsPerRow
		{
			get { return m_nCalendarsPerRow; }
			set
			{
				if (m_nCalendarsPerRow == value)
					return;

				m_nCalendarsPerRow = value;
				// Clears the scroll area, as UpdateCalendars does, because the grid shape changes.
				ScrollAreaSize = Size.Empty;
				UpdateCalendarLocations();
			}
		}

		[DefaultValue(0)]
		public int CalendarsPerColumn
		{
			get { return m_nCalendarsPerColumn; }
			set
			{
				if (m_nCalendarsPerColumn == value)
					return;

				m_nCalendarsPerColumn = value;
				ScrollAreaSize = Size.Empty;
				UpdateCalendarLocations();
			}
		}
		#endregion
		#region Runtime Properties

		public override double Opacity
		{
			get { return base.Opacity; }
			set
			{
				base.Opacity = value;
				// Calendars created later copy Opacity in UpdateCalendars, so only the existing
				// children need updating here.
				foreach (Control ctrl in Controls)
				{
					IGalrozaControl c = ctrl as IGalrozaControl;
					if (c != null)
						c.Opacity = value;
				}
			}
		}
		#endregion
		/// <summary>
		/// Sets both bounds before a single rebuild, where the two property setters would rebuild
		/// twice. This rebuilds even when the values are unchanged.
		/// </summary>
		public void SetTimes(DateTime startTime, DateTime endTime)
		{
			m_StartTime			= startTime;
			m_EndTime			= endTime;
			UpdateCalendars();
		}

		public GalrozaCellCalendar GetCalendar(DateTime month)
		{
			// Calendar months are always the first day of the month (see UpdateCalendars), so the
			// 17th of March becomes the 1st of March for the comparison. Returns null if no
			// calendar shows that month.
			month = new DateTime(month.Year, month.Month, 1);
			for (int i=Controls.Count-1; i>= 0; --i)
			{
				GalrozaCellCalendar cal = Controls[i] as GalrozaCellCalendar;
				if (cal != null && month == cal.Month)
					return cal;
			}
			return null;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!Redraw)
				return;

			ICalendarPanelRenderer r = Renderer as ICalendarPanelRenderer;
			if (r != null)	r.Draw(e, ClientRectangle, ControlsHelper.GetState(this), Opacity);
			else			base.OnPaint(e);
		}

		protected override void OnScrollPositionChanged(ScrollPositionChangedEventArgs e)
		{
			base.OnScrollPositionChanged (e);
			// Repaints at once so the panel background matches the new scroll offset.
			Refresh();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			// Only a drag started by CalendarOnMouseDown is followed; the panel holds the capture,
			// so moves arrive here even over child calendars.
			if (m_bMouseDown)
			{
				GalrozaCellCalendar cal = GetChildAtPoint(new Point(e.X, e.Y)) as GalrozaCellCalendar;
				if (cal != null)
				{
					// Converts panel coordinates to screen coordinates and then to the calendar's
					// client coordinates.
					GCellView.HitTestInfo hti = cal.HitTest(cal.PointToClient(PointToScreen(new Point(e.X, e.Y))));
					int nIndex = hti.Index;
					if (hti.IsDataCell && cal.IsSelectableIndex(hti.Index))
					{
						DateTime newTime = cal.GetDateFromIndex(hti.Index);
						if (newTime != m_DragCurrentTime)
						{
							m_DragCurrentTime = newTime;
							// The test is an equality, so Ctrl alone adds to the selection and
							// Ctrl with another modifier replaces it.
							if (Control.ModifierKeys == Keys.Control)
							{
								// A range is added only after the pointer leaves the start date.
								if (m_DragStartTime != newTime)
									AddSelectedDates(m_DragStartTime, newTime);
							}
							else
								SetSelectedDates(m_DragStartTime, newTime);
						}
					}
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			m_bMouseDown = false;
		}

		protected override IRenderer OnCreateDefaultRenderer()
		{
			CalendarPanelRenderer r = new CalendarPanelRenderer();
			r.Color = Color.Black;
			return r;
		}

		[Conditional("DEBUG")]
		public void TraceSelection()
		{
			DateTimeRange[] dateRanges = SelectedDates;
			foreach (DateTimeRange dtRange in dateRanges)
			{
				for (DateTime dt = dtRange.Start; dt <= dtRange.End; dt = dt.AddDays(1))
				{
				}
			}
		}

		/// <summary>
		/// Removes only calendar children, walking backwards so that RemoveAt does not shift
		/// controls not yet visited. The month loop starts at the first of StartTime's month and
		/// includes EndTime's month: the 20th of January to the 5th of March gives January,
		/// February and March. With 3 per row and 2 per column at most 6 are made; zero in either
		/// means no limit.
		/// </summary>
		private void UpdateCalendars()
		{
			SuspendLayout();

			ScrollAreaSize = Size.Empty;
			for (int i=Controls.Count-1; i>=0; i--)
			{
				if (Controls[i] is GalrozaCellCalendar)
					Controls.RemoveAt(i);
			}
			int nMaxCount = m_nCalendarsPerRow * m_nCalendarsPerColumn;
			int nCount = 0;

			for (DateTime dt = new DateTime(StartTime.Year, StartTime.Month, 1); dt <= EndTime; dt = dt.AddMonths(1))
			{
				if (nMaxCount != 0 && nCount >= nMaxCount)
					break;
				GalrozaCellCalendar cal = new GalrozaCellCalendar();
				cal.HScrollBarMode		= ScrollBarMode.Never;
				cal.VScrollBarMode		= ScrollBarMode.Never;
				cal.Month				= dt;
				cal.DynamicCellWidth	= true;
				cal.Size				= m_CalendarSize;
				cal.Text				= dt.ToString("MMMM yyyy");
				// Rubber band selection is off in the child, because selection comes from the
				// panel's own drag.
				cal.RubberBandMode		= GalrozaGCellView.RubberBandModes.None;
				cal.Opacity				= Opacity;

				Controls.Add(cal);
				AddAutoScrollControl(cal);

				cal.MouseDown		+= new MouseEventHandler(CalendarOnMouseDown);
				cal.MouseWheel		+= new MouseEventHandler(ScrollManager.HandleMouseWheel);
				cal.Selection.Changed	+= new EventHandler(OnSelectionChanged);
				cal.LayoutGetNext	+= new GalrozaCellCalendar.LayoutGetNextHandler(this.OnLayoutGetNext);
				++nCount;
			}
			// Positions are set after all children are added, inside the SuspendLayout and
			// ResumeLayout pair.
			UpdateCalendarLocations();
			ResumeLayout();
		}

		/// <summary>
		/// The grid index counts only calendar children, in Controls order, and each position is
		/// offset by the current ScrollPosition.
		/// </summary>
		private void UpdateCalendarLocations()
		{
			int	nIndex = 0;

			Point	ptScroll = ScrollPosition;

			foreach (Control ctrl in Controls)
			{
				if (ctrl is GalrozaCellCalendar)
				{
					Point pt = GetCalendarLocation(nIndex++);
					pt.Offset(ptScroll.X, ptScroll.Y);
					ctrl.Location = pt;
				}
			}
		}

		/// <summary>
		/// With the default size of 212 by 140, spacing 2 and 3 per row, n = 4 gives ((4 % 3) *
		/// 214, (4 / 3) * 142) = (214, 142). With CalendarsPerRow zero, n = 4 gives (856, 0).
		/// </summary>
		private Point GetCalendarLocation(int n)
		{
			// Arrange calendars from left to right
			int nWidth	= m_CalendarSize.Width + m_nHorizontalSpacing;
			if (m_nCalendarsPerRow == 0)
				return new Point(n * nWidth, 0);

			int nHeight	= m_CalendarSize.Height + m_nVerticalSpacing;
			return new Point((n % m_nCalendarsPerRow) * nWidth, (n / m_nCalendarsPerRow) * nHeight);
		}

		private void CalendarOnMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;

			GalrozaCellCalendar cal = sender as GalrozaCellCalendar;
			if (cal != null)
			{
				// Sends the calendar a left-button-up at the press point, with x in the low word
				// and y in the high word of lParam, so the child treats its own press as ended.
				Messages.SendMessage(
					cal.Handle, 
					Messages.WM_LBUTTONUP, 
					IntPtr.Zero, 
					(IntPtr)(e.X | (e.Y << 16))
				);

				// Groups the clear and the new selection so that at most one SelectionChanged is
				// raised, at the end.
				++m_nSuspendCount;
				bool bChanged = false;
				if (Control.ModifierKeys != Keys.Control)
				{
					SelectedDates = null;
					bChanged = true;
				}
				int nIndex = cal.GetDateIndexFromPoint(e.X, e.Y);
				// A negative index means the press was not on a date cell; in that case no drag
				// starts, though a clear without Ctrl still happens.
				if (nIndex >= 0)
				{
					m_bMouseDown = true;
					m_DragCurrentTime = DateTime.MinValue;
					Capture = true;
					m_DragBaseSelection = SelectedDates;
					// Shift extends from the anchor left by the previous press or keyboard move;
					// any other press makes the pressed date the new anchor.
					if (Control.ModifierKeys != Keys.Shift)
						m_DragStartTime = cal.GetDateFromIndex(nIndex);
					else
					{
						SetSelectedDates(m_DragStartTime, cal.GetDateFromIndex(nIndex));
						bChanged = true;
					}
				}
				--m_nSuspendCount;
				if (bChanged)
					OnSelectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called by a child for keyboard movement. nNewIndex becomes -1, so the child gets no
		/// index of its own, and the panel sets the selection and focus instead, which lets
		/// movement cross into another month. For example, Down from the 28th adds 7 days into the
		/// next month, and PageDown from the 31st of January lands on the last day of February.
		/// First and Last are clamped to StartTime and EndTime. An unknown movement returns with
		/// -1.
		/// </summary>
		private void OnLayoutGetNext(
			GalrozaCellCalendar			sender,
			GCellView.Movement	Move,
			int				nOldIndex,
			ref int			nNewIndex
		)
		{
			if (nOldIndex < 0)
				return;

			nNewIndex = -1;

			DateTime dtMove = sender.GetDateFromIndex(nOldIndex);
			switch (Move)
			{
				case GCellView.Movement.Left:		dtMove = dtMove.AddDays(-1);		break;
				case GCellView.Movement.Right:		dtMove = dtMove.AddDays(1);			break;
				case GCellView.Movement.Up:			dtMove = dtMove.AddDays(-7);		break;
				case GCellView.Movement.Down:		dtMove = dtMove.AddDays(7);			break;
				case GCellView.Movement.PageUp:		dtMove = dtMove.AddMonths(-1);		break;
				case GCellView.Movement.PageDown:	dtMove = dtMove.AddMonths(1);		break;
				case GCellView.Movement.First:		dtMove = DateTime.MinValue;			break;
				case GCellView.Movement.Last:		dtMove = DateTime.MaxValue;			break;
				default:							return;
			}
			if (dtMove < StartTime)	dtMove = StartTime;
			if (dtMove > EndTime)	dtMove = EndTime;

			// Without Shift the anchor moves to the new date; with Shift the range grows from the
			// anchor.
			if (Control.ModifierKeys != Keys.Shift)
			{
				m_DragStartTime = dtMove;
				SetSelectedDates(m_DragStartTime, m_DragStartTime);
			}
			else
				SetSelectedDates(m_DragStartTime, dtMove);

			SetFocusToDate(dtMove);
		}

		/// <summary>
		/// Does nothing if the date's month has no calendar, for example when the month was past
		/// the count limit.
		/// </summary>
		private void SetFocusToDate(DateTime date)
		{
			GalrozaCellCalendar cal = GetCalendarControl(date);
			if (cal != null)
			{
				ScrollControlIntoView(cal);
				cal.Focus();
				int nIndex = cal.GetIndexFromDate(date);
				if (nIndex >= 0)
					cal.SetFocusIndex(nIndex);
			}
		}

		private GalrozaCellCalendar GetCalendarControl(DateTime date)
		{
			foreach (Control ctrl in Controls)
			{
				GalrozaCellCalendar cal = ctrl as GalrozaCellCalendar;
				if (cal != null && cal.Month == new DateTime(date.Year, date.Month, 1))
					return cal;
			}
			return null;
		}

		/// <summary>
		/// The new range is placed first, followed by the ranges saved at the press.
		/// </summary>
		private void AddSelectedDates(DateTime d1, DateTime d2)
		{
			DateTimeRange[] t = new DateTimeRange[1 + m_DragBaseSelection.Length];
			t[0] = new DateTimeRange(d1, d2);
			m_DragBaseSelection.CopyTo(t, 1);
			SelectedDates = t;
		}

		private void SetSelectedDates(DateTime d1, DateTime d2)
		{
			DateTimeRange[] t = new DateTimeRange[1];
			t[0] = new DateTimeRange(d1, d2);
			SelectedDates = t;
		}

		/// <summary>
		/// Handles each child's Selection.Changed and is also called directly after batched
		/// updates.
		/// </summary>
		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (m_nSuspendCount == 0 && SelectionChanged != null)
				SelectionChanged(this, e);
		}
	}
}
