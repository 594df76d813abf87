using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Layout of the parts of a track control (arrows, bar areas, thumb), in client coordinates.
	/// </summary>
	public struct ElementData
	{
		public Rectangle m_rcThumb;
		public Rectangle m_rcMinArrow;
		public Rectangle m_rcMaxArrow;
		public Rectangle m_rcMinArea;
		public Rectangle m_rcMaxArea;
		public int m_nRangeInPixels;
		public ScrollButton m_btnMin;
		public ScrollButton m_btnMax;
	}
}
