namespace WELTETIX.BaseControls.TableView
{
	/// <summary>
	/// Benachrichtigt über das Starten eines Row-Drags
	/// </summary>
	public delegate void StartRowDragEventHandler(object sender, RowDragEventArgs e);
}
