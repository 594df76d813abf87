namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Notifies of an Event on a cell
	/// </summary>
	public delegate void CellEventHandler(object sender, CellEventArgs e);
}
