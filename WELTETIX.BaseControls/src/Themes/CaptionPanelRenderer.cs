/*
 * Pairs the panel renderer with one text renderer that Draw and GetTextSize share and that Text
 * exposes for restyling; its colour starts as the system active caption text colour.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Draws a caption panel: the panel background, then the title in the text rectangle.
	/// </summary>
	[ThemeType(typeof(ICaptionPanelRenderer))]
	public class CaptionPanelRenderer : PanelRenderer, ICaptionPanelRenderer
	{
		private TextRenderer m_Text = new TextRenderer();

		public CaptionPanelRenderer()
		{
			m_Text.Color = SystemColors.ActiveCaptionText;
		}

		public TextRenderer Text
		{
			get { return m_Text; }
		}

		public void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, Rectangle rcText, string text)
		{
			base.Draw(e, rcDest, state, opacity);

			// A null or empty title skips the text step, leaving only the background.
			if (text != null && text != string.Empty)
				m_Text.Draw(e, rcText, state, opacity, text);
		}

		/// <summary>
		/// Measures with the same renderer Draw uses, so the size matches the painted title.
		/// </summary>
		public Size GetTextSize(Graphics gr, string text)
		{
			return m_Text.GetTextSize(gr, text);
		}
	}
}
