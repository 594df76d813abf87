/*
 * A panel renderer for property-edit rows that draws the focused state as checked. It also carries
 * the label and divider renderers that GalrozaPropertyEdit.ResetRenderer hands to its name and
 * value labels and to its divider panel.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls
{
	[ThemeType(typeof(PropertyEditRenderer))]
	public class PropertyEditRenderer : PanelRenderer
	{
		private LabelRenderer m_Text = new LabelRenderer();
		private PanelRenderer m_Grid = new PanelRenderer();

		public LabelRenderer Text
		{
			get
			{
				return m_Text;
			}
		}

		public PanelRenderer Grid
		{
			get
			{
				return m_Grid;
			}
		}

		public override void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity)
		{
			// Adding Checked makes a focused row use the look that the panel renderer has for the
			// checked state.
			if( (state & ControlState.Focused) != 0 )
			{
				state |= ControlState.Checked;
			}
			base.Draw (e, rcDest, state, opacity);
		}
	}
}
