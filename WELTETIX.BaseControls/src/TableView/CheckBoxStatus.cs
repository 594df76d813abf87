/*
 * Holds a checkbox's enabled state, checked state and caption as one value.
 */
namespace WELTETIX.BaseControls.TableView
{
	public struct CheckBoxStatus
	{
		public bool		CheckEnable;
		public bool		Checked;
		public string	Caption;

		public CheckBoxStatus(bool bCheckEnable, bool bChecked, string ACaption)
		{
			CheckEnable	= bCheckEnable;
			Checked		= bChecked;
			Caption		= ACaption;
		}
	}
}
