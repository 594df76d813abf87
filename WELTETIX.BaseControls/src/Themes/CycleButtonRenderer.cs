/*
 * Renders a button whose single-line caption is left-aligned and trimmed with an ellipsis.
 * TextMargins inset the caption area, CycleMargins inset the area returned by GetCycleRectangle,
 * and the background image fills the whole rectangle.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace WELTETIX.BaseControls.Themes
{
	[ThemeType(typeof(ICycleButtonRenderer))]
	public class CycleButtonRenderer
		: ButtonRendererBase, ICycleButtonRenderer
	{
		/// <summary>
		/// Margins is a class, so changing the object returned by these properties changes this
		/// renderer's layout directly.
		/// </summary>
		private Margins m_CycleMargins = new Margins(0, 0, 0, 0);
		private Margins m_TextMargins = new Margins(0, 0, 0, 0);

		public CycleButtonRenderer()
		{
			Text.Align = ContentAlignment.MiddleLeft;
			Text.MultiLine = false;
			Text.Trimming = StringTrimming.EllipsisCharacter;
		}

		public Rectangle GetCycleRectangle(Rectangle rcCtrl)
		{
			// Each margin is subtracted from its edge: (0, 0, 120, 24) with a left margin of 100
			// and 2 on the other sides gives the rectangle from (100, 2) to (118, 22).
			return Rectangle.FromLTRB(
				rcCtrl.Left + m_CycleMargins.Left,
				rcCtrl.Top + m_CycleMargins.Top,
				rcCtrl.Right - m_CycleMargins.Right,
				rcCtrl.Bottom - m_CycleMargins.Bottom);
		}

		public Margins CycleMargins
		{
			get { return m_CycleMargins; }
			set { m_CycleMargins = value; }
		}

		public Margins TextMargins
		{
			get { return m_TextMargins; }
			set { m_TextMargins = value; }
		}

		public override void Draw(PaintEventArgs e, Rectangle rcDest, 
			ControlState state, double opacity, string text, IImageRenderer foreground)
		{
			base.Draw(e, rcDest, state, opacity, text, foreground);
		}

		protected override Rectangle GetTextRectangle(Rectangle rcCtrl, Image imgForeground)
		{
			return Rectangle.FromLTRB(
				rcCtrl.Left + m_TextMargins.Left,
				rcCtrl.Top + m_TextMargins.Top,
				rcCtrl.Right - m_TextMargins.Right,
				rcCtrl.Bottom - m_TextMargins.Bottom);
		}

		protected override Rectangle GetBackgroundImageRectangle(Rectangle rc)
		{
			return rc;
		}
	}
}
