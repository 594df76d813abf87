using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Draws a label's text with the label's string format. With MarginsBorder set, a one pixel
	/// frame in the text colour surrounds the text, MarginsBorder away from it.
	/// </summary>
	[ThemeType(typeof(ILabelRenderer))]
	public class LabelRenderer : TextRenderer, ILabelRenderer
	{
		private Margins m_MarginsBorder = new Margins(0, 0, 0, 0);

		public Margins MarginsBorder
		{
			get { return m_MarginsBorder; }
			set { m_MarginsBorder = value; }
		}

		public void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text, StringFormat fmt)
		{
			Color cText = Color.FromArgb((int)(opacity * 255.0), GetTextColor(state));
			Rectangle rcText = DrawingHelper.Deflate(rcDest, Margins);

			if (!DrawingHelper.IsEmpty(m_MarginsBorder))
			{
				using (Pen pen = new Pen(cText))
				{
					e.Graphics.DrawRectangle(pen, rcText.X, rcText.Y, rcText.Width - 1, rcText.Height - 1);
				}
				rcText = DrawingHelper.Deflate(DrawingHelper.Inflate(rcText, -1), m_MarginsBorder);
			}

			e.Graphics.TextRenderingHint = TextRenderingHint;
			using (Brush brush = new SolidBrush(cText))
			{
				e.Graphics.DrawString(text, Font, brush, rcText, fmt != null ? fmt : Format);
			}
		}
	}
}
