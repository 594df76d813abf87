/*
 * Draws a combo box as a themed button whose text sits on one line, trimmed with an ellipsis. Text
 * is drawn only for the DropDownList style. TextMargins narrows the text area from the left and
 * right.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using WELTETIX.BaseControls.Themes;

namespace WELTETIX.BaseControls.Themes
{
	[ ThemeType( typeof( IComboBoxRenderer) )]
	public class ComboBoxRenderer : ButtonRenderer, IComboBoxRenderer
	{
		private Margins m_TextMargins = new Margins( 0, 0, 0, 0 );

		public ComboBoxRenderer() : base()
		{
			Text.Align = ContentAlignment.MiddleLeft;
			Text.MultiLine = false;
			Text.Trimming = StringTrimming.EllipsisCharacter;
		}

		public void Draw( PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text, IImageRenderer foreground, ComboBoxStyle style )
		{
			// For every other style the base Draw gets null instead of the text.
			if ( style != ComboBoxStyle.DropDownList )
				text = null;

			base.Draw( e, rcDest, state, opacity, text, foreground );
		}

		public Margins TextMargins
		{
			get
			{
				return m_TextMargins;
			}

			set
			{
				m_TextMargins = value;
			}
		}

		/// <summary>
		/// Only the left and right margins are applied, and the foreground image is ignored; for
		/// example rc (0,0,100,20) with margins 4 and 18 gives (4,0,78,20).
		/// </summary>
		protected override Rectangle GetTextRectangle( Rectangle rc, Image imgForeground )
		{
			Margins m = TextMargins;

			rc.Width -= m.Left + m.Right;
			rc.X += m.Left;
			return rc;
		}
	}
}
