using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Snaps a size to the renderer's original size on the locked axes: HLock fixes the width,
	/// VLock the height. An axis the renderer gives no size for stays free.
	/// </summary>
	public class AutoSizeHelper
	{
		private Size m_OriginalSize;
		private bool m_bHLock;
		private bool m_bVLock;

		public AutoSizeHelper(Size originalSize, bool hLock, bool vLock)
		{
			m_OriginalSize = originalSize;
			m_bHLock = hLock;
			m_bVLock = vLock;
		}

		public bool HLock
		{
			get { return m_bHLock; }
		}

		public bool VLock
		{
			get { return m_bVLock; }
		}

		public void AdjustSize(ref int width, ref int height)
		{
			if (m_bHLock && m_OriginalSize.Width > 0)
				width = m_OriginalSize.Width;
			if (m_bVLock && m_OriginalSize.Height > 0)
				height = m_OriginalSize.Height;
		}

		public void AdjustSize(Control control)
		{
			int width = control.Width;
			int height = control.Height;
			AdjustSize(ref width, ref height);
			if (width != control.Width || height != control.Height)
				control.Size = new Size(width, height);
		}
	}
}
