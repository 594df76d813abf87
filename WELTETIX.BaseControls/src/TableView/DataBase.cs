/*
 * Handles the data side of table cells: turning a value into display text, writing validated
 * values into cells, and recording which cell is being edited. SetCellValue raises Validating,
 * where handlers may cancel or replace the value, then writes it and raises Validated, putting the
 * old value back if either step throws. SetEditCell stores the edit cell and position, and
 * IsEditing reports true while a cell is stored. The edit hooks are empty here and only report
 * success, except GetEditValue, which throws.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Reflection;

namespace WELTETIX.BaseControls.TableView
{
   /// <summary>
   /// Represents the base class for the data handling of cells.
   /// </summary>
   public class DataBase : IData
   {
      /// <summary>
      /// The type's TypeDescriptor converter becomes the fallback that ValueToDisplayString uses
      /// whenever no format string applies.
      /// </summary>
      public DataBase(Type DataType) : this(DataType, TypeDescriptor.GetConverter(DataType))
      {
      }

      public DataBase(Type DataType, TypeConverter Converter)
      {
         m_DataType = DataType;
         m_TypeConverter = Converter;     
         // Looks up a public ToString(string) overload; for types without one this stays null and
         // Format is ignored.
         m_ToStringInfo = m_DataType.GetMethod("ToString", new Type[] { typeof(string) });
      }

      #region Interface Members
      public event ValidatingCellEventHandler Validating;

      public event CellEventHandler Validated;

      public string Format
      {
         get {return m_DisplayStringFormat;}
         set {m_DisplayStringFormat = value;}
      }

      public ICell EditCell 
      {
         get{return m_EditCell;}
      }

      public Position EditPosition 
      {
         get{return m_EditPosition;}
      }

      /// <summary>
      /// Sets the references to the Cell and Cell.Position in edit mode.
      /// </summary>
      /// <param name="Cell"></param>
      /// <param name="Pos"></param>
      protected void SetEditCell(ICell Cell, Position Pos)
      {
         m_EditCell = Cell;
         m_EditPosition = Pos;
      }

      public bool IsEditing 
      {
         // Editing state is nothing more than a stored edit cell, so SetEditCell with a null cell
         // ends it.
         get{return m_EditCell != null;}
      }

      public bool EnableEdit
      {
         get{return m_EnableEdit;}
         set{m_EnableEdit = value;}
      }

      public StartEditMode StartEditMode 
      {
         get{return m_StartEditMode;}
         set{m_StartEditMode = value;}
      }

      public bool DrawCellOnEdit 
      {
         get{return m_DrawCellOnEdit;}
         set{m_DrawCellOnEdit = value;}
      }

      public object DefaultValue 
      {
         get{return m_DefaultValue;}
         set{m_DefaultValue = value;}
      }

      public virtual string ValueToDisplayString(object Value)
      {
         // The format is used only when Format, the overload and Value are all non-null, so null
         // values always go to the converter; e.g. Format "000" with the Int32 7 calls
         // 7.ToString("000") and gives "007".
         if (Format != null && m_ToStringInfo != null && Value != null)
            return m_ToStringInfo.Invoke(Value, new object[] { m_DisplayStringFormat}) as string;
         else
            return TypeConverter.ConvertToString(Value);
      }

      public virtual void ClearCell(ICell Cell, Position Position)
      {
         // Clearing goes through SetCellValue, so DefaultValue is validated and can be cancelled
         // like any other value.
         if (EnableEdit)
            SetCellValue(Cell, Position, DefaultValue);
      }

      public virtual bool SetCellValue(ICell Cell, Position Position, object NewValue)
      {
         if (EnableEdit == false)
            return false;
         
         // Raise validating event
         ValidatingCellEventArgs val = new ValidatingCellEventArgs(Cell, NewValue);
         // Handlers may set Cancel or swap NewValue; the value written below is val.NewValue, not
         // the NewValue argument.
         OnValidating(val);
         if (val.Cancel == false)
         {
            // The old value is read before the write so the catch block can restore it.
            object oldValue = Cell.GetValue(Position);
            try
            {
               // Assign the new value
               Cell.SetValue(Position, val.NewValue);

               // Raise Validated
               OnValidated(new CellEventArgs(Cell));
            }
            catch
            {
               // An exception from SetValue or from a Validated handler rolls the cell back and
               // turns the call into a failure.
               Cell.SetValue(Position, oldValue);
               val.Cancel = true;
            }
         }

         // True only when validation was not cancelled and both the write and the Validated event
         // completed.
         return !val.Cancel;
      }
      public virtual void InternalStartEdit(ICell Cell, Position Position, object StartEditValue)
      {
         
      }

      public virtual bool InternalApplyEdit()
      {
         return true;
      }

      public virtual bool InternalEndEdit(bool Cancel)
      {
         return true;
      }

      public virtual object GetEditValue()
      {
         throw new Exception("No valid EditValue");
      }
      #endregion

      #region Properties
      public Type DataType
      {
         get{return m_DataType;}
      }

      public TypeConverter TypeConverter
      {
         get{return m_TypeConverter;}
      }
      #endregion

      #region Event Holders
      protected virtual void OnValidating(ValidatingCellEventArgs e)
      {
         if (Validating != null)
            Validating(this, e);
      }

      protected virtual void OnValidated(CellEventArgs e)
      {
         if (Validated != null)
            Validated(this, e);
      }
      #endregion

      #region Members
      private Type m_DataType;
      private TypeConverter m_TypeConverter;
      private StartEditMode m_StartEditMode = StartEditMode.DoubleClick | StartEditMode.AnyKey | StartEditMode.Enter;
      private bool m_EnableEdit = true;
      private string m_DisplayStringFormat;
      private MethodInfo m_ToStringInfo;
      
      // Edit members
      private ICell m_EditCell;
      private Position m_EditPosition;
      private object m_DefaultValue;
      private bool m_DrawCellOnEdit;
      #endregion
   }
}
