namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Wird ausgelöst wenn eine neue Spalte ans Grid angehängt wurde
	/// </summary>
	public delegate void ColumnCreatedHandler(object sender, ColumnCreatedEventArgs e);
}
