/*
 * A cell that starts with a basic visual and shows values with plain ToString, skipping the base
 * class's Data formatting and error text.
 */
using System.Windows.Forms;

using WELTETIX.BaseControls.TableView;

namespace WELTETIX.BaseControls.TableView
{
	public class TextCell : CellBase
	{
		#region Public members
		public TextCell()
		{
			Visual = new VisualBase();
		}

		public TextCell(TextCell Source)
			: base(Source)
		{
		}

		/// <summary>
		/// Unlike the base, this returns null rather than an empty string for a null value, and
		/// exceptions from GetValue propagate.
		/// </summary>
		public override string GetDisplayText(Position Position)
		{
			object val = GetValue(Position);
			if (val != null)
				return val.ToString();
			else
				return null;  
		}
		#endregion
	}
}
