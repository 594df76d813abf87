namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Summary description for ICellCheckBox.
	/// </summary>
	public interface ICellCheckBox
	{
		/// <summary>
		/// Checked state of the value at Position.
		/// </summary>
		bool GetCheckedValue(Position Position);
		void SetCheckedValue(Position Position, bool bChecked);
		/// <summary>
		/// Gives a status richer than the bool, for example an indeterminate state.
		/// </summary>
		CheckBoxStatus GetCheckBoxStatus(Position Position);
	}
}
