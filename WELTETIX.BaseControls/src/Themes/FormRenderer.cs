using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
    /// Provides methods to draw <see cref="System.Windows.Forms.Form"/>.
	/// </summary>
	[ThemeType (typeof (IFormRenderer))]
	public class FormRenderer : ImageRenderer, IFormRenderer
	{
		#region Class Data

		private Margins m_MarginsResize;
		private Margins m_MarginsBorder;

        /// <summary>
        /// <see cref="System.Windows.Forms.Form"/>'s border renderer.
        /// </summary>
        PanelRenderer m_BorderRenderer = new PanelRenderer ();

        /// <summary>
        /// Radius to use for rounded corners.
        /// </summary>
        int m_EdgeRadius;

        #endregion
        #region IFormRenderer Members

        /// <summary>
        /// Retrieves the resize area size.
        /// </summary>
        public Margins MarginsResize
        {
            get
            {
                // Each margin falls back one step: resize to border, border to the base Margins,
                // so an unset value inherits the next one.
                return m_MarginsResize != null ? m_MarginsResize : MarginsBorder;
            }

            set
            {
                m_MarginsResize = value;
            }
        }

        /// <summary>
        /// Retrieves or sets a border's size.
        /// </summary>
        public Margins MarginsBorder
        {
            get
            {
                return m_MarginsBorder != null ? m_MarginsBorder : Margins;
            }

            set
            {
                m_MarginsBorder = value;
            }
        }

        /// <summary>
        /// Gets or sets the radius of the rounded border's corners.
        /// </summary>
        public int EdgeRadius
        {
            get
            {
                return m_EdgeRadius;
            }

            set
            {
                m_EdgeRadius = value;
            }
        }

		#endregion

		#region Public Properties
		
		/// <summary>
		/// Retrieves a <see cref="ImageRenderer"/> object to customize non-client area.
		/// </summary>
		public ImageRenderer Border
		{
			get
			{
				return m_BorderRenderer;
			}
		}

		#endregion

		#region Public Methods

        /// <summary>
        /// Draws a form.
        /// </summary>
        /// <param name="e"><see cref="PaintEventArgs"/> of the parent's method.</param>
        /// <param name="rcDest">Non-client area of a form.</param>
        /// <param name="state"><see cref="ControlState"/> to draw.</param>
        /// <param name="opacity">Opacity to draw.</param>
		public override void Draw(
            PaintEventArgs e,
            Rectangle rcDest,
			ControlState state,
			double opacity)
		{
            Margins m = MarginsBorder;
            // With no border the form is drawn as a plain image, with no rounded clipping.
            if (m.Left == 0 && m.Right == 0 && m.Top == 0 && m.Bottom == 0)
            {
                base.Draw(e, rcDest, state, opacity);
                return;
            }
            GraphicsPath gpExclude = GraphicsHelper.GetRoundedRectanglePath(
                rcDest.Left, rcDest.Top, rcDest.Width, rcDest.Height, EdgeRadius);
            // The inner radius is reduced by the top border so the client curve follows the outer
            // edge. Example: radius 10 with a top border of 4 gives 6.
            GraphicsPath gpClient = GraphicsHelper.GetRoundedRectanglePath(
                rcDest.Left + m.Left, rcDest.Top + m.Top, 
                rcDest.Width - m.Left - m.Right, rcDest.Height - m.Top - m.Bottom, 
                EdgeRadius - MarginsBorder.Top);
            // The fill is clipped to the rounded client area so it does not spill into the border.
            e.Graphics.SetClip(gpClient);
            base.Draw(e, rcDest, state, opacity);
            // Clip to the outer rounded shape, then remove the client area, leaving only the
            // border ring for the border renderer.
            e.Graphics.SetClip(gpExclude);
            e.Graphics.SetClip(gpClient, CombineMode.Exclude);
            Border.Draw(e, rcDest, state, opacity);
        }

        #endregion
    }
}
