namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Provides a ContextMenu for a cell
	/// </summary>
	public interface ICellContextMenu
	{
		/// <summary>
		/// Menu items for the cell at the given position.
		/// </summary>
		GalrozaMenuItemList GetContextMenu(Position p_Position); 
	}
}
