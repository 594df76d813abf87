/*
 * Declares a cell's data and editing handler. It covers edit state and start modes, a default
 * value and format, and conversion of values to text. It also clears and sets values, raises
 * Validating and Validated events, and provides the internal start and end edit calls.
 */
namespace WELTETIX.BaseControls.TableView
{
	public interface IData
	{
		ICell EditCell{ get; }
		Position EditPosition{ get; }
		bool IsEditing{ get; }
		bool EnableEdit{ get; set; }
		StartEditMode StartEditMode{ get; set; }
		bool DrawCellOnEdit{ get; }

		object DefaultValue{ get; set; }
		string Format{ get; set; }

		string ValueToDisplayString(object Value);
		
		void ClearCell(ICell Cell, Position Position);
		bool SetCellValue(ICell Cell, Position Position, object NewValue);

		event ValidatingCellEventHandler Validating;
		event CellEventHandler Validated;

		void InternalStartEdit(ICell Cell, Position Position, object StartEditValue);
		bool InternalEndEdit(bool Cancel);
	}
}
