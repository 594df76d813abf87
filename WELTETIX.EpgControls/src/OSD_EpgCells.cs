/*
 * Draws one EPG entry as a cell in the EPG view. Each cell gets a gradient background and a light
 * gray border. A title line holds the start time and title, and under it goes either a coloured
 * recording-status dot or the short description. An orange frame marks the focused cell.
 * EpgCellBase only holds the owning view, and the caller supplies the rectangle, flags and entry
 * on each paint, so one EpgEntryCell instance can draw many entries.
 */
using System.Windows.Forms;
using System.Drawing;
using Arts = WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.Themes;
using System.Drawing.Drawing2D;

namespace WELTETIX.EpgControls
{
	#region Base classes

	/// <summary>
	/// Base class for implementing a EPG cell.
	/// </summary>
	public abstract class EpgCellBase
	{
		/// <summary>
		/// Owning view; the drawing code here never reads it, so it may stay null.
		/// </summary>
		private EpgControl m_View = null;

		/// <summary>
		/// Gets/sets the EPG view that this cell belongs to.
		/// </summary>
		public EpgControl EpgView
		{
			get { return m_View; }
			set { m_View = value; }
		}

	}

	/// <summary>
	/// Simple cell representing an EPG entry.
	/// </summary>
	public class EpgEntryCell : EpgCellBase
	{
		#region Member variables

		/// <summary>
		/// Gradient renderers for the normal and highlighted state; either may be set to null to
		/// skip the background.
		/// </summary>
		protected IAreaRenderer m_Background = null;
		protected IAreaRenderer m_BackgroundHighlight = null;

		/// <summary>
		/// Fonts and formats are built once per cell and reused for every entry it draws.
		/// </summary>
		protected Font m_TitleFont = new Font("Verdana", 7.0f, FontStyle.Bold);
		protected Font m_DescriptionFont = new Font("Verdana", 7.0f);
		protected Color m_TextColor = Color.Black;

		protected StringFormat m_FormatTitle = null;
		protected StringFormat m_FormatDescription = null;

		#endregion

		#region Ctor

		public EpgEntryCell()
		{
			m_Background = new AreaRenderer(AreaRendererStyle.Gradient,
				Color.White, Color.WhiteSmoke, 90.0f);
			m_BackgroundHighlight = new AreaRenderer(AreaRendererStyle.Gradient,
				Color.White, Color.LightGray, 90.0f);

			m_FormatTitle = new StringFormat(StringFormat.GenericDefault);
			m_FormatTitle.Alignment = StringAlignment.Near;
			m_FormatTitle.LineAlignment = StringAlignment.Near;
			// NoWrap with ellipsis keeps a long title on its single line, cut with "…", instead of
			// spilling into the description area.
			m_FormatTitle.FormatFlags = StringFormatFlags.NoWrap;
			m_FormatTitle.Trimming = StringTrimming.EllipsisCharacter;

			m_FormatDescription = new StringFormat(StringFormat.GenericDefault);
			m_FormatDescription.Alignment = StringAlignment.Near;
			m_FormatDescription.LineAlignment = StringAlignment.Center;
			// LineLimit shows only whole lines that fit the rectangle, and Center places the
			// description in the middle of the space left under the title.
			m_FormatDescription.FormatFlags = StringFormatFlags.LineLimit;
			m_FormatDescription.Trimming = StringTrimming.EllipsisCharacter;
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Gets the size of the cell.
		/// </summary>
		public virtual Size Size
		{
			// Fixed cell size; subclasses may override it.
			get { return new Size(100, 60); }
		}

		public virtual void DrawCell(PaintEventArgs e, Rectangle drawRect, EpgCellDrawFlags drawFlags, IEpgChannelEntry entry)
		{
			// A zero or negative width draws nothing at all, not even the border.
			if (drawRect.Width <= 0) return;

			if ((drawFlags & EpgCellDrawFlags.Highlighted) != 0)
			{
				if (m_BackgroundHighlight != null) m_BackgroundHighlight.Draw(e, drawRect, 1.0);
			}
			else
			{
				if (m_Background != null) m_Background.Draw(e, drawRect, 1.0);
			}

			Graphics g = e.Graphics;
			g.DrawRectangle(Pens.LightGray, drawRect);

			// Cells narrower than 30 pixels keep only background and border; this return also
			// skips the focus frame.
			if (drawRect.Width < 30) return;

			Brush brush = new System.Drawing.SolidBrush(m_TextColor);

			// Title area is inset 3 pixels on each side and is one title-font line high, e.g. a
			// 100-wide cell gives a 94-wide title.
			Rectangle rectTitle = new Rectangle(drawRect.Left + 3,
				drawRect.Top + 3, drawRect.Width - 6, m_TitleFont.Height);

			if (rectTitle.Width > 0)
			{
				string strTitle = string.Format("{0}  {1}",
					entry.StartTime.ToString("t"), entry.Title);
				g.DrawString(strTitle, m_TitleFont, Brushes.Black, rectTitle, m_FormatTitle);

				//show status
				RecordingState recState = entry.RecordingState;
				// Any state ordered above NotRecording takes this branch and shows no description;
				// only Scheduled (orange) and Recording (red) draw a dot.
				if (recState > RecordingState.NotRecording)
				{
					rectTitle = new Rectangle(rectTitle.X, rectTitle.Bottom + 2, 8, 8);
					switch (entry.RecordingState)
					{
						case RecordingState.Scheduled:
							// Anti-aliasing is switched on just for the dot and reset, because the
							// Graphics object is shared with the rest of the paint.
							g.SmoothingMode = SmoothingMode.AntiAlias;
							g.FillEllipse(Brushes.Orange, rectTitle);
							g.SmoothingMode = SmoothingMode.Default;
							break;
						case RecordingState.Recording:
							g.SmoothingMode = SmoothingMode.AntiAlias;
							g.FillEllipse(Brushes.Red, rectTitle);
							g.SmoothingMode = SmoothingMode.Default;
							break;
					}
				}
				else
				{
					string desc = entry.ShortDescription;
					if (desc != null)
					{
						// Description runs from 2 pixels under the title to 2 pixels above the
						// cell bottom, e.g. top 0, height 60, title font 12: Y = 17, height = 60 −
						// 17 − 2 = 41.
						rectTitle.Y = rectTitle.Bottom + 2;
						rectTitle.Height = drawRect.Bottom - rectTitle.Top - 2;
						g.DrawString(desc, m_DescriptionFont, Brushes.Black, rectTitle, m_FormatDescription);
					}
				}
			}

			// Focus is drawn last so it lies over the text.
			if ((drawFlags & EpgCellDrawFlags.Focused) != 0)
			{
				DrawFocus(e, drawRect);
			}

			if (brush != null) brush.Dispose();
		}

		/// <summary>
		/// Draw focus around cell.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="drawRect"></param>
		public virtual void DrawFocus(PaintEventArgs e, Rectangle drawRect)
		{
			//Gap around the edge of the cell
			drawRect.Inflate(-1, -1);
			// Inflate(-1, -1) shrinks the rectangle by one pixel on each side, so the orange frame
			// sits just inside the gray border.
			e.Graphics.DrawRectangle(Pens.Orange, drawRect);
		}
		#endregion
	}

	#endregion
}
