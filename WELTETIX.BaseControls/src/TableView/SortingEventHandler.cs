namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Informs about sorting the view
	/// </summary>
	public delegate void SortingEventHandler(object sender, SortingEventArgs e);
}
