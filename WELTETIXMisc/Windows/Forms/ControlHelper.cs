using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.Misc.Windows.Forms
{
	public static class ControlHelper
	{
		/// <summary>
		/// The innermost visible child of parent at point (in parent's client coordinates), or
		/// null when no child is there.
		/// </summary>
		public static Control FindControlByPoint(Control parent, Point point)
		{
			Control found = null;
			Control child;
			while ((child = parent.GetChildAtPoint(point, GetChildAtPointSkip.Invisible)) != null)
			{
				point = child.PointToClient(parent.PointToScreen(point));
				found = parent = child;
			}
			return found;
		}
	}
}
