using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Cell of a bool column: shows a check box and toggles it on a click or the space key when
	/// the column may be edited.
	/// </summary>
	public class DbCheckBoxCell : DbCellBase, ICellCheckBox
	{
		private static Image[] s_Images = new Image[4];

		public DbCheckBoxCell(System.Collections.IList List, PropertyDescriptor Desc) : base(List, Desc)
		{
			Visual = new VisualBase();
			Visual.ImageAlignment = ContentAlignment.MiddleCenter;
			Data = new DataBase(typeof(bool));
			Behaviors.Add(new BehaviorCheckBox(false));
		}

		public override string GetDisplayText(Position Position)
		{
			return null;
		}

		public override Image GetDisplayImage(Position Position)
		{
			// One image per look, drawn once and shared by all check box cells.
			int n = (GetCheckedValue(Position) ? 1 : 0) + (EnableEdit ? 0 : 2);
			if (s_Images[n] == null)
			{
				ButtonState state = ButtonState.Flat;
				if ((n & 1) != 0)
				{
					state |= ButtonState.Checked;
				}
				if ((n & 2) != 0)
				{
					state |= ButtonState.Inactive;
				}
				Bitmap image = new Bitmap(13, 13);
				using (Graphics g = Graphics.FromImage(image))
				{
					ControlPaint.DrawCheckBox(g, 0, 0, 13, 13, state);
				}
				s_Images[n] = image;
			}
			return s_Images[n];
		}

		public bool GetCheckedValue(Position Position)
		{
			object value = GetValue(Position);
			return (value is bool) && (bool)value;
		}

		public void SetCheckedValue(Position Position, bool bChecked)
		{
			Data.SetCellValue(this, Position, bChecked);
		}

		public CheckBoxStatus GetCheckBoxStatus(Position Position)
		{
			return new CheckBoxStatus(EnableEdit, GetCheckedValue(Position), null);
		}
	}
}
