/*
 * Draws a panel's background through ImageRenderer and then an optional border. IPanelRenderer
 * adds no members; it is the type under which panels look up this renderer in the theme.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace WELTETIX.BaseControls.Themes
{
	#region IPanelRenderer Interface

	public interface IPanelRenderer : IImageRenderer
	{
	}

	#endregion

	[ThemeType(typeof(IPanelRenderer))]
	public class PanelRenderer : ImageRenderer, IPanelRenderer
	{
		private BorderRenderer m_BorderRenderer;

		public PanelRenderer()
		{
		}

		public BorderRenderer Border
		{
			get{
				// The border is created on first access, so a renderer whose Border has never been
				// read draws no border.
				if(m_BorderRenderer==null)
				{
					m_BorderRenderer = new BorderRenderer();
				}
				return m_BorderRenderer;
			}
		}

		public override void Draw (PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity)
		{
			// draw background
			base.Draw (e, rcDest, state, opacity);

			// draw border
			if(m_BorderRenderer!=null)
			{
				m_BorderRenderer.Draw(e,rcDest,state,opacity);
			}
		}
	}
}
