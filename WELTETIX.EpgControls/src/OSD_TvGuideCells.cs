/*
 * Draws one EPG entry as a row of the TV guide list: start time at the left, title beside it, and
 * a recording-status dot under the time. Highlighting only switches the time to an underlined
 * font, and focus adds a rounded orange frame. DrawCell itself paints no background, and the row
 * height is fixed at 30. TvGuideCellBase only holds the owning guide control.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WELTETIX.Misc.Windows.Forms;
using WELTETIX.BaseControls.Themes;

namespace WELTETIX.EpgControls
{
	#region Base base classes

	/// <summary>
	/// Base class for implementing a TV Guide cell.
	/// </summary>
	public abstract class TvGuideCellBase
	{
		/// <summary>
		/// Owning guide control; not read by the drawing code here.
		/// </summary>
		private TvGuideControl mTvGuideControl = null;

		/// <summary>
		/// Gets / sets the TV guide control that this cell belongs to.
		/// </summary>
		public TvGuideControl TvGuideControl
		{
			get { return mTvGuideControl; }
			set { mTvGuideControl = value; }
		}
	}

	/// <summary>
	/// Simple cell representing an EPG entry.
	/// </summary>
	public class TvGuideEntryCell : TvGuideCellBase
	{
		#region Member variables

		protected IAreaRenderer m_Background = null;
		protected IAreaRenderer m_BackgroundHighlight = null;

		protected Font m_TimeFont = new Font("Tahoma", 8.0f);
		/// <summary>
		/// Despite its name this font is underlined, not bold; it marks the start time of
		/// highlighted rows.
		/// </summary>
		protected Font m_TimeFontBold = new Font("Tahoma", 8.0f, FontStyle.Underline);
		protected Font m_TitleFont = new Font("Tahoma", 8.0f);
		protected Color m_TextColor = Color.Black;

		protected StringFormat m_FormatTitle = null;
		protected StringFormat m_FormatTime = null;

		#endregion

		#region Ctor

		public TvGuideEntryCell()
		{
			m_Background = new AreaRenderer(AreaRendererStyle.Gradient,
				Color.White, Color.WhiteSmoke, 90.0f);
			m_BackgroundHighlight = new AreaRenderer(AreaRendererStyle.Gradient,
				Color.White, Color.LightGray, 90.0f);

			m_FormatTime = new StringFormat(StringFormat.GenericDefault);
			m_FormatTime.Alignment = StringAlignment.Near;
			m_FormatTime.LineAlignment = StringAlignment.Near;
			m_FormatTime.Trimming = StringTrimming.EllipsisCharacter;

			m_FormatTitle = new StringFormat(StringFormat.GenericDefault);
			m_FormatTitle.Alignment = StringAlignment.Near;
			m_FormatTitle.LineAlignment = StringAlignment.Near;
			// LineLimit keeps partly visible lines out, so a long title shows only the lines that
			// fully fit, with ellipsis trimming.
			m_FormatTitle.FormatFlags = StringFormatFlags.LineLimit;
			m_FormatTitle.Trimming = StringTrimming.EllipsisCharacter;
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Gets the height of the cell.
		/// </summary>
		public virtual int Height
		{
			// Fixed row height; subclasses may override it.
			get { return 30; }
		}

		public virtual void DrawCell(PaintEventArgs e, Rectangle drawRect, TvGuideCellDrawFlags drawFlags, IEpgChannelEntry entry)
		{
			Graphics g = e.Graphics;
			Rectangle rectTime = drawRect;
			Rectangle rectTitle = drawRect;

			// The time column starts 2 pixels in and is 35 wide; the title starts 45 in and is 50
			// narrower, e.g. X 0, width 200 gives time 2–37 and title 45–195.
			rectTime.X += 2;
			rectTime.Width = 35;

			rectTitle.X += 45;
			rectTitle.Width -= 50;

			if ((drawFlags & TvGuideCellDrawFlags.Highlighted) != 0)
			{
				g.DrawString(entry.StartTime.ToString("t"), m_TimeFontBold, Brushes.Black, rectTime, m_FormatTime);
			}
			else
			{
				g.DrawString(entry.StartTime.ToString("t"), m_TimeFont, Brushes.Black, rectTime, m_FormatTime);
			}
			g.DrawString(entry.Title, m_TitleFont, Brushes.Black, rectTitle, m_FormatTitle);

			if ((drawFlags & TvGuideCellDrawFlags.Focused) != 0)
			{
				DrawFocus(e, drawRect);
			}

			//show status
			RecordingState recState = entry.RecordingState;
			if (recState > RecordingState.NotRecording)
			{
				// The 8×8 dot sits 4 pixels from the row's left edge and 14 below its top, under
				// the time text.
				Rectangle pos = new Rectangle(rectTime.X + 2, rectTime.Y + 14, 8, 8);
				switch (entry.RecordingState)
				{
					case RecordingState.Scheduled:
						// Anti-aliasing is enabled only for the dot and then reset on the shared
						// Graphics.
						g.SmoothingMode = SmoothingMode.AntiAlias;
						g.FillEllipse(Brushes.Orange, pos);
						g.SmoothingMode = SmoothingMode.Default;
						break;
					case RecordingState.Recording:
						g.SmoothingMode = SmoothingMode.AntiAlias;
						g.FillEllipse(Brushes.Red, pos);
						g.SmoothingMode = SmoothingMode.Default;
						break;
				}
			}
		}

		/// <summary>
		/// Draw focus around cell.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="drawRect"></param>
		public virtual void DrawFocus(PaintEventArgs e, Rectangle drawRect)
		{
			// Shrinking the right and bottom edges keeps the frame's stroke inside the row, so it
			// is not clipped or drawn over by the next row.
			drawRect.Width -= 2;
			drawRect.Height -= 1;

			GraphicsPath path = WELTETIX.Misc.Drawing.GraphicsHelper.GetRoundedRectanglePath(drawRect, 3);
			e.Graphics.DrawPath(Pens.Orange, path);
			path.Dispose();
		}

		#endregion
	}
	#endregion
}
