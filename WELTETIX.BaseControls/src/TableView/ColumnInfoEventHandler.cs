namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Benachrichtigt über Änderungen an der sichtbarkeit von einer einzelnen Spalte
	/// </summary>
	public delegate void ColumnInfoEventHandler(object sender, ColumnInfoEventArgs e);
}
