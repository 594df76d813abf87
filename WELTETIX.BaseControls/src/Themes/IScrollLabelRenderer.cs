/*
 * Text renderer for scrolling labels whose Draw takes a tick count, with intervals for switching
 * and scrolling. UpdateContent picks the text for an index, and UpdateValues adjusts the position
 * by reference and reports the text width.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections;


namespace WELTETIX.BaseControls.Themes
{
	/// <summary>
	/// Summary description for IScrollLabelRenderer.
	/// </summary>
	public interface IScrollLabelRenderer: ITextRenderer, IRenderer
	{
		void Draw(PaintEventArgs e, Rectangle rcDest, ControlState state, double opacity, string text, int nTicks);

		int SwitchInterval { get; }
		int ScrollInterval { get; }
		void UpdateContent(Graphics gr, Rectangle rc, IList texts, int nIndex, out string text);
		void UpdateValues(Graphics gr, Rectangle rc, string text, ref int nPos, out int nTextWidth);
	}
}
