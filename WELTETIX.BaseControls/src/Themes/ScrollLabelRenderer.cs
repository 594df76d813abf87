using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using WELTETIX.Misc.Util;
using WELTETIX.Misc.Windows;

namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(IScrollLabelRenderer))]
  public class ScrollLabelRenderer : TextRenderer, IScrollLabelRenderer
  {
    #region Members
    private ImageRenderer m_BackgroundRenderer = new ImageRenderer();
    private ScrollLabelScrollMode m_ScrollMode;
    private ScrollLabelDisplayMode m_DisplayMode;
    private int m_nSwitchInterval;
		private int m_nScrollInterval = 40;
    private string m_strSeparator = "     ";
    private int m_nScrollPixelsPerStep = 1; 
    #endregion

    public ScrollLabelRenderer()
    {
      // Set directly here, bypassing the ScrollMode setter, which ties MultiLine to
      // ScrollMode.None.
      this.MultiLine = true;
      this.m_BackgroundRenderer.Style = AreaRendererStyle.SolidColor;
			this.m_BackgroundRenderer.SetColor(ControlState.Normal, Color.Transparent);
      this.Align = ContentAlignment.MiddleLeft;
      HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
    }

    public void Draw(PaintEventArgs p, Rectangle rcDest, ControlState state, double opacity, string text, int nPos)
    {
      this.m_BackgroundRenderer.Draw(p, rcDest, state, opacity);
      if (text == null || text == string.Empty) return;

      // HScrollLeftRight stores the return leg as negative positions. The absolute value turns -4
      // back into 4, so the text moves back.
      nPos = System.Math.Abs(nPos);
      switch (m_ScrollMode)
      {
        case ScrollLabelScrollMode.HScrollAlways:
          
          // Horizontal scrolling
          this.DrawHScroll(p, rcDest, state, opacity, text, nPos,true);
          break;

        // These modes scroll only when the text is wider than the target rectangle. HScrollAlways
        // tiles the text even when it fits.
        case ScrollLabelScrollMode.None:
        case ScrollLabelScrollMode.HScroll:
        case ScrollLabelScrollMode.HScrollLeftRight:
          
          // Horizontal scrolling (only if text is wider than available space)
          this.DrawHScroll(p, rcDest, state, opacity, text, nPos,false);
          break;
      }
    }
    #region Properties
    /// <summary>
    /// ScrollMode
    /// </summary>
    public virtual ScrollLabelScrollMode ScrollMode
    {
      get { return m_ScrollMode; }
      set 
      {
        this.m_ScrollMode = value;
        // Wrapping is only wanted when not scrolling, because wrapped text has no single line to
        // shift.
        this.MultiLine = m_ScrollMode == ScrollLabelScrollMode.None;
      }
    }

    /// <summary>
    /// DisplayMode
    /// </summary>
    public virtual ScrollLabelDisplayMode DisplayMode
    {
      get { return m_DisplayMode; }
      set { this.m_DisplayMode = value; }
    }

    /// <summary>
    /// ScrollInterval
    /// </summary>
    public virtual int ScrollInterval
    {
      get { return m_nScrollInterval; }
      set { m_nScrollInterval = value; }
    }

    /// <summary>
    /// SwitchInterval
    /// </summary>
    public virtual int SwitchInterval
    {
			get { return m_nSwitchInterval; }
			set { this.m_nSwitchInterval = value; }
    }

    /// <summary>
    /// Computes the string to be displayed at a given time according to the display mode
    /// </summary>
    /// <param name="gr"></param>
    /// <param name="rc"></param>
    /// <param name="texts"></param>
    /// <param name="nIndex"></param>
    /// <param name="text"></param>
    public virtual void UpdateContent(Graphics gr, Rectangle rc, IList texts, int nIndex, out string text)
    {
			// For laziness' sake:
			string separator = this.Separator;

			// Just in this special case, the separator should be a \n in order to show each
			// entry in its appropriate line.
			if (IsMode(ScrollLabelDisplayMode.MultiLine)){
				// In MultiLine mode the newline puts each item on its own line.
				separator += "\n";
			}

      // Depending on Concatenate, use either (nIndex) element of string queue,
      // or a concatenation of all elements, separated by m_strSeparator
			if (!IsMode(ScrollLabelDisplayMode.Concatenate)
				&&
				!IsMode(ScrollLabelDisplayMode.MultiLine))
			{
				if (texts.Count > 0)
				{
					text = texts[nIndex] as string;
				}
				else
				{
					text = string.Empty;
				}
			}
			else
			{
				text = string.Empty;
				
				// Counter variable, to avoid appending one separator too much.
				bool first = true;
				// Every item must be a string. The foreach cast throws for any other type.
				foreach (string s in texts)
				{
					// Before each string but the first one, we need to add the separator.
					if (!first)
					{
						text += separator;
					}
					else
					{
						first = false;
					}

					text += s;
				}
			}

			// Manage case empty text and separator
			if (text == string.Empty) return;

			// Last point: modify text if we can visualize it more precisely
			// by padding it at the end
			int textWidth = GetTextSize(gr, text).Width;
			// && binds tighter than ||. HScroll pads only when the text is wider than the
			// rectangle, but HScrollAlways always gets a trailing separator as the gap between
			// repeated copies.
			if (textWidth > rc.Width
				&& this.m_ScrollMode == ScrollLabelScrollMode.HScroll
				|| this.m_ScrollMode == ScrollLabelScrollMode.HScrollAlways)
			{
				text += separator;
			}
    }

		/// <summary>
		/// Computes the parameters used by the renderer
		/// </summary>
		/// <param name="gr"></param>
		/// <param name="rc"></param>
		/// <param name="text"></param>
		public virtual void UpdateValues(Graphics gr, Rectangle rc, string text, ref int nPos, out int nTextWidth)
		{
			// Width is measured before the empty check, so nTextWidth is set even for empty text.
			nTextWidth = GetTextSize(gr, text).Width;

			// Manage case empty text and separator
			if (text == null || text == string.Empty) return;
			
			if (this.m_ScrollMode == ScrollLabelScrollMode.HScrollAlways)
			{
				// Moves one pixel per call whatever ScrollPixelsPerStep is, and wraps at the text
				// width: with a width of 120, position 119 becomes 0.
				nPos = (nPos+1) % nTextWidth;
			}
			else if (this.m_ScrollMode == ScrollLabelScrollMode.HScroll)
			{

				if (nTextWidth >= rc.Width)
				{
					// Adding nTextWidth keeps the result non-negative. With a width of 200,
					// position 199 and a step of 1, the result is 0.
					nPos = (nPos + nTextWidth + this.m_nScrollPixelsPerStep) % nTextWidth;
				}
				else
				{
					nPos = 0;
				}
			}
			else if (this.m_ScrollMode == ScrollLabelScrollMode.HScrollLeftRight)
			{
				// Counts up to the overflow width, then flips negative and counts back toward
				// zero. With an overflow of 10 and a step of 1 the sequence is 0..10, -9..0, and
				// Draw's Abs turns it into a bounce.
				int differenceBetweenSizes = nTextWidth - rc.Width;

				if (differenceBetweenSizes >= 0)
				{
					nPos += m_nScrollPixelsPerStep;
					if (nPos >= 0 && nPos >= differenceBetweenSizes)
					{
						nPos = -nPos + 1;
					}
				}
				else
				{ 
					nPos = 0; 
				}
			}
		}

		#region Properties
		public int ScrollPixelsPerStep
    {
      get { return this.m_nScrollPixelsPerStep; }
      set { this.m_nScrollPixelsPerStep = value; }
    }
    public string Separator
    {
      get { return m_strSeparator; }
      set { m_strSeparator = value;}
    }
    public ImageRenderer Background 
    {
      get {return m_BackgroundRenderer;}
    }
#endregion

    protected virtual void DrawHScroll(PaintEventArgs p, Rectangle rcDest, ControlState state, double opacity, string text, int nTicks, bool bAlways)
    {
			Size szText = this.GetTextSize(p.Graphics, text);
			int width = szText.Width;
      if (MultiLine || (!bAlways && width <= rcDest.Width))
      {
        this.Draw(p, rcDest, state, opacity, text);
        return;
      }
      // Opacity in 0..1 becomes the alpha value. 0.5 gives 127.
      Color color = Color.FromArgb((int)(opacity*255.0), this.GetTextColor(state));

      StringFormat format = (StringFormat)Format.Clone();
    
      // Tiles copies of the text every text width, starting at -nTicks, until the rectangle is
      // filled.
      for (int x = -nTicks; x < rcDest.Width;x += width)
      {
        Rectangle rect = new Rectangle(x,rcDest.Top, width, rcDest.Height );
        using (SolidBrush brush = new SolidBrush(color))
          p.Graphics.DrawString(text, Font, brush, rect, format);

        if (!bAlways && width < rcDest.Width)
          break;
      }
		}

    /// <summary>
    /// All bits of m must be set in DisplayMode, so combined flags match each of their parts.
    /// </summary>
    private bool IsMode(ScrollLabelDisplayMode m) { return ((this.DisplayMode & m) == m); }

    #endregion Helper functions
  }
}
