/*
 * Base for cell editors that host a Windows Forms control over the cell. Starting an edit creates
 * the control through CreateEditControl, attaches it to the data view inset to the cell's edit
 * area, and focuses it. Ending an edit stores GetEditValue through SetCellValue unless cancelled,
 * then detaches the control, or keeps it focused when storing fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime;

namespace WELTETIX.BaseControls.TableView
{	
	public abstract class EditControlBase: DataBase
	{
		#region Class Construction
        
        public EditControlBase(Type DataType): base(DataType)
		{
		}

        public EditControlBase(Type DataType, TypeConverter Converter) : base(DataType, Converter)
		{
			
		}

		#endregion 
		
		public override void InternalStartEdit(ICell Cell, Position Pos, object StartEditValue)
		{
			base.InternalStartEdit (Cell, Pos, StartEditValue);

			
			if(( IsEditing == false ) && ( EnableEdit == true ))
			{
				if(EditCell != null)
				{
					// Starting while another cell is still being edited throws instead of
					// replacing that edit.
					throw new Exception("There is already a Cell in edit state");
				}

				m_EditControl = CreateEditControl();
				if(m_EditControl != null)
				{
					
					Rectangle rcOuter = 
					   Cell.DataView.DisplayPositionToDisplayRect(
						Cell.DataView.DisplayPositionFromPosition(Pos));

					Rectangle rcInner = 
						Cell.Visual.GetEditRect(Cell, Pos, rcOuter);
			
					// Margins are the gaps between the cell rectangle and its edit rectangle,
					// clamped at 0: outer (0,0,100,20) and inner (2,1,96,18) give left 2, right 2,
					// top 1, bottom 1.
					Margins margin 
					   = new Margins(
						Math.Max(0, rcInner.Left - rcOuter.Left),
						Math.Max(0, rcOuter.Right - rcInner.Right),
						Math.Max(0, rcInner.Top - rcOuter.Top),
						Math.Max(0, rcOuter.Bottom - rcInner.Bottom)
						);			   
			    	
					Cell.DataView.AttachedControls.Add(m_EditControl, Pos, margin);
					
					Cell.DataView.AttachedControls.UpdateControlBounds();
					
					m_EditControl.Show();
					m_EditControl.BringToFront();
					m_EditControl.Focus();
					m_EditControl.Select();
					
					SetEditCell(Cell, Pos);
				}
			}
		}

		private Control m_EditControl;
		
		public Control EditControl
		{
			get
			{
				return m_EditControl;
			}
		}

		public abstract System.Windows.Forms.Control CreateEditControl();

		public override bool InternalApplyEdit()
		{
			bool RetVal;
			if(( IsEditing == true ) && (EnableEdit == true)) 
			{
				try
				{
				    RetVal = SetCellValue(EditCell, EditPosition, GetEditValue());
				}
				catch(Exception)
				{
					// Any exception from reading or storing the value counts as a failed apply.
					RetVal = false;
				}

				return RetVal;
			} 
			
			// Not editing, or editing disabled, counts as success.
			return true;
		}

		public override bool InternalEndEdit(bool Cancel)
		{
			if( IsEditing == true)
			{

				bool RetVal;
				
				if(Cancel == true)
				{
					RetVal = true;
				}
				else
				{
					RetVal = InternalApplyEdit();
				}

				if(RetVal == true)
				{
					if(EditCell != null)
					{
						if(m_EditControl != null)
						{
							
							// Focus moves back to the cells before hiding, so it is not left on a
							// hidden control.
							if(m_EditControl.ContainsFocus)
							{
								EditCell.DataView.SetFocusOnCells();
							}

							m_EditControl.Hide();
							EditCell.DataView.AttachedControls.Remove(m_EditControl);
							m_EditControl = null;
						}

						SetEditCell(null, Position.Empty);
					}
				}
				else
				{
					if(EditCell != null)
					{
						if(m_EditControl != null)
						{
						    // On a failed apply the editor stays open and takes focus back so the
						    // value can be corrected.
						    if(m_EditControl.ContainsFocus == false)
						    {
							    m_EditControl.Focus();
						    }
						}
					}
				}

				return RetVal;
			}
			else
			{
				return true;
			}
		}
	}
}
