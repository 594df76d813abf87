/*
 * Paints the header strip of hour labels and the channel-name cells of a guide grid with GDI+.
 * Each cell keeps its own background renderers, string format and font, created once and reused
 * for every paint. The caller supplies the target rectangle and either the visible time range or a
 * data provider and channel index. The timeline maps that time range linearly onto the rectangle's
 * width.
 */
using System;
using System.Drawing;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Util;
using System.Windows.Forms;

namespace WELTETIX.EpgControls
{
  /// <summary>
  /// Bit flags, so Highlighted and Focused can be combined with bitwise OR.
  /// </summary>
  public enum EpgCellDrawFlags
  {
    None = 0,
    Highlighted = 1 << 0,
    Focused = 1 << 1
  }

  public class EpgTimelineCell : EpgCellBase
  {
    #region Private Variables

    /// <summary>
    /// The plain background and the shading for the current hour; either may be set to null, and
    /// drawing then skips it.
    /// </summary>
    protected IAreaRenderer m_Background;
    protected IAreaRenderer m_BackgroundHighlight;
    protected StringFormat m_Format;
    /// <summary>
    /// Each instance creates its own font, and the shown code never disposes it.
    /// </summary>
    protected Font m_Font = new Font(@"Verdana", 7f, FontStyle.Bold);

    #endregion

    #region Constructor

    public EpgTimelineCell()
    {
      m_Background = new AreaRenderer(AreaRendererStyle.GradientReflected, Color.WhiteSmoke, Color.LightBlue, 90);
      m_BackgroundHighlight = new AreaRenderer(AreaRendererStyle.GradientReflected, Color.WhiteSmoke, Color.LightSteelBlue, 90);

      m_Format = new StringFormat(StringFormat.GenericDefault);
      m_Format.Alignment = StringAlignment.Far;
      m_Format.LineAlignment = StringAlignment.Center;
      m_Format.FormatFlags = StringFormatFlags.NoWrap;
    }

    #endregion

    public virtual int Height
    {
      get { return 20; }
    }

    public virtual void DrawCell(PaintEventArgs e, Rectangle drawRect, Range<DateTime> range)
    {
      Graphics g = e.Graphics;
      if (m_Background != null)
      {
        m_Background.Draw(e, drawRect, 1.0);
      }
      // The background above fills the full rectangle. The one-pixel shrink keeps the border and
      // bottom line inside it, because DrawRectangle paints one pixel past its height.
      drawRect.Height -= 1;
      g.DrawRectangle(Pens.LightGray, drawRect);
      g.DrawLine(Pens.Gray, drawRect.Left, drawRect.Bottom, drawRect.Right, drawRect.Bottom);

      DateTime now = DateTime.Now;
      // Despite the name, this is pixels per second. Example: a width of 600 over 18:15 to 21:15
      // (10800 s) gives about 0.0556, so perHalf is 100 pixels.
      double perPixel = (double)drawRect.Width / range.End.Subtract(range.Start).TotalSeconds; // pixels per second
      double perHalf = perPixel * 1800.0; // pixels per half hour
      DateTime current = range.Start;
      // This truncates to the whole hour, not the half hour. In the example it is 18:00, with
      // diffTime 900 s.
      DateTime currentHalf = new DateTime(current.Year, current.Month, current.Day, current.Hour, 0, 0);
      TimeSpan diffTime = current.Subtract(currentHalf);

      // The current-hour shading is only considered when the range is set and the current time
      // lies within 1.1 hours on either side of it.
      bool drawNow = range.Start != DateTime.MinValue &&
                     now > range.Start.AddHours(-1.1) &&
                     now < range.End.AddHours(1.1);
      int hours = now.Hour;
      // This starts at the full hour left of the visible start. In the example it is -50, so
      // labels fall at -50, 150, 350 and 550, with half-hour ticks at 50, 250, 450 and 650.
      double drawPoint = drawRect.X - (perPixel * diffTime.TotalSeconds);
      // A do-while loop, so at least one hour mark is drawn even when the first one already lies
      // past the right edge.
      do
      {
        // This compares only the hour of day, not the date. The shading spans one hour (two half
        // hours) and is drawn before the lines, so they stay on top of it.
        if (drawNow && currentHalf.Hour == hours)
        {
          Rectangle nowRect = drawRect;
          nowRect.X = (int)drawPoint;
          nowRect.Width = (int)(perHalf * 2);
          if (m_BackgroundHighlight != null)
          {
            m_BackgroundHighlight.Draw(e, nowRect, 1.0);
          }
        }
        float halfPoint = (float)drawPoint;
        float nextHalfPoint = (float)(drawPoint + perHalf);
        g.DrawLine(Pens.Black, halfPoint, drawRect.Top, halfPoint, drawRect.Bottom);
        g.DrawLine(Pens.Black, nextHalfPoint, drawRect.Bottom - 3, nextHalfPoint, drawRect.Bottom);
        // The short-time pattern "t" follows the current culture, so the label is for example
        // 18:00 or 6:00 PM.
        g.DrawString(currentHalf.ToString(@"t"), m_Font, Brushes.Black, halfPoint + 2, 0);

        currentHalf = currentHalf.AddHours(1);
        drawPoint += perPixel * 3600.0;
      } while (drawPoint < drawRect.Right);
    }
  }

  public class TvGuideChannelCell : TvGuideCellBase
  {
    #region Private Variables

    protected IAreaRenderer m_Background;
    protected IAreaRenderer m_BackgroundHighlight;
    protected StringFormat m_FormatName;
    protected Font m_FontName = new Font(@"Verdana", 7f, FontStyle.Bold);

    protected Color m_TextColor = Color.Black;

    #endregion

    #region Constructor

    public TvGuideChannelCell()
    {
      m_Background = new AreaRenderer(AreaRendererStyle.GradientReflected, Color.LightGray, Color.White, 90);
      m_BackgroundHighlight = new AreaRenderer(AreaRendererStyle.GradientReflected, Color.LightBlue, Color.White, 90);

      m_FormatName = new StringFormat(StringFormat.GenericDefault);
      m_FormatName.Alignment = StringAlignment.Center;
      m_FormatName.LineAlignment = StringAlignment.Center;
      // Clearing the flags allows long names to wrap; the ellipsis trimming shortens them only
      // when they still don't fit the cell.
      m_FormatName.FormatFlags = 0;
      m_FormatName.Trimming = StringTrimming.EllipsisCharacter;
    }

    #endregion

    public virtual int Height
    {
      get { return 20; }
    }

    public virtual void DrawCell(PaintEventArgs e, Rectangle drawRect, TvGuideCellDrawFlags flags, IEpgDataProvider provider, int channelIndex)
    {
      Rectangle cell = drawRect;
      // The rectangle is reduced by one pixel so the right and bottom separator lines fall on the
      // cell's last column and row.
      Rectangle rcClip = cell;
      rcClip.Width -= 1;
      rcClip.Height -= 1;
      // Only the Highlighted bit changes the drawing here, by swapping the background; Focused has
      // no effect in this method.
      if ((flags & TvGuideCellDrawFlags.Highlighted) != 0)
      {
        m_BackgroundHighlight.Draw(e, cell, 1.0);
        e.Graphics.DrawLine(Pens.LightGray, new Point(rcClip.Right, rcClip.Top), new Point(rcClip.Right, rcClip.Bottom));
        e.Graphics.DrawLine(Pens.LightGray, new Point(rcClip.Left, rcClip.Bottom), new Point(rcClip.Right, rcClip.Bottom));
      }
      else
      {
        m_Background.Draw(e, cell, 1.0);
        e.Graphics.DrawLine(Pens.LightGray, new Point(rcClip.Right, rcClip.Top), new Point(rcClip.Right, rcClip.Bottom));
        e.Graphics.DrawLine(Pens.LightGray, new Point(rcClip.Left, rcClip.Bottom), new Point(rcClip.Right, rcClip.Bottom));
      }

      // A negative index paints only the background; otherwise the name is looked up through the
      // provider's channel list.
      if (channelIndex >= 0)
      {
        // A brush is created on each call from the text colour and disposed right after drawing.
        Brush textBrush = new SolidBrush(m_TextColor);
        e.Graphics.DrawString(provider.EpgChannels[channelIndex].Name,
                              m_FontName, textBrush, cell, m_FormatName);
        if (textBrush != null)
        {
          textBrush.Dispose();
        }
      }
    }
  }
}
