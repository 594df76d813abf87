using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Default busy animation: StepsPerLoop dots on a circle; the dot at the current position is
	/// drawn in full colour and the ones behind it fade out.
	/// </summary>
	public class WorkIndicatorRenderer : RendererBase, IWorkIndicatorRenderer
	{
		private int m_nAnimationTime = 1200;
		private int m_nStepsPerLoop = 12;
		private Color m_Color = Color.DimGray;

		/// <summary>
		/// Duration of one loop in milliseconds.
		/// </summary>
		public int AnimationTime
		{
			get { return m_nAnimationTime; }
			set { m_nAnimationTime = value; }
		}

		public int StepsPerLoop
		{
			get { return m_nStepsPerLoop; }
			set { m_nStepsPerLoop = value; }
		}

		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, int nPos)
		{
			int nSize = Math.Min(rcDest.Width, rcDest.Height);
			if (nSize <= 0)
				return;

			float fDot = Math.Max(2f, nSize / 5f);
			float fRadius = (nSize - fDot) / 2f;
			PointF center = new PointF(rcDest.Left + rcDest.Width / 2f, rcDest.Top + rcDest.Height / 2f);

			SmoothingMode oldMode = e.Graphics.SmoothingMode;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			for (int i = 0; i < m_nStepsPerLoop; i++)
			{
				// Steps behind the current position: 0 is the head of the trail.
				int nBehind = (nPos - i + m_nStepsPerLoop) % m_nStepsPerLoop;
				double alpha = opacity * m_Color.A * (m_nStepsPerLoop - nBehind) / m_nStepsPerLoop;
				double angle = 2 * Math.PI * i / m_nStepsPerLoop - Math.PI / 2;
				float x = center.X + (float)(fRadius * Math.Cos(angle)) - fDot / 2f;
				float y = center.Y + (float)(fRadius * Math.Sin(angle)) - fDot / 2f;
				using (Brush brush = new SolidBrush(Color.FromArgb((int)alpha, m_Color)))
				{
					e.Graphics.FillEllipse(brush, x, y, fDot, fDot);
				}
			}
			e.Graphics.SmoothingMode = oldMode;
		}
	}
}
