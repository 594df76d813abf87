using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Summary description for ICellCursor.
	/// </summary>
	public interface ICellCursor
	{
		/// <summary>
		/// Mouse cursor to show over the given position.
		/// </summary>
		Cursor GetCursor(Position Pos);

	}
}
