/*
 * Renderer that draws into a destination rectangle at a given opacity, taking no control state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WELTETIX.BaseControls.Themes
{
	public interface IAreaRenderer: IRenderer, ICloneable, IDisposable
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, double opacity);
	} // interface IAreaRenderer
} // namespace WELTETIX.BaseControls.Themes
