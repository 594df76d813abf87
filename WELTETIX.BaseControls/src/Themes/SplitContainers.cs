/*
 * Renderers for split container bars: the base fills the bar with the control color, then draws a
 * grip centred in it, sized by the grip image or, without one, by the grip shape size. The
 * horizontal and vertical renderers add only their theme interface.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.Themes
{
    #region SplitContainerRenderer
	public abstract class SplitContainerRenderer : ImageRenderer
	{
		private ImageRenderer m_irGrip = new ImageRenderer();

		public SplitContainerRenderer()
		{
			Normal.Color = SystemColors.Control;
			Style = AreaRendererStyle.SolidColor;
			m_irGrip.Normal.Color = Color.Empty;	
			// The grip starts with no style, so nothing shows until a theme sets it.
			m_irGrip.Style = AreaRendererStyle.None;
		}

		public override void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity)
		{
			base.Draw (e, rcDest, state, opacity);

			AreaRenderer gripArea = m_irGrip.GetFallbackArea(state);
			Size gripSize = gripArea.Image != null ? gripArea.Image.Size : gripArea.ShapeSize;
			Rectangle rcGrip = ObjectAlign.AlignRect(ContentAlignment.MiddleCenter, gripSize, rcDest);
			m_irGrip.Draw(e, rcGrip, state, opacity);
		}

		public ImageRenderer Grip
		{
			get { return m_irGrip; }
		}
	}
	#endregion

	[ThemeType(typeof(IHSplitContainerRenderer))]
    public class HSplitContainerRenderer : SplitContainerRenderer, IHSplitContainerRenderer
	{		
    }
	
	[ThemeType(typeof(IVSplitContainerRenderer))]
	public class VSplitContainerRenderer : SplitContainerRenderer, IVSplitContainerRenderer
	{
	}

	public class ButtonImages : System.Collections.Hashtable
	{
		/// <summary>
		/// Returns null when the name is missing or its value is not an Image.
		/// </summary>
		public Image this[string name]
		{
			get { return base[name] as Image; }
		}
	}
}
