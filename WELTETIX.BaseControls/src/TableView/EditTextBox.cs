/*
 * Cell editor that edits the value in a typed text box styled like the cell it covers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using WELTETIX.BaseControls.Themes;
using WELTETIX.Misc.Drawing;

namespace WELTETIX.BaseControls.TableView
{
	public class EditTextBox : EditControlBase
	{
		public EditTextBox( System.Type DataType)
			: base(DataType)
		{
		}

        public EditTextBox( System.Type DataType, System.ComponentModel.TypeConverter Converter )
			: base(DataType, Converter)
		{
		}

		public override void InternalStartEdit(ICell Cell, Position Position, object StartEditValue)
		{
			base.InternalStartEdit (Cell, Position, StartEditValue);

			if(EditControl != null)
			{
				GalrozaTypedTextBox textBox = EditControl as GalrozaTypedTextBox;

				if(textBox != null)
				{
					IVisual visual = Cell.Visual;
					
					textBox.Font = visual.Font;
					textBox.ForeColor = visual.ForeColor;
					// Even rows take BackColor and odd rows AlternateBackColor, so row 3 gets the
					// alternate color; Position here is the parameter, not the type.
					textBox.BackColor = Position.Row % 2 == 0 ? visual.BackColor : visual.AlternateBackColor;
					textBox.TextAlign = ObjectAlign.ConvertAlign(visual.TextAlignment);

					// Without a start value the box shows the cell's current value fully selected;
					// with one, it shows that value with the caret at the end.
					if(StartEditValue == null)
                    {
						textBox.Value = Cell.GetValue(Position);
						textBox.SelectAll();
					}
					else
					{
						textBox.Value = StartEditValue;
						textBox.SelectionStart = textBox.Text.Length;
					}
				}
			}
		}

		public override System.Windows.Forms.Control CreateEditControl()
		{
			GalrozaTypedTextBox textBox = new GalrozaTypedTextBox(DataType);
				textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
				textBox.Multiline = false;
				textBox.WordWrap = false;
				// With AutoSize off, the height follows the bounds that the attached controls set.
				textBox.AutoSize = false;

			return textBox;
		}

		public override object GetEditValue()
		{
			GalrozaTypedTextBox textBox = EditControl as GalrozaTypedTextBox;
			return textBox.Value;			
		}
	}
}
