using System.Windows.Forms.Design;

namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Design-time support of the scroll containers; the plain control designer serves.
	/// </summary>
	public class ScrollContainerDesigner : ControlDesigner
	{
	}
}
