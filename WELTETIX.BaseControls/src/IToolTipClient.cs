/*
 * Declares what a tooltip display needs from its source: the area, text, font, string format and
 * owning control.
 */
using System.Drawing;
using System.Windows.Forms;
using WELTETIX.BaseControls;
using WELTETIX.BaseControls.GCellView;
using WELTETIX.BaseControls.Themes;
using WELTETIX.BaseControls.TableView;
namespace WELTETIX.BaseControls
{
    public interface IToolTipClient
    {
        Rectangle TT_Rect { get; }
        string TT_Text { get; }
        Font TT_Font { get; }
        StringFormat TT_Format { get; }
        Control TT_Control { get; }
    }
}
