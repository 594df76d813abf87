using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;

using WELTETIX.Misc.Util;
using WELTETIX.BaseControls.GCellView;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// The calendar of one month as a cell view: a cell per day in six rows of weeks under the
	/// month caption (Text) and the weekday names. The days of the neighbour months that fill
	/// the first and last week are neither drawn nor selectable. Drawn with a CalendarStyle.
	/// </summary>
	public class GalrozaCellCalendar : GalrozaGroupCellView
	{
		/// <summary>
		/// Lets a handler replace the cell keyboard navigation moves to; -1 stops the move.
		/// </summary>
		public delegate void LayoutGetNextHandler(GalrozaCellCalendar sender, Movement Move, int nOldIndex, ref int nNewIndex);

		public event LayoutGetNextHandler LayoutGetNext;

		private const int CaptionHeight = 18;
		private const int WeekdayHeight = 16;

		private DateTime m_Month;
		private DateTime m_FirstDay;
		private ICalendarStyle m_Style = new CalendarStyle();

		public GalrozaCellCalendar()
		{
			Background = null;
			FixedColumns = 7;
			ViewMargins = new Margins(0, 0, CaptionHeight + WeekdayHeight, 0);
			DataCellAreaMargins = new Margins(0, 0, 0, 0);
			DataCellDistance = new Size(0, 0);
			DataCell = new DayCell(this);
			Month = DateTime.Today;
		}

		/// <summary>
		/// The month shown, as its first day; any day of the month may be given.
		/// </summary>
		public DateTime Month
		{
			get { return m_Month; }
			set
			{
				m_Month = new DateTime(value.Year, value.Month, 1);
				DayOfWeek firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
				m_FirstDay = m_Month.AddDays(-((7 + (int)m_Month.DayOfWeek - (int)firstDayOfWeek) % 7));

				ArrayList days = new ArrayList();
				for (int i = 0; i < 42; i++)
				{
					days.Add(m_FirstDay.AddDays(i));
				}
				DataSource = days;
			}
		}

		/// <summary>
		/// The selected days as ranges of consecutive days. Set selects the days of this month the
		/// given ranges cover (a range may run backwards); null clears the selection.
		/// </summary>
		public DateTimeRange[] SelectedDates
		{
			get
			{
				ArrayList ranges = new ArrayList();
				int[] selected = Selection.Selected;
				for (int i = 0; i < selected.Length; i++)
				{
					int start = i;
					while ((i + 1 < selected.Length) && (selected[i + 1] == selected[i] + 1))
					{
						i++;
					}
					ranges.Add(new DateTimeRange(GetDateFromIndex(selected[start]), GetDateFromIndex(selected[i])));
				}
				return (DateTimeRange[])ranges.ToArray(typeof(DateTimeRange));
			}
			set
			{
				ArrayList indices = new ArrayList();
				if (value != null)
				{
					foreach (DateTimeRange range in value)
					{
						DateTime first = (range.Start < range.End) ? range.Start.Date : range.End.Date;
						DateTime last = (range.Start < range.End) ? range.End.Date : range.Start.Date;
						for (int i = 0; i < 42; i++)
						{
							DateTime day = GetDateFromIndex(i);
							if ((day >= first) && (day <= last) && IsSelectableIndex(i))
							{
								indices.Add(i);
							}
						}
					}
				}
				Selection.Set((int[])indices.ToArray(typeof(int)));
			}
		}

		public DateTime GetDateFromIndex(int Index)
		{
			return m_FirstDay.AddDays(Index);
		}

		/// <summary>
		/// The index of a day of this month, -1 for any other day.
		/// </summary>
		public int GetIndexFromDate(DateTime Date)
		{
			if ((Date.Year != m_Month.Year) || (Date.Month != m_Month.Month))
			{
				return -1;
			}
			return (Date.Date - m_FirstDay).Days;
		}

		/// <summary>
		/// The index of the day of this month under a client point, -1 for none.
		/// </summary>
		public int GetDateIndexFromPoint(int X, int Y)
		{
			HitTestInfo info = HitTest(new Point(X, Y));
			return (info.IsHit && info.IsDataCell && IsSelectableIndex(info.Index)) ? info.Index : -1;
		}

		/// <summary>
		/// Moves the focus to a day without changing the selection.
		/// </summary>
		public void SetFocusIndex(int Index)
		{
			SetFocusIndex(Index, false);
		}

		public override bool IsSelectableIndex(int Index)
		{
			return (Index >= 0) && (Index < 42) && (GetDateFromIndex(Index).Month == m_Month.Month);
		}

		/// <summary>
		/// The day list is the calendar's own, so no currency position moves its focus.
		/// </summary>
		protected override void SyncPosition()
		{
		}

		protected override int OnLayoutGetNext(int Index, Movement Move)
		{
			int next = base.OnLayoutGetNext(Index, Move);
			if (LayoutGetNext != null)
			{
				LayoutGetNext(this, Move, Index, ref next);
			}
			return next;
		}

		protected override void OnLayoutDrawCells(PaintEventArgs e, Point Offset)
		{
			m_Style.Background.Draw(e, ClientRectangle, ControlState.Normal, Opacity);

			// Caption and weekday names above the day cells; the names follow the cell columns.
			Rectangle header = new Rectangle(Offset.X, Offset.Y, Math.Max(ScrollAreaSize.Width, ClientSize.Width), CaptionHeight + WeekdayHeight);
			m_Style.HeaderBackground.Draw(e, header, ControlState.Normal, Opacity);
			m_Style.HeaderCaption.Draw(e, new Rectangle(header.X, header.Y + 2, header.Width, CaptionHeight - 2), ControlState.Normal, Opacity, Text);

			DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
			for (int i = 0; i < 7; i++)
			{
				DayOfWeek day = (DayOfWeek)(((int)format.FirstDayOfWeek + i) % 7);
				Rectangle rect = new Rectangle(
					Offset.X + ViewMargins.Left + DataCellAreaMargins.Left + i * m_DCellFinalOverAllSize.Width,
					header.Y + CaptionHeight, m_DCellFinalSize.Width, WeekdayHeight);
				ITextRenderer text = ((day == DayOfWeek.Saturday) || (day == DayOfWeek.Sunday)) ? m_Style.HeaderWeekendText : m_Style.HeaderWeekdayText;
				text.Draw(e, rect, ControlState.Normal, Opacity, format.AbbreviatedDayNames[(int)day]);
			}

			base.OnLayoutDrawCells(e, Offset);
		}

		/// <summary>
		/// Draws a day of the calendar's month with the calendar's style.
		/// </summary>
		private class DayCell : GCellBase
		{
			private GalrozaCellCalendar m_Calendar;

			public DayCell(GalrozaCellCalendar Calendar)
			{
				m_Calendar = Calendar;
				Size = new Size(20, 17);
			}

			public override void Draw(PaintEventArgs E, int Index, DrawState ADrawState, Rectangle ClientRect)
			{
				if (!m_Calendar.IsSelectableIndex(Index))
				{
					return;
				}
				ICalendarStyle style = m_Calendar.m_Style;
				double opacity = m_Calendar.Opacity;
				bool marked = (ADrawState & DrawState.Marked) != 0;

				(marked ? style.CellMarkedBackground : style.CellBackground).Draw(E, ClientRect, ControlState.Normal, opacity);
				if ((ADrawState & (DrawState.Selected | DrawState.Focused | DrawState.InactiveSelected | DrawState.PassiveSelected)) != 0)
				{
					style.CellSelection.Draw(E, ClientRect, ControlState.Normal, opacity);
				}
				(marked ? style.CellMarkedText : style.CellText).Draw(E, ClientRect, ControlState.Normal, opacity, m_Calendar.GetDateFromIndex(Index).Day.ToString());
			}
		}
	}
}
