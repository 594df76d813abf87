namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Wird ausgelöst wenn eine neue Spalte an ein Grid angehängt wird.
	/// </summary>
	public delegate void ColumnCreatingHandler(object sender, ColumnCreatingEventArgs e);
}
