namespace WELTETIX.BaseControls
{
	/// <summary>
	/// Nachricht, dass ein Drag gestartet werden soll
	/// </summary>
	public delegate void StartDragEventHandler(object sender, StartDragEventArgs e);
} // WELTETIX.BaseControls
