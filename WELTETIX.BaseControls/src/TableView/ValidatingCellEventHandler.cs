namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Notifies that a value is being validated.
	/// </summary>
	public delegate void ValidatingCellEventHandler(object sender, ValidatingCellEventArgs e);
}
