using System;
using System.Windows.Forms;
using System.Drawing;

using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Util;

namespace WELTETIX.EpgControls
{
	/// <summary>
	/// EventArgs class which is used with EpgChannelCellClicked.
	/// </summary>
	public class EpgChannelCellClickedEventArgs : EventArgs
	{
		private IEpgChannel mChannel;
		private int mIndex;

		/// <summary>
		/// Constructor.
		/// </summary>
		public EpgChannelCellClickedEventArgs(int index, IEpgChannel channel)
		{
			mIndex = index;
			mChannel = channel;
		}


		/// <summary>
		/// Gets index of related channel in channel array given by IEpgDataProvider.
		/// </summary> 
		public int EpgChannelIndex
		{
			get { return mIndex; }
		}

		/// <summary>
		/// Gets related channel.
		/// </summary>
		public IEpgChannel EpgChannel
		{
			get { return mChannel; }
		}
	}

	/// <summary>
	/// EventArgs class which is used with EpgCellClicked.
	/// </summary>
	public class EpgEntryCellClickedEventArgs : EventArgs
	{
		private CellPosition mPosition;
		private IEpgChannel mChannel;
		private IEpgChannelEntry mEntry;

		public EpgEntryCellClickedEventArgs(CellPosition position, IEpgChannel channel, IEpgChannelEntry entry)
		{
			mPosition = position;
			mChannel = channel;
			mEntry = entry;
		}

		/// <summary>
		/// Gets related cell position.
		/// </summary>
		public CellPosition CellPosition
		{
			get { return mPosition; }
		}

		/// <summary>
		/// Gets related epg channel.
		/// </summary>
		public IEpgChannel EpgChannel
		{
			get { return mChannel; }
		}

		/// <summary>
		/// Gets related epg entry.
		/// </summary>
		public IEpgChannelEntry EpgChannelEntry
		{
			get { return mEntry; }
		}
	}

	/// <summary>
	/// Cell used to vertically "render" epg channels.
	/// </summary>
	public class EpgChannelCell : EpgCellBase
	{
		protected IAreaRenderer m_Background, m_BackgroundHighlight,
			m_DropShadow;
		protected StringFormat m_FormatIndex, m_FormatName;
		protected Font m_FontIndex = new Font("Verdana", 7.0f, FontStyle.Bold),
			m_FontName = new Font("Verdana", 7.0f, FontStyle.Bold);
		protected Color m_TextColor = Color.Black;

		/// <summary>
		/// Constructor.
		/// </summary>
		public EpgChannelCell()
		{
			m_Background = new AreaRenderer(AreaRendererStyle.VerticalGradientTwoColors,
				Color.White, Color.LightCyan, 180);
			m_BackgroundHighlight = new AreaRenderer(AreaRendererStyle.VerticalGradientTwoColors,
				Color.White, Color.LightBlue, 180);
			m_DropShadow = new AreaRenderer(AreaRendererStyle.VerticalGradientTwoColors,
				Color.FromArgb(60, 0, 0, 0), Color.FromArgb(0, 0, 0, 0), 0);

			m_FormatIndex = new StringFormat(StringFormat.GenericDefault);
			m_FormatIndex.Alignment = StringAlignment.Far;
			m_FormatIndex.LineAlignment = StringAlignment.Center;
			m_FormatIndex.FormatFlags = StringFormatFlags.NoWrap;

			m_FormatName = new StringFormat(StringFormat.GenericDefault);
			m_FormatName.Alignment = StringAlignment.Center;
			m_FormatName.LineAlignment = StringAlignment.Center;
			m_FormatName.FormatFlags = (StringFormatFlags)0;
			m_FormatName.Trimming = StringTrimming.EllipsisCharacter;
		}

		public virtual Size Size
		{
			// Fixed cell size of 110 by 50, including the 10-pixel shadow strip.
			get { return new Size(110, 50); }
		}

		public virtual void DrawCell(PaintEventArgs e, Rectangle drawRect,
			EpgCellDrawFlags flags, IEpgDataProvider provider, int channelIndex)
		{
			// The drop shadow takes the rightmost 10 pixels, so with a shadow renderer the
			// background and text get drawRect.Width - 10; a 110-wide cell leaves 100 for content.
			Rectangle area = drawRect;
			if (m_DropShadow != null)
				area.Width -= 10;

			Rectangle r = area;
			if ((flags & EpgCellDrawFlags.Highlighted) != 0)
			{
				m_BackgroundHighlight.Draw(e, r, 1.0);
				e.Graphics.DrawRectangle(Pens.LightGray, r);
			}
			else
			{
				m_Background.Draw(e, r, 1.0);
				e.Graphics.DrawRectangle(Pens.LightGray, r);
			}

			if (m_DropShadow != null)
			{
				// The shadow strip starts at the right edge of the background area and fills the
				// 10 pixels reserved above.
				r.X = r.Right;
				r.Width = 10;
				m_DropShadow.Draw(e, r, 1.0);
			}

			// A negative channel index draws only the background and border, with no number or
			// name.
			if (channelIndex >= 0)
			{
				Brush brush = new SolidBrush(m_TextColor);

				r = area;

				r.Width = 20;
				// The number shown is one-based: channel index 0 is drawn as "1".
				e.Graphics.DrawString((channelIndex + 1).ToString(), m_FontIndex,
					brush, r, m_FormatIndex);

				r.X += r.Width;
				// The name takes what is left after the 20-pixel number column, measured from r.X
				// to the right edge of the content area, wherever the cell is placed.
				r.Width = area.Right - r.X;
				// channelIndex must be valid for provider.EpgChannels, and provider must be
				// non-null whenever channelIndex is not negative.
				e.Graphics.DrawString(provider.EpgChannels[channelIndex].Name,
					m_FontName, brush, r, m_FormatName);

				if (brush != null) brush.Dispose();
			}
		}
	}
}
