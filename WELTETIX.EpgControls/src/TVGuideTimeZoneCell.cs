/*
 * Paints one TV guide grid cell, picking one of four brushes by whether the channel and time zone
 * indices are even or odd, then draws a light gray line on its right edge.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.EpgControls
{
	public class TvGuideTimeZoneCell : TvGuideCellBase
	{
		private Brush m_BrushChannelOdd = new SolidBrush(Color.FromArgb(250, 253, 253));
		private Brush m_BrushChannelOddAlternate = new SolidBrush(Color.FromArgb(245, 248, 248));
		private Brush m_BrushChannelEven = Brushes.White;
		private Brush m_BrushChannelEvenAlternate = new SolidBrush(Color.FromArgb(250, 250, 250));

		public TvGuideTimeZoneCell()
		{
		}

		public virtual void DrawCell(PaintEventArgs e, Rectangle drawRect,
			TvGuideCellDrawFlags drawFlags, int channelIndex, int timeZoneIndex)
		{
			// Channel 2 with time zone 3 picks the even alternate brush. A negative odd index
			// leaves -1 and takes the odd branch.
			if ((channelIndex % 2) == 0)
			{
				if ((timeZoneIndex % 2) == 0)
					e.Graphics.FillRectangle(m_BrushChannelEven, drawRect);
				else
					e.Graphics.FillRectangle(m_BrushChannelEvenAlternate, drawRect);
			}
			else
			{
				if ((timeZoneIndex % 2) == 0)
					e.Graphics.FillRectangle(m_BrushChannelOdd, drawRect);
				else
					e.Graphics.FillRectangle(m_BrushChannelOddAlternate, drawRect);
			}

			// Right is exclusive, so X 0 and Width 100 put the line on column 99, inside the cell.
			int x = drawRect.Right - 1;
			e.Graphics.DrawLine(Pens.LightGray, new Point(x ,drawRect.Top),
				new Point(x, drawRect.Bottom));
		}

	}
}
