/*
 * Draws a group box as the panel background, then the caption, then the group frame image. The
 * caption rectangle is cut out of the clip before the frame is drawn so the frame does not cross
 * the text, and that exclusion stays on e.Graphics after Draw returns. Text and Group are created
 * on first access, and Draw skips whichever was never touched.
 */
using System.Drawing;
using System.Windows.Forms;
using WELTETIX.Misc.Drawing;


namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(IGroupBoxRenderer))]
	public class GroupBoxRenderer : PanelRenderer, IGroupBoxRenderer
	{
		private TextRenderer m_TextRenderer; 
		private ImageRenderer m_GroupRenderer; 

		public void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state,
			double opacity, string text)
		{
			base.Draw(e, rcDest, state, opacity);

			// draw text
			if (m_TextRenderer != null)
			{
				m_TextRenderer.Draw(e, rcDest, state, opacity, text);

				// Exclude text from clipping area
				Size szText = m_TextRenderer.GetTextSize(e.Graphics, text);
				Rectangle rcText = ObjectAlign.AlignRect(m_TextRenderer.Align, szText, 
					DrawingHelper.Deflate(rcDest, m_TextRenderer.Margins));
				e.Graphics.ExcludeClip(rcText);
			}

			// draw group
			if (m_GroupRenderer != null)
			{
				m_GroupRenderer.Draw(e, rcDest, state, opacity);
			}
		}

		public ImageRenderer Group
		{
			get
			{
				if (m_GroupRenderer == null)
				{
					m_GroupRenderer = new ImageRenderer();
				}
				return m_GroupRenderer;
			}
		}

		public TextRenderer Text
		{
			get
			{
				if (m_TextRenderer == null)
				{
					m_TextRenderer = new TextRenderer();
				}
				return m_TextRenderer;
			}
		}

	}
}
